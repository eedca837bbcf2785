/*
 * Drives the game through pad scripts given to GameRun and checks the trace lines it returns,
 * which name the UI images drawn (with positions) and the sounds played. FirstFrame turns the
 * first matching line into a frame number, so tests can order events, such as a stage's intro
 * sound before GO. KnockOut is a hook that GameRun calls on the script's "!" frames to force a
 * game over. The storage is set up through GameRun.NewStorage before the runs that check saving or
 * need earlier levels cleared.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace XboxMechShooter.Tests
{
    // Jobs 5-7: level select, the battles and pause, through the game's own flow.
    public class BattleTests
    {
        /// <summary>
        /// Every script below is built by appending to these prefixes, so changing them shifts the
        /// timing of all the tests.
        /// </summary>
        const string ToLevelSelect = "45:\nA\n30:\nA\n30:\n";
        const string ToStage1Go = ToLevelSelect + "A\n380:\n";

        /// <summary>
        /// Takes the first trace line that contains text and parses the characters from index 6 up
        /// to its first colon: a line whose characters from index 6 read "120: sound clear" gives
        /// 120. When no line matches, First throws InvalidOperationException, which fails the test.
        /// </summary>
        static int FirstFrame(string[] trace, string text)
        {
            string line = trace.First(l => l.Contains(text));
            return int.Parse(line.Substring(6, line.IndexOf(':') - 6));
        }

        [Fact]
        public void LevelSelectLocksUnclearedLevelsAndGoesBack()
        {
            string[] trace = GameRun.Lines(GameRun.Run(ToLevelSelect + "Right\n5:\nA\n5:\nRight\n5:\nRight\n5:\nB\n30:\n"));
            Assert.Contains(trace, l => l.Contains("UI\\menu_level1@456,168 UI\\level1_image@384,256"));
            Assert.Contains(trace, l => l.Contains("UI\\menu_level2@456,168 UI\\level2_image@384,256 UI\\target_ng@608,352"));
            Assert.Contains(trace, l => l.Contains("UI\\menu_level1@344,168 UI\\menu_level_hard@664,168"));
            // The cancel sound must appear, and not on the trace's first line.
            int cancel = Array.FindIndex(trace, l => l.EndsWith(": sound cancel"));
            Assert.True(cancel > 0);
            Assert.DoesNotContain(trace, l => l.Contains("UI\\go"));
            Assert.Contains("UI\\menu_single", trace.Last());
        }

        [Fact]
        public void Stage1StartsWithItsIntroThenGoAndTheHud()
        {
            string[] trace = GameRun.Lines(GameRun.Run(ToStage1Go + "30:\n"));
            int intro = FirstFrame(trace, "sound bs1_intro");
            int go = FirstFrame(trace, "UI\\go@");
            Assert.True(go > intro);
            // The GO image, the start sound and the Stage1 sound must all begin on the same frame.
            Assert.Equal(go, FirstFrame(trace, "sound start"));
            Assert.Equal(go, FirstFrame(trace, "sound Stage1"));
            Assert.Contains(trace, l => l.Contains("UI\\lockon_cursor") && l.Contains("UI\\target_life_w") && l.Contains("UI\\player_life_w"));
        }

        [Fact]
        public void Stage1IsClearedByFiringAtTheBossAndReturnsToLevelSelect()
        {
            string storage = GameRun.NewStorage(null);
            string[] trace = GameRun.Lines(GameRun.Run(ToStage1Go + GameRun.Strafe(3600)));
            int hit = FirstFrame(trace, "sound bs1_damage");
            int clear = FirstFrame(trace, "sound clear");
            Assert.True(clear > hit);
            Assert.Equal(clear, FirstFrame(trace, "UI\\clear"));
            Assert.DoesNotContain(trace, l => l.Contains("sound gameover"));
            // Only lines after the first clear image are searched, so the level select must come
            // back after the clear.
            Assert.Contains(trace.Skip(Array.FindIndex(trace, l => l.Contains("UI\\clear"))), l => l.Contains("UI\\level1_image"));
            // The trial version saves nothing.
            Assert.False(File.Exists(GameRun.SaveFile(storage)));
        }

        // The player takes a blow beyond its life (on a "!" frame of the pad script), unless the battle is over.
        static void KnockOut()
        {
            // Once the battle is over there is no player to hit, so the hook does nothing on the
            // remaining "!" frames.
            if (Battle.m_Player == null)
                return;
            Player player = Battle.GetCurrentPlayer();
            Vector3 pos = player.GetPos(), hit;
            // The segment runs from 10 units on one side of the player to 10 units on the other,
            // one unit up, so it passes through the player's position.
            player.CheckDamage(pos + new Vector3(10, 1, 0), pos + new Vector3(-10, 1, 0), 0.1f, 100000, 0.0f, out hit);
        }

        // A blow that lands while the player is down or just up is refused: try on each frame.
        static readonly string KnockOuts = GameRun.Frames("!", 300) + "400:\n";

        [Fact]
        public void LosingAllLifeEndsInGameOverAndReturnsToLevelSelect()
        {
            string[] trace = GameRun.Lines(GameRun.Run(ToStage1Go + "200: RT\n" + KnockOuts, KnockOut));
            int over = FirstFrame(trace, "sound gameover");
            Assert.Equal(over, FirstFrame(trace, "UI\\gameover"));
            Assert.DoesNotContain(trace, l => l.Contains("sound clear"));
            Assert.Contains(trace.Skip(Array.FindIndex(trace, l => l.Contains("UI\\gameover"))), l => l.Contains("UI\\level1_image"));
        }

        [Fact]
        public void PauseResumesWithBAndQuitsToLevelSelect()
        {
            string[] trace = GameRun.Lines(GameRun.Run(ToStage1Go + "Start\n10:\nB\n10:\nStart\n10:\nDown\n5:\nA\n40:\n"));
            string paused = "UI\\menu_resume_game";
            int first = Array.FindIndex(trace, l => l.Contains(paused));
            // The resumed frame is the first line after the pause that neither shows the pause
            // menu nor is a sound line.
            int resumed = Array.FindIndex(trace, first, l => !l.Contains(paused) && !l.Contains("sound"));
            int again = Array.FindIndex(trace, resumed, l => l.Contains(paused));
            Assert.True(first > 0 && resumed > first && again > resumed);
            Assert.Contains("UI\\menu_exit_game", trace[first]);
            // Back on level select (the pause menu shares its cursor, so on level 2).
            Assert.Contains("_image@384,256", trace.Last());
        }

        [Fact]
        public void Stages2And3RunTheirIntroFightAndEndInGameOver()
        {
            // Only the first two entries are set, and the two runs below then pick the second and
            // third level on the level select.
            bool[] cleared = { true, true, false, false, false, false };
            GameRun.NewStorage(cleared);
            string[] stage2 = GameRun.Lines(GameRun.RunFull("45:\nA\n90:\nA\n40:\nRight\n5:\nA\n500:\n" + GameRun.Strafe(300) + KnockOuts, KnockOut));
            Assert.True(FirstFrame(stage2, "sound Stage2") > FirstFrame(stage2, "sound bs2_intro"));
            Assert.True(FirstFrame(stage2, "sound gameover") > FirstFrame(stage2, "UI\\go@"));

            string[] stage3 = GameRun.Lines(GameRun.RunFull("45:\nA\n90:\nA\n40:\nRight\n5:\nRight\n5:\nA\n500:\n" + GameRun.Strafe(300) + KnockOuts, KnockOut));
            Assert.True(FirstFrame(stage3, "sound Stage3") > FirstFrame(stage3, "sound bs3_intro"));
            Assert.True(FirstFrame(stage3, "sound gameover") > FirstFrame(stage3, "UI\\go@"));
        }
    }
}
