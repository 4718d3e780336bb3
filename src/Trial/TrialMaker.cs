using Microsoft.Xna.Framework.Input;

namespace GravityWars.Trial
{
    /// <summary>
    /// Asks the player, before the game starts, how to run it. This is the trial version:
    /// the only way to play is the trial, which stops after a few levels.
    /// </summary>
    public class TrialMaker
    {
        public enum RunTypes
        {
            /// <summary>The player closed the prompt or chose to quit.</summary>
            UnKnown,
            /// <summary>The game runs with the trial limit.</summary>
            Trial
        }

        public RunTypes ShowDialog()
        {
            int? choice = MessageBox.Show("Gravity Wars",
                "This is the trial version of Gravity Wars.",
                new[] { "Play Trial", "Quit" }).Result;
            return choice == 0 ? RunTypes.Trial : RunTypes.UnKnown;
        }
    }
}
