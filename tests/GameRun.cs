using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

// The game is full of static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XboxMechShooter.Tests
{
    // Starts the game as Program.Main does, with a pad script on standard input, and returns the screen trace.
    static class GameRun
    {
        public static string Run(string padScript)
        {
            return Run(new StringReader(padScript));
        }

        // A pad script whose line "!" calls the given action as that frame is read (and holds what follows the "!").
        public static string Run(string padScript, Action bang)
        {
            return Run(new HookedPad(padScript, bang));
        }

        class HookedPad : StringReader
        {
            Action m_Bang;
            public HookedPad(string padScript, Action bang) : base(padScript) { m_Bang = bang; }
            public override string ReadLine()
            {
                string line = base.ReadLine();
                // End of input (null) and ordinary lines pass through untouched.
                if (line == null || !line.StartsWith("!")) return line;
                // The action runs before the game receives this frame's line, so it sees the state
                // of the frame before.
                m_Bang();
                // Only the "!" is dropped: "! RT" reaches the game as " RT".
                return line.Substring(1);
            }
        }

        static string Run(TextReader padScript)
        {
            TextWriter oldOut = Console.Out;
            TextReader oldIn = Console.In;
            StringWriter trace = new StringWriter();
            Console.SetOut(trace);
            Console.SetIn(padScript);
            try
            {
                // Calls the game assembly's own entry point, so the run takes the same path as the
                // program. Console must already be redirected, since the pad and the trace both go
                // through it.
                typeof(Game1).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
            }
            return trace.ToString();
        }

        // The trace's lines.
        public static string[] Lines(string trace)
        {
            // RemoveEmptyEntries drops the empty piece after the trailing newline.
            return trace.Split('\n', StringSplitOptions.RemoveEmptyEntries);
        }

        // The same pad line for the given number of frames, each read on its own (as "!" lines must be).
        public static string Frames(string line, int count)
        {
            // Insert with a count repeats the text: Frames("!", 3) gives "!\n!\n!\n".
            return new StringBuilder().Insert(0, line + "\n", count).ToString();
        }

        // Strafes left and right with the trigger held: the player locks on by itself.
        public static string Strafe(int frames)
        {
            StringBuilder pad = new StringBuilder();
            // Each line covers 60 frames, alternating direction, and any remainder under 60 is
            // dropped. Strafe(3600) gives 60 lines, 30 each way.
            for (int i = 0; i < frames / 60; i++)
                pad.Append(i % 2 == 0 ? "60: LS=1,0 RT\n" : "60: LS=-1,0 RT\n");
            return pad.ToString();
        }

        // A fresh storage folder for the game's containers, holding the given progress (none when null).
        public static string NewStorage(bool[] cleared)
        {
            // A new GUID folder per call, so no test sees another test's save.
            string storage = Path.Combine(Path.GetTempPath(), "MechTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(storage, "MechGladiator"));
            if (cleared != null)
            {
                Menu.GameDataSt data = new Menu.GameDataSt();
                data.Cleared = cleared;
                using (FileStream stream = File.Create(SaveFile(storage)))
                    new XmlSerializer(typeof(Menu.GameDataSt)).Serialize(stream, data);
            }
            // Set after the save is written. It stays in force for every later run in this process
            // until the next call.
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", storage);
            return storage;
        }

        public static string SaveFile(string storage)
        {
            return Path.Combine(storage, "MechGladiator", "game.sav");
        }

        // The full (paid) version, begun behind the trial check.
        public static string RunFull(string padScript, Action bang = null)
        {
            Guide.SimulateTrialMode = false;
            try
            {
                return Run(padScript, bang);
            }
            finally
            {
                // Puts trial mode back even when the run throws, because the other tests expect
                // the trial.
                Guide.SimulateTrialMode = true;
            }
        }
    }
}
