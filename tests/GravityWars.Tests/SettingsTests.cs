/*
 * Checks that settings and high scores go through UserData. Menu choices are applied to the game
 * and then read back with UserData.Read. A game ended with a set score leads to one of two paths:
 * name entry and a place in the current difficulty's table, or straight to the high-score screen.
 * EndGameWithScore sets this up. It returns to the main menu, starts a one-player game, sets the
 * score, ends the game and runs 200 frames past the game over.
 */
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace GravityWars.Tests
{
    /// <summary>Settings and high scores kept in UserData.</summary>
    public class SettingsTests : GameTest
    {
        public SettingsTests(GameHost host) : base(host)
        {
        }

        [Fact]
        public void ASettingChosenInTheMenuIsSavedAndReadBack()
        {
            _host.Run(g =>
            {
                GameTests.Pick(g, "Settings");
                GameTests.Pick(g, "Difficulty");
                GameTests.Pick(g, "Hard");
                // Choosing a difficulty returns to the settings menu, so Detail can be picked next
                // without going back.
                Assert.Same(g.SettingsMenu, g.CurrentMenu);
                GameTests.Pick(g, "Detail");
                GameTests.Pick(g, "Lowest");
                Assert.Equal(GameDifficulty.Hard, g.DifficultyLevel);
                // Read loads the stored data, so the saved values are checked, not just the game's
                // own copy.
                UserData read = UserData.Read();
                Assert.Equal(GameDifficulty.Hard, read.Difficulty);
                Assert.Equal(Performance.Lowest, read.Performance);

                // Both settings go back to Normal, because stored user data outlives this test and
                // later tests share it.
                GameTests.Pick(g, "Difficulty");
                GameTests.Pick(g, "Normal");
                GameTests.Pick(g, "Detail");
                GameTests.Pick(g, "Normal");
            });
        }

        /// <summary>Ends a one-player game with the given score and lets game over pass.</summary>
        void EndGameWithScore(int score)
        {
            // Each call returns to the main menu first, because this helper runs twice in one
            // test.
            _host.Run(g => g.ReturnToMainMenu());
            GameTests.StartOnePlayer(_host);
            _host.Run(g =>
            {
                g.players[0].Score = score;
                g.EndTheGame();
            });
            // 200 frames let the game over pass, so the state has moved on to name entry or the
            // high-score table.
            _host.Frames(200);
        }

        [Fact]
        public void AQualifyingScoreIsEnteredByNameInOrderAndAPoorOneIsNot()
        {
            EndGameWithScore(1200);
            _host.Run(g =>
            {
                Assert.Equal(GameState.enterHiScore, GravityWarsGame.Status.State);
                g.EnterHiScore("ACE");
                Assert.Equal(GameState.hiScores, GravityWarsGame.Status.State);
                var table = UserData.Read().DifficultyScores(g.DifficultyLevel);
                Assert.Equal(5, table.Count);
                // In this table, 1200 sits fourth, at index 3, between 1500 and 1000.
                Assert.Equal(new[] { 2500, 2000, 1500, 1200, 1000 }, table.Select(s => s.Score));
                Assert.Equal("ACE", table[3].PlayerName);
                Assert.Equal("ACE", g.userData.PlayerName);
            });

            // A score of 10 does not qualify for the table, so there is no name entry and the game
            // goes straight to the high-score table.
            EndGameWithScore(10);
            _host.Run(g =>
            {
                Assert.Equal(GameState.hiScores, GravityWarsGame.Status.State);
                Assert.DoesNotContain(g.userData.Scores, s => s.Score == 10);
            });
        }
    }
}
