/*
 * Explosion turns a space object's image into a cloud of particles and runs their lifetime. The
 * constructor samples the image's screen points and adds particles from the density. Play counts
 * frames, runs an optional slow start, plays the sound once, moves the particles and expires them
 * all at TotalFrames. Draw passes the shared frame count to each particle, which uses it for
 * colour and lifetime.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
    public class Explosion : IPlayable
    {
        private SpaceObject explodingObj;
        private bool _slowStart = false;
        /// <summary>
        /// True until the sound has played and any slow start has finished.
        /// </summary>
        private bool _starting = true;
        public bool Expired = false;
        public SpaceObject obj;
        public float ExplosionForce = 30f;
        private int frameCount = 0;

        protected static float defaultExplosionForce = 30f;

        private List<ExplosionParticle> particles = new List<ExplosionParticle>();
        public int StartLength = 10;
        /// <summary>
        /// Frame at which the whole explosion expires. Each particle's own lifetime is drawn below
        /// this value.
        /// </summary>
        public int TotalFrames = 150;
        private static object locker = new object();

        public float LifetimeVariation = 0.4f;
        public float MomentumFrameMultiplier = 0.96f;

        public SoundEffect Sound = GravityWarsGame.shipExplodeSound;

        /// <summary>
        /// Switching slow start off zeroes StartLength, but switching it back on does not restore
        /// the old value.
        /// </summary>
        public bool SlowStart
        {
            get { return this._slowStart; }
            set { this._slowStart = value;
                  if (!this._slowStart)
                      this.StartLength = 0;

            }
        }
        
        public float Volume = 1f;

        public Explosion(SpaceObject spaceObject, float density, float force)
        {
            this.obj = spaceObject;
            this.ExplosionForce = force;
            // Whole part of density is a guaranteed number of particles per point, and the
            // fraction is the chance of one more. For example, density 1.5 gives one particle plus
            // a 50% chance of a second.
            int minLayers = (int)density;
            float lastLayerProbability = density - minLayers;

            ThreadSafeRandom r = GravityWarsGame.r;
            
            List<Vector2> points = Helpers.ScreenPoints(obj.ImageArray, obj.Transform, GravityWarsGame.ScreenScale);
            foreach (Vector2 p in points)
            {
                for (int i = 0; i < minLayers; i++)
                {
                    addExplosionParticle(spaceObject, p);
                }
                // Compares against the fraction scaled to 0..1000, so 0.5 passes when r.Next(1000)
                // is below 500.
                if (r.Next(1000) < lastLayerProbability * 1000f)
                {
                    addExplosionParticle(spaceObject, p);
                }
            }
        }

        public Explosion(SpaceObject so, float density)
            : this(so, density, defaultExplosionForce)
        {
        }

        public Explosion(SpaceObject spaceObject)
            : this(spaceObject, 1f, defaultExplosionForce)
        {
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // During a slow start the intact object copy is still drawn on top of the growing
            // particle cloud.
            if (_slowStart && _starting)
            {
                explodingObj.Draw(spriteBatch);
            }
            for (int i = 0; i < particles.Count; i++)
            {
                ExplosionParticle p = particles[i];
                p.Draw(spriteBatch,frameCount);

            }
        }

        public void Play()
        {
            frameCount++;
            // When the game runs slow and economy is enabled, frames count double, so the
            // explosion ends in about half the real frames.
            if (GravityWarsGame.gameIsSlow && GravityWarsGame.economizeIfSlow)
            {
                frameCount++;
            }

            if (_starting && _slowStart)
            {
                // playStart returns true while the start is still running. Particles are neither
                // moved nor expired until it finishes.
                if (playStart()) return;
            }
            else
            {
                if (_starting)
                {
                    initExplosion();
                    _starting = false;
                }
            }
                
            // Expires every particle at once, whatever lifetime each one has left.
            if (frameCount >= TotalFrames)
            {
                particles.Clear();
                Expired = true;
                return;
            }

            for (int i = 0; i < particles.Count; i++)
            {
                ExplosionParticle p = particles[i];
                p.Move(this);
            }
        }

        private void addExplosionParticle(SpaceObject spaceObject, Vector2 pos)
        {
            ThreadSafeRandom r = GravityWarsGame.r;
            // Jitters each point by up to half a unit on each axis around the sampled pixel.
            float posX = (Helpers.GetRandomScale() - 0.5f);
            float posY = (Helpers.GetRandomScale() - 0.5f);
            Vector2 pos2 = pos + new Vector2(posX, posY);
            float size = 1f;
            // Size is 1 by default and 2 with a 1 in 8 chance. An independent 1 in 32 roll can
            // raise it to 3, overriding size 2.
            if (r.Next(8) == 1)
            {
                size = 2f;
            }
            if (r.Next(32) == 1)
            {
                size = 3f;
            }
            ExplosionParticle p =
                    new ExplosionParticle(pos2, this, size, spaceObject.Momentum);
            particles.Add(p);
        }

        /// <summary>
        /// Adds to the game's explosion list under a lock shared by all explosions.
        /// </summary>
        private static void AddToGameList(Explosion e)
        {
            lock(locker)
            {
                GravityWarsGame.ThisGame.explosions.Add(e);
            }
        }

        private void initExplosion()
        {
            // Pan follows the object's horizontal screen position.
            this.Sound.Play(Volume, 0f, Helpers.GetPanValue(obj.Position.X));
        }

        /// <summary>
        /// returns true if start not finished.
        /// </summary>
        private bool playStart()
        {
            // Built on the first start frame as a snapshot of the object's image, pose and scale.
            if (explodingObj == null)
            {
                explodingObj = new SpaceObject();
                explodingObj.Image = obj.Image;
                explodingObj.Position = obj.Position;
                explodingObj.Origin = obj.Origin;
                explodingObj.Angle = obj.Angle;
                explodingObj.Scale = obj.Scale;
            }
            if (frameCount >= StartLength)
            {
                initExplosion();
                _starting = false;
                return false;
            }
            // Object copy and particles drift with the object's momentum, so the whole cloud keeps
            // moving with the object until it bursts.
            explodingObj.Position += obj.Momentum;
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].ScreenPos += obj.Momentum;
            }
            return true;
        }

    }
}
