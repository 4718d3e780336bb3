/*
 * A bullet for the star sprayer that leaves the owner's StarSprayerPosition at StarSprayerAngle
 * and fades and twinkles as its power runs down. The constructor sets the launch state from the
 * owner. The getColor, checkCollisions, Draw and Explode overrides all read PowerLeft, so colour,
 * size, brightness and blast strength weaken together.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
    /// <summary>
    /// StarBullet class.  Special class to replace the normal gun in the StarThrower.  Slows a little, and starts to twinkle
    /// </summary>
    public class StarBullet : Bullet
    {
        public StarBullet(SpaceShip owner)
        {
            Owner = owner;

            Image = GravityWarsGame.fadeParticleTexture;
            Scale = 1.0f;
            BulletMaxDamage = 100;
            _lifeRemaining = LifeTime;

            Angle = Owner.StarSprayerAngle;

            Vector2 shipgun = Owner.StarSprayerPosition;
            Matrix trans = Owner.Transform;

            // Launch speed is three quarters of BulletSpeed along the sprayer angle, added to the
            // owner's momentum so the shot inherits the ship's motion.
            this.Momentum = Helpers.AngleToVector(Angle) * BulletSpeed * 0.75f + owner.Momentum;
            // The sprayer offset is in the ship's local coordinates and is mapped to world space
            // by the owner's Transform.
            this.Position = Vector2.Transform(shipgun, trans);
        }

        public override void getColor()
        {
            // The colour moves along starGradient as power drops: full power samples position 0
            // and no power samples position 1.
            _color = GravityWarsGame.starGradient.GetColor(1 - this.PowerLeft);
        }

        protected override void checkCollisions()
        {
            for (int i = 0; i < Owner.Game.floaters.Count && !Expired; i++)
            {
                Floater f = Owner.Game.floaters[i];
                // Any floater except a Powerup explodes the bullet; DetectCollision returns
                // InvalidVector2 when there is no hit.
                if (!(f is Powerup))
                    if (DetectCollision(f) != GravityWarsGame.InvalidVector2)
                        Explode();
            }
            checkShieldCollisions();
            checkShipCollisions();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Both values are clamped at zero below. The cross arms (trailImageScale) shrink from 0.625 at
            // full power to nothing at 0.75. The glow alpha falls from 150 at full power
            // to 0 at half power; for example, 0.6 gives 30.
            float trailImageScale = (PowerLeft - 0.75f) * 2.5f;
            float alpha = (PowerLeft - 0.5f) * 300f;
            if (alpha < 0)
                alpha = 0;
            if (trailImageScale < 0)
                trailImageScale = 0;

            spriteBatch.Draw(Image, Position, null, new Color(_color.R, _color.G, _color.B, (byte)alpha), 0f, new Vector2(Image.Width / 2f, Image.Height / 2f), Scale, SpriteEffects.None, 1);
            // Four trail sprites, each turned a further quarter turn around Position, form a cross
            // that vanishes as power drops.
            spriteBatch.Draw(GravityWarsGame.bulletTrailTexture, Position, null, _color, 0f, new Vector2(0, GravityWarsGame.bulletTrailTexture.Height / 2f), new Vector2(trailImageScale, .5f), SpriteEffects.None, 1);
            spriteBatch.Draw(GravityWarsGame.bulletTrailTexture, Position, null, _color, MathHelper.PiOver2, new Vector2(0, GravityWarsGame.bulletTrailTexture.Height / 2f), new Vector2(trailImageScale, .5f), SpriteEffects.None, 1);
            spriteBatch.Draw(GravityWarsGame.bulletTrailTexture, Position, null, _color, MathHelper.Pi, new Vector2(0, GravityWarsGame.bulletTrailTexture.Height / 2f), new Vector2(trailImageScale, .5f), SpriteEffects.None, 1);
            spriteBatch.Draw(GravityWarsGame.bulletTrailTexture, Position, null, _color, -MathHelper.PiOver2, new Vector2(0, GravityWarsGame.bulletTrailTexture.Height / 2f), new Vector2(trailImageScale, .5f), SpriteEffects.None, 1);
            // The main sprite is drawn last, on top, with the bullet's own angle and origin.
            spriteBatch.Draw(Image, Position, null, _color, Angle, Origin, Scale, SpriteEffects.None, 1);
        }

        public override void Explode()
        {
            Expired = true;

            Explosion e = new Explosion(this, 1);
            e.Sound = GravityWarsGame.bulletHitSound;
            // Volume and blast force both scale with the remaining power, so a nearly spent bullet
            // bursts weakly.
            e.Volume = this.PowerLeft;
            e.ExplosionForce = 7.5f * PowerLeft;

            Owner.Game.explosions.Add(e);
        }
    }
}
