/*
 * A particle explosion: each Play call spawns a batch of FireballParticles that shrinks as the
 * effect ages, then steps every particle spawned so far. Particles are kept until the effect
 * expires, when the list is cleared and Expired is set. AddToGameList adds the effect to the
 * game's shared list under a lock.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GravityWars
{
    public class Fireball
    {
        private static object locker = new object();

        public SpaceObject Source;
        public bool Expired = false;
        public SoundEffect Sound = GravityWarsGame.missileHit;

        // Initial greater than 0 adds fuzz at beginning of fireball's life.
        public int InitialParticles = 50;

        // Ratio of particle lifetime to total time of fade.
        public float ParticleLifeTimeRatio = 0.4f;

        // Position scattering increase from center. Larger gives fireball effect.
        public float PositionScattering = 2.0f;
        public float MaxMomentum = 1.5f;
        public int TotalFrames = 50;
        public Gradient Gradient = GravityWarsGame.fireballGradient;
        public float DecayPower = 3f;

        private List<FireballParticle> _particles = new List<FireballParticle>();
        private int _frameCount = 0;

        public Fireball(SpaceObject source)
        {
            Source = source;
        }

        public void Play()
        {
            // With the defaults the effect lasts 50 + 50 × 0.4 = 70 frames, and the last 20 frames
            // spawn nothing new.
            if (_frameCount >= TotalFrames + TotalFrames * ParticleLifeTimeRatio)
            {
                _particles.Clear();
                Expired = true;
            }
            else
            {
                float progress = 1.0f - (float)_frameCount / (float)TotalFrames;

                // The spawn count falls as progress cubed. Frame 0 gives 50 and frame 25 gives
                // 0.125 × 50 = 6. From frame 50 on, progress is at most 0, so the count is 0 or
                // negative and no particles are added.
                int particles = (int)(Math.Pow(progress, DecayPower) * InitialParticles);

                for (int i = 0; i < particles; i++)
                {
                    _particles.Add(new FireballParticle(this));
                }

                foreach (FireballParticle p in _particles)
                {
                    p.Play();
                }

                _frameCount++;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < _particles.Count; i++)
            {
                _particles[i].Draw(spriteBatch);
            }
        }

        public static void AddToGameList(Fireball f)
        {
            lock (locker)
            {
                GravityWarsGame.ThisGame.fireballs.Add(f);
            }
        }

    }
}
