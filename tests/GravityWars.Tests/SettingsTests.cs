using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace GravityWars.Tests
{
    /// <summary>Settings and high scores kept in UserData.</summary>
    [Collection("game")]
    public class SettingsTests
    {
        readonly GameHost _host;

        public SettingsTests(GameHost host)
        {
            _host = host;
            _host.Run(g => g.ReturnToMainMenu());
        }

        [Fact]
        public void ASettingChosenInTheMenuIsSavedAndReadBack()
        {
            _host.Run(g =>
            {
                GameTests.Pick(g, "Settings");
                GameTests.Pick(g, "Difficulty");
                GameTests.Pick(g, "Hard");
                Assert.Same(g.SettingsMenu, g.CurrentMenu);
                GameTests.Pick(g, "Detail");
                GameTests.Pick(g, "Lowest");
                Assert.Equal(GameDifficulty.Hard, g.DifficultyLevel);
                UserData read = UserData.Read();
                Assert.Equal(GameDifficulty.Hard, read.Difficulty);
                Assert.Equal(Performance.Lowest, read.Performance);

                GameTests.Pick(g, "Difficulty");
                GameTests.Pick(g, "Normal");
                GameTests.Pick(g, "Detail");
                GameTests.Pick(g, "Normal");
            });
        }

        [Fact]
        public void AQualifyingScoreIsEnteredByNameInOrderAndAPoorOneIsNot()
        {
            GameTests.StartOnePlayer(_host);
            _host.Run(g =>
            {
                g.players[0].Score = 1200;
                g.EndTheGame();
            });
            _host.Frames(200);
            _host.Run(g =>
            {
                Assert.Equal(GameState.enterHiScore, GravityWarsGame.Status.State);
                g.EnterHiScore("ACE");
                Assert.Equal(GameState.hiScores, GravityWarsGame.Status.State);
                var table = UserData.Read().DifficultyScores(g.DifficultyLevel);
                Assert.Equal(5, table.Count);
                Assert.Equal(new[] { 2500, 2000, 1500, 1200, 1000 }, table.Select(s => s.Score));
                Assert.Equal("ACE", table[3].PlayerName);
                Assert.Equal("ACE", g.userData.PlayerName);
                g.ReturnToMainMenu();
            });

            GameTests.StartOnePlayer(_host);
            _host.Run(g =>
            {
                g.players[0].Score = 10;
                g.EndTheGame();
            });
            _host.Frames(200);
            _host.Run(g =>
            {
                Assert.Equal(GameState.hiScores, GravityWarsGame.Status.State);
                Assert.DoesNotContain(g.userData.Scores, s => s.Score == 10);
            });
        }
    }
}
