/*
 * Sets up a player-ship variant whose texture depends on the player number (1 or any other) and
 * whose jet, two gun points and laser point sit at fixed image coordinates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
    public class PlayerCyclops : PlayerShip
    {  
        public PlayerCyclops(int player, GravityWarsGame g) : base(player, g)
        {
            if (player ==1)
            {
                Image = GravityWarsGame.shipTextureP1;
            }
            else
            {
                Image = GravityWarsGame.shipTextureP7;
            }
            JetPosition = new Vector2(53, 32);
            JetSeparation = 0;
            GunPosition.Add(new Vector2(23, 18));
            GunPosition.Add(new Vector2(23, 48));
            LaserPosition = new Vector2(8, 32);  
        } 

    }
}
