/*
 * Creates a short-lived light burst that grows to full size, then shrinks to nothing and marks
 * itself Expired. Each Play call advances one frame and plays a sound on the first frame if asked
 * to. Draw renders a core sprite with four spikes. AddToGameList registers a flash with the game
 * under a lock.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.DirectX.DirectInput;

namespace GravityWars
{
	public class Flash : IPlayable
	{
		public Vector2 Position;
		private float _scale;	
		private int _duration = 5;
		private int _maxFlashFrame = 2;
		private int _frameCount = 0;
		private float _baseScale = 1f;
		private Color _color = Color.White;
		private bool _playSound = true;
		public bool Expired;
		
		public Flash(Vector2 position, Color color, int duration, float scale, bool playSound)
		{
			this.Position = position;
			this._color = color;
			this._duration = duration;
			this._baseScale = scale;
			this._playSound = playSound;
		}
		
		public Flash(Vector2 position)
		{
			// Keeps the defaults: 5 frames, white, scale 1, and sound on.
			this.Position = position;
		}

		public void Play()
		{
			if(_frameCount == 0 && _playSound)
			{
				GravityWarsGame.flashSound.Play(1f, 0f, Helpers.GetPanValue(Position.X));
			}
				
			_frameCount++;
			if(_frameCount >= _duration)
				Expired = true;

			// With duration 6 and scale 0.25, the scale is 0.125 at frame 1 and 0.25 at frame 2.
			// It then falls to 0.1875 at frame 3 and reaches 0 at frame 6, when Expired is already
			// set.
			if(_frameCount <= _maxFlashFrame)
				_scale = (float)_frameCount / (float)_maxFlashFrame * _baseScale;
			else
				_scale = (1f - ((float)(_frameCount - _maxFlashFrame) / (float)(_duration - _maxFlashFrame))) * _baseScale;
		}
		
		public void Draw(SpriteBatch spriteBatch)
		{
			Texture2D t = GravityWarsGame.flashTexture;
			Vector2 origin = new Vector2(t.Width / 2, t.Height / 2);
			spriteBatch.Draw(t, Position, null, _color, 0, origin, _scale, SpriteEffects.None, 1f);
			
			// Equal to _scale times (_scale / _baseScale), so the spikes shrink faster than the
			// core: at half the core size they are at a quarter of their full length.
			float size = _scale * _scale / _baseScale;
			// The origin sits at the middle of the left edge, so each of the four rotations (0,
			// 90, 180 and -90 degrees) makes a spike that points outward from Position.
			origin = new Vector2(0, GravityWarsGame.flashSpikeTexture.Height / 2);
			spriteBatch.Draw(GravityWarsGame.flashSpikeTexture, Position, null, _color, 0, origin, new Vector2(size, 1f), SpriteEffects.None, 1f);	
			spriteBatch.Draw(GravityWarsGame.flashSpikeTexture, Position, null, _color, (float)System.Math.PI / 2f, origin, new Vector2(size, 1f), SpriteEffects.None, 1f);	
			spriteBatch.Draw(GravityWarsGame.flashSpikeTexture, Position, null, _color, (float)System.Math.PI, origin, new Vector2(size, 1f), SpriteEffects.None, 1f);	
			spriteBatch.Draw(GravityWarsGame.flashSpikeTexture, Position, null, _color, 0 - (float)System.Math.PI / 2f, origin, new Vector2(size, 1f), SpriteEffects.None, 1f);	
		}

		private static object locker = new object();
		public static void AddToGameList(Flash f)
		{
			lock(locker)
			{
				GravityWarsGame.ThisGame.flashes.Add(f);
			}
		}
	}
}
