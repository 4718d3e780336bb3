/*
 * Builds a computer-piloted drone: both constructors call Init, which sets weak, slow stats, picks
 * a random spawn point and attaches a Pilot.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
    public class Drone : SpaceShip
    {
        public Drone(int player, GravityWarsGame g)
            : base(player, g)
        {
            Init(player, false);
        }

        public Drone(int player, GravityWarsGame g, bool makeRoomForPlanetoid)
            : base(player, g)
        {
            Init(player, makeRoomForPlanetoid);
        }

        private void Init(int player, bool makeRoomForPlanetoid)
        {
            Image = GravityWarsGame.shipTextureP5;
            LaserPosition = new Vector2(0f, 6f);
            LaserSeparation = 19;
            JetPosition = new Vector2(23f, 10f);
            JetSeparation = 11f;
            LaserPower = 0.5f;
            NumJets = 2;
            NumLasers = 2;
            MaxHealth = (int)(500 * GravityWarsGame.GlobalShipStrength);
            MaxEnergy = (int)(1000 * GravityWarsGame.GlobalShipStrength);
            _flamesPerFrame = 15;
            ThrustPerFrame = .04f;
            RotationSpeed = 0.03f;
            // Doubles whatever reload time the base constructor set, which relies on Init running
            // after base.
            LaserReloadFrames *= 2;
            LaserColor = new Color(255, 255, 20);
            PointsValue = 20;
            if (makeRoomForPlanetoid)
            {
                // Retries until the point is at least 1010 plus the drone's radius from the screen
                // center, keeping that region clear.
                do
                {
                    // The helper drops the 250 gap to 0 after 200 failed tries, so each call
                    // returns a point inside the screen, inset by the radius.
                    Position = Helpers.GetRandomPositionAwayFromShips(GravityWarsGame.ThisGame.ships, 250f, ImageRadius);
                }
                while (Vector2.Distance(Position, GravityWarsGame.ScreenCenter) < 1010f + ImageRadius);
            }
            else
            {
                Position = Helpers.GetRandomPositionAwayFromShips(GravityWarsGame.ThisGame.ships, 250f, ImageRadius);                
            }
            // Set up after all stats and Position have been assigned.
            Pilot = new Pilot(this, 0);
            ComputerPlayer = true;
        }
    }
}
