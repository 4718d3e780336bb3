/*
 * A small ship type with its laser disabled. Whenever its gun has reloaded, it fires a pair of
 * FuzzBullets, one from each gun pod.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GravityWars
{
    public class Guppy : SpaceShip
    {
        public Guppy(int player, GravityWarsGame g) : base(player, g)
        {
            Image = GravityWarsGame.shipTextureP8;

            // Two gun pods. Coordinates are relative to center of ship
            GunPosition.Add(new Vector2(19, 8));   // lower/right
            GunPosition.Add(new Vector2(19, 43));  // upper/left
            LasersEnabled = false;

            // Position of the jet exhaust relative to the center of the ship
            JetPosition = new Vector2(59, 23);

            GunPower = 0.3f;
            NumJets = 1;
            // Health and energy scale with GlobalShipStrength; at a strength of 1 they are 350 and
            // 1000.
            MaxHealth = (int)(350 * GravityWarsGame.GlobalShipStrength);
            MaxEnergy = (int)(1000 * GravityWarsGame.GlobalShipStrength);
            _flamesPerFrame = 10;
            ThrustPerFrame = 0.15f;
            RotationSpeed = 0.05f;
            PointsValue = 30;
        }

        // The standard fireball gun.
        public override bool FireGun()
        {
            bool fired = false;

            if (_gunReloadCountDown == 0)
            {
                fired = true;
                // One bullet for each entry in GunPosition, passing that pod's index.
                for (int i = 0; i < GunPosition.Count; i++)
                {
                    Bullet.AddToGameList(new FuzzBullet(this, i));
                }
                _gunReloadCountDown = GunReloadFrames;
                // The sound plays once per volley, not once per bullet.
                GravityWarsGame.gunSound.Play(0.15f, 0, Helpers.GetPanValue(Position.X));
            }

            return fired;
        }
    }
}
