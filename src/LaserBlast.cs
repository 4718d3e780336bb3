/*
 * A straight-line laser shot that ignores gravity and disappears on its first hit. The constructor
 * places it at one of the owner's laser emitters and fires it at a fixed speed without the owner's
 * momentum. Each Play call moves it, expires it at any screen edge, then processCollisions tests
 * floaters, shields and enemy ships, returning at the first hit. Damage is fixed when fired and
 * does not fade; Hit expires the shot, plays a crack sound and shatters it into particles.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace GravityWars
{
    public class LaserBlast : SpaceObject
    {
        #region statics
        public static float LaserSpeed = 18.0f;
        #endregion

        #region publics
        public SpaceShip Owner;
        public int LaserDamage = 80;
        #endregion

        #region privates
        Color _color;
        #endregion

        #region constructors
        public LaserBlast(SpaceShip owner, int laser)
        {
            Owner = owner;
            // For example, a LaserPower of 1.5 gives 180; the initial 80 is always replaced here.
            LaserDamage = (int)(120.0f * owner.LaserPower);
            _color = owner.LaserColor;
            Image = GravityWarsGame.laserTexture;
            // Unlike Bullet, the owner's momentum is not added, so the speed is always 18 per
            // frame; ToRadians(180) is pi.
            Momentum = Helpers.AngleToVector(owner.Angle + MathHelper.ToRadians(180)) * LaserSpeed;
            Scale = 1.0f;
            // The laser index shifts the local Y by LaserSeparation: laser 0 sits at
            // LaserPosition, laser 1 one separation lower.
            Vector2 laserPos = new Vector2(Owner.LaserPosition.X, Owner.LaserPosition.Y + (Owner.LaserSeparation * laser));
            this.Position = Owner.Position;
            Angle = Owner.Angle;
            // The local emitter point is transformed by the owner's matrix into world space.
            Position = Vector2.Transform(laserPos, Owner.Transform);
        }
        #endregion

        #region overrides
        public override void Play()
        {
            Position += Momentum;
            EdgeCollision edges = ProcessEdgeCollisions();
            // Touching any edge expires the shot; it neither wraps nor bounces.
            if (edges.TOP || edges.RIGHT || edges.BOTTOM || edges.LEFT) Expired = true;
            // Runs even when the edge check has just expired the shot.
            processCollisions();
        }

        public void processCollisions()
        {
            for(int i = 0; i < Owner.Game.floaters.Count; i++)
            {
                Floater floater = Owner.Game.floaters[i];
                if (!(floater is Powerup))
                {
                    Vector2 pos = DetectCollision(floater);
                    if (pos != GravityWarsGame.InvalidVector2)
                    {
                        Hit();
                        if (floater is SpaceRock)
                        {
                            if (Owner.PlayerNum == 1 && GravityWarsGame.Status.Mode == PlayerMode.onePlayer)
                            {
                                GravityWarsGame.ThisGame.players[0].Score += 10;
                                TextAlert.AddToGameList(new TextAlert(10, floater.Position));
                            }
                            // The rock's disintegration is centred on the nearest surface point
                            // rather than the raw contact position.
                            pos = CollisionEngine.GetNearestSurfacePoint(pos, floater, this);
                            floater.Disintegrate(pos, 2.0f, 50);
                        }
                        else if (floater is Gem)
                        {
                            // Only human player gets to pick up gems
                            if (!Owner.ComputerPlayer)
                            {
                                floater.Disintegrate(pos, 8.0f, 70);
                                // Any human owner breaks the gem, but points are added only when
                                // player 1 fired.
                                if (Owner.PlayerNum == 1)
                                {
                                    GravityWarsGame.ThisGame.players[0].Score += ((Gem)floater).PointsValue;
                                    TextAlert.AddToGameList(new TextAlert(((Gem)floater).PointsValue, floater.Position));
                                }
                            }
                        }
                        else if (floater is Debris)
                        {
                            floater.Disintegrate(pos, 4.0f, 50);
                        }
                        // Returning here skips the shield and ship passes, so one laser hits at
                        // most one thing.
                        return;
                    }
                }
            }

            // Check with shields
            for (int i = 0; i < GravityWarsGame.ThisGame.shields.Count; i++)
            {
                if (GravityWarsGame.ThisGame.shields[i].Owner != Owner && GravityWarsGame.ThisGame.shields[i].Active)
                {
                    if (Vector2.Distance(Position, GravityWarsGame.ThisGame.shields[i].Position) <= ImageRadius + Shield.OuterRadius)
                    {
                        if (CollisionEngine.RadiusCollision(_imageArray, Transform, 
                            GravityWarsGame.ThisGame.shields[i].Position,
                            Shield.InnerRadius,
                            Shield.OuterRadius, 1))
                        {
                            Hit();
                            return;
                        }
                    }
                }
            }

            // check for collisions with ships
            for (int i = 0; i < Owner.Game.ships.Count; i++)
            {
                SpaceShip s = Owner.Game.ships[i];
                // A BossTurret's lasers never hit a Boss; the owner's own ship is excluded by the
                // team check.
                if (!(Owner is BossTurret && s is Boss))
                if (s.Team!=Owner.Team && !s.Crashed)
                {
                    Vector2 pos = DetectCollision(s);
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
                        if (!GravityWarsGame.Status.InvincibleMode || s.ComputerPlayer)
                        {
                            // Every hit deals the full LaserDamage.
                            s.Health -= LaserDamage;
                        }
                        Hit();
                        if (s.Health <= 0)
                        {
                            // A destroyed ship disintegrates from the nearest surface point
                            // instead of exploding.
                            pos = CollisionEngine.GetNearestSurfacePoint(pos, s, this);
                            s.Disintegrate(pos);
                        }
                        return;
                    }
                }
            }
        }


        public virtual void Hit()
        {
            Expired = true;
            // Fixed volume 0.3, panned by the shot's horizontal position.
            GravityWarsGame.crackSound.Play(0.3f, 0f, Helpers.GetPanValue(Position.X));
            Disintegration d = new Disintegration(this, 6.0f, 80, false, _color, 0.97f, 1, true, 1.0f);
            Disintegration.AddToGameList(d);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Glow at alpha 150 is drawn centred under the laser sprite.
            spriteBatch.Draw(GravityWarsGame.laserGlowTexture, Position, null, new Color((int)_color.R, _color.G, _color.B, 150), Angle, new Vector2((float)(GravityWarsGame.laserGlowTexture.Width/2), (float)(GravityWarsGame.laserGlowTexture.Height/2)), Scale, SpriteEffects.None, 1.0f);
            spriteBatch.Draw(Image, Position, null, _color, Angle, Origin, Scale, SpriteEffects.None, 1.0f);
        }
        #endregion

        #region game list management

        /// <summary>
        /// Shared by all lasers, so additions to the game's laser list happen one at a time.
        /// </summary>
        static object locker = new object();

        public static void AddToGameList(LaserBlast l)
        {
            // it's possible for multiple lasers to "try" to add to the gamelist at the same time, which is bad
            // so we should have them wait on each other.
            lock (locker)
            {
                GravityWarsGame.ThisGame.lasers.Add(l);
            }
        }

        #endregion game list management

    }
}
