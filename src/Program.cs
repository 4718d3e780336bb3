namespace GravityWars
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (GravityWarsGame game = new GravityWarsGame())
            {
                    game.Run();
            }
        }
    }
#endif
}
