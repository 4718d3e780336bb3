/*
 * Creates an uncontrolled boss hub with a rotating arms sprite, four turrets riding the arm tips,
 * eight cycling lights and a pulsing iris. Play advances the turrets and the hub, then re-anchors
 * the arms and turrets to the hub's new position, spawns light flashes and drifts its live flashes
 * with the ship. Draw layers the arms, then the turrets, then the hub, then two iris sprites.
 * Disintegrating also breaks up the arms.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
	//The boss ship that's friendly to nobody. It has 4 turrets and a bunch of flashing lights. Unlikely you'll beat it, but it's fun to fight.
	public class Boss : SpaceShip
	{	
		BossTurret[] turrets = new BossTurret[4];
		public SpaceObject Arms;
		private const float turretDist = 71;
		private static float armRotationSpeed = .06f;
		private float lightDist = 30;
		private Vector2[] lights = new Vector2[8];
		private static int lightCycleFrames = 40;
		public List<Flash> Flashes = new List<Flash>();
		
		private float irisScale;
		private byte yellowIrisAlpha;

		public Boss(int player, GravityWarsGame g) : base(player, g)
		{
			Scale = 1.0f;
			Image = GravityWarsGame.bossHubTexture;
			this.NumJets = 0;
			// Health and energy scale with the global ship strength, so a strength of 1 gives
			// 20000.
			this.MaxHealth = (int)(20000f * GravityWarsGame.GlobalShipStrength);
			this.MaxEnergy = (int)(20000f * GravityWarsGame.GlobalShipStrength);
			// Triples whatever mass the base constructor set.
			this.Mass = this.Mass * 3;
			this.RotationSpeed = 0;
			PointsValue = 5000;


			Arms = new SpaceObject();
			Arms.Image = GravityWarsGame.bossArmsTexture;
			Arms.Origin = new Vector2(90, 90);
			Arms.Scale = this.Scale;
			Arms.Angle = 0;
			Arms.Position = Position;

			for (int i = 0; i < 4; i++)
			{
				turrets[i] = new BossTurret(-1, g, this);
			}
			positionTurrets();

			//Really, the UFO should only have 4 lights.
			//Why 8? Because a circle has 8 directions. Thats why.
			for(int i = 0; i < 8; i++)
			{
				// PiOver2 / 2 is 45 degrees, so the eight lights sit evenly on a circle of radius
				// lightDist around the hub.
				float angle = i * MathHelper.PiOver2 / 2f;
				float x = (float)Math.Cos(angle) * lightDist;
				float y = (float)Math.Sin(angle) * lightDist;

				lights[i] = new Vector2(x, y);
			}

			// Runs one frame at once so the arms, turrets and lights are placed before the first
			// draw.
			Play();
		}

		//Animation/movement
		public override void Play()
		{
			// A pulse value p becomes 2p - 1. The arms therefore turn one way while p is above one
			// half and the other way while it is below.
			Arms.Angle += (armRotationSpeed * ((Helpers.Pulse(1000f, _frameCount) * 2f) - 1));
			for (int i = 0; i < turrets.Length; i++)
			{
				turrets[i].Play();
			}
			base.Play();
			// Done after base.Play so the arms and turrets follow the position the hub has just
			// moved to.
			Arms.Position = this.Position;
			positionTurrets();
			flashLights();

			// Walks backward so RemoveAt does not skip the next flash. Live flashes move with the
			// boss's momentum so they stay on its lights.
			for(int i = Flashes.Count - 1; i >= 0; i--)
			{
				Flash f = Flashes[i];
				if (f.Expired)
					Flashes.RemoveAt(i);
				else
					f.Position += this.Momentum;
			}

			// The iris width swings between 0.6 and 1.0 as the pulse goes from 0 to 1, while its
			// height stays fixed.
			irisScale = .6f + Helpers.Pulse(150f, _frameCount) * .4f;
			yellowIrisAlpha = (byte)(Helpers.Pulse(220f, _frameCount) * .6f * 255f);
			
		}


		public override void Explode()
		{
			Fireball.AddToGameList(new Fireball(this) { InitialParticles = 100, PositionScattering = 3f, MaxMomentum = 2.3f, TotalFrames = 50 });
			GravityWarsGame.missileHit.Play(1f, -.5f, Helpers.GetPanValue(Position.X));
			Disintegrate(Center);
		}

		//Nothing controls it
		public override void Control(){}

		//Make the Arms spin a little too
		public override void Disintegrate(Vector2 collisionPoint)
		{
			Arms.Disintegrate();
			base.Disintegrate(collisionPoint);
		}

		private void flashLights()
		{
			// Over a cycle of 40 frames, light i fires at frame i * 5 (0, 5, 10, ... 35), so the
			// lights chase around the ring.
			int counter = _frameCount % lightCycleFrames;
			for(int i = 0; i < 8; i++)
			{
				int flashFrame = (int)((i / 8f) * lightCycleFrames);
				if(flashFrame == counter)
				{
					Flash f = new Flash(Position + lights[i], new Color(215,215,255), 6, .25f, false);
					// Each flash is added to the game's list and to this boss's list, so Play can
					// move it along with the ship.
					Flash.AddToGameList(f);
					Flashes.Add(f);
				}
			}
		}

		//Make the turrets rotate around to the position of the arms
		private void positionTurrets()
		{
			for (int i = 0; i < turrets.Length; i++)
			{
				// The turrets are spaced 90 degrees apart, starting at the arms' angle, at
				// turretDist from the hub.
				float angle = Arms.Angle + (i * MathHelper.PiOver2);
				turrets[i].Position = new Vector2((float)Math.Cos(angle) * turretDist + Position.X,
					(float)Math.Sin(angle) * turretDist + Position.Y);
			}
		}

		public override void Draw()
		{

			//The arms are drawn under the other stuff.
			Arms.Draw(Game.spriteBatch);
			for (int i = 0; i < turrets.Length; i++)
			{
				turrets[i].Draw(Game.spriteBatch);
			}

			base.Draw();

			Texture2D t;
			t = GravityWarsGame.bossIrisTexture;
			Vector2 irisOrigin = new Vector2(t.Width / 2, t.Height / 2);
			// Only the x scale pulses, so the iris narrows and widens horizontally. The yellow
			// copy is drawn on top with its own pulsing alpha.
			Game.spriteBatch.Draw(t, Position, null, Color.White, 0, irisOrigin, new Vector2(irisScale, 1f), SpriteEffects.None, 1f);
			t = GravityWarsGame.bossYellowIrisTexture;
			Color c = new Color(255, 255, 255, (int)yellowIrisAlpha);
			Game.spriteBatch.Draw(t, Position, null, c, 0, irisOrigin, new Vector2(irisScale, 1f), SpriteEffects.None, 1f);

		}


	}
}
