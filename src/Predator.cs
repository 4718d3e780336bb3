/*
 * Configures a player ship variant with no lasers, three gun mounts, two jets, faster thrust, more
 * flames and 30% more maximum health than the base ship. Player 1 gets one texture, and every
 * other player number gets the other.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GravityWars
{
	public class Predator : PlayerShip
	{
		public Predator(int player, GravityWarsGame g)
			: base(player, g)
		{
			if (player == 1)
			{
                Image = GravityWarsGame.shipTextureP13;
			}
			else
			{
                Image = GravityWarsGame.shipTextureP15;
			}
			this.LasersEnabled = false;
			this.NumLasers = 0;
			// Clears the inherited gun positions so that only these three mounts remain.
			this.GunPosition.Clear();
			this.GunPosition.Add(new Vector2(45, 7));
			this.GunPosition.Add(new Vector2(48, 28));
			this.GunPosition.Add(new Vector2(45, 49));
			this.NumJets = 2;
			this.JetPosition = new Vector2(79, 19);
			this.JetSeparation = 18;
            this.ThrustPerFrame = 0.18f;
			this.MaxHealth = (int)(this.MaxHealth * 1.3f);
			_flamesPerFrame = 25;
		}



	}
}
