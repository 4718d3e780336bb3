/*
 * A boss turret that fires a continuous beam instead of fireballs. Each frame Play picks a target
 * and turns toward it; once it is aimed and no asteroid is in between, it starts a beam.
 * calculateBeam marches a point outward from each muzzle until the collision engine reports a hit,
 * applies damage and smoke there, and records the end point that Draw uses. _beamShooting switches
 * Play between aiming and sustaining the beam, and it is cleared when the shot runs out, the
 * target is lost or expires, or a teammate blocks the beam. ViperTurret reuses this with two
 * parallel beams.
 */
#region Using Statements
using System;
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
    public class BeamTurret : BossTurret
    {
        protected SpaceShip _targetShip;
        protected float _targetAngle;
        protected bool _beamShooting;
        /// <summary>
        /// Number of shootBeam calls a single shot lasts; with one beam that is 15 frames.
        /// </summary>
        protected int laserShotLength = 15;
        protected int _shotLife = 0;
        protected Vector2[] beamEndPos = new Vector2[1];   // Used for dynamic beam length
        protected int beamDamage = 9;
        static protected int smokePerFrame = 20;
        protected Color beamColor = Color.Red;
        /// <summary>
        /// Each turret owns its own sound instance, so its beam loop can be panned, started and
        /// stopped without affecting other turrets.
        /// </summary>
        protected SoundEffectInstance beamSound = GravityWarsGame.beamSound.CreateInstance();

        public BeamTurret(int player, GravityWarsGame g, SpaceShip owner) : base(player, g, owner)
        {
            Image = GravityWarsGame.laserTurretTexture;

            Origin = new Vector2(23, 5);
            NumLasers = 1;

            LaserPosition = new Vector2(0, 5);
            LaserReloadFrames = 100;
            PointsValue = 0;
            beamSound.Volume = 1;
            // Starting the countdown at a random value in 0..99 spreads out the first shots of
            // turrets created at the same time.
            _laserReloadCountDown = GravityWarsGame.r.Next(LaserReloadFrames);
        }

        public override void Play()
        {

            if(_frameCount % healFrameCount == 0 && Health < MaxHealth)Health++;
            _frameCount++;
            if (_laserReloadCountDown > 0) _laserReloadCountDown--;

            // Acquire a target ship
            _targetShip = GravityWars.Pilot.GetTarget(_owner, _targetShip);

            if (_targetShip != null)
            {
                if (!_targetShip.Expired)
                {
                    if (!_beamShooting)
                    {
                        // If asteroid in the way, don't bother aiming or firing
                        // since the beam won't be able to be fired anyway
                        if (GravityWars.Pilot.AsteroidInWay(this, _targetShip) == null)
                        {
                            aimBeam();
                            // Firing waits until the turret angle matches the aim angle exactly;
                            // turnToAngle lands on the target once the remaining gap is within
                            // _rotationSpeed.
                            if (Angle - _targetAngle == 0)
                            {
                                if (FireLaser())
                                {
                                    shootBeam();
                                }
                            }
                        }
                    }
                    else
                    {
                        // While a beam is active aimBeam is not called, so the turret holds its
                        // angle for the rest of the shot.
                        shootBeam();
                    }
                }
                else  // target is expired
                {
                    _beamShooting = false;
                }
            }
            else // _targetShip == null
            {
                _beamShooting = false;
            }
        }

        public override bool FireLaser()
        {
            bool fired = false;

            if (_laserReloadCountDown == 0)
            {
                fired = true;
                _laserReloadCountDown = LaserReloadFrames;
                _shotLife = laserShotLength;
            }

            _beamShooting = fired;
            return fired;
        }
        
        protected virtual void aimBeam()
        {
            aimBeam(laserSourcePosition[0]);
        }

        protected virtual void aimBeam(Vector2 laserPos)
        {
            float angleToShip = Helpers.VectorToAngle(_targetShip.Position - laserPos);
            // The π offset matches calculateBeam, which fires along Angle + π, so the turret's
            // Angle points away from the beam. Example: a target straight along angle 0 with no
            // aim error gives _targetAngle = π.
            _targetAngle = MathHelper.WrapAngle(angleToShip + _aimError + (float)Math.PI);
            turnToAngle(_targetAngle);
        }

        protected virtual void shootBeam()
        {
            for (int i = 0; i < NumLasers; i++)
            {
                shootBeam(laserSourcePosition[i], i);
            }
        }

        protected virtual void shootBeam(Vector2 laserPos, int beam)
        {
            if (calculateBeam(laserPos, beam))
            {
                beamSound.Pan = Helpers.GetPanValue(Position.X);
                if (beamSound.State == SoundState.Stopped)
                {
                    beamSound.Play();
                }
                // _shotLife is shared by all beams, so with two beams it drops by two each frame.
                _shotLife--;
            }
            else
            {
                // A blocked beam, such as one that hit a teammate, ends the whole shot at once.
                _shotLife = 0;
            }

            if (_shotLife == 0)
            {
                beamSound.Stop();
                _beamShooting = false;
                _aimError = makeAimError();
            }
        }

        protected Vector2[] laserSourcePosition
        {
            get
            {
                Vector2[] result = new Vector2[NumLasers];
                // Muzzle offsets are in the turret's local space, and Transform maps them to world
                // coordinates. A new array is built on every read, and only the first two entries
                // are ever filled.
                result[0] = Vector2.Transform(LaserPosition, Transform);
                if (NumLasers > 1)
                {
                    result[1] = Vector2.Transform(new Vector2(LaserPosition.X, LaserPosition.Y + LaserSeparation), Transform);
                }
                return result;
            }
        }

        protected bool calculateBeam(Vector2 laserPos, int beam)
        {
            Vector2 beamPoint = laserPos;
            // The step has length 1, so each pass of the loop advances the probe one unit along
            // the beam.
            Vector2 beamStep = Vector2.Normalize(Helpers.AngleToVector(Angle + (float)Math.PI));
            
            // Ships other than the owner are collision objects too.

            var objectsToCollideWith = from f in Game.floaters
                                        where !(f is Powerup)
                                        select (SpaceObject)f;
            // Union merges the non-powerup floaters with every live ship except the owner; shields
            // owned by the owner are filtered out in the call below.
            objectsToCollideWith = objectsToCollideWith.Union(from s in Game.ships
                                     where !s.Expired && s != this._owner
                                     select (SpaceObject)s);
            
            int count = 0;

            // The loop ends only when DetectBeamCollision reports a hit.
            while (true)
            {
                count++;
                // Collision is tested on even passes only, so the hit point is found to within
                // about two units.
                if(count%2 == 0)
                {
                    CollisionEngine.BeamCollision laserBlock = CollisionEngine.DetectBeamCollision(
                        beamPoint,
                        objectsToCollideWith,
                        Game.shields.Where(s => s.Owner != _owner));

                    if (laserBlock.Collision)
                    {
                        beamEndPos[beam] = beamPoint;
                        if (laserBlock.CollisionObject != null)
                        {
                            // Laser is turned off if it hits a friend's ship
                            if (laserBlock.CollisionObject is SpaceShip)
                            {
                                SpaceShip s = (SpaceShip)laserBlock.CollisionObject;
                                if (s.Team == _owner.Team)
                                {
                                    // Returning false makes shootBeam end the whole shot without
                                    // damaging the teammate.
                                    return false;
                                }

                                // don't kill players in invincible mode
                                if (!(GravityWarsGame.Status.InvincibleMode &&
                                    (s.Team == Alliance.player1)))
                                {
                                    s.Health -= beamDamage;
                                    // Example: a ship at 5 health takes 9 and drops to -4, then to
                                    // -204 before it disintegrates.
                                    if (s.Health <= 0)
                                    {
                                        s.Health -= 200; // combined with normal explosion damage == 250
                                        s.Disintegrate(beamPoint);
                                    }
                                }
                            }

                            // Send in 20 smoke particles per frame
                            for (int i = 0; i < smokePerFrame; i++)
                            {
                                SmokeParticle.AddToGameList(new SmokeParticle(beamPoint, Vector2.Zero));
                            }
                        }
                        // A hit with no collision object only records the end point, with no
                        // damage and no smoke.
                        break;
                    }
                }

                beamPoint += beamStep;
            }

            return true;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            if (_beamShooting)
            {
                for (int i = 0; i < NumLasers; i++)
                {
                    Helpers.DrawLine(GravityWarsGame.laserSpotTexture, laserSourcePosition[i], beamEndPos[i], beamColor);
                }
            }
        }

        protected override float makeAimError()
        {
            // r.Next(1000)/1000 lies in 0..0.999, so the result runs from -_maxAimError/2 up to
            // just under +_maxAimError/2. A draw of 500 gives exactly 0.
            return (GravityWarsGame.r.Next(1000) / 1000f) * _maxAimError - _maxAimError / 2;
        }

        protected void turnToAngle(float angle)
        {
            float diff = MathHelper.WrapAngle(angle - Angle);
            // Turns at most _rotationSpeed radians by the shorter way. With a speed of 0.3, a gap
            // of 1.0 moves 0.3, while a gap of -0.1 moves -0.1 and lands on the target.
            float moveAmount = Math.Abs(diff) > _rotationSpeed ? _rotationSpeed * diff / Math.Abs(diff) : diff;
            Angle += moveAmount;
            Angle = MathHelper.WrapAngle(Angle);
        }
    }

    public class ViperTurret : BeamTurret
    {
        public ViperTurret(int player, GravityWarsGame g, SpaceShip owner) : base(player, g, owner) 
        {
            beamDamage = 12;
            Image = GravityWarsGame.viperTurretTexture;
            Origin = new Vector2(19, 7);
            LaserPosition = new Vector2(0, 4);
            NumLasers = 2;
            LaserSeparation = 6;
            beamColor = new Color(0, 255, 48);
            Pilot = new Pilot(this, 5);
            // Resized to match NumLasers, since calculateBeam and Draw index this array by beam
            // number.
            beamEndPos = new Vector2[2];
        }

        protected override float makeAimError()
        {
            // Zero error makes this turret aim straight at its target. This override also applies
            // to the call in the BossTurret constructor, because virtual overrides run there.
            return 0;
        }
    }
}
