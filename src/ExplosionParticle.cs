/*
 * Each explosion particle is one dot of an explosion. It gets an outward kick based on its
 * distance from the object's centre, then moves under the floaters' gravity with per-frame
 * damping. Its colour and visibility come from the explosion's shared frame count, its own
 * lifetime and two game gradients.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
    public class ExplosionParticle
    {
        public Vector2 ScreenPos;
        public Vector2 Scale;
        private Explosion _explosion;
        private int _lifeTime;
        private Vector2 _momentum;

        public static float ForceAttenuation = 0.6f;

        public ExplosionParticle(Vector2 startPosition, Explosion explosion, float scale, Vector2 objectMomentum)
        {
            _explosion = explosion;
            // Base size is a sixteenth of a unit per size step, corrected for screen scale.
            Scale = Vector2.One * scale * 0.0625f / GravityWarsGame.ScreenScale;
                
            ThreadSafeRandom r = GravityWarsGame.r;

            // Lifetime is drawn from the top 40% of the explosion's frames. With 150 total frames,
            // that is from 90 upward, below 150.
            _lifeTime = r.Next(
                ( explosion.TotalFrames  - (int)(explosion.LifetimeVariation * explosion.TotalFrames)),
                explosion.TotalFrames);
            
            Vector2 force = startPosition - explosion.obj.Center;
            // Direction is from the object centre to the start point, turned by a small random
            // angle in degrees from Helpers.GetRandomScale(5f) minus 2.5.
            float angle = Helpers.VectorToAngle(force) + MathHelper.ToRadians(Helpers.GetRandomScale(5f) - 2.5f);
            
            force = Helpers.AngleToVector(angle) * force.Length();

            // Magnitude falls off with distance, so the full offset times this tends toward
            // ExplosionForce. With force 30 and distance 10, 30 / (10 + 1.667) is about 2.57,
            // giving a kick of about 25.7 before random scaling.
            float forceMagnitude = 
                explosion.ExplosionForce / (force.Length() + 1f/ForceAttenuation);

            forceMagnitude *= Helpers.GetRandomScale();
            
            // Dividing by scale makes bigger particles slower, and adding the object's momentum
            // carries the cloud along.
            _momentum = force * forceMagnitude / scale + objectMomentum;
            ScreenPos = startPosition;
        }

        public void Draw(SpriteBatch spriteBatch, int frameCount)
        {
            if (frameCount > _lifeTime) return;
            

           
            Color c;

            // During the start phase colour comes from the pre-explosion gradient, and afterwards
            // it runs along the bullet gradient over this particle's lifetime.
            if (frameCount < _explosion.StartLength)  
                c = GravityWarsGame.preExplodeGradient.GetColor((float)frameCount / (float)_explosion.StartLength);
            else
            {

                c = GravityWarsGame.bulletGradient.GetColor((float)frameCount / (float)_lifeTime);
           }
            
            spriteBatch.Draw(GravityWarsGame.roundParticleTexture,
                                ScreenPos,
                                null,
                                c,
                                0.0f,
                                new Vector2(0f,0f), 
                                Scale,
                                SpriteEffects.None,
                                1f);
                        
        }

        public void Move(Explosion explosion)
        {
            
            ScreenPos += _momentum;
            
            // Gravity from floaters is skipped when the game is slow and economizing, or when
            // performance is set to Lowest.
            if(!GravityWarsGame.gameIsSlow || !GravityWarsGame.economizeIfSlow)
                if(GravityWarsGame.ThisGame.PerformanceLevel != Performance.Lowest)
                    _momentum += Helpers.GravitationMomentum(GravityWarsGame.ThisGame.floaters, ScreenPos, true);

            // Momentum is multiplied by this every frame (0.96 by default), so particles slow down
            // even without gravity.
            _momentum *= explosion.MomentumFrameMultiplier;
        }

    }
}
