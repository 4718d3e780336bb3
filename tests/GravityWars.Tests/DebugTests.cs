/*
 * Drives the duel test and invincible mode through the game: tests crash one team's ships, advance
 * one frame with PlayFrame and check DuelTest's static counters, the log file or the player's
 * health. The asserts on numDuels and ValidDuels expect StartDuelTest to begin them from zero, so
 * each duel test calls it first.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace GravityWars.Tests
{
    /// <summary>The duel test and the debug modes.</summary>
    public class DebugTests : GameTest
    {
        public DebugTests(GameHost host) : base(host)
        {
        }

        [Fact]
        public void ADuelEndsWithOneTeamLeftAndItsResultCounted()
        {
            _host.Run(g =>
            {
                g.StartDuelTest();
                Assert.Equal(DuelTest.NumAliens, g.ships.Count(s => s.Team == Alliance.aliens && s.GetType() == DuelTest.AlienType));
                Assert.Equal(DuelTest.NumETs, g.ships.Count(s => s.Team == Alliance.ETs && s.GetType() == DuelTest.ETType));
                Assert.All(g.ships, s => Assert.True(s.ComputerPlayer));

                // Copied before the frame so TotalAliens can be compared with the alien count that
                // began the duel.
                int aliens = DuelTest.NumAliens;
                foreach (SpaceShip s in g.ships.Where(s => s.Team == Alliance.ETs)) s.Crashed = true;
                // One frame with every ET crashed ends the duel: it counts as valid, the aliens
                // win, and their surviving count goes into TotalAliens.
                g.PlayFrame();
                Assert.Equal(1, DuelTest.numDuels);
                Assert.Equal(1, DuelTest.ValidDuels);
                Assert.Equal(Alliance.aliens, DuelTest.LastVictor);
                Assert.Equal(aliens, DuelTest.TotalAliens);
                Assert.Equal(0, DuelTest.TotalETs);
                // The ship list holds the full line-up again after the frame, so a new duel has
                // begun.
                Assert.Equal(DuelTest.NumAliens + DuelTest.NumETs, g.ships.Count);

                foreach (SpaceShip s in g.ships.Where(s => s.Team == Alliance.aliens)) s.Crashed = true;
                // Crashing the new duel's aliens gives the ETs the win, which flips LastVictor and
                // sets VictorChanged.
                g.PlayFrame();
                Assert.True(DuelTest.VictorChanged);
                Assert.Equal(Alliance.ETs, DuelTest.LastVictor);
            });
        }

        [Fact]
        public void EnoughValidDuelsWriteTheResultToTheLog()
        {
            _host.Run(g =>
            {
                g.StartDuelTest();
                // Deleted first so that StartsWith reads only what these duels write; the path is
                // relative to the working directory.
                File.Delete("log.txt");
                string aliens = DuelTest.AlienType.Name;
                for (int i = 0; i < DuelTest.ValidDuelsPerTest; i++)
                {
                    foreach (SpaceShip s in g.ships.Where(s => s.Team == Alliance.ETs)) s.Crashed = true;
                    g.PlayFrame();
                }
                Assert.StartsWith(aliens + ": ", File.ReadAllText("log.txt"));
                // After ValidDuelsPerTest valid duels, the log begins with the alien type's name
                // and ValidDuels goes back to 0.
                Assert.Equal(0, DuelTest.ValidDuels);
            });
        }

        [Fact]
        public void InvincibleModeKeepsThePlayersHealth()
        {
            // Starts a one-player game on the shared host first so that PlayerShips[0] exists.
            GameTests.StartOnePlayer(_host);
            _host.Run(g =>
            {
                SpaceShip player = g.PlayerShips[0];
                foreach (bool invincible in new[] { true, false })
                {
                    GravityWarsGame.Status.InvincibleMode = invincible;
                    Mine mine = new Mine(g);
                    // A mine at three times its scale, placed on the player, makes
                    // ProcessCollisions register a hit.
                    mine.Scale = 3f;
                    mine.Position = player.Position;
                    g.floaters.Add(mine);
                    // Health is reset to full on each pass, so the check starts from a known
                    // value.
                    player.Health = player.MaxHealth;
                    player.ProcessCollisions();
                    // When invincible, health must stay full; otherwise the hit must lower it.
                    Assert.Equal(invincible, player.Health == player.MaxHealth);
                    // Removed so that the next pass collides only with its own mine.
                    g.floaters.Remove(mine);
                }
            });
        }
    }
}
