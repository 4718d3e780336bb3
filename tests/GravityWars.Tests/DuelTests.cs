/*
 * Checks the two-player game. Picking the mode and two ships gives two human ships, numbered 1 and
 * 2. When player 1 loses its last life, the game ends and player 2 is named the winner. Two
 * hundred frames later the game is back at the main menu.
 */
using System.Linq;
using Xunit;

namespace GravityWars.Tests
{
    /// <summary>Two players on one keyboard.</summary>
    public class DuelTests : GameTest
    {
        public DuelTests(GameHost host) : base(host)
        {
        }

        [Fact]
        public void ADuelHasTwoHumanShipsAndTheOneLeftWithLivesWins()
        {
            _host.Run(g =>
            {
                GameTests.Pick(g, "Two Players");
                GameTests.Pick(g, "Cyclops");
                GameTests.Pick(g, "Scorpion");
                Assert.Equal(PlayerMode.twoPlayer, GravityWarsGame.Status.Mode);
                Assert.Equal(2, g.ships.Count);
                Assert.All(g.ships, s => Assert.False(s.ComputerPlayer));
                Assert.IsType<PlayerCyclops>(g.ships.Single(s => s.PlayerNum == 1));
                Assert.IsType<Scorpion>(g.ships.Single(s => s.PlayerNum == 2));

                // Status is reached through the type, so it is shared game-wide. The state is
                // forced to playing here rather than run through the count-in.
                GravityWarsGame.Status.State = GameState.playing;
                // With one life left, this explosion is the last one, so a single frame must be
                // enough to reach game over.
                g.players[0].Lives = 1;
                g.PlayerShips[0].Explode(true);
                g.PlayFrame();
                Assert.Equal(GameState.gameOver, GravityWarsGame.Status.State);
                Assert.Equal("PLAYER 2 WINS", g.BannerText);
            });
            // The winner banner has to give way to the main menu within these 200 frames.
            _host.Frames(200);
            _host.Run(g =>
            {
                Assert.Same(g.MainMenu, g.CurrentMenu);
            });
        }
    }
}
