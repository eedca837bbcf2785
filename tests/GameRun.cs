using System;
using System.IO;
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
            TextWriter oldOut = Console.Out;
            TextReader oldIn = Console.In;
            StringWriter trace = new StringWriter();
            Console.SetOut(trace);
            Console.SetIn(new StringReader(padScript));
            try
            {
                typeof(Game1).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
            }
            return trace.ToString();
        }

        // The full (paid) version, begun behind the trial check, with its storage in a fresh folder
        // that holds the given progress (none when null).
        public static string RunFull(string padScript, bool[] cleared, out string storage)
        {
            storage = Path.Combine(Path.GetTempPath(), "MechTests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", storage);
            if (cleared != null)
            {
                Directory.CreateDirectory(Path.Combine(storage, "MechGladiator"));
                Menu.GameDataSt data = new Menu.GameDataSt();
                data.Cleared = cleared;
                using (FileStream stream = File.Create(Path.Combine(storage, "MechGladiator", "game.sav")))
                    new XmlSerializer(typeof(Menu.GameDataSt)).Serialize(stream, data);
            }
            Guide.SimulateTrialMode = false;
            try
            {
                return Run(padScript);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }
    }
}
