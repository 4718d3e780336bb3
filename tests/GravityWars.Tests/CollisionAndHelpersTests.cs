/*
 * Runs checks inside the host's Run callback with a live game: pixel collision between rock
 * textures and masks built from them, the surface point found for two motionless rocks, and the
 * pan and placement helpers.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace GravityWars.Tests
{
    /// <summary>Pixel collisions and the position and sound helpers.</summary>
    public class CollisionAndHelpersTests : GameTest
    {
        public CollisionAndHelpersTests(GameHost host) : base(host)
        {
        }

        [Fact]
        public void OnlySolidPixelsCollide()
        {
            _host.Run(g =>
            {
                // Two round rocks set corner to corner: their squares overlap, their discs do not.
                Color[,] rock = Helpers.TextureTo2DArray(GravityWarsGame.rockTexture);
                // Offsets are in pixels; a shift of 40 along X alone overlaps the discs, which the
                // last two asserts need in order to report a hit.
                Matrix apart = Matrix.CreateTranslation(65, 65, 0);
                Matrix touching = Matrix.CreateTranslation(40, 0, 0);
                // (-1, -1) is what TexturesCollide returns when no pixels collide, as the asserts
                // below read it.
                Vector2 none = new Vector2(-1, -1);

                // The mask must leave out the top-left pixel, which lies outside the round rock.
                Assert.DoesNotContain(Vector2.Zero, CollisionEngine.MakeSimpleCollisionMask(rock));
                Assert.Equal(none, CollisionEngine.TexturesCollide(rock, Matrix.Identity, rock, apart));
                // A mask can be passed as the first texture; with or without the argument 5 it
                // must agree with the pixel-by-pixel result at both offsets.
                Assert.Equal(none, CollisionEngine.TexturesCollide(CollisionEngine.MakeSimpleCollisionMask(rock, 5), Matrix.Identity, rock, apart));
                Assert.NotEqual(none, CollisionEngine.TexturesCollide(rock, Matrix.Identity, rock, touching));
                Assert.NotEqual(none, CollisionEngine.TexturesCollide(CollisionEngine.MakeSimpleCollisionMask(rock), Matrix.Identity, rock, touching));
            });
        }

        [Fact]
        public void TheNearestSurfacePointOfTwoRocksAtRestIsANumber()
        {
            _host.Run(g =>
            {
                SpaceRock hit = new SpaceRock(g);
                SpaceRock hitting = new SpaceRock(g);
                // Zero momentum on both rocks is the case checked here: neither coordinate of the
                // returned point may be NaN.
                hit.Momentum = hitting.Momentum = Vector2.Zero;
                Vector2 point = CollisionEngine.GetNearestSurfacePoint(hit.Position, hit, hitting);
                Assert.False(float.IsNaN(point.X) || float.IsNaN(point.Y));
            });
        }

        [Fact]
        public void HelpersPanLeftAndPlaceAwayFromShipsThatFillTheScreen()
        {
            _host.Run(g =>
            {
                // x = 0 pans fully left (-1), and a quarter of the native width pans halfway
                // (-0.5).
                Assert.Equal(-1f, Helpers.GetPanValue(0));
                Assert.Equal(-0.5f, Helpers.GetPanValue(GravityWarsGame.NativeScreenSize.X / 4));

                // No spot is 10000 pixels from the ship: the search gives up the distance.
                List<SpaceShip> ships = new List<SpaceShip> { new Fighter(0, g) };
                // Even when no spot is far enough from the ship, the result must keep the 20-pixel
                // margin from every screen edge, as the asserts below require.
                Vector2 p = Helpers.GetRandomPositionAwayFromShips(ships, 10000, 20);
                Assert.InRange(p.X, 20, GravityWarsGame.NativeScreenSize.X - 20);
                Assert.InRange(p.Y, 20, GravityWarsGame.NativeScreenSize.Y - 20);
            });
        }
    }
}
