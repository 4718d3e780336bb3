/*
 * A turret mounted on a boss ship. Each frame Play heals slowly, counts down the reload and picks
 * a target for the owner. If no asteroid blocks the way, it turns toward the angle from
 * FindLaserAngle plus a random aim error. When the turret points within the target's apparent
 * angular radius, FireLaser launches a BossFireball, and Play adds a muzzle flash to both the game
 * and the owning Boss. A new aim error is drawn after every shot, so successive shots scatter.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GravityWars
{
    public class BossTurret : SpaceShip
    {
        protected SpaceShip _owner;
        protected float _aimError;
        protected float _rotationSpeed = 0.3f;
        protected SpaceShip target = null;

        public BossTurret(int player, GravityWarsGame g, SpaceShip owner) : base(player, g)
        {
            Game = g;
            _owner = owner;
            Image = GravityWarsGame.bossTurretTexture;

            Origin = new Vector2(31, 11);
            // The owner is required here, because its Scale is copied onto the turret.
            Scale = owner.Scale;
            LaserPosition = new Vector2(0, 11);
            LaserReloadFrames = 15;
            LaserPower = 0.375f;
            NumJets = 0;
            LaserColor = Color.OrangeRed;

            ThrustPerFrame = 0;
            MaxEnergy = 1000;

            // makeAimError is virtual, so a subclass override runs here before the subclass
            // constructor body. _maxAimError already holds 20° from its initializer.
            _aimError = makeAimError();
        }

        public override void Play()
        {
            if (_frameCount % healFrameCount == 0 && Health < MaxHealth) Health++;
            _frameCount++;

            if (_laserReloadCountDown > 0) _laserReloadCountDown--;

            target = GravityWars.Pilot.GetTarget(_owner, target);

            if (target != null)
            {
                if (!target.Crashed)
                {
                    if (GravityWars.Pilot.AsteroidInWay(this, target) == null)
                    {
                        float absoluteAngleToTarget = GravityWars.Pilot.FindLaserAngle(this, target);
                        float globalAngle = Math.Abs(MathHelper.WrapAngle(absoluteAngleToTarget - Angle));
                        float targetAngle = absoluteAngleToTarget + _aimError;
                        turnToAngle(targetAngle);

                        Vector2 diff = target.Position - Position;
                        // _targetArc is recomputed on each aiming frame from the target's size and
                        // distance, replacing the 5° starting value.
                        _targetArc = GravityWars.Pilot.FindVisualRadius(target.ImageRadius, diff.Length());

                        // Firing only needs the turret to be inside that arc, not exactly on the
                        // aim angle.
                        if (Math.Abs(MathHelper.WrapAngle(Angle - targetAngle)) < _targetArc)
                        {
                            if (FireLaser())
                            {
                                Vector2 muzzlePosition = Vector2.Transform(LaserPosition, Transform);
                                Flash f = new Flash(muzzlePosition, new Color(255, 255, 150), 3, 0.5f, false);
                                Flash.AddToGameList(f);
                                (_owner as Boss).Flashes.Add(f);
                                _aimError = makeAimError();
                            }
                        }
                    }
                }
            }
        }

        public override bool FireLaser()
        {
            bool fired = false;

            if (_laserReloadCountDown == 0)
            {
                fired = true;
                LaserBlast.AddToGameList(new BossFireball(this));
                _laserReloadCountDown = LaserReloadFrames;
                GravityWarsGame.gunSound.Play(.25f, -.5f, Helpers.GetPanValue(Position.X));
            }
            return fired;
        }

        protected virtual float makeAimError()
        {
            return (GravityWarsGame.r.Next(1000) / 1000f) * _maxAimError - _maxAimError / 2;
        }

        /// <summary>
        /// Turns at most _rotationSpeed (0.3 rad) per frame toward the angle by the shorter way.
        /// Angle itself is not wrapped again here.
        /// </summary>
        private void turnToAngle(float angle)
        {
            float diff = MathHelper.WrapAngle(angle - Angle);
            float moveAmount = Math.Abs(diff) > _rotationSpeed ? _rotationSpeed * diff / Math.Abs(diff) : diff;
            Angle += moveAmount;
        }

        protected float _maxAimError = MathHelper.ToRadians(20);
        protected float _targetArc = MathHelper.ToRadians(5);
    }
}
