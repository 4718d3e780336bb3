using GravityWars.Trial;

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
            // begin by prompting the user
            TrialMaker.RunTypes runType = TrialMaker.RunTypes.Trial;
            TrialMaker tm = new TrialMaker();

            // Prompt the user and record the result as runType
                runType = tm.ShowDialog();

            // Check whether runType is unKnown
            if (runType != TrialMaker.RunTypes.UnKnown)
            {
                // and if not run the game with runType as the type of run
                using (GravityWarsGame game = new GravityWarsGame(runType))
                {
                    game.Run();
                }
            }
        }
    }
#endif
}
