using System;
using System.IO;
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
    }
}
