/*
 * TextAlert is a floating text label, such as a score, that rises from just above its spawn point
 * and fades out. Play moves it, updates the alpha and expires it after LifeTime frames. Draw
 * centres the text on Position.X.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
    public class TextAlert : SpaceObject
    {
        private static int _yOffset = 20;
        private byte _alpha;
        private string _text;
        private SpriteFont _font;
        public int LifeTime = 70;
        private int _frameCount = 0;
        public Color TextColor = new Color(0,255,130);

        public TextAlert(string text, Vector2 position, SpriteFont font)
        {
            this._text = text;
            this._font = font;
            // Starts 20 units above the given point and rises 2 units per frame.
            this.Position = new Vector2(position.X, position.Y - _yOffset);
            this.Momentum = new Vector2(0f, -2f);

        }

        public TextAlert(int score, Vector2 position) : this(score, position, GravityWarsGame.ThisGame.fontArial) { }


        /// <summary>
        /// A null font falls back to the game's Arial font.
        /// </summary>
        public TextAlert(int score, Vector2 position, SpriteFont font)
            : this(score.ToString(), position, font ?? GravityWarsGame.ThisGame.fontArial)
        {
        }

        public override void Play()
        {
            _frameCount++;
            Position += Momentum;
            // Alpha falls linearly from the start: frame 35 of 70 gives 127, and it reaches 0 on
            // the last frame.
            _alpha = (byte)((float)(LifeTime - _frameCount) / (float)LifeTime * 255f);
            // Checks for equality, so expiry happens on exactly frame LifeTime.
            if (_frameCount == LifeTime)
            {
                Expired = true;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Color c = new Color(
                                    (int)this.TextColor.R,
                                    (int)this.TextColor.G,
                                    (int)this.TextColor.B,
                                    (int)this._alpha);
            // Shifts left by half the measured width so the text is centred on Position.X.
            float width = this._font.MeasureString(_text).X;
            spriteBatch.DrawString(_font,
                                    this._text,
                                    new Vector2(Position.X - width/2f, Position.Y),
                                    c);
        }

        private static object locker = new object();
        public static void AddToGameList(TextAlert t)
        {
            lock (locker)
            {
                // Adds to the game's alert list under a lock.
                GravityWarsGame.ThisGame.alerts.Add(t);
            }
        }
    }
}
