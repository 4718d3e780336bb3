/*
 * Defines a gem worth 200 points that is drawn with the ruby texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GravityWars
{
	public class Ruby : Gem
	{

		public Ruby(GravityWarsGame game)
			: base(game)
		{
			this.PointsValue = 200;
			Image = GravityWarsGame.rubyTexture;
		}
	}
}
