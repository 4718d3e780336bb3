/*
 * Builds a gravity-exerting asteroid with a random sprite, scale, spin, angle, position and a
 * drifting momentum, in one of three ways: a random scale, a given scale, or a given scale and
 * sprite. Each constructor sets the scale first, then assignScaledImage picks a small or full-size
 * texture and collision mask and sets Gravity. Only then does init place and launch the asteroid,
 * so ImageRadius reflects the chosen image and scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GravityWars
{
	public class Asteroid : Floater
	{
		private bool _randomizeScale = true;

		public Asteroid(GravityWarsGame game): base(game)
		{
			// Next(6) + 1 gives sprite indexes 1 to 6.
			int spriteIndex = GravityWarsGame.r.Next(6) + 1;
            if(_randomizeScale)
			    this.Scale = (50 + GravityWarsGame.r.Next(50) + GravityWarsGame.r.Next(100)) / 200f;
			assignScaledImage(spriteIndex);
			init(game);
		}

		public Asteroid(GravityWarsGame game, float scale) : base(game)
		{
			int spriteIndex = GravityWarsGame.r.Next(6) + 1;
			this.Scale = scale;
			_randomizeScale = false;
			assignScaledImage(spriteIndex);
			init(game);

		}

		public Asteroid(GravityWarsGame game, float scale, int asteroidImageIndex): base(game)
		{
			this.Scale = scale;
			_randomizeScale = false;
			assignScaledImage(asteroidImageIndex);
			init(game);
		}

		public override Texture2D Image
		{
			get
			{
				return _image;
			}
			set
			{
				base.Image = value;
				// Runs after the base setter, so the moment of inertia is computed from the state
				// that setter leaves.
				this._momentOfInertia = Helpers.GetMomentOfInertia(_imageArray, Origin);
			}
		}

		private void init(GravityWarsGame game)
		{
            ExertsGravity = true;
            
			// Spin is 0 to 0.99 of MaxSpin, in steps of 0.01.
			this.Spin = GravityWarsGame.r.Next(100) / 100f * Floater.MaxSpin;

			this.Angle = MathHelper.ToRadians(GravityWarsGame.r.Next(360));

			this.Position = Helpers.GetRandomPositionAwayFromShips(GravityWarsGame.ThisGame.ships, this.ImageRadius, this.ImageRadius);
			// Adding a right angle to the direction from the screen center makes the asteroid move
			// sideways around the center. The random term adds between -10 and +9 degrees of
			// jitter.
			float momentumAngle = Helpers.VectorToAngle(this.Position - GravityWarsGame.ScreenCenter) + MathHelper.PiOver2 + MathHelper.ToRadians(GravityWarsGame.r.Next(20)-10);
			this.Momentum = Floater.MaxMomentum * Helpers.AngleToVector(momentumAngle) * (0.5f + (0.5f * Helpers.GetRandomScale()));

			
		}

		private void assignScaledImage(int imageIndex)
		{
			// Small scales use the small texture scaled back up. For example, 0.3 becomes 0.5 of
			// the small image.
			if(this.Scale <= 0.6f)
			{
				this.Scale = this.Scale / 0.6f;
				Image = _game.smallAsteroidTexture[imageIndex];
				_collisionMask = GravityWarsGame.smallAsteroidCollisionMask[imageIndex];
			}
			else
			{
				Image = _game.asteroidTexture[imageIndex];
				_collisionMask = GravityWarsGame.asteroidCollisionMask[imageIndex];
			}

			// Set last, after the image and mask are in place.
			this.Gravity = GravityStrength * Mass;  
		}

	}
}
