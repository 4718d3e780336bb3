using Microsoft.Xna.Framework;
using Xunit;

namespace GravityWars.Tests
{
    /// <summary>The computer pilot.</summary>
    public class PilotTests : GameTest
    {
        public PilotTests(GameHost host) : base(host)
        {
        }

        [Fact]
        public void AComputerShipFacingItsTargetOnItsRightFiresItsGun()
        {
            GameTests.StartOnePlayer(_host);
            _host.Run(g =>
            {
                // Facing right, a ship's angle is PI, where angles wrap round to -PI. Each new pilot
                // draws its own aim error, and about half of them aim past PI.
                SpaceShip player = g.PlayerShips[0];
                player.Momentum = Vector2.Zero;
                g.floaters.Clear();
                for (int i = 0; i < 12; i++)
                {
                    Fighter ship = new Fighter(0, g);
                    ship.Position = player.Position - new Vector2(300, 0);
                    ship.Angle = MathHelper.Pi;
                    ship.Pilot.Target = player;
                    for (int frame = 0; frame < 30; frame++) ship.Control();
                    Assert.Contains(g.bullets, b => b.Owner == ship);
                }
            });
        }
    }
}
