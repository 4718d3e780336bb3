/*
 * Checks weapon and object rules by building scenes by hand on the shared game. A Star Viper game
 * is cut down to the viper and one enemy. Then a boss level gets a lone boss turret. Finally
 * asteroids are built directly and their gravity and radius are compared with their image.
 * Positions, momentum and health are set directly, so each result can be read after a few Play
 * calls.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace GravityWars.Tests
{
    /// <summary>The rules of the ships' weapons and of the space objects.</summary>
    public class ShipsAndObjectsTests : GameTest
    {
        public ShipsAndObjectsTests(GameHost host) : base(host)
        {
        }

        [Fact]
        public void TurretsDoTheirOwnDamageAndFireAcrossTheAngleSeam()
        {
            _host.Run(g =>
            {
                GameTests.Pick(g, "One Player");
                GameTests.Pick(g, "Star Viper");
            });
            _host.Frames(181);
            _host.Run(g =>
            {
                // The viper's turret aims its two beams at the only enemy and each hits it for 12 a frame.
                SpaceShip viper = g.PlayerShips[0];
                SpaceShip enemy = g.ships.First(s => s.ComputerPlayer);
                g.floaters.Clear();
                // Every other ship is marked expired and then removed, so the turret has only the
                // enemy to aim at.
                foreach (SpaceShip s in g.ships.Where(s => s != viper && s != enemy)) s.Expired = true;
                g.ships.RemoveAll(s => s.Expired);
                viper.Momentum = enemy.Momentum = Vector2.Zero;
                viper.Position = GravityWarsGame.ScreenCenter - new Vector2(300, 0);
                enemy.Position = GravityWarsGame.ScreenCenter + new Vector2(300, 0);
                enemy.MaxHealth = 100000;
                int damage = 0;
                // The loop stops at the first frame that does damage, so two beams at 12 each give
                // 24.
                for (int i = 0; i < 300 && damage == 0; i++)
                {
                    viper.Play();
                    damage = enemy.MaxHealth - enemy.Health;
                }
                Assert.Equal(2 * 12, damage);

                // A boss turret aiming across the angle seam at +-PI fires at every reload.
                g.level = GravityWarsGame.Levels.Length;
                // The last level puts a Boss in play, which the turret below is built for.
                g.StartLevel();
                g.floaters.Clear();
                SpaceShip player = g.PlayerShips[0];
                player.Momentum = Vector2.Zero;
                player.Position = GravityWarsGame.ScreenCenter;
                BossTurret turret = new BossTurret(-1, g, g.ships.OfType<Boss>().Single());
                // The turret sits 300 to the left of the player, so its target lies straight to
                // the right, where angles wrap between PI and -PI.
                turret.Position = player.Position - new Vector2(300, 0);
                g.lasers.Clear();
                for (int i = 0; i < 200; i++) turret.Play();
                // At least 10 fireballs in 200 plays means the turret keeps firing at a reload of
                // about 20 frames or less.
                Assert.True(g.lasers.Count(l => l is BossFireball && l.Owner == turret) >= 10);
            });
        }

        [Fact]
        public void AsteroidsTakeTheTextureGravityAndRadiusOfTheirSize()
        {
            _host.Run(g =>
            {
                // Twenty random asteroids make it very likely that at least one has a small
                // texture.
                Asteroid[] asteroids = Enumerable.Range(0, 20).Select(i => new Asteroid(g)).ToArray();
                Assert.Contains(asteroids, a => g.smallAsteroidTexture.Contains(a.Image));
                foreach (Asteroid a in asteroids)
                {
                    // Gravity grows with the square of the scale, so doubling the scale quadruples
                    // the gravity for the same pixel count; it is checked to 4 decimal places.
                    Assert.Equal(Floater.GravityStrength * a.PixelCount * a.Scale * a.Scale, a.Gravity, 4);
                }

                Asteroid big = new Asteroid(g, 2f, 1);
                float diagonal = (float)Math.Sqrt(big.Image.Width * big.Image.Width + big.Image.Height * big.Image.Height);
                // ImageRadius equals the full diagonal of the image in pixels, so a 30 by 40 image
                // would give 50; it is checked to 3 decimal places.
                Assert.Equal(diagonal, big.ImageRadius, 3);
            });
        }
    }
}
