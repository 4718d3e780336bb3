/*
 * Defines a ship type entirely through its constructor. It sets the SpaceShip fields for texture,
 * laser, gun and jet offsets, weapon counts, health, energy, missiles, handling, laser colour and
 * points value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
    public class StealthShip : SpaceShip
    {
        public StealthShip(int player, GravityWarsGame g) : base(player, g)
        {
            Image = GravityWarsGame.shipTextureP9;

            LaserPosition = new Vector2(51, 31);
            LaserSeparation = 26;
            GunPosition.Add(new Vector2(51, 32));
            JetPosition = new Vector2(67, 31);

            NumJets = 1;
            NumLasers = 2;
            // Health and energy scale with GlobalShipStrength and are truncated to int; a strength
            // of 1.5 gives 3450 health and 1500 energy.
            MaxHealth = (int)(2300 * GravityWarsGame.GlobalShipStrength);
            MaxEnergy = (int)(1000 * GravityWarsGame.GlobalShipStrength);
            LaserPower = 0.75f;
            MaxMissiles = 3;

            _flamesPerFrame = 30;
            ThrustPerFrame = 0.2f;
            RotationSpeed = 0.09f;
            LaserColor = new Color(255, 255, 200);
            PointsValue = 150;
        }
    }
}
