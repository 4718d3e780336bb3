/*
 * A gravity-exerting body placed at rest at the screen center, with one of two textures and a
 * random spin. Its Image setter recomputes the moment of inertia whenever the texture changes.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace GravityWars
{
	public class Planetoid : Floater
	{
		public enum PlanetoidImage
		{
			dione,
			callisto
		}

		public Planetoid(GravityWarsGame game, PlanetoidImage planetoidImage) : base(game)
		{
			ExertsGravity = true;
			Scale = 1f;
			// The random scale is multiplied by 2 degrees in radians.
			Spin = Helpers.GetRandomScale() * (MathHelper.ToRadians(4) - MathHelper.ToRadians(2));
			Angle = 0.0f;
			// callisto selects planetoidTexture, and any other value selects planetoid2Texture.
			if (planetoidImage == PlanetoidImage.callisto)
				Image = GravityWarsGame.planetoidTexture;
			else
				Image = GravityWarsGame.planetoid2Texture;
			Gravity = GravityStrength * Mass * 0.7f;
			Position = GravityWarsGame.ScreenCenter;
			Momentum = Vector2.Zero;
		}

        override public Texture2D Image
        {
            get 
            {
                return _image;
            }
            set 
            { 
                base.Image = value; 
                // The formula is I = Mass × radius² × scale². It uses the current _scale, so Scale
                // has to be set before Image for the value to match.
                _momentOfInertia = Mass * _imageRadius * _imageRadius * _scale * _scale;
            }
        }
	}
}
