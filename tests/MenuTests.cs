/*
 * Drives the trial build through GameRun.Run with pad scripts and checks the title, the main menu
 * cursor, the refused Network entry, Exit and How to Play in the screen trace. A script line "N:"
 * holds its buttons for N frames, and a line without a count lasts one frame, so an empty line
 * releases the pad between presses.
 */
using System;
using System.Linq;
using Xunit;

namespace XboxMechShooter.Tests
{
    // Jobs 1-4 in the unpaid (trial) version, through Program.Main and the screen trace.
    public class MenuTests
    {
        /// <summary>
        /// The four main-menu entries as one run of trace text, 64 apart in y; any frame containing
        /// it is showing the main menu.
        /// </summary>
        const string MainMenu = "UI\\menu_single@360,130 UI\\menu_network@360,194 UI\\menu_howto@360,258 UI\\menu_exit@360,322";
        /// <summary>
        /// Waits out the title, presses A, then idles 30 frames so the main menu is on screen.
        /// </summary>
        const string ToMainMenu = "45:\nA\n30:\n";

        [Fact]
        public void StartShowsTheTitleWithPushStartAndMusic()
        {
            string[] trace = GameRun.Lines(GameRun.Run("60:\n"));
            Assert.StartsWith("frame 1: UI\\title@128,128", trace[0]);
            Assert.Contains(trace, l => l.EndsWith(": sound title2"));
            Assert.Contains(trace, l => l.Contains("UI\\menu_push_start@512,640"));
        }

        [Fact]
        public void StartOnTheTitleGoesStraightToTheMainMenuInTheTrial()
        {
            string trace = GameRun.Run("45:\nStart\n20:\n");
            Assert.Contains("sound decide", trace);
            Assert.Contains(MainMenu, trace);
        }

        [Fact]
        public void MainMenuMovesTheCursorRefusesNetworkInTheTrialAndGoesBackWithB()
        {
            string[] trace = GameRun.Lines(GameRun.Run(ToMainMenu + "Down\n\nDown\n\nUp\n\nA\n5:\nB\n30:\n"));
            // Down, Down, Up moves the cursor to y 192, 256, then back to 192, so Distinct leaves
            // 128, 192, 256 in order of appearance; A is pressed beside Network at y 194.
            string[] cursors = trace.Where(l => l.Contains(MainMenu)).Select(l => l.Split(' ').First(w => w.StartsWith("UI\\menu_cursor_l"))).Distinct().ToArray();
            Assert.Equal(new[] { "UI\\menu_cursor_l@350,128", "UI\\menu_cursor_l@350,192", "UI\\menu_cursor_l@350,256" }, cursors);
            Assert.Contains(trace, l => l.EndsWith(": sound cancel"));
            Assert.EndsWith("UI\\title@128,128", trace.Last());
        }

        [Fact]
        public void ExitEndsTheProgram()
        {
            // From the first entry, one Up must land on Exit for the run to stop early.
            string trace = GameRun.Run(ToMainMenu + "Up\n\nA\n200:\n");
            string last = GameRun.Lines(trace).Last();
            // Trace lines begin "frame N:", so the number starts at index 6 and ends before the
            // first colon; under 100 frames against a 200-frame script shows Exit ended the
            // program.
            int frame = int.Parse(last.Substring(6, last.IndexOf(':') - 6));
            Assert.True(frame < 100, last);
        }

        [Fact]
        public void HowToPlayShowsTheControlsAndAReturns()
        {
            // Two Downs reach How to Play; the first A opens it and the second returns, so the
            // last frame shows the main menu.
            string[] trace = GameRun.Lines(GameRun.Run(ToMainMenu + "Down\n\nDown\n\nA\n30:\nA\n30:\n"));
            int howTo = Array.FindIndex(trace, l => l.Contains("UI\\control"));
            Assert.True(howTo > 0);
            Assert.Contains(MainMenu, trace.Last());
        }
    }
}
