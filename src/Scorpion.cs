/*
 * Configures a PlayerShip variant. It picks a texture by player number, sets two jets and two
 * lasers with their offsets and colour, and replaces the inherited gun positions with a single
 * gun. It then tunes reload time, thrust and energy.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{

    /// <summary>
    /// Scorpion class.  A normal player ship with a few twists...
    /// </summary>
    
    public class Scorpion : PlayerShip
    {
        public Scorpion(int player, GravityWarsGame g) : base(player, g)
        {
            // Player 1 gets one texture; any other player number gets the other.
            if (player == 1)
                Image = GravityWarsGame.shipTextureP12;
            else
                Image = GravityWarsGame.shipTextureP16;

            NumJets = 2;
            JetPosition = new Vector2(69, 23);
            JetSeparation = 7;

            NumLasers = 2;
            LaserPosition = new Vector2(0, 22);
            LaserSeparation = 10;
            LaserColor = Color.LimeGreen;

            // Clearing first drops any gun positions the base constructor added, leaving exactly
            // one.
            GunPosition.Clear();
            GunPosition.Add(new Vector2(31, 27));

            //Custom modifications
            LaserReloadFrames = 10; //Maximum machine gun action
            ThrustPerFrame = 0.2f;
            // Scales the MaxEnergy already set by the base constructor, which runs first; a base
            // value of 1000 becomes 1500.
            MaxEnergy = (int)(MaxEnergy * 1.5f);
        }
    }
}
