/*
 * A menu entry holding a value in [0, 1] that moves by sliderSpeed on each left or right step and
 * reports the new value through the SetValue callback. The property setter clamps every
 * assignment. At either end a step therefore stops at 0 or 1, yet the callback still fires.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GravityWars
{
    /// <summary>
    /// Slider class for the settings menu.
    /// </summary>
    public class SliderMenuItem : MenuItem
    {
        public delegate void SliderMenuMethod(float value);
        public SliderMenuMethod SetValue;
        /// <summary>
        /// Shared by all sliders; at 0.01, 100 steps cover the full range.
        /// </summary>
        public static float sliderSpeed = 0.01f;

        private float _sliderValue = 1.0f;
        public float SliderValue
        {
            get { return _sliderValue; }
            set
            {
                _sliderValue = value;
                _sliderValue = MathHelper.Clamp(_sliderValue, 0, 1);
            }
        }

        public SliderMenuItem(string itemText, SliderMenuMethod method)
            : this(itemText, method, 1.0f)
        {
        }

        /// <summary>
        /// The method is stored as SetValue and called on every step, so a null method throws only
        /// once the slider moves, not at construction.
        /// </summary>
        public SliderMenuItem(string itemText, SliderMenuMethod method, float sliderValue) : base(itemText)
        {
            SliderValue = MathHelper.Clamp(sliderValue, 0, 1);
            SetValue = method;
        }

        public void SliderLeft()
        {
            SliderValue -= sliderSpeed;
            SetValue(_sliderValue);
        }
        public void SliderRight()
        {
            SliderValue += sliderSpeed;
            SetValue(_sliderValue);
        }
    }

}
