/*
 * Flies a self-propelled missile that thrusts, feels floater gravity, steers toward a chosen ship
 * and explodes on the first thing it hits. The constructor picks a target and launches the sound;
 * each Play then thrusts, applies gravity and drag, steers, spawns and ages flame particles,
 * moves, and tests collisions in that order. Clever steering simulates future paths: it predicts
 * the target's position, finds the highest thrust that reaches it, and repeats until the predicted
 * flight time settles. Once its lifetime runs out the missile coasts without thrust or steering
 * and expires only after leaving the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;


namespace GravityWars
{
	public class Missile : SpaceObject
	{
		/// <summary>
		/// Guards the shared missile list in AddToGameList.
		/// </summary>
		static Object locker = new object();
		private struct bestTrackData
		{
			public float Acceleration;
			public targetTrackData TrackData;
		}
		private struct targetTrackData
		{
			public int framesToHit;
			public bool hitAchieved;
		}
		public SpaceShip Target;
		public SpaceShip Owner;
		public int Damage;
		/// <summary>
		/// Full thrust per frame, and the reference that flame counts are scaled against.
		/// </summary>
		public float Acceleration = 0.19f;
		/// <summary>
		/// Thrust actually applied; clever tracking lowers it to the value that reaches the target.
		/// </summary>
		private float currentAcceleration;
		/// <summary>
		/// Steering can turn the missile by at most 5° per frame.
		/// </summary>
		private float _angleChange = MathHelper.ToRadians(5);
		private float _momentumFrameMultiplier = .995f; // decelerate a little each frame - prevents never ending missiles
		protected SoundEffectInstance _firingSound;
		protected int _flamesPerFrame = 15;
		private List<MissileFlame> _flames = new List<MissileFlame>();
		protected int _lifeTime;
		protected bool _foundTarget = false;
		/// <summary>
		/// Last aim point; clever tracking leaves it unchanged when no simulated path reaches the
		/// target.
		/// </summary>
		private Vector2 _targetCoords = new Vector2();
		protected int _frameCount = 0;
		private bool _outOfFuel = false;

		public Missile(SpaceShip owner)
		{
			Image = GravityWarsGame.missileTexture;
			Owner = owner;
			Momentum = owner.Momentum;
			Scale = .7f;
			Damage = 1000;
			_lifeTime = 500;
			_flamesPerFrame = 15;
			currentAcceleration = Acceleration;
			Vector2 offset = new Vector2(-20, 0);
			Position = Owner.Position;
			Angle = Owner.Angle + MathHelper.Pi;
			// Owner rotation, scale and position place the (-20, 0) offset in world space so the
			// missile spawns at that point of the ship, facing opposite the ship's angle.
			Matrix transformMatrix = Matrix.CreateRotationZ(Owner.Angle) * Matrix.CreateScale(Owner.Scale) *
			                         Matrix.CreateTranslation(Position.X, Position.Y, 0);
			Position = Vector2.Transform(offset, transformMatrix);

			if (GravityWarsGame.Status.Mode == PlayerMode.onePlayer)
			{
				// In one-player mode only live ships on another team count, and the nearest one to
				// the owner is chosen.
				List<SpaceShip> possibleTargets = GravityWarsGame.ThisGame.ships.Where(s => s != Owner && !s.Expired && s.Team != Owner.Team).ToList();
				if (possibleTargets.Count == 0)
				{
					_foundTarget = false;
				}
				else
				{
					Target = possibleTargets.OrderBy((s) => Vector2.Distance(Owner.Position, s.Position)).First();
					_foundTarget = true;
					_targetCoords = Target.Position;
				}
			}
			else
			{
				// Otherwise the first live ship other than the owner is taken, whatever its team.
				List<SpaceShip> possibleTargets = GravityWarsGame.ThisGame.ships.Where(s => s != Owner && !s.Expired).ToList();
				if (possibleTargets.Count > 0)
				{
					Target = possibleTargets[0];
					_foundTarget = true;
					_targetCoords = Target.Position;
				}
			}
			// Comes last because the sound's pan reads the owner's position.
			LaunchSound();
		}

		public override Texture2D Image
		{
			get { return _image; }
			set
			{
				base.Image = value;
				MakeCollisionMask();
			}
		}

		protected virtual void LaunchSound()
		{
			_firingSound = GravityWarsGame.missileSound.CreateInstance();
			_firingSound.Volume = .2f;
			_firingSound.Pan = Helpers.GetPanValue(Owner.Position.X);
			_firingSound.Pitch = 0;
			_firingSound.Play();
		}

		public override void Play()
		{
			_frameCount++;
			if (_frameCount > _lifeTime)
			{
                // Once set this stays true, since the frame counter only grows.
                _outOfFuel = true; // dud missiles that exceeded their lifetime

			}
			if (!_outOfFuel)
			{
                Vector2 accelerationMomentum = (Helpers.AngleToVector(Angle)) * currentAcceleration;
				Momentum += accelerationMomentum;
			}            
			Momentum += Helpers.GravitationMomentum(GravityWarsGame.ThisGame.floaters, Position,true);            
			Momentum *= _momentumFrameMultiplier;
			if (_foundTarget && !_outOfFuel)
			{
				steer();
			}
			int numFlames;
			if (!_outOfFuel)
			{
				// Flames scale with thrust, e.g. with acceleration cut to 0.152 a standard missile
				// emits 15 × 0.8 = 12 per frame.
				numFlames = (int) ((float)_flamesPerFrame*(currentAcceleration/Acceleration));
				for (int i = 0; i < numFlames; i++)
				{
					_flames.Add(new MissileFlame(this));
				}
			}
			// Walking backwards lets expired flames be removed without skipping the next one.
			for (int i = _flames.Count - 1; i >= 0; i--)
			{
				if (_flames[i].Expired) _flames.RemoveAt(i);
				else
				{
					_flames[i].Play();
				}
			}
			Position += Momentum;
			// A missile still under power may leave the screen and return; only a spent one is
			// removed off-screen.
			if (OffScreen() && _outOfFuel) Expired = true;
			processCollisions();
		}

		private void processCollisions()
		{
			for (int i = 0; i < Owner.Game.floaters.Count; i++)
			{
				Floater f = Owner.Game.floaters[i];
				if (!(f is Powerup))
				{
					Vector2 collisionPoint = this.DetectCollision(f);
					if (collisionPoint != GravityWarsGame.InvalidVector2)
					{
						Explode();
						// The missile explodes on any non-powerup floater, and rocks and debris
						// are destroyed with it.
						if (f is SpaceRock || f is Debris)
						{
							f.Explode();
						}
						else if (f is Asteroid && !(this is MiniMissile))
						{
							// don't disintegrate asteroids for minimissiles (too small to make much of an impression)
							f.Disintegrate(collisionPoint, 8f, 100f);
						}
						// Each return ends the check after the first hit, so one frame damages at
						// most one thing.
						return;
					}
				}
			}

			for (int i = 0; i < GravityWarsGame.ThisGame.shields.Count; i++)
			{
				// The owner's own shield never stops its missiles.
				if ((GravityWarsGame.ThisGame.shields[i].Owner != Owner) && GravityWarsGame.ThisGame.shields[i].Active)
				{
					if (Vector2.Distance(Center, GravityWarsGame.ThisGame.shields[i].Position) <= (ImageRadius + Shield.OuterRadius))
					{
						if (CollisionEngine.RadiusCollision(CollisionMask, Transform, GravityWarsGame.ThisGame.shields[i].Position, Shield.InnerRadius, Shield.OuterRadius))
						{
							Explode();
							return;
						}
					}
				}
			}
			for (int i = 0; i < Owner.Game.ships.Count; i++)
			{
				SpaceShip s = Owner.Game.ships[i];
				if ((s.Team != Owner.Team) && (!s.Crashed))
				{
					if (DetectCollision(s) != GravityWarsGame.InvalidVector2)
					{
						// In invincible mode only computer-controlled ships take damage, but the
						// missile still explodes.
						if (!GravityWarsGame.Status.InvincibleMode || s.ComputerPlayer)
						{
							s.Health -= Damage;
						}
						Explode();
						if (s.Health <= 0)
						{
							s.Explode();
						}
						return;
					}
				}
			}
		}

		protected virtual void steer()
		{
			if (Target.Crashed)
			{
				_foundTarget = false;
			}
			else if (!(GravityWarsGame.gameIsSlow && GravityWarsGame.economizeIfSlow))
			{
				trackTargetClever();
			}
			else
			{
				trackTargetSimple();
			}
		}
		protected void trackTargetClever()
		{
			bestTrackData bestTrack = findTrack(0, 0);
			currentAcceleration = bestTrack.Acceleration;
			if (bestTrack.TrackData.hitAchieved)
			{
				// Aims at where the target should be when the missile arrives rather than where it
				// is now.
				_targetCoords = getTargetPosition(bestTrack.TrackData.framesToHit);
			}
			Angle = correctAngle(Position, _targetCoords, Momentum, Angle);
		}

		protected void trackTargetSimple()
		{
			_targetCoords = Target.Position;
			Angle = correctAngle(Position, _targetCoords, Momentum, Angle);
		}

		private bestTrackData findTrack(int iterationCount, int framesCount)
		{
			iterationCount ++;
			Vector2 testTargetPosition = getTargetPosition(framesCount);
			bestTrackData bt = getBestTrack(testTargetPosition);
			// Fixed-point search: e.g. starting at 0 frames the sim says 40, the target predicted
			// 40 frames ahead gives 44, and 44 gives 44 again, so that track is returned; after
			// more than ten rounds the latest one is returned anyway.
			if (bt.TrackData.framesToHit == framesCount || iterationCount > 10) return bt;
			
			return findTrack(iterationCount, bt.TrackData.framesToHit);
		}
		private Vector2 getTargetPosition(int frames)
		{
			Vector2 supposedTargetPosition = Target.Center;
			Vector2 supposedTargetMomentum = Target.Momentum;
			for (int i = 0; i < frames; i++)
			{
				supposedTargetPosition += supposedTargetMomentum;
				// Assumes the target keeps its current thrust state and heading for the whole
				// prediction.
				if (Target.Thrusting)
				{
					supposedTargetMomentum += Target.ThrustPerFrame*Helpers.AngleToVector(Target.Angle + MathHelper.ToRadians(180));
				}
				supposedTargetMomentum *= SpaceShip.AtmosphericFriction;
			}
			// Positions past an edge are mirrored back inside, e.g. x = -30 becomes 30 and maxX +
			// 30 becomes maxX - 30.
			if (supposedTargetPosition.X < 0) supposedTargetPosition.X = Math.Abs(supposedTargetPosition.X); // bounce off screen
			if (supposedTargetPosition.Y < 0) supposedTargetPosition.Y = Math.Abs(supposedTargetPosition.Y); // bounce off screen
			if (supposedTargetPosition.X > GravityWarsGame.maxX) supposedTargetPosition.X = supposedTargetPosition.X - (supposedTargetPosition.X - GravityWarsGame.maxX)*2;
			if (supposedTargetPosition.Y > GravityWarsGame.maxY) supposedTargetPosition.Y = supposedTargetPosition.Y - (supposedTargetPosition.Y - GravityWarsGame.maxY) * 2;
			return supposedTargetPosition;
		}
		private bestTrackData getBestTrack(Vector2 targetPosition)
		{
			float testAcceleration = Acceleration;
			targetTrackData trackData = new targetTrackData();
			for (int i = 0; i < 10; i++)
			{
				trackData = testTrackToTarget(targetPosition, testAcceleration);
				if (trackData.hitAchieved) break;
				// Tries 0.19, 0.152, 0.1216 and so on, keeping the first, and so highest, thrust
				// whose simulated path hits; after ten misses it returns 0.19 × 0.8^10 ≈ 0.020
				// with the last missed trial.
				testAcceleration *= .8f;
			}
			return new bestTrackData {Acceleration = testAcceleration, TrackData = trackData}; // if we don't break, just stick with minimum acceleration
		}
		private targetTrackData testTrackToTarget(Vector2 targetPosition, float testAcceleration)
		{
			targetTrackData trackData = new targetTrackData();
			Vector2 testMomentum = Momentum;
			Vector2 testPosition = Position;
			float testAngle = Angle;
			while (true)
			{
				trackData.framesToHit++;
				// Replays Play's thrust, drag, movement and steering, but without floater gravity.
				testMomentum += Helpers.AngleToVector(testAngle) * testAcceleration;
				testMomentum *= _momentumFrameMultiplier;
				testPosition += testMomentum;
				testAngle = correctAngle(testPosition, targetPosition, testMomentum, testAngle);
				Vector2 distanceFromTarget = (targetPosition - testPosition);
				if (distanceFromTarget.Length() < Target.ImageRadius*.75f) // lemme be honest, this looks more like a hit than < 0
				{
					trackData.hitAchieved = true;
					break;
				}
				// A miss is declared after 251 simulated frames.
				if (trackData.framesToHit > 250)
				{
					// no hit within 250 frames - give up
					break;	
				}
			}
			return trackData;
		}

		private float correctAngle(Vector2 currentPosition, Vector2 targetPosition, Vector2 currentMomentum,
			float currentAngle)
		{
			currentAngle = MathHelper.WrapAngle(currentAngle);
			Vector2 distance = (targetPosition - currentPosition);
			float aimAngle = Helpers.VectorToAngle(distance) ;
			float futureAngle;
			// Signed gap between the heading of travel and the direction to the target; it is not
			// wrapped into -π..π.
			float relationOfMomentumToTarget = Helpers.VectorToAngle(Vector2.Normalize(currentMomentum))-Helpers.VectorToAngle(Vector2.Normalize(distance));
			// When travel points more than 90° away from the target the missile simply faces the
			// target.
			if (Math.Abs(relationOfMomentumToTarget) > MathHelper.PiOver2)
			{
				futureAngle = aimAngle;
			}
			else
			{
				// Otherwise it aims past the target by the drift angle to cancel sideways motion,
				// e.g. target at 0° and travel at 20° give an aim of -20°; from a facing of 10°
				// the turn is clamped to -5°, giving 5°.
				futureAngle = aimAngle - relationOfMomentumToTarget;
			}
			float deltaAngle = MathHelper.WrapAngle(futureAngle - currentAngle);
			float turn = Math.Abs(deltaAngle) > _angleChange ? ((_angleChange * deltaAngle)/Math.Abs(deltaAngle)) : deltaAngle;
			float nextAngle = currentAngle + turn;
			return nextAngle;

		}
		public void Draw(SpriteBatch spriteBatch)
		{
			// Flames are drawn after the body, so they appear on top of it.
			base.Draw(spriteBatch);
			foreach (MissileFlame flame in _flames)
			{
				flame.Draw(spriteBatch);
			}
		}

		public virtual void Explode()
		{
			// Stops the launch sound only if it is still playing.
			if (_firingSound.State == SoundState.Playing)
			{
				_firingSound.Stop();
			}
			Expired = true;
			Explosion explosion = new Explosion(this, 4);
			explosion.Sound = GravityWarsGame.missileHit;
			explosion.Volume = 1;
			explosion.ExplosionForce = 50;
			Owner.Game.explosions.Add(explosion);
			Fireball.AddToGameList(new Fireball(this)
			{
				TotalFrames = 40,
				ParticleLifeTimeRatio = .8f,
				InitialParticles = 50
			});
		}

		public static void AddToGameList(Missile m)
		{
			lock(locker)
			{
               // Missiles may be added from more than one thread, hence the lock around the shared
               // list.
               GravityWarsGame.ThisGame.missiles.Add(m);
			}
		}

    }
}
