/*
 * Sets up a two-gun, twin-jet ship type whose health and energy scale with the global ship
 * strength.
 */
using Microsoft.Xna.Framework;
namespace GravityWars
{
    public class Fighter : SpaceShip
    {
        public Fighter(int player, GravityWarsGame g)
            : base(player, g)
        {
            Image = GravityWarsGame.shipTextureP3;
            // The gun offsets are in texture pixels, at y 8 and y 36, on either side of the
            // laser's y of 22.
            GunPosition.Add(new Vector2(19, 8));
            GunPosition.Add(new Vector2(19, 36));
            LaserPosition = new Vector2(0, 22);
            JetPosition = new Vector2(59, 5);
            JetSeparation = 32;
            NumJets = 2;
            // At strength 1.0 this gives 1300. The int cast truncates fractions, so at 0.75 it
            // gives 975.
            MaxHealth = (int)(1300 * GravityWarsGame.GlobalShipStrength);
            MaxEnergy = (int)(1000 * GravityWarsGame.GlobalShipStrength);
            MaxMissiles = 2;
            _flamesPerFrame = 10;
            ThrustPerFrame = 0.15f;
            RotationSpeed = 0.04f;
            LaserColor = new Color(36, 255, 0);
            PointsValue = 150;
        }
    }
}
