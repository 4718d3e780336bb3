/*
 * Models one fragment of a disintegrating object, with its own position, momentum, texture, angle
 * and spin. initParticle sets the fragment's size, its color and a starting motion drawn from the
 * parent's spin, its momentum and an outward push. Move runs from Disintegration.Play on a pool
 * thread; it advances the fragment, adds gravity from the floaters when performance allows and
 * damps the momentum by the parent's multiplier. Draw renders the fragment with the color and fade
 * that the parent supplies.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GravityWars
{
    public class DisintegrationParticle
    {
        private Disintegration source;
        public Vector2 ScreenPos;
        private Vector2 _momentum;
        private float _angle;
        private float _spin;
        public Color Color;
        private Texture2D _image;
        private static float angularSpeedVariation = 0.3f;
        public float Disturbance = 1.0f;
        public float Scale = 0.0625f;
        public float InitialScale = 0.0625f;

        public DisintegrationParticle(ParticleData p, float explosiveForce, bool addObjectMomentum, Disintegration disintegration, bool useRoundParticles, float scale)
        {
            initParticle(p, explosiveForce, addObjectMomentum, disintegration, useRoundParticles, scale);
        }

        public DisintegrationParticle(ParticleData p, float explosiveForce, bool addObjectMomentum, Disintegration disintegration, bool useRoundParticles, float scale, Vector2 disintegrationOrigin, float disintegrationForce, float explosionForceAttenuation)
        {
            initParticle(p, explosiveForce, addObjectMomentum, disintegration, useRoundParticles, scale);

            //disintegrate from a particular point.
            Vector2 d =  p.pos - disintegrationOrigin;
            // Force falls with the square of distance measured in attenuation units: with force 10
            // and attenuation 20, a particle 20 away gets 10 / (1+1)^2 = 2.5.
            float maxdist = d.Length() / explosionForceAttenuation;
            float scaling = (maxdist + 1) * (maxdist + 1);
            float force = disintegrationForce / scaling;
            Vector2 deviation = Vector2.Normalize(d) * force;
            _momentum += deviation;
        }

        private void initParticle(ParticleData p, float explosiveForce, bool addObjectMomentum, Disintegration disintegration, bool useRoundParticles, float scale)
        {
            //vary piece sizes by a scale factor of 0.7 to 1.3
            float scaleVariation = (float)GravityWarsGame.r.Next(70, 130) / 100.0f;
            // scaleVariation is 0.70 to 1.29 because Next excludes 130, and PieceSize 2 at scale 1
            // and variation 1 gives 0.125.
            this.Scale = (float)disintegration.PieceSize * 0.0625f * scale * scaleVariation;
            this.source = disintegration;
            this.Color = p.color;

            ThreadSafeRandom r = GravityWarsGame.r;
            if (useRoundParticles)
            {

                this._image = GravityWarsGame.roundParticleTexture;
            }
            else
            {
                int n = r.Next(9);
                // Picks one of particle textures 0 to 8.
                this._image = GravityWarsGame.particleTexture[n];
            }
            this._angle = Helpers.GetRandomAngle();
            // Spin per frame is -5 to 4 degrees.
            this._spin = MathHelper.ToRadians((float)(r.Next(10) - 5));

            //Model the spinning motion of the original object
            Vector2 baseVector = disintegration.obj.Center - p.pos;
            // The sideways speed grows with the sine of the object's spin and the particle's
            // distance from the object's center, varied by a random factor built from
            // angularSpeedVariation.
            float radialMomentum = (float)Math.Sin(disintegration.obj.Spin) * baseVector.Length() * (1.0f - angularSpeedVariation + Helpers.GetRandomScale() * angularSpeedVariation);
            Vector2 radialMomentumVector = Vector2.Normalize(Helpers.RotateVector(baseVector, (float)Math.PI / 2.0f)) * radialMomentum;

            if (addObjectMomentum)
                _momentum = disintegration.obj.Momentum;
            else
                _momentum = Vector2.Zero;
            _momentum += -radialMomentumVector // reverse spin of original object
                + Helpers.GetRandomVector() * Helpers.GetRandomScale(this.Disturbance) // Add some random variation
                + Vector2.Normalize(baseVector) * Helpers.GetRandomScale(explosiveForce / (scaleVariation * scaleVariation)); //explosive force upon impact: assume smaller pieces are closer to edges

            this.ScreenPos = p.pos;
        }

        public void Move(Disintegration disintegration)
        {
            ScreenPos += _momentum;

            //Using a particle generator to model gravity on each and every one of a large number of particles causes the game to bog down
            //to almost a standstill, especially when there are many pieces on screen. You just can't actually see the effect anyway, since
            //the pieces are so small and rendered so quick. If PerformanceLevel is Lowest, then skip this.
            if (GravityWarsGame.ThisGame.PerformanceLevel != Performance.Lowest && (!GravityWarsGame.gameIsSlow || !GravityWarsGame.economizeIfSlow))
                _momentum += Helpers.GravitationMomentum(GravityWarsGame.ThisGame.floaters, ScreenPos, true);
            // With the default 0.995 multiplier and no gravity added, momentum halves after about
            // 138 frames.
            _momentum = _momentum * source.MomentumFrameMultiplier;
            _angle += _spin;
        }

        public void Draw(SpriteBatch spriteBatch, Color color)
        {
            Vector2 scaling = Vector2.One * Scale / GravityWarsGame.ScreenScale;
            // An origin of (0,0) makes each piece rotate about its texture's corner, and the scale
            // is divided by ScreenScale.
            spriteBatch.Draw(_image, ScreenPos, null, color, _angle, new Vector2(0, 0), scaling, SpriteEffects.None, 1);

        }
}
}
