namespace XboxMechShooter
{
    static class Program
    {
        /// <summary>
        /// Static so other code can reach the running game instance.
        /// </summary>
        public static Game1 MyGame;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            MyGame = new Game1();
            MyGame.Run();
        }
    }
}
