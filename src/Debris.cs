/*
 * Debris is a floating fragment that starts with a random spin. Setting its image recomputes the
 * collision mask, the moment of inertia and the gravity. When it blows up, it queues a small,
 * immediate explosion and marks itself expired. New debris is put into the game's floater queue
 * under a lock.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.DirectX.DirectInput;

namespace GravityWars
{
    public class Debris : Floater
    {
        public Debris(GravityWarsGame game)
            : base(game)
        {
            // Spin is a random fraction from 0 to 0.99 of MaxSpin, in steps of 0.01.
            this.Spin = GravityWarsGame.r.Next(100) / 100f * MaxSpin;
        }

        public override Texture2D Image
        {
            set
            {
                base.Image = value;

                // The mask, inertia and gravity are rebuilt here, so a new image always brings
                // matching physics values.
                _collisionMask = CollisionEngine.MakeSimpleCollisionMask(_imageArray, 0);

                _momentOfInertia = Helpers.GetMomentOfInertia(_imageArray, this.Origin);

                Gravity = Mass * GravityStrength;
            }

            get { return _image; }

        }

        public override void Play()
        {
            base.Play();
        }

        public override void Explode()
        {
            // Half density gives each image point a 50% chance of one particle, with force 15.
            // Turning SlowStart off also zeroes StartLength, so the particles skip the
            // pre-explosion colours.
            Explosion e = new Explosion(this, 0.5f, 15f);
            e.SlowStart = false;

            
            e.Sound = GravityWarsGame.bulletHitSound;
            _game.explosions.Add(e);
            Expired = true;
        }

        private static object locker = new object();
        /// <summary>
        /// Locks because several threads may queue debris at the same time.
        /// </summary>
        public static void AddToGameList(Debris d)
        {
            lock (locker)
            {
                GravityWarsGame.ThisGame.floatersQueue.Add(d);
            }
        }
    }
}
