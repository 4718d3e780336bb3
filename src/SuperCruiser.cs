using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace GravityWars
{
    /// <summary>
    /// Plain holder for an image, its origin and a frame count, with no behaviour of its own.
    /// </summary>
    public class AnimationElement
    {
        public Texture2D Image;
        public Vector2 Origin;
        public int FrameCount;              
    }
    /// <summary>
    /// Sets up a large, slow, heavily armed ship whose explosion either ends the game or triggers a
    /// slow-start blast.
    /// </summary>
    public class SuperCruiser : SpaceShip
    {
        public SuperCruiser(int player, GravityWarsGame g) : base(player, g)
        {
            Image = GravityWarsGame.shipTextureP10;
            LaserPosition = new Vector2(59, 52);
            LaserSeparation = 6;
            NumLasers = 2;
            GunPosition.Add(new Vector2(55, 6));
            GunPosition.Add(new Vector2(55, 23));
            GunPosition.Add(new Vector2(55, 86));
            GunPosition.Add(new Vector2(55, 103));
            JetPosition = new Vector2(116, 49);
            JetSeparation = 5;
            NumJets = 4;
            // Health and energy scale with the global ship strength, e.g. a strength of 1 gives
            // 7500 and 5000.
            MaxHealth = (int)(7500 * GravityWarsGame.GlobalShipStrength);
            MaxEnergy = (int)(5000 * GravityWarsGame.GlobalShipStrength);
            _flamesPerFrame = 25;
            // Low thrust and turn rate next to the other ships defined here, e.g. 0.05 against the
            // StarViper's 0.19.
            ThrustPerFrame = .05f;
            RotationSpeed = .02f;
            LaserColor = new Color(0,156,255);
            LaserReloadFrames = 8;
            GunReloadFrames = 10;
            PointsValue = 1000;
            MissileBarrageEnabled = true;
            MissileBarrageCount = 8;
        }

        public override void Explode()
        {
            // A ship that has already crashed is ignored, so repeated calls do nothing.
            if (!Crashed)
            {
                // When the game is already won and this is a human-controlled ship, the game ends
                // instead of the ship blowing up.
                if (GravityWarsGame.Status.GameWon && !ComputerPlayer)
                {
                    Game.EndTheGame();
                }
                else
                {
                    Explosion explosion = new Explosion(this, .5f);
                    explosion.SlowStart = true;
                    Game.explosions.Add(explosion);
                    // Die follows the explosion being queued, so the blast is registered before
                    // the ship is taken out.
                    Die();
                }
            }
        }
    }

}
