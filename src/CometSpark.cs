/*
 * Spawns a short-lived particle from a comet, then on each Play call drifts it along a decaying
 * momentum while it grows and shifts colour along the comet gradient. Draw only renders the
 * current state, so Play must run for the colour and scale to advance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
	public class CometSpark
	{
		/// <summary>
		/// Momentum is multiplied by this each frame, so a spark keeps about 0.98^100 ≈ 13% of its
		/// speed after 100 frames.
		/// </summary>
		private static float MomentumFrameMultiplier = .98f;
		private static float sparkSpeed = 1.5f;
		private static int lifeTime = 255;

		private Color _color;
		private int _frameCount;
		private Vector2 _momentum;
		private float _scale = .4f;
		private float finalScale = .8f;
		public bool Expired = false;
		public Vector2 ScreenPos;

		public CometSpark(Comet comet)
		{
			ScreenPos = comet.Center;
			ThreadSafeRandom r = GravityWarsGame.r;
			// Adds a random burst to the comet's own momentum: a whole-degree direction in 0..359
			// times a speed of 0 to 0.99 × 1.5, at most about 1.49 per frame.
			_momentum = comet.Momentum + (Helpers.AngleToVector(MathHelper.ToRadians(r.Next(360))))*(float) r.Next(100)/100f*
			            sparkSpeed;
		}

		public void Draw(SpriteBatch spriteBatch)
		{
			spriteBatch.Draw(GravityWarsGame.fadeParticleTexture, ScreenPos, null, _color, 0, new Vector2(0, 0), _scale,
				SpriteEffects.None, 1);
		}

		public void Play()
		{
			_frameCount++;
			// Expiry is flagged when the counter reaches exactly the lifetime, so a spark lives
			// 254 drawn frames.
			if (_frameCount == lifeTime)
			{
				Expired = true;
			}
			else
			{
				float percentLife = (float) _frameCount/(float) lifeTime;
				// Scale runs linearly from 0.4 towards 0.8; at frame 127, percentLife ≈ 0.498 and
				// the scale is ≈ 0.599.
				_scale = .4f + percentLife*(finalScale - .4f);
				_color = GravityWarsGame.cometGradient.GetColor(percentLife);
				ScreenPos += _momentum;
				_momentum *= MomentumFrameMultiplier;
			}
		}
	}
}
