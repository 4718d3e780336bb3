/*
 * Gradient reads a colour ramp from the first row of a texture. Setting the image also caches its
 * pixels as a 2D colour array for lookups.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
    public class Gradient
    {
        private Texture2D _gradient;
        private Color[,] _imageArray;

        public Texture2D GradientImage
        {
            get { return this._gradient; }
            set
            {
                this._gradient = value;
                _imageArray = Helpers.TextureTo2DArray(_gradient);
            }
        }

        public Color[,] ImageArray
        {
            get { return _imageArray; }
        }
        public Gradient(Texture2D gradient)
        {
            this.GradientImage = gradient;
        }

        /// <summary>
        /// Maps position 0..1 onto columns: 0.5 on a 256-wide texture gives column 127. Values past
        /// the last column clamp to it.
        /// </summary>
        public Color GetColor(float position)
        {
            int pos = (int)(position * (_gradient.Width - 1));
            Color c;
            if (pos < ImageArray.GetLength(0))
                c = _imageArray[pos, 0];
            else
                c = _imageArray[_imageArray.GetLength(0) - 1, 0];
            return c;
        }
    }

   
}
