/*
 * Steers and fires for one computer-controlled ship. Each frame ControlShip picks or keeps a
 * target and refreshes the line to it. It then checks whether an asteroid or planetoid blocks that
 * line and whether a neutron star is close. From these checks it chooses one of three modes: flee,
 * retreat to cover, or aim and fire. When the line is blocked it instead finds a clear firing
 * spot. The static helpers do the physics behind these choices: bullet and laser lead, forward
 * simulation with friction, and line-of-sight tests. ControlShip decides steering by writing
 * MyShip.Angle directly. It decides thrust by setting a min/max speed band that doThrust reads at
 * the very end of the frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
namespace GravityWars
{
	public class Pilot
	{
		/// <summary>
		/// How frequently to recalculate the optimal positions
		/// </summary>
		int _framesBetweenChecks = 10;
		

		int _level;

		/// <summary>
		/// The error in the angle the computer seeks for its guns
		/// </summary>
		float _aimError;
		/// <summary>
		/// the maximum error the computer can have when aiming a gun
		/// </summary>
		float _maxAimError = 0;
		/// <summary>
		/// The range guns can shoot
		/// </summary>
		int _gunRange = 200;
		/// <summary>
		/// The position the ship runs to for safety
		/// </summary>
		Vector2 _clearPosition = GravityWarsGame.InvalidVector2;

		/// <summary>
		/// the position that offers some protection from guns but still has good shooting lines
		/// </summary>
		Vector2 _safePosition = GravityWarsGame.InvalidVector2;

		/// <summary>
		/// the angle the target takes in the field of view
		/// </summary>
		float _targetArc = MathHelper.ToRadians(5);

		/// <summary>
		/// The target of this ship;
		/// </summary>
		public SpaceShip Target;

		/// <summary>
		/// Random value from 0 to 99 that staggers each pilot's expensive checks onto different
		/// frames. For example, with offset 37 and 10 frames between checks, this pilot searches
		/// when FrameCount % 10 == 3.
		/// </summary>
		int _frameOffset = GravityWarsGame.r.Next(100);
		/// <summary>
		/// Lower edge of the speed band: a coasting ship starts thrusting again only once its speed
		/// is below this value.
		/// </summary>
		float _minSpeed;
		/// <summary>
		/// Upper edge of the speed band: a thrusting ship keeps thrusting until its speed reaches
		/// this value.
		/// </summary>
		float _maxSpeed;
		/// <summary>
		/// Cached vector from MyShip to Target. targetGunError, gunAlignment and star-sprayer
		/// aiming read this cache, so ControlShip must refresh it before calling them.
		/// </summary>
		Vector2 _lineToTarget;
		public SpaceShip MyShip;
		public Boolean AllowLasers = true;
		public Boolean AllowGuns = true;
		bool _asteroidInWay;
		Floater _blockingAsteroid;

		public Pilot(SpaceShip ship, int level)
		{
            // Checks the game's own level, not the level argument. When the game level is 0 the
            // pilot is left with no ship, level 0 and zero aim error.
            if (GravityWarsGame.ThisGame.level == 0)
                return;
			MyShip = ship;
			
			Level = level;
			
			// Target is still null at this point, so this yields Vector2.Zero.
			_lineToTarget = this.LineToTarget();

            // Must come after Level is set, because the error range depends on the _maxAimError
            // that Level chooses.
            _aimError = makeAimError();
		}

		/// <summary>
		/// The error in the angle the computer seeks for its guns
		/// </summary>
		public float MaxAimError
		{
			// The value is stored in radians but read and written in degrees.
			get { return MathHelper.ToDegrees(_maxAimError); }
			set
			{
				_maxAimError = MathHelper.ToRadians(value);
			}
		}

		/// <summary>
		/// Range from 0 to 10; 0 is a do-nothing AI, 10 is the highest level AI
		/// </summary>
		public int Level
		{
			get { return _level; }
			set
			{
				_level = value;

				// Maps level to maximum aim error in degrees, from 40 at level 0 down to 5 at
				// level 10. Any level outside 0 to 10, including negatives, gets an error of 0.
				if (_level == 0)
				{
					MaxAimError = 40;

				}
				else if (_level == 1)
				{
					MaxAimError = 38;
				}
				else if (_level == 2)
				{
					MaxAimError = 35;
				}
				else if (_level == 3)
				{
					MaxAimError = 30;
				}
				else if (_level == 4)
				{
					MaxAimError = 27;
				}
				else if (_level == 5)
				{
					MaxAimError = 23;
				}
				else if (_level == 6)
				{
					MaxAimError = 20;
				}
				else if (_level == 7)
				{
					MaxAimError = 16;
				}
				else if (_level == 8)
				{
					MaxAimError = 12;
				}
				else if (_level == 9)
				{
					MaxAimError = 8;
				}
				else if (_level == 10)
				{
					MaxAimError = 5;
				}
				else
				{
					MaxAimError = 0;
				}
			
			}
		}

		/// <summary>
		/// Get a correct angle to turn the ship in order to hit a target at a different position.
		/// Makes adjustments based on the vector direction and speed of the target.
		/// </summary>
		/// <param name="position"></param>
		/// <param name="currentAngle"></param>
		/// <param name="currentPosition"></param>
		/// <param name="maxRotation"></param>
		/// <returns></returns>
		static public float turnAngle(Vector2 position, float currentAngle, Vector2 currentPosition, float maxRotation)
		{
			Vector2 lineToPosition = position - currentPosition;
			// Ship angles point opposite to their facing; forward is AngleToVector(angle + PI).
			// Adding PI converts the ship angle into the same frame as the line to the position.
			currentAngle += (float)Math.PI;
			float anglePosition = Helpers.VectorToAngle(lineToPosition);





			float angleDiff = MathHelper.WrapAngle(anglePosition - currentAngle);


			// Returns a signed step, not an absolute angle, limited to maxRotation. For example, a
			// difference of 0.5 with maxRotation 0.1 gives 0.1, and -0.05 gives -0.05.
			return Math.Abs(angleDiff) > maxRotation ? maxRotation * angleDiff / Math.Abs(angleDiff) : angleDiff;
		}

		public static float FindVisualRadius(float objectRadius, float distance)
		{
			// Half-angle the object covers as seen from this distance. For example, radius 20 at
			// distance 200 gives atan(0.1), about 0.0997 radians.
			return (float)Math.Atan(objectRadius / distance);
		}
		/// <summary>
		/// Takes the accuracy and returns the chance to remain on the object arc.
		/// </summary>
		/// <param name="accuracy">from 0 to 1, 1=100% perfect</param>
		/// <param name="targetRadii"></param>
		/// <returns></returns>
		static public float judgeAligned(float accuracy, float targetRadii)
		{

			// With perfect accuracy the result is all or nothing: 0 when targetRadii is above 1,
			// otherwise 1.
			if (accuracy == 1f)
			{
				if (targetRadii > 1)
					return 0f;

				else return 1f;
			}
			else
			{

				float conversion = 1 / targetRadii;


				// Number of halvings of the miss chance: accuracy 0.5 gives 1 and 0.75 gives 2.
				// The next line uses it as an exponent. For example, accuracy 0.75 with radii 1
				// gives 1 - 1/1.25^2 = 0.36.
				double changesToRemainOnTarget = Math.Log(1 / (1 - accuracy), 2);
				
				double newAccuracy = 1 - (1 / Math.Pow((2 - (accuracy * (targetRadii))), changesToRemainOnTarget));

				return (float)newAccuracy;
			}
		}

		/// <summary>
		/// returns the chance to fire or thrust. Accounts for accuracy as well as target visual size and aggression of character.
		/// </summary>
		/// <param name="accuracy"></param>
		/// <param name="targetRadii"></param>
		/// <param name="aggression"></param>
		/// <returns></returns>
		public static float findFireProbability(float accuracy, float targetRadii, float aggression)
		{
			float retval = judgeAligned(accuracy, targetRadii);
			// Divides accuracy by the aligned chance and scales the result by aggression.
			retval = (accuracy / retval) * aggression;
			return retval;
		}
		/// <summary>
		/// A default instance has angle 0 and inRange false; FindGunAngle returns that default to
		/// mean "out of range".
		/// </summary>
		public struct GunAimData
		{
			public float angle;
			public bool inRange;
		}
		/// <summary>
		/// Uses rotations to model the bullets movement through space.
		/// Returns the angle the gun needs to turn to in order to hit the target in the fewest frames.
		/// </summary>
		/// <param name="shootingShip"></param>
		/// <param name="targetShip"></param>
		/// <param name="bulletSpeed"></param>
		/// <returns></returns>
		public static GunAimData FindGunAngle(SpaceObject shootingShip, SpaceObject targetShip, float bulletSpeed, int maxRange)
		{


			// First estimate: frames for a bullet to reach where the target is now. An impossible
			// shot gives int.MaxValue, which always exceeds maxRange.
			int frameCount = FrameCountToPosition(targetShip.Position, shootingShip, Bullet.BulletSpeed);

			if (frameCount > maxRange)
			{
				return new GunAimData();
			}
			else
			{



				GunAimData retval;

				retval = new GunAimData();
				int iterations = 0;
				// Fixed-point refinement. Move the target forward by the current frame estimate,
				// then re-time the shot to that spot. Repeat until the count stops changing, six
				// passes are done, or the shot leaves range.
				while (true)
				{
					iterations++;
					Vector2 targetPos = modelTargetMovement(targetShip, frameCount);
					int newFrameCount = FrameCountToPosition(targetPos, shootingShip, Bullet.BulletSpeed);

					if (frameCount == newFrameCount || iterations > 5 || newFrameCount > maxRange)
					{


						retval.angle = FindBulletAngle(targetPos, shootingShip, Bullet.BulletSpeed);

						// inRange is set only for a strictly in-range frame count and a real
						// (non-NaN) angle. Otherwise the caller gets the angle with inRange false.
						if (newFrameCount < maxRange && !(float.IsNaN(retval.angle)))
							retval.inRange = true;
						break;
					}
					else
					{
						frameCount = newFrameCount;
					}


				}
				return retval;
			}

		}


		/// <summary>
		/// Lightweight position/momentum pair that lets simulations step forward without touching
		/// the real game objects.
		/// </summary>
		struct TestObject
		{
			public Vector2 Position, Momentum;
		}


		/// <summary>
		/// Calculate target position frames in the future and return vector.
		/// </summary>
		/// <param name="target"></param>
		/// <param name="frames"></param>
		/// <returns></returns>
		static Vector2 modelTargetMovement(SpaceObject target, int frames)
		{
			TestObject t = new TestObject();



			t.Position = target.Position;
			t.Momentum = target.Momentum;

			// Each frame adds momentum to position, then scales momentum by friction. Only this
			// coasting is modelled; thrust and other forces are not. For example, momentum (2,0)
			// over 2 frames moves 2 + 2*friction along X.
			for (int i = 0; i < frames; i++)
			{

				t.Position += t.Momentum;
				t.Momentum = t.Momentum * SpaceShip.AtmosphericFriction;
			}


			return t.Position;
		}



		/// <summary>
		/// When on one axis, find the the number of frames between that axis moving and colliding with the target
		/// </summary>
		/// <param name="targetPosition"></param>
		/// <param name="bulletSource"></param>
		/// <param name="bulletSpeed"></param>
		/// <returns></returns>
		public static int FrameCountToPosition(Vector2 targetPosition, SpaceObject bulletSource, float bulletSpeed)
		{

			float angle = FindBulletAngle(targetPosition, bulletSource, bulletSpeed);


			// NaN means the source's sideways drift is faster than the bullet, so no firing angle
			// can reach the point.
			if (float.IsNaN(angle))
            { 
                return int.MaxValue; 
            }
			else 
            {
                
               
				

				// The bullet's world velocity is the shooter's momentum plus muzzle velocity along
				// the firing angle, with +PI for the ship-angle convention.
				Vector2 bulletVelocity = bulletSource.Momentum + Helpers.AngleToVector(angle + (float)Math.PI) * bulletSpeed;

				
				Matrix rotation = Matrix.CreateRotationZ(-angle + (float)Math.PI);



				// After this rotation, the code takes the X component as the bullet's speed toward
				// the target.
				Vector2 newMomentum = Vector2.Transform(bulletVelocity, rotation);



				float speed = newMomentum.X;



				// A zero or backward closing speed can never arrive, so it is reported as
				// int.MaxValue, the same as an impossible angle.
				if (speed <= 0)
				{
					return int.MaxValue;
				}


				// Straight distance divided by closing speed, truncated to whole frames.
				return (int)(Vector2.Distance(targetPosition, bulletSource.Position) / speed);
			}




		}
		/// <summary>
		/// Find the angle a bullet will travel when shot at a specific location based on bullet speed.
		/// </summary>
		/// <param name="targetPosition"></param>
		/// <param name="bulletSource"></param>
		/// <param name="bulletSpeed"></param>
		/// <returns>The angle from the source the bullet must travel in order to meet the object. Will return NaN if angle is not possible.</returns>
		public static float FindBulletAngle(Vector2 targetPosition, SpaceObject bulletSource, float bulletSpeed)
		{

			Vector2 line = (targetPosition - bulletSource.Position);

			float angle = Helpers.VectorToAngle(line);



			// Rotates the source momentum into a frame whose X axis lies along the line to the
			// target, so that Y becomes sideways drift.
			Matrix rotation = Matrix.CreateRotationZ(-angle);


			Vector2 newMomentum = Vector2.Transform(bulletSource.Momentum, rotation);







			float perpendicularMomentum = newMomentum.Y;


			if (Math.Abs(perpendicularMomentum) > bulletSpeed)
			{
				return float.NaN;
			}
			else
			{
				// The bullet must cancel the inherited sideways drift. For example, drift 5 with
				// bullet speed 10 gives asin(-0.5), a -30 degree offset from the line.
				float offLine2Target = (float)Math.Asin(-perpendicularMomentum / bulletSpeed);

				// Adding PI converts the direction of travel into the ship-angle convention used
				// by MyShip.Angle.
				float theta = offLine2Target + angle + (float)Math.PI;


				return MathHelper.WrapAngle(theta);



			}

		}

        /// <summary>
        /// Determine if an obstacle is obstructing the line between two game objects
        /// </summary>
        /// <param name="ship"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Floater AsteroidInWay(SpaceShip ship, SpaceObject obj)
        {
            

                // Only asteroids and planetoids count as blockers here; every other floater is
                // ignored.
                return ObjectBetween(ship.Position, obj.Position, GravityWarsGame.ThisGame.floaters.Where(f => f is Asteroid || f is Planetoid));
           
            

        }

		/// <summary>
		/// Find a floater between two positions and return it.
		/// </summary>
		/// <param name="pos1"></param>
		/// <param name="pos2"></param>
		/// <param name="obstructions"></param>
		/// <returns></returns>
		public static Floater ObjectBetween(Vector2 pos1, Vector2 pos2, IEnumerable<Floater> obstructions)
		{
			List<Floater> floaters = obstructions.ToList();

			int count = floaters.Count();



			for (int i = 0; i < count; i++)
			{

				Floater asteroid = floaters[i];


				// The tests below treat the transformed space as pos1 at the origin with pos2 on
				// the positive X axis. So "between" means an X between 0 and newTargetPos.X, and
				// "on the line" means a Y range that straddles 0.
				Matrix transformToStart = Helpers.Reorient(pos1, pos2);
				


				
				Vector2 newTargetPos = Vector2.Transform(pos2, transformToStart);

				





				// Returns the first blocker in list order, not the nearest one. An empty list
				// gives null.
				if (asteroid is Planetoid)
				{
					Vector2 asteroidCenter = Vector2.Transform(asteroid.Center, transformToStart);

					 // Uses the square inscribed in the planetoid's circle: half-side = radius *
					 // sin(45 degrees). For example, radius 100 gives about 70.7.
					 float radius = asteroid.ImageRadius * (float)Math.Sin(MathHelper.PiOver4);
					if (asteroidCenter.X + radius < 0 || asteroidCenter.X - radius > newTargetPos.X)
					{
						continue;
					}
					if (asteroidCenter.Y - radius < 0 && asteroidCenter.Y + radius >0)
					{
						return asteroid;
					}
				}
				else
				{
					// Asteroids are tested by their bounding corners. The box is reduced to its X
					// and Y extents after the transform.
					Vector2[] corners = asteroid.BoundingCorners;

					for (int j = 0; j < 4; j++)
					{
						corners[j] = Vector2.Transform(corners[j], transformToStart);

					}



					var xCorners = from c in corners
								   orderby c.X
								   select c;

					// Skips asteroids lying wholly before the start or wholly beyond the end of
					// the segment.
					if (xCorners.First().X > newTargetPos.X || xCorners.Last().X < 0f)
						continue;


					var yCorners = from c in corners
								   orderby c.Y
								   select c;

					if (yCorners.First().Y < 0 && yCorners.Last().Y > 0)
					{
						return asteroid;


					}
				}


			}
			return null;
		}


		/// <summary>
		/// Pixel-level test. Walks in 20-unit steps from pos1 toward pos2, up to pos2, and checks
		/// each point against each floater's image. The first floater with a solid pixel at
		/// a tested point is returned.
		/// </summary>
		public static Floater AsteroidBetweenAccurate(Vector2 pos1, Vector2 pos2, IEnumerable<Floater> obstructions)
		{
			foreach (Floater asteroid in obstructions)
			{

				Vector2 direction = pos2 - pos1;

				Vector2 momentum = (Vector2.Normalize(direction) * 20);

				Vector2 pos = pos1;

				do
				{




					if (!CollisionEngine.IsPointClear(asteroid.ImageArray, asteroid.Transform,
						pos, asteroid.AlphaThreshold))
					{

						return asteroid;


					}

					pos += momentum;
				}
				while (Helpers.InScreenBounds(GravityWarsGame.NativeScreenSize, pos) && Vector2.Distance(pos1, pos) <= direction.Length());
			}
			return null;

		}

        /// <summary>
        /// Returns the position of the nearest wide open spot.
        /// </summary>
        /// <param name="ship"></param>
        /// <param name="target"></param>
        /// <param name="asteroids"></param>
        /// <returns></returns>
		private static Vector2 FindClearPosition(SpaceShip ship, SpaceShip target, IEnumerable<Floater> asteroids, Vector2 lastClearPosition)
		{


			// clear = true asks for spots with an open line to the target.
			return FindBlockedOrClearPosition(ship, target, asteroids, true, lastClearPosition);


		}

        /// <summary>
        /// Returns the position of the nearest sheltering spot.
        /// </summary>
        /// <param name="ship"></param>
        /// <param name="target"></param>
        /// <param name="asteroids"></param>
        /// <returns></returns>
		private static Vector2 FindShelteredPosition(SpaceShip ship, SpaceShip target, IEnumerable<Floater> asteroids, Vector2 lastShelteredPosition)
		{


			// clear = false asks for spots where an obstruction hides the ship from the target.
			return FindBlockedOrClearPosition(ship, target, asteroids, false, lastShelteredPosition);


		}

		private static Vector2 FindBlockedOrClearPosition(SpaceShip ship, SpaceShip target, IEnumerable<Floater> asteroids, bool clear, Vector2 lastValidPosition)
		{
			return FindClosestValidPosition(
				FindBlockedOrClearPositions(ship, target, asteroids, clear), lastValidPosition);

		}
		/// <summary>
		/// Tests a 20 by 20 grid of screen points and keeps those that PositionIsValidDestination
		/// accepts. Each point costs two ObjectBetween scans, which is why ControlShip limits how
		/// often this runs.
		/// </summary>
		private static List<Vector2> FindBlockedOrClearPositions(SpaceShip ship, SpaceShip target, IEnumerable<Floater> asteroids, bool clear)
		{

			List<Vector2> validPositions = new List<Vector2>();

			//The total number of cells in the grid of test positions.
			int divisions = 20 * 20;

			int divSqrt = (int)Math.Sqrt(divisions);

			int xStep = (int)GravityWarsGame.NativeScreenSize.X / divSqrt;
			int yStep = (int)GravityWarsGame.NativeScreenSize.Y / divSqrt;


			// Margin kept from the screen edges: the radius is truncated to an int, then doubled.
			// For example, radius 15.7 gives 30, so on a 1280-wide screen X runs 30, 94, 158 and
			// so on while below 1250.
			int shipRadius = (int)ship.ImageRadius*2;



			for (int x = shipRadius; x < GravityWarsGame.NativeScreenSize.X - shipRadius; x += xStep)
			{
				for (int y = shipRadius; y < GravityWarsGame.NativeScreenSize.Y-shipRadius; y += yStep)
				{
					Vector2 testDestination = new Vector2(x, y);


					if (PositionIsValidDestination(ship, target, testDestination, asteroids, clear))
					{
						validPositions.Add(testDestination);
					}




				}
			}
			return validPositions;
		}

		private static Vector2 FindClosestValidPosition(List<Vector2> validPositions, Vector2 referencePosition)
		{
			//determine closest valid

			if (validPositions.Count > 0)
			{


				// Picks the candidate nearest the reference point. OrderBy is stable, so ties go
				// to the earlier grid point.
				IEnumerable<Vector2> validPositionsOrdered = from p in validPositions
															 orderby Vector2.Distance(p, referencePosition) ascending
															 select p;


				return validPositionsOrdered.First();
			}
			else
			{

				// No candidate passed, so the caller receives the invalid marker and must check
				// for it before flying there.
				return GravityWarsGame.InvalidVector2;

			}
		}

		/// <summary>
		/// Determines if a position is valid to run to.
		/// </summary>
		/// <param name="ship"></param>
		/// <param name="target"></param>
		/// <param name="pos"></param>
		/// <param name="asteroids"></param>
		/// <returns></returns>
		private static bool PositionIsValidDestination(SpaceShip ship, SpaceShip target, Vector2 pos, IEnumerable<Floater> asteroids, bool clear)
		{

			if (pos == GravityWarsGame.InvalidVector2)
			{
				return false;
			}

			if (!Helpers.InScreenBounds(GravityWarsGame.NativeScreenSize, pos))
			{
				return false;
			}

			// targetThere is true when nothing stands between this point and the target.
			bool targetThere = ObjectBetween(pos, target.Position, asteroids) == null;

			// Clear mode needs an open view of the target; sheltered mode needs a blocked one. In
			// either mode the path from the ship to the point must also be open.
			if(targetThere && clear || !targetThere && ! clear)
			{
				if (ObjectBetween(ship.Position, pos, asteroids) == null)
					return true;
			}
			return false;
		}

		public static float CorrectAngle(Vector2 targetPosition, SpaceShip ship)
		{
			// The ship's facing direction, turned into the same frame as angles to positions.
			float currentOrientation = MathHelper.WrapAngle(ship.Angle + (float)Math.PI);




			// Standing on the destination leaves nothing to aim at; the facing is returned as is.
			if (targetPosition == ship.Position)
				return currentOrientation;




			Vector2 lineToPosition = targetPosition - ship.Position;
			float angleToPosition = Helpers.VectorToAngle(lineToPosition);

			float angleCorrectedByMomentum = angleToPosition;

			// Above speed 1, drift within 90 degrees of the target line is cancelled by aiming to
			// the opposite side of the momentum. For example, a line at angle 0 with momentum at
			// 0.3 gives an aim of -0.3.
			if (ship.Momentum.Length() > 1)
			{

				float angleDiff = MathHelper.WrapAngle(Helpers.VectorToAngle(Vector2.Normalize(ship.Momentum)) - Helpers.VectorToAngle(Vector2.Normalize(lineToPosition)));


				if (Math.Abs(angleDiff) < Math.PI / 2)
				{
					angleCorrectedByMomentum = angleToPosition - angleDiff;




				}

			}




			float angleToMake = MathHelper.WrapAngle(angleCorrectedByMomentum - currentOrientation);



			float ch;

			// Limits the turn to RotationSpeed, keeping its sign.
			if(angleToMake==0f)
				ch = 0;
			else 
				ch = Math.Abs(angleToMake) > ship.RotationSpeed ? ship.RotationSpeed * angleToMake / Math.Abs(angleToMake) : angleToMake;
			


			// Unlike turnAngle, this returns the new absolute ship angle, not a step.
			return ship.Angle + ch;


		}

		public static float FindLaserAngle(SpaceObject laserSource, SpaceShip targetShip)
		{


			




			float distance = Vector2.Distance(laserSource.Position, targetShip.Position);


			


			// First guess ignores target motion: straight distance divided by laser speed,
			// truncated to frames.
			int frameCount = (int)(distance / LaserBlast.LaserSpeed);

			

			Vector2 model;
			int iterations = 0;
			while (true)
			{
				iterations++;
				model = modelTargetMovement(targetShip, frameCount);
				distance = Vector2.Distance(model, laserSource.Position);
				int testFrameCount = (int)(distance / LaserBlast.LaserSpeed);
				// Same refinement as for guns, but the frame count is capped at 200 rather than at
				// a range. The shooter's own momentum is not added.
				if (frameCount == testFrameCount || iterations>5 || testFrameCount>200)
				{
					break;
				}
				else
				{
					frameCount = testFrameCount;
				}


			}


			// Vector from the predicted target position back to the source, so the result is in
			// the ship-angle convention and can be assigned to MyShip.Angle.
			return Helpers.VectorToAngle(laserSource.Position - model);


		}


		float relativeHealth()
		{


			// A target with zero health would divide by zero, so the ratio is treated as
			// infinitely favourable instead.
			if (Target.Health == 0)
			{
				
				return float.MaxValue;
			}

			// Ratio of health fractions. For example, 50/100 against a target at 25/100 gives 2.
			return ((float)MyShip.Health / (float)MyShip.MaxHealth) / ((float)Target.Health / (float)Target.MaxHealth);
		}

        /// <summary>
        /// Returns a vector representing the straight line to the target.
        /// </summary>
        /// <returns></returns>
		public Vector2 LineToTarget()
		{
			if (Target != null)
			{
				return Target.Position - MyShip.Position;
			}

			// Without a target, Vector2.Zero is returned.
			return Vector2.Zero;
		}


		/// <summary>
		/// Returns a vector representing the straight line to the target.
		/// </summary>
		/// <returns></returns>
		public static Vector2 LineToTarget(SpaceShip myShip, SpaceShip target)
		{
			if (target != null)
			{
				return target.Position - myShip.Position;
			}

			return Vector2.Zero;
		}

        /// <summary>
        /// the amount in radians the target's gun's arc or the straight line to the target has to turn to hit the ship.
        /// </summary>
        /// <returns></returns>
		float targetGunError()
		{
			// Signed angle wrapped to the range -PI to PI. It reads the cached _lineToTarget, so
			// that cache must be current.
			return MathHelper.WrapAngle(Helpers.VectorToAngle(_lineToTarget) - Target.Angle);
		}

        /// <summary>
        /// How fast the target is closing the range between ships. This takes momentum into consideration.
        /// </summary>
        /// <returns></returns>
		float targetApproachSpeed()
		{
			return Helpers.ApproachSpeed(Target, MyShip);
		}

		bool targetGunsCanHit()
		{
			if (!Target.GunsReady)
				return false;


			// Simulates one bullet fired now along the target's facing, together with MyShip's own
			// motion, to see whether they meet.
			TestObject targetProj = new TestObject();

			TestObject me = new TestObject();

			me.Momentum = MyShip.Momentum;
			me.Position = MyShip.Position;


			targetProj.Momentum = Target.Momentum + Helpers.AngleToVector(Target.Angle + (float)Math.PI) * Bullet.BulletSpeed;
			targetProj.Position = Target.Position;



			float meRadius = MyShip.ImageRadius;
			float mindistance = Vector2.Distance(targetProj.Position, me.Position);

			// Steps both objects until the bullet's lifetime ends or their distance starts to
			// grow. After the closest approach passes, further steps cannot produce a hit.
			for (int i = 0; i < Bullet.LifeTime; i++)
			{
				//move and compare
				targetProj.Position += targetProj.Momentum;
				me.Position += me.Momentum;

				float dist = Vector2.Distance(targetProj.Position, me.Position);


				if (dist > mindistance)//max distance reached
				{
					break;
				}

				// My ship is assumed to keep thrusting at its current angle. Friction is applied
				// to my momentum but not to the bullet's.
				if (MyShip.Thrusting)
				{
					me.Momentum += MyShip.ThrustPerFrame * Helpers.AngleToVector(MyShip.Angle + (float)Math.PI);
				}
				me.Momentum = me.Momentum * SpaceShip.AtmosphericFriction;
				// Updated only after the growth check, so on exit this holds the closest distance
				// seen.
				mindistance = dist;


			}


			// A hit is reported when the closest approach falls inside my ship's image radius.
			if (mindistance < meRadius)
				return true;

			return false;
		}

        /// <summary>
        /// the number of radians my ship would have to turn it's guns to hit the target.
        /// </summary>
        /// <returns></returns>
		float gunAlignment()
		{

			float angle = Helpers.VectorToAngle(_lineToTarget);

			// Size, 0 to PI, of the turn from the ship's facing (angle plus PI) to _lineToTarget.
			return Math.Abs(MathHelper.WrapAngle(angle - MyShip.Angle - (float)Math.PI));

		}
		void turnAwayFrom(SpaceObject obj)
		{

			Vector2 lineFromObj = (MyShip.Position - obj.Position);

			// The line already points from the object to the ship. Adding PI applies the
			// ship-angle convention, so the nose ends up pointing away from the object.
			float angle = Helpers.VectorToAngle(lineFromObj) + (float)Math.PI;


			turnToAngle(angle);
		}

		void turnSideOnTo(SpaceObject obj)
		{

			Vector2 lineToObj = (obj.Position - MyShip.Position);

			float angle = Helpers.VectorToAngle(lineToObj) + (float)Math.PI / 2;
			float angle2 = Helpers.VectorToAngle(lineToObj) - (float)Math.PI / 2;

			float ret;


			// Picks whichever perpendicular has the smaller raw angle value. The ship's current
			// angle is not part of this comparison.
			if (Math.Abs(angle) > Math.Abs(angle2))
			{
				ret = angle2;

			}
			else
			{
				ret = angle;
			}

			turnToAngle(ret);
		}
        /// <summary>
        /// Determine if the ship should thrust or not based on current speed and objectives
        /// </summary>
        /// <returns></returns>
		bool doThrust()
		{

			float mySpeed = MyShip.Momentum.Length();

			// Hysteresis: a thrusting ship keeps thrusting until it reaches _maxSpeed, and a
			// coasting ship restarts only below _minSpeed. For example, with a band of 2 to 6 a
			// ship coasting at 4 stays coasting. With both bounds at 0, a ship at rest stays still.
			if (MyShip.Thrusting)
			{

				if (mySpeed < _maxSpeed)
					return true;

				else
					return false;
			}
			else
			{


				if (mySpeed >= _minSpeed)
				{

					return false;
				}

				else return true;
			}
		}

		void flyTo(Vector2 destination, bool slowOnApproach)
		{
			// Turns by at most one rotation step toward the drift-corrected heading before
			// deciding on speed.
			MyShip.Angle = CorrectAngle(destination, MyShip);

			float angle = Helpers.VectorToAngle(destination - MyShip.Position);



			// If the destination lies more than 90 degrees from the nose, the speed band drops to
			// zero so the ship turns before accelerating.
			if ((Math.Abs(MathHelper.WrapAngle(angle - MyShip.Angle + (float)Math.PI)) > Math.PI / 2))
			{
				//don't go to new position.
				_maxSpeed = 0;
				_minSpeed = 0;
			}
			else
			{


				if (!slowOnApproach)
				{
					_maxSpeed = 8;
					_minSpeed = 6;
				}
				else
				{
					float distance = Vector2.Distance(MyShip.Position, destination);
					// Thresholds scale with current speed, roughly as frames until arrival. For
					// example, at speed 4 a distance of 50 is under 60, so the ship slows to the
					// 0.5 to 1 band.
					if (distance < MyShip.Momentum.Length() * 15)
					{
						_maxSpeed = 1;
						_minSpeed = .5f;
					}
					else if (distance < MyShip.Momentum.Length() * 50)
					{
						_maxSpeed = 3;
						_minSpeed = 1;
					}
					else
					{
						_maxSpeed = 8;
						_minSpeed = 6;
					}




				}
			}
		}

		float makeAimError()
		{

			// Uniform in [-max/2, max/2) in steps of max/1000. For example, a 23 degree maximum
			// gives up to about 11.5 degrees either side.
			return ((float)(GravityWarsGame.r.Next(1000)) / 1000f * _maxAimError) - _maxAimError / 2f;
		}

		void turnToAngle(float angle)
		{


			float angleDiff = MathHelper.WrapAngle(angle - MyShip.Angle);


			// Limits the turn to RotationSpeed, keeping its sign. The stored angle is not wrapped
			// after the step.
			float chg = Math.Abs(angleDiff) > MyShip.RotationSpeed ? MyShip.RotationSpeed * angleDiff / Math.Abs(angleDiff) : angleDiff;

			MyShip.Angle += chg;

		}

        /// <summary>
        /// Search for the most threateninng other ship and return it.
        /// </summary>
        /// <param name="myShip"></param>
        /// <returns></returns>
		public static SpaceShip GetNearestAttacker(SpaceShip myShip)
		{
			// Quick exit when no enemy computer ship exists; only computer ships have pilots that
			// can hold a target.
			int count = GravityWarsGame.ThisGame.ships.Where(s => s.ComputerPlayer && s.Team != myShip.Team).Count();
			if (count == 0)
			{
				return null;
			}

			var ships = from s in GravityWarsGame.ThisGame.ships
						where !(s.Pilot == null)
						select s;




			// Live piloted ships whose target is this ship, nearest first. The query is deferred
			// and runs again for Count and for First.
			IEnumerable<SpaceShip> shipTargets = from s in ships
												 where (s.Pilot.Target == myShip) && !s.Expired
												 orderby Vector2.Distance(s.Position, myShip.Position) ascending
												 select (s);
			if (shipTargets.Count() > 0)
			{
				try
				{
					return (shipTargets.First());
				}
				catch (InvalidOperationException)
				{
					// If First finds the sequence empty, this is treated as having no attacker.
					return null;
				}
			}
			else return null;
		}

        /// <summary>
        /// Search all other ships for the next best target.
        /// </summary>
        /// <param name="myShip"></param>
        /// <returns></returns>
		public static SpaceShip GetNewTarget(SpaceShip myShip)
		{



			// A ship that is attacking this one takes priority over simply the nearest enemy.
			SpaceShip attacker = GetNearestAttacker(myShip);

			if (attacker == null)
			{
				//pick something to target
				IEnumerable<SpaceShip> newTargets = from s in GravityWarsGame.ThisGame.ships
													where s.Team != myShip.Team && !s.Expired
													orderby Vector2.Distance(s.Position, myShip.Position) ascending
													select (s);


				if (newTargets.Count() > 0)
				{
					return (newTargets.First());
				}

				return null;
			}
			else
			{
				return attacker;

			}

		}

        /// <summary>
        /// Check the current world situation and decide who is the best target from all other ships.
        /// </summary>
        /// <param name="myShip"></param>
        /// <param name="currentTarget"></param>
        /// <returns></returns>
		public static SpaceShip GetTarget(SpaceShip myShip, SpaceShip currentTarget)
		{




			SpaceShip target = currentTarget;
			if (target == null)
			{
				target = GetNewTarget(myShip);
			}
			else
			{
				if (target.Expired)
				{
					target = GetNewTarget(myShip);
				}
				else
				{

					// A blocked target is swapped only when the replacement has a clear line.
					// Otherwise the blocked target is kept.
					if (AsteroidInWay(myShip, currentTarget) != null)
					{
						SpaceShip newTarget = GetNewTarget(myShip);

						if (newTarget != null)
						{
							if (AsteroidInWay(myShip, newTarget) == null)
							{
								target = newTarget;
							}
						}

					}
					else if (target.ComputerPlayer)
					{
						// A computer target that is busy with another ship is dropped for whoever
						// is attacking this ship, if anyone is.
						if (target.Pilot.Target != myShip)
						{
							SpaceShip attacker = GetNearestAttacker(myShip);


							if (attacker != null)
							{
								target = attacker;
							}





						}

					}



				}
			}

			return target;

		}

        /// <summary>
        /// Perform the updates of ships and take actions accordingly.
        /// </summary>
		public void ControlShip()
		{




			Target = GetTarget(MyShip, Target);

			if (Target == null)
			{
				// With no target the ship coasts, and none of the per-frame state below is
				// updated.
				MyShip.Thrust(false);
				return;
			}


			// Set when fleeing a neutron star. It keeps retreat and aiming from overriding the
			// flee heading, but weapons can still fire.
			bool fleeing = false;

			//default level actions


			if (_level > 0)
			{
				// Default speed band; level 0 ships get a zero band.
				_minSpeed = 2;
				_maxSpeed = 6;
			}
			else
			{
				_minSpeed = 0;
				_maxSpeed = 0;
			}


			_lineToTarget = this.LineToTarget();

			_blockingAsteroid = AsteroidInWay(MyShip, Target);

			_asteroidInWay = !(_blockingAsteroid == null);

			var closebyNeutronStars = from f in GravityWarsGame.ThisGame.floaters
									  where f is NeutronStar
									  select f;

			List<Floater> neutronStars = closebyNeutronStars.ToList();
			// Only the first neutron star in the floater list is considered. Fleeing starts within
			// a quarter of the screen width.
			if (neutronStars.Count > 0)
			{
				Floater ns = neutronStars[0];
				//check distance



				if (Vector2.Distance(MyShip.Position, ns.Position) < GravityWarsGame.NativeScreenSize.X / 4)
				{
					turnAwayFrom(ns);

					// A band above any reachable speed, so doThrust keeps thrusting for as long as
					// the ship flees.
					_maxSpeed = 100;
					_minSpeed = 100;
					fleeing = true;

				}


			}


            if (!_asteroidInWay)
            {



                // Missiles fire on a 1 in 400 chance. They also fire on a 1 in 50 chance when the
                // gun alignment value is under PI/4 and the target closes faster than 3.
                if (GravityWarsGame.r.Next(400) == 1 || ((gunAlignment() < (float)Math.PI / 4) && GravityWarsGame.r.Next(50) == 1 && this.targetApproachSpeed() > 3))
                {
                    MyShip.FireMissile();
                }
                else if (MyShip.MissileBarrageReady)
                {
                    if (GravityWarsGame.r.Next(400) == 1 || ((gunAlignment() < (float)Math.PI / 4) && GravityWarsGame.r.Next(50) == 1 && this.targetApproachSpeed() > 3))
                    {
                        MyShip.FireMissileBarrage();
                    }

                }

                // Once per 300 frames on average the sprayer fires. It picks between targeted mode
                // along the line to the target and untargeted mode by a coin flip.
                if (MyShip.StarSprayerEnabled)
                {
                    if (MyShip.StarSprayerReady)
                    {
                        if (GravityWarsGame.r.Next(300) == 1)
                        {
                            bool targeted = GravityWarsGame.r.Next(2) == 1;

                            if (!targeted)
                            {
                                MyShip.StarSprayTargetedMode = true;
                                MyShip.StarSprayerAngle = Helpers.VectorToAngle(_lineToTarget);
                            }
                            else
                            {
                                MyShip.StarSprayTargetedMode = false;
                            }

                            MyShip.FireStarSprayer();

                        }
                    }
                }




                // Retreat applies only when the target can hit this ship, health is under a sixth,
                // level is above 0, and the ships are more than 500 apart.
                if ((targetGunsCanHit() || Math.Abs(targetGunError()) < MathHelper.Pi / 10) && ((this.MyShip.Health < MyShip.MaxHealth / 6 && this._level > 0))
                    && Vector2.Distance(MyShip.Position, Target.Position) > 500)
                {
					if(!fleeing)
					{
                    _minSpeed = 6;
                    _maxSpeed = 8;

                    // A new sheltered spot is searched only when the stored one no longer
                    // qualifies. The search starts from the old spot, or from the ship when no
                    // spot is stored.
                    if (!PositionIsValidDestination(MyShip, Target, _safePosition, GravityWarsGame.ThisGame.floaters, false))
                    {

						Vector2 position = _safePosition;


						if (_safePosition == GravityWarsGame.InvalidVector2)
						{
							position = MyShip.Position;
						}
                        _safePosition = FindShelteredPosition(MyShip, Target, GravityWarsGame.ThisGame.floaters.Where(f => f is Asteroid || f is Planetoid), position);
                    }

					if (_safePosition != GravityWarsGame.InvalidVector2)
					{
						flyTo(_safePosition, true);
					}
					}
                }
                else
                {
                


                    float angle = MyShip.Angle;

                    List<SpaceShip> targets = new List<SpaceShip>();

                    targets.Add(Target);
                    targets.AddRange(GravityWarsGame.ThisGame.ships.Where(s => s.Team != MyShip.Team && !s.Expired && s!=this.Target).ToList());

                    GunAimData[] gunTargets = new GunAimData[targets.Count];
                    float[] laserTargets = new float[targets.Count];


                    // Starts at a full turn so that, with lasers disabled, any in-range gun angle
                    // wins the comparison below.
                    float laserDiff = 2 * (float)Math.PI;

                    float gunAngle = MyShip.Angle;
                    if (MyShip.LasersEnabled)
                    {

                        for (int i = 0; i < targets.Count; i++)
                        {
                            laserTargets[i] = FindLaserAngle(MyShip, targets[i]);
                        }

                        //find that that yieldes the best targeting
                        laserDiff = Math.Abs(MathHelper.WrapAngle(laserTargets[0] - MyShip.Angle));
                        angle = laserTargets[0];
                    }
                    if (MyShip.GunPosition.Count > 0)
                    {

                        for (int i = 0; i < targets.Count; i++)
                        {
                            gunTargets[i] = FindGunAngle(MyShip, targets[i], Bullet.BulletSpeed, _gunRange);
                        }




                        gunAngle = gunTargets[0].angle;


                        // The gun angle replaces the laser angle only if it needs a smaller turn
                        // and the shot is in range.
                        if (Math.Abs(MathHelper.WrapAngle(gunAngle - MyShip.Angle)) < laserDiff && gunTargets[0].inRange)
                        {
                            angle = gunAngle;

                        }

                    }


                    // With neither weapon available, the ship simply faces along the line to its
                    // target.
                    if (!MyShip.LasersEnabled && MyShip.GunPosition.Count == 0)
                        angle = Helpers.VectorToAngle(this.LineToTarget()) + (float)Math.PI;




                    if (!fleeing)
                    {

                        // The stored aim error is applied to every turn, so lower levels settle on
                        // a consistently wrong heading.
                        angle = angle + _aimError;
                        turnToAngle(angle);
                    }

                    //find out target arc









                    for (int i = 0; i < targets.Count; i++)
                    {

                        bool gunFired = false;
                        bool laserFired = false;



                        SpaceShip target = targets[i];



                        // The firing window is the target's visual half-angle, so distant or small
                        // ships need tighter aim.
                        _targetArc = FindVisualRadius(target.ImageRadius, Vector2.Distance(target.Position, MyShip.Position));



                        //figure out if the target is aligned with each weapon
                        if (MyShip.GunPosition.Count > 0 && !gunFired)
                        {
                            if (gunTargets[i].inRange)
                            {
                                if (Math.Abs(MathHelper.WrapAngle(MyShip.Angle - (gunTargets[i].angle + _aimError))) < _targetArc)
                                {
                                    // A new aim error is drawn only when the gun actually fires,
                                    // so a failed shot keeps the same offset.
                                    if (MyShip.FireGun())
                                        _aimError = makeAimError();

                                    gunFired = true;
                                }
                            }

                        }

                        if (MyShip.LasersEnabled && !laserFired)
                        {


                            if (Math.Abs(MathHelper.WrapAngle(MyShip.Angle - (laserTargets[i] + _aimError))) < _targetArc)
                            {

                                if (MyShip.FireLaser())
                                {
                                    _aimError = makeAimError();
                                }

                                laserFired = true;
                            }
                        }


                    }



                }















            }
            else
            {

                // With the line blocked and health under a quarter, the speed band drops to zero.
                if (MyShip.Health < MyShip.MaxHealth / 4)
                {
                    _maxSpeed = 0;
                    _minSpeed = 0;
                }
                else
                {

                    // Levels 2 to 4 turn side-on to the blocking rock. Level 1 keeps the default
                    // band with no extra steering.
                    if (_level > 1 && _level < 5)
                    {
                        turnSideOnTo(_blockingAsteroid);
                        _maxSpeed = 5;
                        _minSpeed = 3;
                    }

                    else if (_level >= 5)
                    {


                        // The recheck runs one frame in ten, staggered by _frameOffset. Between
                        // checks the ship flies toward the last spot found.
                        if ((GravityWarsGame.ThisGame.FrameCount+this._frameOffset) % _framesBetweenChecks == 0)
                        {
                            if (!PositionIsValidDestination(MyShip, Target, _clearPosition, GravityWarsGame.ThisGame.floaters, true))
                            {


                                Vector2 position = _clearPosition;


                                if (_clearPosition == GravityWarsGame.InvalidVector2)
                                {
                                    position = MyShip.Position;
                                }
                                _clearPosition = FindClearPosition(MyShip, Target, GravityWarsGame.ThisGame.floaters.Where(f => f is Asteroid || f is Planetoid), position);

                               
                            }
                        }

                        if (_clearPosition != GravityWarsGame.InvalidVector2)
                        {
                            flyTo(_clearPosition, false);
                        }
                        else
                        {

                            // With no clear spot available, the ship just points at its target in
                            // the ship-angle convention.
                            turnToAngle(Helpers.VectorToAngle(this.MyShip.Position - this.Target.Position));
                        }








                    }


                }


            }



            // Thrust is decided last, from whatever speed band the branches above left in place.
            MyShip.Thrust(doThrust());




		}
	}
}
