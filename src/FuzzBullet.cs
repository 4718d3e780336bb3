using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
    /// <summary>
    /// The Guppy's fireball gun: a normal bullet drawn as a fuzzy ball of fire that fades with its power.
    /// </summary>
    public class FuzzBullet : Bullet
    {
        public FuzzBullet(SpaceShip owner, int barrel) : base(owner, barrel)
        {
            Image = GravityWarsGame.fadeParticleTexture;
            Scale = 0.6f;
        }

        public override void getColor()
        {
            _color = GravityWarsGame.fireballGradient.GetColor(1 - PowerLeft);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Vector2 origin = new Vector2(Image.Width / 2f, Image.Height / 2f);
            for (int i = 0; i < 3; i++)
            {
                Vector2 fuzz = Helpers.GetRandomVector() * Helpers.GetRandomScale(3f);
                spriteBatch.Draw(Image, Position + fuzz, null, _color, 0f, origin, Scale, SpriteEffects.None, 1.0f);
            }
        }
    }
}
