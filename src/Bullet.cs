/*
 * Models a gun shot that flies under gravity, fades with age, and damages or destroys the first
 * thing it hits. The constructor places the shot at one of the owner's gun barrels and adds the
 * owner's momentum to a fixed muzzle speed. Each Play call ages the bullet, moves it, bends its
 * path by the floaters' gravity, then tests floaters, shields and enemy ships in that order and
 * recolors it. Damage, explosion volume and push, and the drawn glow all scale with PowerLeft, the
 * fraction of life remaining, so older shots are weaker and dimmer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GravityWars
{
    public class Bullet : SpaceObject
    {
        #region statics
        /// <summary>
        /// Speed given along the firing direction, in units per Play call, before the owner's
        /// momentum is added.
        /// </summary>
        public static float BulletSpeed = 7.2f;
        /// <summary>
        /// Number of Play calls a bullet lives; also the denominator of PowerLeft.
        /// </summary>
        public static int LifeTime = 200;
        /// <summary>
        /// Trail length in pixels per unit of speed, before dividing by the trail texture width.
        /// </summary>
        private static float TrailSizeFactor = 3.0f;
        #endregion

        #region privates
        protected Color _color;
        /// <summary>
        /// Counts down from LifeTime by one per Play call; reaching zero expires the bullet.
        /// </summary>
        protected int _lifeRemaining;
        #endregion

        #region publics
        /// <summary>
        /// The public constructor overwrites this with 200 times the owner's GunPower, so 150 stays
        /// only on the protected constructor path.
        /// </summary>
        public int BulletMaxDamage = 150;
        public SpaceShip Owner;
        #endregion

        #region constructors
        public Bullet(SpaceShip owner, int barrel)
        {
            Owner = owner;
            Scale = 1.2f;
            // For example, a GunPower of 1.5 gives a maximum damage of 300.
            BulletMaxDamage = (int)(200.0f * Owner.GunPower);
            _lifeRemaining = LifeTime;
            Image = GravityWarsGame.bulletTexture;
            Matrix transform = Owner.Transform;
            Angle = Owner.Angle;
            Vector2 gunPos = Owner.GunPosition[barrel];
            // The shot travels along Angle plus pi, the same firing convention LaserBlast uses,
            // and inherits the owner's velocity so shots fired while moving keep pace with the
            // ship.
            Momentum = Helpers.AngleToVector(Angle + MathHelper.Pi) * BulletSpeed + Owner.Momentum;
            // GunPosition is in the ship's local space; the owner's transform turns it into the
            // world muzzle point, and barrel must be a valid index into it.
            Position = Vector2.Transform(gunPos, transform);
        }

        protected Bullet(){}
        #endregion

        #region properties
        public int BulletDamage
        {
            // Linear fade: with a maximum of 300 and 100 of 200 frames left, a hit deals 150.
            get { return (int)((float)BulletMaxDamage * PowerLeft); }
        }

        public float PowerLeft
        {
            // Goes from 1 at firing down to 0 when the countdown reaches zero.
            get { return ((float)_lifeRemaining / (float)LifeTime); }
        }
        #endregion

        #region overrides
        public override void Draw(SpriteBatch spriteBatch)
        {
            // The cross-shaped flare shows only in the first quarter of life: PowerLeft 1 gives
            // 0.625, and 0.75 or less clamps to 0.
            float trailImageScale = (PowerLeft - 0.75f) * 2.5f;
            // Glow alpha is 150 at firing, 75 at PowerLeft 0.75, and clamps to 0 from the halfway
            // point on, so the byte cast stays in range.
            float alpha = (PowerLeft - 0.5f) * 300.0f;
            if (alpha < 0) alpha = 0;
            if (trailImageScale < 0) trailImageScale = 0;
            // Stretches the trail horizontally so its drawn length is speed times TrailSizeFactor
            // pixels, e.g. speed 10 draws 30 pixels whatever the texture width.
            float trailWidth = Momentum.Length() * TrailSizeFactor / (float)GravityWarsGame.bulletTrailTexture.Width;
            // Origin at the left edge, vertical centre, so the trail extends from the bullet along
            // Angle.
            spriteBatch.Draw(GravityWarsGame.bulletTrailTexture, Position, null, _color, Angle, new Vector2(0f, GravityWarsGame.bulletTrailTexture.Height / 2f), new Vector2(trailWidth, 1), SpriteEffects.None, 1.0f);
            spriteBatch.Draw(GravityWarsGame.fadeParticleTexture, Position, null, new Color(_color.R, _color.G, _color.B, (byte)alpha), 0f, new Vector2(GravityWarsGame.fadeParticleTexture.Width / 2f, GravityWarsGame.fadeParticleTexture.Height / 2f), Scale, SpriteEffects.None, 1.0f);
            // This and the next three draws are the four flare arms at 0, 90, 180 and -90 degrees,
            // each at half height.
            spriteBatch.Draw(GravityWarsGame.bulletTrailTexture, Position, null, _color, 0f, new Vector2(0f, GravityWarsGame.bulletTrailTexture.Height / 2f), new Vector2(trailImageScale, 0.5f), SpriteEffects.None, 1.0f);
            spriteBatch.Draw(GravityWarsGame.bulletTrailTexture, Position, null, _color, MathHelper.PiOver2, new Vector2(0f, GravityWarsGame.bulletTrailTexture.Height / 2f), new Vector2(trailImageScale, 0.5f), SpriteEffects.None, 1.0f);
            spriteBatch.Draw(GravityWarsGame.bulletTrailTexture, Position, null, _color, MathHelper.Pi, new Vector2(0f, GravityWarsGame.bulletTrailTexture.Height / 2f), new Vector2(trailImageScale, 0.5f), SpriteEffects.None, 1.0f);
            spriteBatch.Draw(GravityWarsGame.bulletTrailTexture, Position, null, _color, -1 * MathHelper.PiOver2, new Vector2(0f, GravityWarsGame.bulletTrailTexture.Height / 2f), new Vector2(trailImageScale, 0.5f), SpriteEffects.None, 1.0f);
            spriteBatch.Draw(Image, Position, null, _color, Angle, Origin, Scale, SpriteEffects.None, 1.0f);
        }

        public virtual void Explode()
        {
            // Set first so the shield and ship loops, which test Expired, stop after this hit.
            Expired = true;
            Explosion explosion = new Explosion(this, 4.0f);
            explosion.Sound = GravityWarsGame.bulletHitSound;
            // Volume and push both scale with remaining power, so a nearly spent shot at PowerLeft
            // 0.2 pushes with force 3.
            explosion.Volume = PowerLeft;
            explosion.ExplosionForce = 15.0f * PowerLeft;
            Owner.Game.explosions.Add(explosion);
        }

        public virtual void getColor()
        {
            // Sampled at 1 - PowerLeft, so the color starts at the gradient's beginning at firing
            // and reaches its end at expiry.
            _color = GravityWarsGame.bulletGradient.GetColor(1 - PowerLeft);
        }


        public override void Play()
        {
            // Decrement comes before the test, so with LifeTime 200 the bullet expires on its
            // 200th call.
            _lifeRemaining--;
            if (_lifeRemaining == 0) Expired = true;

            // Moves with the momentum from the previous step, and only then adds this step's
            // gravity.
            Position += Momentum;

            // Gravity is skipped when the game is slow and economizing is enabled, so bullets fly
            // straight under load.
            if (!(GravityWarsGame.gameIsSlow && GravityWarsGame.economizeIfSlow))
            {
                Momentum += Helpers.GravitationMomentum(Owner.Game.floaters, Position, false);
            }
            if (OffScreen()) Expired = true;

            // The floater pass does not check Expired, so a bullet that just timed out or left the
            // screen can still hit a floater this frame; shield and ship passes stop once Expired
            // is set.
            checkCollisions();
            // Recomputed after the decrement so the color matches the current PowerLeft.
            getColor();
        }


        protected virtual void checkCollisions()
        {
            // check for collisions with floaters
            for (int i = Owner.Game.floaters.Count - 1; i >= 0; i--)
            {
                Floater floater = Owner.Game.floaters[i];
                // Bullets pass through powerups.
                if (!(floater is Powerup))
                {
                    Vector2 pos = DetectCollision(floater);
                    if (pos != GravityWarsGame.InvalidVector2)
                    {
                        Explode();
                        if (floater is SpaceRock)
                        {
                            // Rock hits score only when player 1 fired in one-player mode.
                            if (Owner.PlayerNum == 1 && GravityWarsGame.Status.Mode == PlayerMode.onePlayer)
                            {
                                GravityWarsGame.ThisGame.players[0].Score += 10;
                                TextAlert.AddToGameList(new TextAlert(10, floater.Position));
                            }
                            floater.Explode();
                        }
                        else if (floater is Gem)
                        {
                            // Only human players get to pick up gems
                            if (!Owner.ComputerPlayer)
                            {
                                // Gem points always go to players[0], whichever human owner fired.
                                GravityWarsGame.ThisGame.players[0].Score += ((Gem)floater).PointsValue;
                                floater.Disintegrate(pos, 8.0f, 70);
                                TextAlert.AddToGameList(new TextAlert(((Gem)floater).PointsValue, floater.Position));
                            }
                        }
                        else if (floater is Debris)
                        {
                            floater.Explode();
                        }
                        // Stops at the first floater hit, so one bullet affects at most one
                        // floater; Explode has already set Expired, which skips the shield and
                        // ship passes.
                        break;
                    }
                }
            }

            // Check with shields
            checkShieldCollisions();

            // check for collisions with ships
            checkShipCollisions();
        }

        protected void checkShieldCollisions()
        {
            // The Expired condition skips remaining shields once the bullet has exploded.
            for (int i = 0; i < GravityWarsGame.ThisGame.shields.Count && !Expired; i++)
            {
                // A bullet never hits its owner's shield, and inactive shields are ignored.
                if (GravityWarsGame.ThisGame.shields[i].Owner != Owner && GravityWarsGame.ThisGame.shields[i].Active)
                {
                    // Cheap distance reject before the per-pixel RadiusCollision test against the
                    // ring between Shield.InnerRadius and Shield.OuterRadius.
                    if (Vector2.Distance(Position, GravityWarsGame.ThisGame.shields[i].Position) <= ImageRadius + Shield.OuterRadius)
                    {
                        if (CollisionEngine.RadiusCollision(_imageArray, Transform,
                            GravityWarsGame.ThisGame.shields[i].Position,
                            Shield.InnerRadius,
                            Shield.OuterRadius, 1))
                        {
                            Explode();
                        }
                    }
                }
            }
        }

        protected void checkShipCollisions()
        {
            // ships
            for (int i = 0; i < Owner.Game.ships.Count && !Expired; i++)
            {
                SpaceShip s = Owner.Game.ships[i];
                // Skips the owner and crashed ships; teammates are skipped by the next check.
                if (s != Owner && !s.Crashed)
                {
                    if (s.Team != Owner.Team)
                    {
                        Vector2 pos = DetectCollision(s);
                        // Boss arms and BeamSlinger turrets are tested only when the main body
                        // missed, and the turret loop stops at the first turret hit.
                        if (s is Boss && pos == GravityWarsGame.InvalidVector2)
                        {
                            pos = DetectCollision(((Boss)s).Arms);
                        }
                        if (s is BeamSlinger && pos == GravityWarsGame.InvalidVector2)
                        {
                            BeamSlinger bs = (BeamSlinger)s;
                            for (int j = 0; j < bs.Turrets.Length; j++)
                            {
                                pos = DetectCollision(bs.Turrets[j]);
                                if (pos != GravityWarsGame.InvalidVector2)
                                {
                                    break;
                                }
                            }
                        }
                        if (pos != GravityWarsGame.InvalidVector2)
                        {
                            // Invincible mode shields only non-computer ships; computer ships
                            // always take damage.
                            if (!GravityWarsGame.Status.InvincibleMode || s.ComputerPlayer)
                            {
                                s.Health -= BulletDamage;
                            }
                            Explode();
                            // Checked even when invincibility blocked the damage, so only a ship
                            // already at zero health explodes then.
                            if (s.Health <= 0)
                            {
                                s.Explode();
                            }
                        }
                    } // end if teams are different
                } // end if good ship
            } // end for ships
        }

        #endregion

        #region game list management

        /// <summary>
        /// Shared by all bullets, so additions to the game's bullet list happen one at a time.
        /// </summary>
        static object locker = new object();

        public static void AddToGameList(Bullet b)
        {
            // it's possible for multiple bullets to "try" to add to the gamelist at the same time, which is bad
            // so we should have them wait on each other.
            lock (locker)
            {
                GravityWarsGame.ThisGame.bullets.Add(b);
            }
        }

        #endregion game list management
    }
}
