#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GravityWars
{
    /// <summary>
    /// Defines a menu with vertical orientation.
    /// </summary>
    public class Menu
    {
        public string Title;
        public Menu Parent;
        public List<MenuItem> Items;
        public float ImageOffset = 0;
        public float DescriptionOffset = 0;

        // These colors are used in the menu
        public Color EnabledColor = new Color(40, 100, 255);
        public Color DisabledColor = new Color(40, 40, 40);
        public Color SelectColor = Color.Orange;
        public Color TitleColor = Color.Red;

        public int CurrentItem;
        public SpriteFont ItemFont;
        public SpriteFont DescriptionFont;

        private float _width;
        private float _height;
        private float _leftMargin;
        private float _topMargin;
        private float _spacing;
        private float _titleSpacing;
        private Vector2 _screenSize;
        private float _itemHeight;

        // Spin applied to the image of the selected item.
        public float SelectedImageSpin = 0.05f;
        public float XOffset = 0f;
        public float YOffset = 0f;
        public bool ReturnToParentOnSelect = false;
        public bool ColorImages = false;

        private int _oldItem = 0;

        /// <summary>
        /// Creates a new menu.
        /// </summary>
        /// <param name="title">Use null if no title required.</param>
        /// <param name="parent">Menu to return to on pressing ESC. Use null if top-level menu.</param>
        /// <param name="screenSize">Size of the visible screen even if in full-screen mode.</param>
        /// <param name="font">Font to use for the menu.</param>
        /// <param name="items">List of items on the menu.</param>
        /// <param name="imageOffset">Pixels between the menu item text and the image.</param>
        /// <param name="selectedItem">Starting selection item.</param>
        /// <param name="spacing">Vertical distance between menu items.</param>
        public Menu(string title, Menu parent, Vector2 screenSize, SpriteFont font, List<MenuItem> items, int imageOffset, int selectedItem, float spacing, float titleSpacing)
        {
            Title = title;
            Parent = parent;
            _screenSize = screenSize;
            ItemFont = font;
            Items = items;
            if (selectedItem >= 0 && selectedItem < items.Count)
            {
                CurrentItem = selectedItem;
                _oldItem = selectedItem;
            }
            _spacing = spacing;
            ImageOffset = imageOffset;
            _titleSpacing = titleSpacing;
            Init();
        }

        public Menu(string title, Menu parent, Vector2 screenSize, SpriteFont font, List<MenuItem> items, int imageOffset, int selectedItem, float spacing)
            : this(title, parent, screenSize, font, items, imageOffset, selectedItem, spacing, 1)
        {
        }

        public Menu(string title, Menu parent, Vector2 screenSize, SpriteFont font, List<MenuItem> items, int selectedItem, float spacing)
            : this(title, parent, screenSize, font, items, 0, selectedItem, spacing)
        {
        }

        /// <summary>
        /// Call this when adding new menu items at runtime so that
        /// the layout can be recalculated.
        /// </summary>
        public void Init()
        {
            // Find maximum width of text on the menu
            float maxWidth = 0;
            Vector2 itemSize = Vector2.Zero;
            for (int i = 0; i < Items.Count; i++)
            {
                itemSize = ItemFont.MeasureString(Items[i].ItemText);
                if (itemSize.X > maxWidth)
                {
                    maxWidth = itemSize.X;
                }
            }

            _itemHeight = itemSize.Y * _spacing;

            _width = maxWidth;
            _height = Items.Count * _itemHeight + 2 * _itemHeight;

            // Center menu on screen. We choose y-center to be higher than exact center 
            // because it just looks better.
            _topMargin = _screenSize.Y / 2f - _height / 2;
            _leftMargin = _screenSize.X / 2f - _width / 2;
        }

        // Move to the previous menu item, wrapping around
        private void up()
        {
            if (CurrentItem > 0)
                CurrentItem--;
            else
                CurrentItem = Items.Count - 1;

            // Recursive call if the item is not enabled
            if (!Items[CurrentItem].Enabled)
            {
                up();
            }
        }

        // Advance to the next menu item, wrapping around
        private void down()
        {
            if (CurrentItem < Items.Count - 1)
                CurrentItem++;
            else
                CurrentItem = 0;

            // Recursive call if the item is not enabled
            if (!Items[CurrentItem].Enabled)
            {
                down();
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            float xpos = _leftMargin + XOffset;
            float ypos = _topMargin + YOffset;

            if (!string.IsNullOrEmpty(Title))
            {
                Vector2 titleSize = ItemFont.MeasureString(Title);
                float titleX = _screenSize.X / 2 - titleSize.X / 2;
                spriteBatch.DrawString(ItemFont, Title, new Vector2(titleX, ypos), TitleColor);
                ypos += _itemHeight * 2 * _titleSpacing;
            }

            // Select each menu item to use the right color and image color.
            for (int i = 0; i < Items.Count; i++)
            {
                Color baseColor = EnabledColor;
                Color imageColor = Color.White;

                // Disabled color overrides selected color
                if (!Items[i].Enabled)
                {
                    baseColor = DisabledColor;
                    imageColor = new Color(255, 255, 255, 100);
                }

                // Selected color overrides 
                if (i == CurrentItem)
                {
                    baseColor = SelectColor;
                }

                // Only use the menu item color if "ColorImages" is true
                if (ColorImages)
                {
                    imageColor = baseColor;
                }

                spriteBatch.DrawString(ItemFont, Items[i].ItemText, new Vector2(xpos, ypos), baseColor);
                if (Items[i].ItemImage != null)
                {
                    spriteBatch.Draw(Items[i].ItemImage.Image, new Vector2(xpos + ImageOffset, ypos + 10), null,
                        imageColor, Items[i].ItemImage.Angle, Items[i].ItemImage.Origin,
                        Items[i].ItemImage.Scale, SpriteEffects.None, 1f);
                }

                // Draw the description
                if (Items[i].Description != string.Empty)
                {
                    spriteBatch.DrawString(DescriptionFont, Items[i].Description,
                        new Vector2((int)xpos + DescriptionOffset, (int)ypos), baseColor);
                }

                // Draw the slider bar image if necessary
                if (Items[i] is SliderMenuItem)
                {
                    spriteBatch.Draw(GravityWarsGame.slider, new Vector2((int)xpos + ImageOffset, (int)ypos + 10),
                        null, baseColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                    float knobloc = xpos + ImageOffset + (GravityWarsGame.slider.Width - 12) * ((SliderMenuItem)Items[i]).SliderValue + 2;
                    spriteBatch.Draw(GravityWarsGame.sliderKnob, new Vector2((int)knobloc, (int)ypos + 14),
                    null, baseColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                }

                ypos += _itemHeight;
            }
        }

        /// <summary>
        /// Determine which item on a menu is being selected
        /// when the user hits "enter" (including joystick).
        /// </summary>
        public MenuItem GetMenuResult(KeyboardState keyb1, KeyboardState keybOld, ControllerState gpState)
        {
            MenuItem result = null;

            if (gpState != null)
            {
                if (gpState.NewDown) down();
                if (gpState.NewUp) up();
                if (Items[CurrentItem] is SliderMenuItem)
                {
                    SliderMenuItem slider = (SliderMenuItem)Items[CurrentItem];
                    if (gpState.Left) slider.SliderLeft();
                    if (gpState.Right) slider.SliderRight();
                }
                else
                {
                    if (gpState.NewStart) result = Items[CurrentItem];
                }
            }

            // Keyboard behavior uses Else.If to ensure that escape key  cannot
            // result in multiple commands by waiting too long
            // to release it.
            if (keyb1.IsKeyDown(Keys.Escape) && keybOld.IsKeyUp(Keys.Escape))
            {
                // Return to the parent menu. It's up to the user to 
                // ensure this is not null in the menu item creation.
                if (Parent != null)
                {
                    GravityWarsGame.ThisGame.CurrentMenu = Parent;
                }
            }
            else
            {
                if (keyb1.IsKeyDown(Keys.Down) && keybOld.IsKeyUp(Keys.Down))
                {
                    down();
                }
                if (keyb1.IsKeyDown(Keys.Up) && keybOld.IsKeyUp(Keys.Up))
                {
                    up();
                }
                if (Items[CurrentItem] is SliderMenuItem)
                {
                    SliderMenuItem slider = (SliderMenuItem)Items[CurrentItem];
                    if (keyb1.IsKeyDown(Keys.Left)) slider.SliderLeft();
                    if (keyb1.IsKeyDown(Keys.Right)) slider.SliderRight();
                }
                else
                {
                    if (keyb1.IsKeyDown(Keys.Enter) && keybOld.IsKeyUp(Keys.Enter))
                        result = Items[CurrentItem];
                }
            }

            // animate images
            animateImages();

            return result;
        }

        /// <summary>
        /// Animate the menu images by using SelectedImageSpin item
        /// to make the image spin.
        /// </summary>
        private void animateImages()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].ItemImage != null)
                {
                    if (CurrentItem == i)
                    {
                        Items[i].ItemImage.Spin = SelectedImageSpin;
                    }
                    else
                    {
                        Items[i].ItemImage.Spin = 0;
                    }
                    Items[i].ItemImage.Play();
                }
            }
        }
    }
}
