/*
 * A menu entry holding its text, an optional description and image, an enabled flag, and the
 * delegate run when the entry is chosen.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GravityWars
{
	public class MenuItem
    {
		public delegate void MenuMethod();

		public string ItemText;
		public string Description;
		public MenuMethod DoChoice;
		public bool Enabled;
		public SpaceObject ItemImage;

		/// <summary>
		/// A shared no-op, so that an item built from text alone still has a callable DoChoice.
		/// </summary>
		static MenuMethod doNothing = () =>
		{
		};

		/// <summary>
		/// This constructor leaves DoChoice and the strings null and Enabled false.
		/// </summary>
		public MenuItem()
		{
		}

		public MenuItem(string itemText)
	        : this(itemText, doNothing)
		{
		}

		/// <summary>
		/// Defaults: no image, enabled, and an empty description.
		/// </summary>
		public MenuItem(string itemText, MenuMethod method)
			: this(itemText, method, null, true, string.Empty)
		{
		}

		public MenuItem(string itemText, MenuMethod method, SpaceObject itemImage, bool enabled)
			: this(itemText, method, itemImage,  enabled, string.Empty)
		{
		}

		public MenuItem(string itemText, MenuMethod method, SpaceObject itemImage, bool enabled, string description)
		{
			ItemText = itemText;
			DoChoice = method;
			ItemImage = itemImage;
			Description = description;
			Enabled = enabled;
		}
	}
}
