/*
 * The player or computer ship as an abstract base: the constructor places it by player number and
 * gives non-human ships a Pilot. Play runs once per frame in a fixed order: reload countdowns,
 * healing and recharge, power-up expiry, damage smoke, flames, any star spray or missile barrage
 * in progress, then Move, then ProcessCollisions. The Fire methods either shoot at once or only
 * arm a multi-frame sequence that Play carries on. Destruction always passes through Disintegrate
 * or Explode into Die, all guarded by one static lock and the Crashed flag, so each ship is only
 * counted as destroyed once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.DirectX.DirectInput;

namespace GravityWars
{
	/// <summary>
	/// This is a game component that implements the controllable spaceship in the game
	/// </summary>
	public abstract class SpaceShip : SpaceObject
	{
		/// <summary>
		/// Move multiplies momentum by this every frame, so a ship keeps 99.1% of its speed per
		/// frame.
		/// </summary>
		public static float AtmosphericFriction = 0.991F;
		/// <summary>
		/// GunsReady reports false while Energy is below this.
		/// </summary>
		public static int MinimumEnergy = 200;

		/// <summary>
		/// Cleared and rebuilt on every ProcessCollisions call.
		/// </summary>
		internal List<Deflection> _collisions = new List<Deflection>();
		/// <summary>
		/// Static, so Disintegrate, Explode and Die are serialized across all ships, not per ship.
		/// </summary>
		private static object locker = new object();
		protected bool _crashed = false;
		protected List<ShipFlame> _flames = new List<ShipFlame>();
		protected int _frameCount = 1;
		/// <summary>
		/// Play heals 1 point every third frame and recharges 1 energy point every frame.
		/// </summary>
		protected const int healFrameCount = 3, rechargeFrameCount = 1;

		protected int _gunReloadCountDown = 0;

		protected int _laserReloadCountDown = 0;
		private int _maxMissiles = 3;

		private int _maxSmoke = 15;
		/// <summary>
		/// Play fires a barrage missile whenever the barrage countdown is a multiple of this value.
		/// </summary>
		protected int _missileBarrageFramesPerShot = 20;

		private int _missileBarrageMissileNum = 0;

		private bool _missileBarrageOn = false;
		private int _missileBarrageReloadCountDown = 0;
		protected int _missileBarrageReloadFrames = 300;
		private int _missileReloadCountDown = 0;
		protected int _missileReloadFrames = 150;
		private int _powerGunLifetime = 600;
		private int _powerLaserLifetime = 600;
		protected float _starSprayerAngleChange = 0.07F;
		protected int _starSprayerFramesPerShot = 5;
		protected int _starSprayerNumStars = 20;
		private bool _starSprayerOn = false;
		private int _starSprayerReloadCountDown = 0;
		protected int _starSprayerReloadFrames = 300;
		private int _starSprayerStarNum = 0;
		public bool ComputerPlayer = false;
		public List<Vector2> GunPosition = new List<Vector2>();
		public float GunPower = 1F;
		public int GunReloadFrames = 20;
		public Color LaserColor = new Color(0, 185, 255);
		public float LaserPower = 1F;
		public int LaserReloadFrames = 15;
		public bool LasersEnabled = true;
		public int MiniMissiles = 4;
		public int MissileBarrageCount = 4;
		public bool MissileBarrageEnabled = false;
		public bool MissilesEnabled = true;
		public int NumJets = 1;
		public int NumLasers = 1;
		public Pilot Pilot = null;
		public int PointsValue = 100;
		public bool PowerGuns = false;
		public bool PowerLasers = false;
		public bool StarSprayerEnabled = false;
		public bool StarSprayTargetedMode = false;
		public Alliance Team = Alliance.aliens;
		public bool Thrusting = false;
		private int _health;

		private int _energy;
		protected int _flamesPerFrame;
		private SoundEffectInstance _jet;
		private int _maxEnergy;
		private int _maxHealth;
		private int _missiles = 3;
		private Color _originalLaserColor;
		private int _originalGunReloadFrames;
		private int _originalLaserReloadFrames;
		private int _powerGunFrameCount;
		private int _powerLaserFrameCount;
		private float _starSprayerTargetAngle;
		public float FlightAngle;
		public GravityWarsGame Game;
		public Vector2 JetPosition;
		public float JetSeparation;
		public Vector2 LaserPosition;
		public int LaserSeparation;
		public int PlayerNum;
		public float RotationSpeed;
		public float StarSprayerAngle;
		public Vector2 StarSprayerPosition;
		public float ThrustPerFrame;

		/// <summary>
		/// Constructor - initialize the ship and set its initial position based on what player it is.
		/// </summary>
		public SpaceShip(int player, GravityWarsGame g)
		{
			_jet = GravityWarsGame.jetSound.CreateInstance();
			_jet.Volume = 0.05F;
            
            Game = g;
			PlayerNum = player;

			Angle = 0;
			Momentum.X = 0;
			Momentum.Y = 0;
			FlightAngle = 0;
			Scale = 1;

			// Starting from the current position means a player number with no matching branch
			// leaves the ship where it was.
			Vector2 p = Position;

			// Only player 1, or player 2 in two-player mode, is human; every other ship gets a
			// Pilot.
			if (player != 1 && !(GravityWarsGame.Status.Mode == PlayerMode.twoPlayer && player == 2))
			{
				ComputerPlayer = true;
				Pilot = new Pilot(this, GravityWarsGame.ThisGame.level);
			}

			//Position and angle the ship based on the player number.
			if (player == 1)
			{
				// Player 1 sits at three quarters of the width, halfway down, with Angle set to
				// PI.
				p.X = 3 * GravityWarsGame.maxX / 4;
				p.Y = GravityWarsGame.maxY / 2;
				Angle = (float)Math.PI;
			}
			else if (player == 2)
			{
				p.X = GravityWarsGame.maxX / 4;
				p.Y = GravityWarsGame.maxY / 2;
			}
			else if (player == 3)
			{
				p.X = GravityWarsGame.maxX / 4;
				p.Y = GravityWarsGame.maxY * .1F;
				Angle = -(float)Math.PI;
				Pilot = new Pilot(this, GravityWarsGame.ThisGame.level);
			}
			else if (player == 4)
			{
				p.X = GravityWarsGame.maxX / 2;
				p.Y = GravityWarsGame.maxY * .9F;
				Angle = (float)Math.PI;
				Pilot = new Pilot(this, GravityWarsGame.ThisGame.level);
			}
			else if (player == 0)
			{
				//Generate a random location away from other ships
				p = Helpers.GetRandomPositionAwayFromShips(Game.ships, 250, ImageRadius);
			}
			Position = p;
		}

		public bool Crashed
		{
			get { return _crashed; }
			// Writes lock on the ship instance, the same object Play and shootMiniMissile lock
			// while adding projectiles and smoke.
			set { lock(this) { _crashed = value; } }
		}

		public int Energy
		{
			get { return _energy; }
			// Energy is clamped at 0 but not capped above; Play only recharges while it is below
			// MaxEnergy.
			set { _energy = value; if (_energy < 0) { _energy = 0; } }
		}
		public bool GunsReady
		{
			get { return _gunReloadCountDown == 0 && GunPosition.Count > 0 && !(Energy < MinimumEnergy); }
		}

		public int Health
		{
			get { return _health; }
			set { _health = value; }
		}

		public override Texture2D Image
		{
			get
			{
				return _image;
			}
			set
			{
				// The base setter runs first so the collision mask is built from the new image
				// array.
				base.Image = value;

				_collisionMask = CollisionEngine.MakeCollisionMask(_imageArray, 10F, 0);
			}
		}
		public bool LaserReady
		{
			get { return _laserReloadCountDown == 0 && LasersEnabled; }
		}
		public int MaxEnergy
		{
			get { return _maxEnergy; }
			// Setting a maximum also refills the current value, so these setters double as a full
			// refill.
			set { _maxEnergy = value; Energy = value; }
		}

		public int MaxHealth
		{
			get { return _maxHealth; }
			set { _maxHealth = value; Health = value; }
		}
		public int MaxMissiles
		{
			get { return _maxMissiles; }
			set
			{
				_maxMissiles = value;
				// Lowering the capacity trims the current stock; raising it does not add missiles.
				if (Missiles > _maxMissiles) Missiles = _maxMissiles;
			}
		}

		public bool MissileBarrageReady
		{
			get { return _missileBarrageReloadCountDown == 0 && MiniMissiles > 0 && MissileBarrageEnabled; }
		}

		public int Missiles
		{
			get { return _missiles; }
			// Values above the capacity are clamped down to MaxMissiles.
			set { _missiles = value; if (_missiles > _maxMissiles) { _missiles = _maxMissiles; } }
		}

		public bool StarSprayerReady
		{
			get { return _starSprayerReloadCountDown == 0; }
		}

		public virtual void Control()
		{
			if (ComputerPlayer)
			{
				Pilot.ControlShip();
			}
		}
		public virtual void Disintegrate(Vector2 collisionPoint)
		{
			lock (locker)
			{
				if (!Crashed)
				{
					// Once the game is won, the loss of a human ship ends the game instead of
					// destroying the ship.
					if (GravityWarsGame.Status.GameWon && !ComputerPlayer)
					{
						Game.EndTheGame();
					}
					else
					{

						// Start ship disintegration
						ExplosiveDisintegration d = new ExplosiveDisintegration(this, GravityWarsGame.ThisGame.DisintegrationLifeTime, true, 2, 2, collisionPoint, 2F, 50);
						Disintegration.AddToGameList(d);
						GravityWarsGame.boffSound.Play(1f, 0f, Helpers.GetPanValue(Position.X));

						// Make a smoke cloud
						for (int i = 0; i < 200; i++)
						{
							// Each of the 200 puffs is offset from the ship by up to 5 times a
							// random scale and inherits the ship's momentum plus a random push.
							Vector2 p = Helpers.GetRandomVector() * Helpers.GetRandomScale() * 5;
							Vector2 m = Helpers.GetRandomVector() * Helpers.GetRandomScale();
							SmokeParticle.AddToGameList(new SmokeParticle(Position + p, (Momentum + m)));
						}

						// Kill the ship
						Die();
					}
				}
			}
		}

		public virtual void Draw()
		{
			SpriteBatch spriteBatch = Game.spriteBatch;

			// Flames go into the batch before the ship so they sit behind its image.
			foreach (ShipFlame f in _flames)
			{
				f.Draw(spriteBatch);
			}

			base.Draw(spriteBatch);

			//Draw health
			float healthPercent = (float)Health / (float)MaxHealth;
			// The bar is 40 pixels at full health, e.g. 50 of 100 health gives 20 pixels, coloured
			// from the gradient at 0.5.
			int healthLength = (int)(40 * healthPercent);
			Color c = GravityWarsGame.healthGradient.GetColor(1 - healthPercent);
			// The bar starts 20 pixels left of Position and sits 5 pixels above the image radius.
			Vector2 p = new Vector2(Position.X - 20, Position.Y - ImageRadius - 5);
			Vector2 s = new Vector2(healthLength, 5);
			spriteBatch.Draw(GravityWarsGame.pixel, p, null, c, 0, new Vector2(0, 0), s, SpriteEffects.None, 1);
		}

		/// <summary>
		/// Blow up the ship.
		/// </summary>
		public virtual void Explode()
		{
			Explode(false);
		}

		public virtual void Explode(bool immediate)
		{
			lock (locker)
			{
				if (!Crashed)
				{
					if (GravityWarsGame.Status.GameWon && !ComputerPlayer)
					{
						Game.EndTheGame();
					}
					else
					{
						Explosion s = new Explosion(this, 1);
						// A non-immediate explosion ramps up slowly; neutron-star impacts pass
						// true to skip that.
						s.SlowStart = !immediate;
						Game.explosions.Add(s);

						//Kill the ship.
						Die();
					}
				}
			}
		}

		/// <summary>
		/// Fire one blast from the ship's gun.
		/// Returns true if the gun actaully fired (i.e. if the gun was loaded)
		/// </summary>
		public virtual bool FireGun()
		{
			if (GunPosition.Count == 0)
			{
				return false;
			}

			bool b = false;
			if (_gunReloadCountDown == 0)
			{
				b = true;
				for (int i = 0; i < GunPosition.Count; i++)
				{
					// One bullet per gun position, and each bullet receives its gun index.
					Bullet.AddToGameList(new Bullet(this, i));
				}
				// Every gun shares one countdown, which Play decreases by one per frame.
				_gunReloadCountDown = GunReloadFrames;
				GravityWarsGame.gunSound.Play(0.15F, 0F, Helpers.GetPanValue(Position.X));

			}
			return b;
		}

		/// <summary>
		/// Fire laser blasts from the ship's given points.
		/// Returns true if the lasers actually fired (i.e. if the lasers were loaded).
		/// </summary>
		public virtual bool FireLaser()
		{
			bool b = false;
			if (_laserReloadCountDown == 0)
			{
				b = true;
				for (int i = 0; i < NumLasers; i++)
				{
					// One blast per laser; the index selects the emitter.
					LaserBlast.AddToGameList(new LaserBlast(this, i));
				}
				_laserReloadCountDown = LaserReloadFrames;
				GravityWarsGame.laserSound.Play(0.15F, 0F, Helpers.GetPanValue(Position.X));
			}
			return b;
		}

		/// <summary>
		/// Fire a missile.
		/// </summary>
		public void FireMissile()
		{
			if (_missileReloadCountDown == 0 && Missiles > 0)
			{
				Missiles--;
				// Reload runs for _missileReloadFrames (150 by default) and only starts when a
				// missile is actually used.
				_missileReloadCountDown = _missileReloadFrames;
				Missile.AddToGameList(new Missile(this));
			}
		}

		public void FireMissileBarrage()
		{
			if (_missileBarrageReloadCountDown == 0 && MiniMissiles > 0)
			{
				// This only arms the barrage; Play fires the missiles over the next frames.
				_missileBarrageReloadCountDown = _missileBarrageReloadFrames;
				_missileBarrageMissileNum = 0;
				_missileBarrageOn = true;
			}
		}

		public void FireStarSprayer()
		{
			if (_starSprayerReloadCountDown == 0)
			{
				if (!StarSprayTargetedMode)
				{
					// Untargeted spray starts half a sweep to one side: with 20 stars at 0.07 rad
					// it starts at Angle - 0.7 and steps up to Angle + 0.7.
					StarSprayerAngle = Angle - _starSprayerNumStars * _starSprayerAngleChange / 2F;
				}
				else
				{
					// Targeted spray keeps the current StarSprayerAngle as a centre that shootStar
					// jitters around for each star.
					_starSprayerTargetAngle = StarSprayerAngle;
				}
				_starSprayerReloadCountDown = _starSprayerReloadFrames;
				_starSprayerStarNum = 0;
				_starSprayerOn = true;
			}
		}

		public void GunPowerup()
		{
			// The original reload time is saved only when not already powered up, so a second
			// pickup does not save the boosted value of 5.
			if (!PowerGuns) _originalGunReloadFrames = GunReloadFrames;
			GunReloadFrames = 5;
			// Any pickup restarts the full 600-frame power-up period.
			_powerGunFrameCount = 0;
			PowerGuns = true;
		}
		public void LaserPowerup()
		{
			if (!PowerLasers)
			{
				_originalLaserReloadFrames = LaserReloadFrames;
				_originalLaserColor = LaserColor;
			}
			LaserReloadFrames = 5;
			_powerLaserFrameCount = 0;
			PowerLasers = true;
			LaserColor = Color.Red;
		}

		/// <summary>
		/// Move the ship one frame based on its momentum and gravity
		/// and atmospheric friction.
		/// </summary>
		public void Move()
		{
			// Position uses the momentum from the end of the previous frame; thrust, gravity and
			// friction only affect the next step.
			Position += Momentum;

			if (Thrusting)
			{
				// Thrust pushes along Angle + PI, the opposite of the ship's Angle.
				Momentum += ThrustPerFrame * Helpers.AngleToVector((float)(Angle + Math.PI));
			}

			Momentum += Helpers.GravitationMomentum(Game.floaters, Center, false);
			Momentum *= AtmosphericFriction;
		}

		public override void Play()
		{
			//Reload timeouts
			if (_gunReloadCountDown > 0) { _gunReloadCountDown--; }
			if (_laserReloadCountDown > 0) { _laserReloadCountDown--; }
			if (_missileReloadCountDown > 0) { _missileReloadCountDown--; }
			if (_starSprayerReloadCountDown > 0) { _starSprayerReloadCountDown--; }
			if (_missileBarrageReloadCountDown > 0) { _missileBarrageReloadCountDown--; }

			//Replenish health and energy
			if (_frameCount % healFrameCount == 0 && Health < MaxHealth) Health += 1;
			if (_frameCount % rechargeFrameCount == 0 && Energy < MaxEnergy) Energy += 1;

			//Update and check powerups
			_frameCount++;
			// Wrapping back to 1 keeps the counter from overflowing during a long game.
			if (_frameCount == int.MaxValue) _frameCount = 1;
			if (PowerGuns)
			{
				_powerGunFrameCount++;
				if (_powerGunFrameCount == _powerGunLifetime)
				{
					powerDownGuns();
				}
			}

			if (PowerLasers)
			{
				_powerLaserFrameCount++;
				if (_powerLaserFrameCount == _powerLaserLifetime)
				{
					powerDownLasers();
				}
			}

			//Generate smoke cloud
			if (Team == Alliance.aliens || Team == Alliance.player2)
			{
				// Only alien and player 2 ships smoke, and only below a third of MaxHealth.
				if (Health < (int)(MaxHealth / 3F))
				{
					// The count rises as health drops, e.g. MaxHealth 300 and Health 50 gives (1 -
					// 50/100) * 15 = 7.5, so the loop below adds 8 particles.
					float n = (1 - (float)Health / (MaxHealth / 3F)) * _maxSmoke;
					lock (this)
					{
						for (int i = 0; i < n; i++)
						{
							SmokeParticle.AddToGameList(new SmokeParticle(this.Position, Momentum));
						}
					}
				}
			}

			//Update and delete flames
			for (int i = _flames.Count - 1; i >= 0; i--)
			{
				if (_flames[i].Expired)
				{
					_flames.RemoveAt(i);
				}
				else
				{
					_flames[i].Play();
				}
			}

			//Continue or end of star spray
			if (_starSprayerOn)
			{
				int remainder;
				// The countdown was already decreased above; starting from 300, stars fire at 295,
				// 290 and so on, so 20 stars end at 200.
				Math.DivRem(_starSprayerReloadCountDown, _starSprayerFramesPerShot, out remainder);
				if (remainder == 0)
				{
					shootStar();
				}
			}

			//Continue or end of mini missile barrage
			if (_missileBarrageOn)
			{
				int remainder;
				// Starting from 300 with 20 frames per shot, missiles fire at 280, 260, 240 and
				// 220, which covers a barrage of 4.
				Math.DivRem(_missileBarrageReloadCountDown, _missileBarrageFramesPerShot, out remainder);
				if (remainder == 0)
				{
					shootMiniMissile();
				}
			}

			Move();

			ProcessCollisions();
		}

		public virtual void ProcessCollisions()
		{
			//Process gravity and edge barrier movement
			//calculate edge deflections (if any) first, then process the
			//floaters.
			_collisions.Clear();
			// Edge deflections go in first; the floater loop below appends one averaged deflection
			// per touched floater.
			_collisions.AddRange(CollisionEngine.GetEdgeDeflections(this));

			for (int i = Game.floaters.Count - 1; i >= 0; i--)
			{
				Floater o = Game.floaters[i];
				// && binds tighter than ||, so mines count only for computer ships while the other
				// listed types count for every ship.
				if (o is Asteroid || o is SpaceRock || o is Planetoid || o is Mine && ComputerPlayer || o is Gem || o is Debris)
				{
					Vector2 v = DetectCollision(o);
					if (v != GravityWarsGame.InvalidVector2)
					{
						List<Vector2> l = getCollisionPoints(o.ImageArray, o.Transform);
						List<Deflection> c = new List<Deflection>();
						foreach (Vector2 p in l)
						{
							Deflection d = CollisionEngine.CalculateDeflection(p, o, this);
							if (d != null)
							{
								c.Add(d);
							}
						}

						if (c.Count > 0)
						{
							// Several contact points with one floater are merged into a single
							// deflection, which is tagged with that floater.
							Deflection avg = CollisionEngine.AverageDeflection(c);
							avg.collisionObject1 = o;
							_collisions.Add(avg);
						}
					}
				}
			}

			//For all collisions, update ships master momentum and 
			//calculate the indirect deflections.
			float totalReflectedMomentum;
			List<CollisionEngine.IndirectDeflection> indirectCollisions;

			//Adjust momementum from all collisions
			foreach (Deflection d in _collisions)
			{
				if (!d.invalid)
				{
					Momentum += d.obj2LinearDeflection;
					if (d.edgeCollision == EdgeCollisionType.none)
					{
						// Edge collisions have no second object, so only floater hits push and
						// spin the other body.
						d.collisionObject1.Momentum += d.obj1LinearDeflection;
						d.collisionObject1.Spin += d.obj1SpinChange;
					}
				}
				totalReflectedMomentum = 0F;
				indirectCollisions = new List<CollisionEngine.IndirectDeflection>();

				if (d.edgeCollision == EdgeCollisionType.none) //only for floater-floater deflections
				{
					// Each floater collision can pass momentum on to every other collision
					// recorded this frame.
					foreach (Deflection cSub in _collisions.Where(c => c != d))
					{
						CollisionEngine.IndirectDeflection id = CollisionEngine.CalculateTransferredDeflection(d, cSub);
						if (id != null)
						{
							indirectCollisions.Add(id);
							totalReflectedMomentum += id.ReflectedMomentumLength;
						}
					}

					//Adjust momentum from transferred deflections
					foreach (CollisionEngine.IndirectDeflection id in indirectCollisions)
					{
						// Transferred momentum is split in proportion to reflected length, e.g.
						// lengths 3 and 1 get 0.75 and 0.25 of their deflections.
						float ratio = id.ReflectedMomentumLength / totalReflectedMomentum;
						if (id.obj1 != null)
						{
							id.obj1.Momentum += id.LinearDeflection * ratio;
							id.obj1.Angle += id.SpinChange * ratio;
						}
						id.obj2.Momentum += id.ReflectedLinearDeflection * ratio;
						id.obj2.Angle += id.ReflectedSpinChange * ratio;

						PlayBounceSound(id.ReflectedLinearDeflection, id.obj2.Mass);
					}

					if (!d.invalid)
					{
						PlayBounceSound(d.totalCollisionMomentum, d.collisionObject1.Mass);
					}
				}
			}

			// Invincible mode shields only human ships; computer ships always take neutron-star
			// damage.
			if (!GravityWarsGame.Status.InvincibleMode || ComputerPlayer)
			{
				//Check for collisions with neutron star or planetoid
				foreach (Floater f in Game.floaters.Where(f => f is NeutronStar))
				{
					//Check if we hit the planetoid
					if (DetectCollision(f, 0xFE) != GravityWarsGame.InvalidVector2)
					{
						// The first hit test explodes the ship at once and skips the slow start.
						Explode(true);
						break;
					}
					else
					{
						//Check if we fell into the neutron star's gravity column.
						if (DetectCollision(f, 0x00) != GravityWarsGame.InvalidVector2)
						{
							// The second hit test costs 10 health per frame, and the loop stops
							// after the first neutron star that registers.
							Health -= 10;
							if (Health <= 0)
							{
								Explode();
							}
							break;
						}
					}
				}
			}
		}

		public void Rotate(float radians)
		{
			Angle += radians;
		}

		public void Thrust(bool thrusting)
		{
			Thrusting = thrusting;
			if (thrusting)
			{
				// Each call while thrusting adds _flamesPerFrame new flames; Play ages them and
				// removes the expired ones.
				for (int i = 0; i < _flamesPerFrame; i++)
				{
					_flames.Add(new ShipFlame(this));
				}
				playJetSound();
			}
			else
			{
				// The jet sound loops only while thrust is held and is stopped as soon as it is
				// released.
				if (_jet.State == SoundState.Playing)
				{
					_jet.Stop();
				}
			}
		}


		protected virtual void Die()
		{
			// C# locks are re-entrant on the same thread, so calls from inside the locked Explode
			// or Disintegrate do not block here.
			lock (locker)
			{
				if (!Crashed)
				{
					Crashed = true;
					// Score goes to the first player only in one-player mode and only for computer
					// ships not on player 1's team.
					if (ComputerPlayer && GravityWarsGame.Status.Mode == PlayerMode.onePlayer && Team != Alliance.player1)
					{
						Game.players[0].Score += PointsValue;
						if (PointsValue > 0)
						{
							TextAlert.AddToGameList(new TextAlert(PointsValue, Center));
						}
					}
					if (PlayerNum - 1 <= Game.players.Length && !ComputerPlayer)
					{
						// Human ships lose a life from the player entry at index PlayerNum - 1.
						Game.players[PlayerNum - 1].Lives--;
					}
				}
			}
		}

		protected virtual List<Vector2> getCollisionPoints(Color[,] imageArray, Matrix translation)
		{
			// Combines this ship's mask and transform with the other object's pixels and
			// transform.
			return CollisionEngine.TextureCollisionPoints(CollisionMask, Transform, imageArray, translation);
		}

		protected virtual void playJetSound()
		{
			// Restarting only when stopped lets repeated Thrust calls keep one continuous sound.
			if (_jet.State == SoundState.Stopped)
			{
				_jet.Pan = Helpers.GetPanValue(Position.X);
				_jet.Play();
			}
		}

		private void PlayBounceSound(Vector2 momentum, float mass)
		{
			// Volume grows with impact strength, e.g. a momentum length of 6 gives 0.4, capped at
			// 1.
			float v = 0.2F * (momentum.Length() / 3);
			if (v > 1) v = 1;
			// Heavier objects lower the pitch, e.g. a mass of 45000 gives 0.5, and the value is
			// clamped at -1.
			float x = 1 - (mass / 90000);
			if (x < -1) x = -1;
			// Pan runs from about -0.5 at the left edge to 0.5 at the right edge.
			float p = (Position.X - GravityWarsGame.maxX / 2) / GravityWarsGame.maxX;
			GravityWarsGame.rockHitSound.Play(v, x, p);
			// The second sound's pitch compares the first ship's mass with this ship's mass,
			// clamped to -1..1, and plays at 30% of the volume.
			x = Game.ships[0].Mass / Mass - 1;
			if (x < -1) x = -1;
			if (x > 1) x = 1;
			GravityWarsGame.bounceSound.Play(v * 0.3F, x, p);
		}

		private void powerDownGuns()
		{
			GunReloadFrames = _originalGunReloadFrames;
			PowerGuns = false;
		}

		private void powerDownLasers()
		{
			LaserReloadFrames = _originalLaserReloadFrames;
			PowerLasers = false;
			LaserColor = _originalLaserColor;
		}

		private void shootMiniMissile()
		{
			//Increment missile loop counter and check for end of barrage
			_missileBarrageMissileNum++;
			// The end check runs before firing, so the missile that reaches the count or uses the
			// last of the stock still launches.
			if (_missileBarrageMissileNum == MissileBarrageCount || MiniMissiles <= 1) _missileBarrageOn = false;

			//Fire a mini missile
			lock (this)
			{
				Missile.AddToGameList(new MiniMissile(this));
			}
			this.MiniMissiles--;
		}
		private void shootStar()
		{
			if (StarSprayTargetedMode)
			{
				// Each targeted star lands within r.Next(20) - 10, that is -10 to 9 degrees, of
				// the saved centre.
				StarSprayerAngle = _starSprayerTargetAngle + MathHelper.ToRadians(GravityWarsGame.r.Next(20) - 10);
			}
			else
			{
				StarSprayerAngle += _starSprayerAngleChange;
			}

			//Increment star loop counter and check for end of star spray
			_starSprayerStarNum++;
			// The spray switches off after its twentieth star, but its countdown keeps running
			// until the reload ends.
			if (_starSprayerStarNum == _starSprayerNumStars) _starSprayerOn = false;

			//Fire a star
			Bullet.AddToGameList(new StarBullet(this));
			GravityWarsGame.starShotSound.Play(0.5F, 0F, 0F);
		}
	}
}
