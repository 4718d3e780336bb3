/*
 * Builds a player ship that carries a turret, keeping it pinned to a fixed point on the hull by
 * re-transforming that point every frame, and passing Disintegrate, Explode and Draw on to the
 * turret after the ship's own handling. Its construction turns off the hull's guns and lasers and
 * multiplies the inherited health and energy limits by 1.8.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace GravityWars
{
	public class StarViper : PlayerShip
	{
		private ViperTurret turret;
		/// <summary>
		/// Turret mount point in the ship's image coordinates, mapped through Transform each frame.
		/// </summary>
		private Vector2 turretPos = new Vector2(67,30);

		public StarViper(int player, GravityWarsGame g)
			: base(player, g)
		{
			// The turret must exist before Image is assigned, because the constructor ends by
			// positioning it.
			turret = new ViperTurret(3,GravityWarsGame.ThisGame, this);
			if (player == 1)
			{
				Image = GravityWarsGame.shipTextureP14;
			}
			else
			{
				Image = GravityWarsGame.shipTextureP17;
			}
			LasersEnabled = false;
			NumLasers = 2;
			LaserPosition = new Vector2(19, 20);
			LaserSeparation = 20;
			LaserColor = new Color(255, 210, 0);
			LaserReloadFrames = 10;
			GunPosition.Clear();
			NumJets = 2;
			JetPosition = new Vector2(79, 27);
			JetSeparation = 7;
			ThrustPerFrame = 0.19f;
			// Multiplies whatever limit the base constructor set, e.g. 1000 becomes 1800.
			MaxHealth = (int)(MaxHealth*1.8f);
			_flamesPerFrame = 25;
			MaxEnergy = (int)(MaxEnergy*1.8f);
			positionTurret();

		}

		public override void Play()
		{
			base.Play();
			// Runs after base.Play so the turret uses this frame's moved and rotated transform.
			positionTurret();
			turret.Play();
		}
		
		private void positionTurret()
		{
			turret.Position = Vector2.Transform(turretPos, Transform);
		}

		public override void Disintegrate(Vector2 collisionPoint)
		{
			base.Disintegrate(collisionPoint);
			turret.Disintegrate();
		}
		public override void Explode()
		{
			base.Explode();
			turret.Explode();
		}

		public override void Draw()
		{
			base.Draw();
			turret.Draw(Game.spriteBatch);
		}
	}
}
