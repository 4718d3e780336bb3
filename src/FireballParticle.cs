/*
 * Each particle starts at a random offset inside half the source's image radius, scaled by the
 * fireball's PositionScattering, and takes the source's momentum plus a random push of up to
 * MaxMomentum. Play must run once a frame: it moves the particle, slows it and recolours it along
 * the fireball's gradient until its lifetime runs out and Expired is set. Draw skips expired
 * particles.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
    /// <summary>
    /// One glowing particle of a Fireball: it leaves the fireball's source scattered around its
    /// center, drifts and fades along the fireball's gradient.
    /// </summary>
    public class FireballParticle
    {
        /// <summary>
        /// Momentum is multiplied by this every frame, so after 10 frames a particle keeps about
        /// 0.60 of its starting speed (0.95^10).
        /// </summary>
        private static float MomentumFrameMultiplier = .95f;

        private Fireball _fireball;
        private Color _color;
        private int _frameCount;
        private int _lifeTime;
        private Vector2 _momentum;
        public bool Expired = false;
        public Vector2 ScreenPos;

        public FireballParticle(Fireball fireball)
        {
            _fireball = fireball;
            // The +1 keeps the lifetime at least one frame, so the ratio in Play never divides by
            // zero; for example, 40 total frames with a ratio of 0.5 gives 21 frames.
            _lifeTime = (int)(fireball.TotalFrames * fireball.ParticleLifeTimeRatio) + 1;
            ScreenPos = fireball.Source.Center + Helpers.GetRandomVector() * Helpers.GetRandomScale() *
                        fireball.PositionScattering * fireball.Source.ImageRadius / 2f;
            _momentum = fireball.Source.Momentum + Helpers.GetRandomVector() * Helpers.GetRandomScale() *
                        fireball.MaxMomentum;
            _color = fireball.Gradient.GetColor(0);
        }

        public void Play()
        {
            _frameCount++;
            if (_frameCount >= _lifeTime)
            {
                Expired = true;
            }
            else
            {
                // The gradient position runs from 1/lifeTime up to just under 1; the particle
                // expires before it would reach 1.
                _color = _fireball.Gradient.GetColor((float)_frameCount / (float)_lifeTime);
                ScreenPos += _momentum;
                _momentum *= MomentumFrameMultiplier;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (Expired) return;
            // The origin is the texture's centre, so ScreenPos marks the middle of the particle,
            // drawn at half size.
            spriteBatch.Draw(GravityWarsGame.fadeParticleTexture, ScreenPos, null, _color, 0,
                new Vector2(GravityWarsGame.fadeParticleTexture.Width / 2f, GravityWarsGame.fadeParticleTexture.Height / 2f),
                .5f, SpriteEffects.None, 1);
        }
    }
}
