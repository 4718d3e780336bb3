/*
 * TextAnimation reveals a string letter by letter. Each letter fades in and shrinks from an
 * enlarged size to normal, and an optional sound plays as each letter starts. Letter timing
 * overlaps by the cross-over frames. Draw also advances the animation, so it must be called once
 * per frame. After the last frame is reached, later calls draw the whole string plainly.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GravityWars
{
    public class TextAnimation
    {
        private string _text;
        private SpriteFont _font;
        private Vector2 _position;
        private Vector2 _startPosition;
        private float _framesPerLetter;
        private float _frameCrossOver;
        private int _frame = -1; // Draw counts it up first, so the first frame drawn is frame 0
        public bool Finished = false;
        private float _pitch = 1f;
        private float _startScale;



        private TextAnimType _type;
        private Color _color;
        

        private SoundEffect _soundEffect;

        private char[] _letters;
        private float _lineHeight;

        private Vector2 _textSize;

        /// <summary>
        /// A null position leaves the start at zero unless the type is centred. The centred type
        /// ignores the given position and places the text block in the middle of the native screen.
        /// </summary>
        public TextAnimation(TextAnimType type,
                            string text,
                            SpriteFont font,
                            Vector2? position,
                            float framesPerLetter,
                            float frameCrossOver,
                           
                            Color color,
                            float startScale,
                            SoundEffect soundEffect = null)
        {
            this._type = type;
            this._text = text;
            this._font = font;

            if (position != null)
            { 
                this._position = position.Value;
                this._startPosition = position.Value;
            }
            this._framesPerLetter = framesPerLetter;
            this._frameCrossOver = frameCrossOver;
            this._color = color;
            this._letters = text.ToCharArray();
            this._startScale = startScale;
            this._soundEffect = soundEffect;
            // Line height is the extra height one line break adds, taken from measuring two lines
            // against one.
            this._lineHeight = font.MeasureString("n\r\nn").Y - font.MeasureString("n").Y;
            _textSize = this._font.MeasureString(_text);

            if (this._type == TextAnimType.centred) {
                Vector2 centre = new Vector2(GravityWarsGame.NativeScreenSize.X / 2f,
                    GravityWarsGame.NativeScreenSize.Y / 2f);
                this._position = centre - _textSize / 2f; 
            }
                        
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (Finished)
            {
                spriteBatch.DrawString(_font,
                _text,
                _position,
                _color,
                0.0f,
                new Vector2(0f, 0f),
                1f,
                SpriteEffects.None,
                1f);
                return;
            }

            _frame++;
            // Finished is set on this frame but letters are still drawn animated once more. The
            // plain full string appears from the next call.
            if (_frame >= _text.Length * (_framesPerLetter - _frameCrossOver))
            {
                Finished = true;
            }

            string line = "";
            float yPos = _position.Y;

            for (int i = 0; 
                i < _letters.Count();
                i++)

            {
                int alpha = 0;
                float scale = 1f;
                string currentLetter = _letters[i].ToString();

                // Letters start every (framesPerLetter - frameCrossOver) frames, truncated before
                // multiplying. With 6 and 2, letter i starts at frame 4i and is fully shown after
                // frame 4i + 6, overlapping the next letter by 2 frames.
                int startFrame = (int)(_framesPerLetter - _frameCrossOver) * i;
                int endFrame = (int)(startFrame + _framesPerLetter);

                // "\n" moves down a line and "\r" resets the horizontal run, so a "\r\n" pair is
                // needed to both drop a line and return to the left edge.
                if (currentLetter == "\n") yPos += _lineHeight; 
                if (currentLetter == "\r") line = ""; 
                                
                if (_frame < startFrame)
                {
                    alpha = 0;
                }
                else if (_frame > endFrame)
                {
                    alpha = 255;
                }
                else
                {
                    if (_frame == startFrame)
                    {
                        // Sound fires only on a letter's first frame, and never for spaces.
                        if (_soundEffect != null
                            && currentLetter != " ")
                            _soundEffect.Play(0.5f, _pitch, 0f);
                    }
                    float progress = 
                        ((float)(_frame - startFrame) / (float)_framesPerLetter);

                    alpha = (int)(255 * progress);
                    // Scale starts at 1 + startScale and shrinks linearly to 1 as the letter fades
                    // in.
                    scale = 1f + (1f - progress) * _startScale;
                }

                Vector2 startPosition = new Vector2(0f,0f);
                // Horizontal offset is the measured width of the text drawn so far on this line.
                if(line.Length > 0)
                    startPosition = this._font.MeasureString(line);

                Vector2 currentLetterSize = this._font.MeasureString(currentLetter);
                
                Vector2 position = new Vector2(_position.X + startPosition.X, yPos);
                
                spriteBatch.DrawString(_font,
                currentLetter,
                position,
                new Color((int)_color.R,(int)_color.G, (int)_color.B,alpha),
                0.0f,
                Vector2.Zero,
                scale,
                SpriteEffects.None,
                1f);
                
                line += currentLetter;
            }
        }
        
    }
}
