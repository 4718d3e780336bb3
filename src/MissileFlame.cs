/*
 * Spawns one spark at a fixed point on a missile's sprite and animates it for a fixed number of
 * frames. The constructor places the spark by passing a local offset through the missile's origin,
 * rotation, scale and position. It gives the spark the missile's momentum plus a small random
 * kick. Each Play call advances one frame, drifting and slowing the spark, fading its colours and
 * growing it, until the lifetime is reached and Expired is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
    /// <summary>
    /// Creates a fading spark from a missile.  User creates an instance of this class passing in a reference to the missile causing this class to create the scene.
    /// </summary>
    public class MissileFlame
    {
        public Vector2 ScreenPos;

        private float _scale;
        private Vector2 _momentum;
        public bool Expired = false;

        private float _alpha = 20;
        private float _red = 255;
        private float _blue = 255;
        private float _green = 255;

        private static float _sparkSpeed = 0.5f;
        private static int _lifeTime = 40;

        private int _frameCount;

        static float MomentumFrameMultiplier = 0.995f;

        public MissileFlame(Missile missile)
        {
            Vector2 offset = new Vector2(2, 4.5f);

            Matrix mtrx =
                Matrix.CreateTranslation(missile.Origin.X * -1, missile.Origin.Y * -1, 0.0f) *
                Matrix.CreateRotationZ(missile.Angle) *
                Matrix.CreateScale(missile.Scale) *
                Matrix.CreateTranslation(missile.Position.X, missile.Position.Y, 0.0f);

            //Transform the offset from the shipposition to match the ship's rotation and scale
            ScreenPos = Vector2.Transform(offset, mtrx);

            ThreadSafeRandom r = GravityWarsGame.r;

            // The kick points in a random whole-degree direction and has a length of 0 to 0.99
            // times _sparkSpeed, so it adds at most about 0.5 per frame to the missile's own
            // motion.
            _momentum = missile.Momentum + Helpers.AngleToVector(MathHelper.ToRadians(r.Next(360))) * r.Next(100) / 100f * _sparkSpeed;
        }

        public void Play()
        {
            _frameCount++;
            
            // Expiry is tested before the update, so the 40th call only sets Expired and leaves
            // the spark unchanged.
            if (_frameCount == _lifeTime)
            {
                Expired = true;
            }
            else
            {
                // Blue fades fastest and red slowest, so the spark shifts from white towards red
                // as it dims.
                _alpha *= 0.85f;
                _red *= 0.8f;
                _green *= 0.7f;
                _blue *= 0.6f;

                // Scale grows linearly from 0.25; at frame 20 it is 0.25 + 20/40 = 0.75.
                _scale = 0.25f + (float)_frameCount / _lifeTime;
                ScreenPos += _momentum;
                _momentum *= MomentumFrameMultiplier;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            Color col = new Color(_red, _green, _blue, _alpha);
            spriteBatch.Draw(GravityWarsGame.fadeParticleTexture, ScreenPos, null, col, 0f, new Vector2(0, 0), _scale, SpriteEffects.None, 1);
        }
    }
}
