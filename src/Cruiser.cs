/*
 * Defines a heavy, slow ship type. Its constructor sets the hull image, the weapon and jet mount
 * points, scaled health and energy limits, handling and a missile barrage of eight. Explode either
 * ends a won game or blows the ship up.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GravityWars
{
    public class Cruiser : SpaceShip
    {
        public Cruiser(int player, GravityWarsGame g)
            : base(player, g)
        {
            this.Image = GravityWarsGame.shipTextureP6;
            LaserPosition = new Vector2(46.0f, 46.0f);
            LaserSeparation = 4;
            NumLasers = 2;
            GunPosition.Add(new Vector2(44.0f, 4.0f));
            GunPosition.Add(new Vector2(44.0f, 18.0f));
            GunPosition.Add(new Vector2(44.0f, 65.0f));
            GunPosition.Add(new Vector2(44.0f, 79.0f));
            JetPosition = new Vector2(93.0f, 36.0f);
            JetSeparation = 3.0f;
            NumJets = 4;
            StarSprayerEnabled = true;
            StarSprayerPosition = new Vector2(58, 47);
            // Limits scale with GlobalShipStrength; at 1.0 this gives 4000 health and 1500 energy.
            MaxHealth = (int)(4000 * GravityWarsGame.GlobalShipStrength);
            MaxEnergy = (int)(1500 * GravityWarsGame.GlobalShipStrength);
            MaxMissiles = 3;
            _flamesPerFrame = 25;
            ThrustPerFrame = 0.03f;
            RotationSpeed = 0.02f;
            LaserColor = new Color(150, 255, 20);
            PointsValue = 700;
            MissileBarrageEnabled = true;
            MissileBarrageCount = 8;
        }

        public override void Explode()
        {
            // Nothing happens once the ship has Crashed.
            if (!this.Crashed)
            {
                // When the game is won and a human-controlled ship blows up, the game ends instead
                // of showing an explosion, and Die is not called.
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
