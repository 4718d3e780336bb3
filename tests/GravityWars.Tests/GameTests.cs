/*
 * Drives the one-player game through the shared GameHost, whose constructor for each test first
 * returns the game to the main menu. Work runs on the game thread through Run, and whole frames
 * are advanced with Frames. StartOnePlayer, which other test classes call too, picks the Cyclops,
 * turns on invincible mode and runs past the count-in. The tests then set the level, lives or the
 * static Status.State directly and step single PlayFrame calls. This checks scoring, levelling up,
 * the trial limit, lives, the boss, powerups and allies.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace GravityWars.Tests
{
    /// <summary>The start, the one-player game of levels and the rules it rests on.</summary>
    public class GameTests : GameTest
    {
        public GameTests(GameHost host) : base(host)
        {
        }

        internal static void Pick(GravityWarsGame g, string item)
        {
            // The match on the item text is exact, and First throws when nothing matches, so a
            // renamed menu item fails the test right here.
            g.CurrentMenu.Items.First(i => i.ItemText == item).DoChoice();
        }

        /// <summary>Starts a one-player game with the Cyclops and plays past the count-in.</summary>
        internal static void StartOnePlayer(GameHost host)
        {
            host.Run(g =>
            {
                Pick(g, "One Player");
                Pick(g, "Cyclops");
                GravityWarsGame.Status.InvincibleMode = true;
            });
            // 181 frames take the game through the count-in; the next test expects the state to be
            // playing after this.
            host.Frames(181);
        }

        static void DestroyEnemies(GravityWarsGame g)
        {
            // ToList copies the enemy list first, so exploding ships cannot change g.ships while
            // it is being walked.
            foreach (SpaceShip s in g.ships.Where(s => s.ComputerPlayer).ToList()) s.Explode(true);
            // One frame lets the game react to the lost ships, which is when the level counts as
            // cleared.
            g.PlayFrame();
        }

        [Fact]
        public void TheGameStartsBehindTheTrialPromptAtTheMainMenu()
        {
            // The host captured these items after the game's first frame. They are null if that
            // frame was not on the main menu, and null fails this comparison.
            Assert.Equal(new[] { "One Player", "Two Players", "Settings", "High Scores", "Help", "Exit" },
                _host.StartMenuItems);
            Assert.Equal(Trial.TrialMaker.RunTypes.Trial, _host.Get(g => g.RunType));
        }

        [Fact]
        public void OnePlayerPutsTheChosenShipTheEnemiesAndTheFloatersInPlay()
        {
            StartOnePlayer(_host);
            _host.Run(g =>
            {
                Assert.Equal(GameState.playing, GravityWarsGame.Status.State);
                Assert.Equal(PlayerMode.onePlayer, GravityWarsGame.Status.Mode);
                SpaceShip player = g.ships.Single(s => !s.ComputerPlayer);
                Assert.IsType<PlayerCyclops>(player);
                Assert.Equal(1, player.PlayerNum);
                // Each pilot's MyShip must point back at the ship it flies.
                Assert.Contains(g.ships, s => s.ComputerPlayer && s.Pilot.MyShip == s);
                int asteroids = g.floaters.Count(f => f is Asteroid);
                // The first entry of Levels gives the bounds for the level a new game starts on.
                Assert.InRange(asteroids, GravityWarsGame.Levels[0].MinNumAsteroids, GravityWarsGame.Levels[0].MaxNumAsteroids);
                Assert.Equal(GravityWarsGame.StartingLives, g.players[0].Lives);
            });
        }

        [Fact]
        public void DestroyingEveryEnemyScoresAndAdvancesTheLevel()
        {
            StartOnePlayer(_host);
            _host.Run(g =>
            {
                DestroyEnemies(g);
                Assert.True(GravityWarsGame.Status.LevelCompleted);
                Assert.Equal(GameState.levelUp, GravityWarsGame.Status.State);
                Assert.True(g.players[0].Score > 0);
                // The check is at least 2 rather than exactly 2, because LevelAchieved lives in
                // user data and earlier tests in the same session may have reached higher.
                Assert.True(g.userData.LevelAchieved >= 2);
            });
            // 200 frames pass the level-up stage, and the next level then begins in its count-in,
            // not in play.
            _host.Frames(200);
            _host.Run(g =>
            {
                Assert.Equal(2, g.level);
                Assert.Equal(GameState.countIn, GravityWarsGame.Status.State);
                Assert.Contains(g.ships, s => s.ComputerPlayer);
                Assert.IsType<PlayerCyclops>(g.PlayerShips[0]);
            });
        }

        [Fact]
        public void ShipsStartWithTheirMissilesAndFiringOneUsesIt()
        {
            StartOnePlayer(_host);
            _host.Run(g =>
            {
                SpaceShip player = g.PlayerShips[0];
                Assert.Equal(3, player.MaxMissiles);
                Assert.Equal(player.MaxMissiles, player.Missiles);
                player.FireMissile();
                Assert.Contains(g.missiles, m => m.Owner == player);
                Assert.Equal(player.MaxMissiles - 1, player.Missiles);
                // Ships built directly show per-type missile counts: a Fighter starts with 2 and a
                // BeamSlinger with none.
                Assert.Equal(2, new Fighter(0, g).Missiles);
                Assert.Equal(0, new BeamSlinger(0, g).Missiles);
            });
        }

        [Fact]
        public void TheTrialStopsAfterLevelThree()
        {
            StartOnePlayer(_host);
            _host.Run(g =>
            {
                // Level three is set up directly and the state is forced to playing, so clearing
                // it can be tested at once.
                g.level = 3;
                g.StartLevel();
                GravityWarsGame.Status.State = GameState.playing;
                DestroyEnemies(g);
                Assert.Equal(GameState.trialLimit, GravityWarsGame.Status.State);
            });
            // 300 more frames must leave the trial limit in place rather than move on to another
            // state.
            _host.Frames(300);
            Assert.Equal(GameState.trialLimit, _host.Get(g => GravityWarsGame.Status.State));
        }

        [Fact]
        public void ADestroyedShipComesBackWhileLivesLastAndTheLastLifeEndsTheGame()
        {
            StartOnePlayer(_host);
            _host.Run(g =>
            {
                g.PlayerShips[0].Explode(true);
                // 100 frames after the explosion, one life has been used and a fresh Cyclops waits
                // in the count-in.
                for (int i = 0; i < 100; i++) g.PlayFrame();
                Assert.Equal(GravityWarsGame.StartingLives - 1, g.players[0].Lives);
                Assert.IsType<PlayerCyclops>(g.PlayerShips[0]);
                Assert.False(g.PlayerShips[0].Crashed);
                Assert.Equal(GameState.countIn, GravityWarsGame.Status.State);

                // With one life left, the next loss ends the game. The banner reads GAME OVER
                // rather than naming a winner as in a duel.
                g.players[0].Lives = 1;
                GravityWarsGame.Status.State = GameState.playing;
                g.PlayerShips[0].Explode(true);
                g.PlayFrame();
                Assert.Equal(GameState.gameOver, GravityWarsGame.Status.State);
                Assert.Equal("GAME OVER", g.BannerText);
            });
        }

        [Fact]
        public void DestroyingTheBossWinsAndALaterEndTheGameEndsItOnce()
        {
            StartOnePlayer(_host);
            _host.Run(g =>
            {
                // Levels.Length is the last level, whose only computer ship is the Boss.
                g.level = GravityWarsGame.Levels.Length;
                g.StartLevel();
                GravityWarsGame.Status.State = GameState.playing;
                Assert.IsType<Boss>(g.ships.Single(s => s.ComputerPlayer));
                DestroyEnemies(g);
                // Winning sets GameWon but leaves the state at playing.
                Assert.True(GravityWarsGame.Status.GameWon);
                Assert.Equal(GameState.playing, GravityWarsGame.Status.State);

                int lives = g.players[0].Lives;
                // No frame runs between the explosion and the check, so after a win the loss ends
                // the game at once and the lives stay unchanged.
                g.PlayerShips[0].Explode(true);
                Assert.Equal(GameState.gameOver, GravityWarsGame.Status.State);
                Assert.Equal(lives, g.players[0].Lives);
                // A second EndTheGame while already at game over must not change the state.
                g.EndTheGame();
                Assert.Equal(GameState.gameOver, GravityWarsGame.Status.State);
            });
            _host.Frames(200);
            _host.Run(g =>
            {
                // Once the game over has passed, EndTheGame must have no effect, which is the once
                // in the test name.
                GameState after = GravityWarsGame.Status.State;
                Assert.NotEqual(GameState.gameOver, after);
                g.EndTheGame();
                Assert.Equal(after, GravityWarsGame.Status.State);
            });
        }

        [Fact]
        public void PowerupsComeEveryFewFramesUpToTheirCaps()
        {
            StartOnePlayer(_host);
            _host.Run(g =>
            {
                LevelParameters p = g.CurrentLevel;
                int frames = p.HealthPowerupFrames;
                // One health powerup every 10 frames gives about five chances in the 50 frames
                // below, so the cap is expected to be reached within them.
                p.HealthPowerupFrames = 10;
                try
                {
                    for (int i = 0; i < 50; i++) g.PlayFrame();
                    int health = g.floaters.Count(f => f is Powerup && ((Powerup)f).PowerType == PowerupType.Health);
                    Assert.Equal(p.MaxHealthPowerups, health);
                }
                finally
                {
                    // The old rate is put back even if the assert fails, so later tests in the
                    // same game see the original spawn rate.
                    p.HealthPowerupFrames = frames;
                }
            });
        }

        [Fact]
        public void TheAllyPowerupBringsAnAlliedComputerShip()
        {
            StartOnePlayer(_host);
            _host.Run(g =>
            {
                Powerup ally = new Powerup(g, PowerupType.Ally);
                // The hit only queues the ally. The next frame brings it in on player 1's team and
                // clears queueAlly.
                ally.Hit(g.PlayerShips[0]);
                g.PlayFrame();
                AlliedCyclops allied = g.ships.OfType<AlliedCyclops>().Single();
                Assert.True(allied.ComputerPlayer);
                Assert.Equal(Alliance.player1, allied.Team);
                Assert.False(g.queueAlly);
            });
        }

        [Fact]
        public void FloatersStillBounceFarOffScreen()
        {
            StartOnePlayer(_host);
            _host.Run(g =>
            {
                // A mine's debris starts in one heap; far off screen its bounces still sound.
                Mine mine = new Mine(g);
                // The explosion puts its debris in floatersQueue. Only the debris is moved into
                // floaters, so nothing else collides.
                mine.Explode();
                g.floaters.Clear();
                g.floaters.AddRange(g.floatersQueue.OfType<Debris>());
                g.floatersQueue.Clear();
                // Each piece is moved three screen widths to the right. The test has no assert and
                // passes as long as ProcessCollisions does not throw there.
                foreach (Floater d in g.floaters) d.Position += new Vector2(3 * GravityWarsGame.maxX, 0);
                foreach (Floater d in g.floaters) d.ProcessCollisions();
            });
        }
    }
}
