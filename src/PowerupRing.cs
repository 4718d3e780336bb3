/*
 * Shows a short expanding, fading ring at a powerup's position, tinted by the powerup's type. Over
 * 20 Play calls the ring grows from scale 0.19 to 1.0 while its alpha drops from 150 to 0, then it
 * expires.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace GravityWars
{
    public class PowerupRing : SpaceObject
    {
        private int _lifeFrames = 20;
        private int _currentFrame = 0;

        public PowerupRing(Powerup powerup)
        {
            Image = GravityWarsGame.powerupRingTexture;
            Scale = 0.19f;
            Position = powerup.Position;
            // A type not listed here leaves Red, Green and Blue unchanged.
            switch (powerup.PowerType)
            {
                case PowerupType.Energy:
                    Red = 100;
                    Blue = 255;
                    Green = 150;
                    break;
                case PowerupType.Health:
                    Red = 30;
                    Blue = 30;
                    Green = 255;
                    break;
                case PowerupType.Gun:
                    Red = 255;
                    Blue = 0;
                    Green = 0;
                    break;
                case PowerupType.Missile:
                    Red = 255;
                    Blue = 0;
                    Green = 180;
                    break;
                case PowerupType.Laser:
                    Red = 255;
                    Blue = 0;
                    Green = 255;
                    break;
                case PowerupType.Life:
                    Red = 255;
                    Blue = 0;
                    Green = 87;
                    break;
                case PowerupType.Shield:
                    Red = 105;
                    Blue = 255;
                    Green = 0;
                    break;
                case PowerupType.Ally:
                    Red = 255;
                    Blue = 255;
                    Green = 255;
                    break;
            }
        }

        public override Texture2D Image
        {
            get { return _image; }
            set
            {
                _image = value;
                // Recomputed whenever the image is set so the ring grows around its centre;
                // integer division drops half a pixel on odd sizes.
                Origin = new Vector2(_image.Width / 2, _image.Height / 2);
            }
        }

        public override void Play()
        {
            _currentFrame++;
            // At frame 10, percentDone is 0.5, giving scale 0.595 and alpha 75; at frame 20 it is
            // 1.0, giving scale 1.0 and alpha 0.
            float percentDone = (float)_currentFrame / _lifeFrames;
            Scale = 0.19f + (percentDone * 0.81f);
            Alpha = (byte)(150.0f - (percentDone * 150.0f));
            // The frame rises by exactly one per call, so the equality test expires the ring on
            // its 20th call.
            if (_currentFrame == _lifeFrames)
                Expired = true;
        }

        #region game list management

        static object locker = new object();

        public static void AddToGameList(PowerupRing p)
        {
            // Serializes additions to the game's powerup ring list.
            lock (locker)
            {
                GravityWarsGame.ThisGame.powerupRings.Add(p);
            }
        }

        #endregion game list management
    }
}
