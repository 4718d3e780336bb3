/*
 * A twin-jet ship type with fixed health and energy, faster turning and thrust than Fighter, and a
 * purple laser.
 */
using Microsoft.Xna.Framework;

namespace GravityWars
{
    public class Scout : SpaceShip
    {
        public Scout(int player, GravityWarsGame g)
            : base(player, g)
        {
            Image = GravityWarsGame.shipTextureP2;

            JetPosition = new Vector2(59, 25);
            JetSeparation = 11;
            NumJets = 2;

            LaserPosition = new Vector2(0, 30);

            // These values are fixed at 1000 and are not scaled by GlobalShipStrength. Health and
            // Energy then start full.
            MaxHealth = 1000;
            MaxEnergy = 1000;
            Health = MaxHealth;
            Energy = MaxEnergy;
            MaxMissiles = 2;

            RotationSpeed = 0.065f;
            ThrustPerFrame = 0.2f;

            _flamesPerFrame = 15;

            LaserColor = Color.Purple;
            PointsValue = 100;
        }
        
    }
   
}
