/*
 * A LaserBlast shot drawn as a flickering fireball that ends in a small fireball burst. Draw
 * layers an orange-red glow, then a cloud of faint yellow particles jittered afresh each frame,
 * then the main texture on top. Hit expires the shot, plays a sound and queues a Fireball.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
    /// <summary>
    /// Modified LaserBlast class to look like a rapidly flickering red ball
    /// </summary>
    public class BossFireball : LaserBlast
    {
        private Color _glowColor = Color.Yellow;
        private static int _numImages = 50;
        private static float _imageOffset = 5f;
        private static byte _alpha = 25;

        public BossFireball(SpaceShip owner) : 
            base(owner, 0)
        {
            Image = GravityWarsGame.bossLaserTexture;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Texture2D glow = GravityWarsGame.bossLaserGlowTexture;
            // The glow and the main image share the rotation Angle + Pi and the pivot (37, 12), so
            // they stay aligned.
            spriteBatch.Draw(glow, Position, null,
                             Color.OrangeRed, Angle + MathHelper.Pi, new Vector2(37, 12), this.Scale,
                             SpriteEffects.None, 1);

            // Every frame, each of the 50 particles gets a new random offset from -2.5 to just
            // under 2.5 on each axis, which makes the ball flicker. At alpha 25 each particle is
            // faint, but they build up near the centre.
            for (int i = 0; i < _numImages; i++)
            {
                Color fadeColor = new Color(_glowColor.R, _glowColor.G, _glowColor.B, _alpha);
                Vector2 position = Position + new Vector2(
                    GravityWarsGame.r.Next(1000) / 1000f * _imageOffset - _imageOffset / 2, 
                    GravityWarsGame.r.Next(1000) / 1000f * _imageOffset - _imageOffset / 2);
                spriteBatch.Draw(GravityWarsGame.fadeParticleTexture, position, null, fadeColor, 0f, new Vector2(6, 6), 1, SpriteEffects.None, 1);
            }

            spriteBatch.Draw(Image, Position, null,
                Color.White, Angle + MathHelper.Pi, new Vector2(37, 12), this.Scale,
                SpriteEffects.None, 1);
        }

        public override void Hit()
        {
            Expired = true;
            // Plays at volume 0.7 and one octave lower (pitch -1), with the stereo pan taken from
            // the screen X position.
            GravityWarsGame.whooshSound.Play(0.7f, -1f, Helpers.GetPanValue(Position.X));
            // The burst is kept short: 20 frames, 20 starting particles and momentum capped at
            // 2.5.
            Fireball f = new Fireball(this);
            f.TotalFrames = 20;
            f.ParticleLifeTimeRatio = 0.6f;
            f.InitialParticles = 20;
            f.MaxMomentum = 2.5f;

            Fireball.AddToGameList(f);
        }
    }
}
