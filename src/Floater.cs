/*
 * Base for drifting objects that are pulled toward the screen centre, optionally attract one
 * another, and bounce off each other by pixel-level collision. Play moves the object each frame,
 * while ProcessCollisions pushes both bodies apart and plays a bounce sound scaled by impact. Both
 * read the shared game through GravityWarsGame.ThisGame and its floaters list, and Explode hands a
 * slow-starting explosion to the game's list before flagging the object expired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
	public abstract class Floater : SpaceObject
	{
		protected GravityWarsGame _game;
		public static float CenterGravity = 30f;
		public static float GravityStrength = .00013f;
		public static float MaxMomentum = 2f;
		public static float MaxSpin = .06f;
		public static float SpinControlMultiplier = .99f;
		public float Gravity;
		private List<Collision> _collisions = new List<Collision>();
		/// <summary>
		/// Inside this distance from the centre the centre pull is scaled down linearly, which
		/// keeps its strength roughly constant there.
		/// </summary>
		private static int _centerGravityRadius = 1500;		

        public bool ExertsGravity = false;
		
		public Floater(GravityWarsGame game) : base()
		{
			_game = game;
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			base.Draw(spriteBatch);
		}

		public virtual void Explode()
		{
			Explosion explosion = new Explosion(this, .5f,15);
			explosion.SlowStart = true;
			_game.explosions.Add(explosion);
			Expired = true;
		}


        public override void Play()
        {
            Vector2 distance = new Vector2((float)(GravityWarsGame.maxX / 2), (float)(GravityWarsGame.maxY / 2)) - Center;
            // Inverse-square pull; the +0.1 keeps the divisor above zero when the object sits
            // exactly on the centre.
            float gravity = CenterGravity / (distance.LengthSquared() + .1f);
            float distanceFromCenter = distance.Length();
            if (distanceFromCenter < _centerGravityRadius)
            {
                // Worked example: at 750 px, gravity = 30/562500 ≈ 5.33e-5, halved to 2.67e-5, so
                // the pull is 750 × 2.67e-5 ≈ 0.02 per frame; anywhere inside the radius it works
                // out near 30/1500 = 0.02, and outside it falls as 30/d, e.g. 0.01 at 3000 px.
                gravity = gravity * distanceFromCenter / _centerGravityRadius;
            }
            Vector2 gravityVector = distance * gravity;
            Momentum += gravityVector;
            
            if (GravityWarsGame.ThisGame.floatersAffectedByGravity)
            {
                    // Every other floater is passed to the shared gravitation helper so this one
                    // is not attracted to itself.
                    Momentum = Momentum + Helpers.GravitationMomentum(GravityWarsGame.ThisGame.floaters.Where(a => a != this).ToList(), Position, true);
            }
            Angle = Angle + Spin;
            Position = Position + Momentum;
            // Spin above 0.06 rad/frame loses 1% per frame until it falls under the cap; slower
            // spin is untouched.
            if (Math.Abs(Spin) > MaxSpin)
            {
                Spin = Spin*SpinControlMultiplier;
            }
        }

        public virtual void ProcessCollisions()
        {
            _collisions.Clear(); // should hold last frames collision objects

            GravityWarsGame game = GravityWarsGame.ThisGame;
            // Walks the list backwards, and only the six listed floater kinds can be struck, so
            // other floaters are ignored here.
            for (int f = (game.floaters.Count - 1); f >= 0; f--)
            {
                Floater collisionObject = game.floaters[f];
                if (collisionObject != this && ((collisionObject is Asteroid) || (collisionObject is SpaceRock) || (collisionObject is Planetoid) || (collisionObject is Mine) || (collisionObject is Gem) || (collisionObject is Debris)))
                {
                    Vector2 collisionPoint = DetectCollision(collisionObject);
                    if (collisionPoint != GravityWarsGame.InvalidVector2)
                    {
                        // The cheap DetectCollision test only gates this per-pixel pass, whose
                        // overlapping points each give a deflection that is then averaged.
                        List<Vector2> collisionPoints = CollisionEngine.TextureCollisionPoints(CollisionMask, Transform, collisionObject.ImageArray, collisionObject.Transform);
                        List<Deflection> deflections = new List<Deflection>();
                        foreach (Vector2 point in collisionPoints)
                        {
                            Deflection d = CollisionEngine.CalculateDeflection(point, collisionObject, this);
                            if (d != null) deflections.Add(d);
                        }
                        Deflection deflection = CollisionEngine.AverageDeflection(deflections);
                        if (deflection.invalid) continue;
                        // The other body gets both linear and spin change, while this object only
                        // gets the linear part.
                        collisionObject.Momentum += deflection.obj1LinearDeflection;
                        collisionObject.Spin += deflection.obj1SpinChange;
                        Momentum += deflection.obj2LinearDeflection;
                        // A struck object is recorded only once, however many frames the contact
                        // lasts.
                        if (_collisions.Where(a => a.CollisionObject == collisionObject).Count() == 0)
                        {
                            _collisions.Add(new Collision(collisionObject, collisionPoint, deflection.totalObjectMomentum));
						}
                        //PLAY SOUND
                        float volume = 0.2f * (deflection.totalCollisionMomentum.Length() / 3f);
                        if (volume > 1) volume = 1;
                        // Heavier targets give a lower pitch, e.g. mass 45000 gives 0.5, floored
                        // at -1 from mass 180000 up.
                        float pitch = 1 - (collisionObject.Mass / 90000f);
                        if (pitch < -1) pitch = -1;
                        // Dividing by the full width rather than half means on-screen positions
                        // pan only between -0.5 and 0.5.
                        float pan = MathHelper.Clamp((Position.X - (GravityWarsGame.maxX / 2)) / (GravityWarsGame.maxX), -1, 1);
						GravityWarsGame.bounceSound.Play(volume, pitch, pan);
                    }
                    else
                    {
                        for (int c = 0; c < _collisions.Count; c++)
                        {
                            if (_collisions[c].CollisionObject == collisionObject) _collisions.RemoveAt(c);
                        }
                    }

                }
            }
        }


    }
}
