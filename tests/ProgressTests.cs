/*
 * Runs the full version through GameRun.RunFull, each test with its own storage folder, and checks
 * sign-in, the save written after a clear, the level unlocked on the next start, the ending after
 * the last level, and a save that cannot be read. Progress passes between runs only through the
 * folder NewStorage creates and points XNA_STORAGE_ROOT at, so a test's two runs share it while
 * separate tests do not.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace XboxMechShooter.Tests
{
    // Jobs 2 (full path) and 8, tried behind the trial check.
    public class ProgressTests
    {
        /// <summary>
        /// Title, A, 90 idle frames, A on the first main-menu entry, 40 idle frames: the level
        /// select is on screen.
        /// </summary>
        const string ToLevelSelect = "45:\nA\n90:\nA\n40:\n";

        [Fact]
        public void FullVersionSignsInLoadsAndReachesTheMainMenu()
        {
            GameRun.NewStorage(null);
            string[] trace = GameRun.Lines(GameRun.RunFull("45:\nA\n90:\n"));
            Assert.Contains("UI\\menu_single@360,130", trace.Last());
            // No trial mark on Network.
            Assert.DoesNotContain("UI\\target_ng", trace.Last());
            Assert.Contains(Gamer.SignedInGamers, g => g.Gamertag == Environment.UserName);
        }

        [Fact]
        public void AClearIsSavedAndTheNextStartUnlocksTheNextLevel()
        {
            string storage = GameRun.NewStorage(null);
            // A on the first level, 380 frames of intro, then 3600 frames of strafing in 60-frame
            // blocks with the trigger held.
            string pad = ToLevelSelect + "A\n380:\n" + GameRun.Strafe(3600);
            Assert.Contains("sound clear", GameRun.RunFull(pad));
            // XmlSerializer writes each true entry of the cleared array as this element.
            Assert.Contains("<boolean>true</boolean>", File.ReadAllText(GameRun.SaveFile(storage)));

            // Second run on the same storage: Right moves to level 2 and A starts it, which must
            // play bs2_intro.
            string[] trace = GameRun.Lines(GameRun.RunFull(ToLevelSelect + "Right\n5:\nA\n150:\n"));
            Assert.Contains(trace, l => l.Contains("UI\\level1_image@384,256 UI\\menu_level_cleared@672,464"));
            Assert.Contains(trace, l => l.Contains("UI\\level2_image@384,256") && !l.Contains("UI\\target_ng"));
            Assert.Contains(trace, l => l.EndsWith(": sound bs2_intro"));
        }

        [Fact]
        public void ClearingStage3HardShowsTheEndingThenSaves()
        {
            // Five levels cleared and the sixth not; five Right presses reach the sixth entry.
            string storage = GameRun.NewStorage(new[] { true, true, true, true, true, false });
            string pad = ToLevelSelect + "Right\n5:\nRight\n5:\nRight\n5:\nRight\n5:\nRight\n5:\nA\n400:\n!\n300:\nA\n60:\n";
            // The "!" frame calls Battle.SetClear, ending the stage as cleared without playing it.
            string[] trace = GameRun.Lines(GameRun.RunFull(pad, () => Battle.SetClear()));
            int ending = Array.FindIndex(trace, l => l.Contains("UI\\ending@128,128"));
            Assert.True(ending > Array.FindIndex(trace, l => l.EndsWith(": sound clear")));
            Assert.Contains(trace, l => l.EndsWith(": sound ending"));
            Assert.Contains("_image@384,256", trace.Last());
            // Splitting yields one more piece than there are matches, so six means all six entries
            // are now true.
            Assert.Equal(6, File.ReadAllText(GameRun.SaveFile(storage)).Split("<boolean>true</boolean>").Length - 1);
        }

        [Fact]
        public void AnUnreadableSaveLeavesProgressEmpty()
        {
            string storage = GameRun.NewStorage(null);
            // Text that is not XML: progress must load empty, so level 2 keeps its target_ng lock
            // mark.
            File.WriteAllText(GameRun.SaveFile(storage), "not a save");
            string[] trace = GameRun.Lines(GameRun.RunFull(ToLevelSelect + "Right\n10:\n"));
            Assert.DoesNotContain(trace, l => l.Contains("UI\\menu_level_cleared"));
            Assert.Contains("UI\\level2_image@384,256 UI\\target_ng@608,352", trace.Last());
        }
    }
}
