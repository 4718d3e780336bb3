/*
 * Defines a mid-weight ship type with a single gun, two lasers, four jets, scaled limits and
 * quicker handling than the Cruiser. On Explode it either ends a won game or explodes and dies.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GravityWars
{
    public class SpaceHopper : SpaceShip
    {
        public SpaceHopper(int player, GravityWarsGame g)
            : base(player, g)
        {
            this.Image = GravityWarsGame.shipTextureP4;
            LaserPosition = new Vector2(14.0f, 21.0f);
            LaserSeparation = 45;
            GunPosition.Add(new Vector2(0.0f, 44.0f));
            JetPosition = new Vector2(84.0f, 39.0f);
            JetSeparation = 4.0f;
            NumJets = 4;
            NumLasers = 2;
            StarSprayerEnabled = true;
            StarSprayerPosition = new Vector2(18, 44);
            // At GlobalShipStrength 1.0 this yields 2400 health and 1000 energy.
            MaxHealth = (int)(2400 * GravityWarsGame.GlobalShipStrength);
            MaxEnergy = (int)(1000 * GravityWarsGame.GlobalShipStrength);
            MaxMissiles = 3;
            _flamesPerFrame = 20;
            ThrustPerFrame = 0.07f;
            RotationSpeed = 0.04f;
            LaserColor = new Color(255, 150, 20);
            PointsValue = 250;
        }

        public override void Explode()
        {
            if (!this.Crashed)
            {
                // For a human ship in a won game, the game ends rather than the ship exploding,
                // and Die is not called.
                if (GravityWarsGame.Status.GameWon && !ComputerPlayer)
                {
                    Game.EndTheGame();
                }
                else
                {
                    Explosion ex = new Explosion(this, 0.6f);
                    ex.SlowStart = true;
                    this.Game.explosions.Add(ex);
                    this.Die();
                }
            }
        }
    }
}
