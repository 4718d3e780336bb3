/*
 * A decorative Scout that starts off the left edge at a random height, is aimed at a random point
 * on the right edge and thrusts every frame with no player control, collisions or jet sound. Once
 * it has flown past the right edge it flags itself as crashed.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace GravityWars
{
    public class BackgroundShip : Scout
    {
        public BackgroundShip(int player, GravityWarsGame g)
            : base(player, g)
        {
            // Starts 200 units left of the screen, at a height at least 100 from the top and
            // bottom edges.
            Position = new Vector2(-200, GravityWarsGame.r.Next(100, (int)GravityWarsGame.NativeScreenSize.Y - 100));
            // The target is on the right edge, offset from the vertical center by a random amount.
            Vector2 target = new Vector2(GravityWarsGame.NativeScreenSize.X, GravityWarsGame.NativeScreenSize.Y / 2 + 800 * Helpers.GetRandomScale() - 450);
            Vector2 vector = target - Position;
            // Adds a half turn to the direction angle of the travel vector.
            Angle = Helpers.VectorToAngle(vector) + (float)Math.PI;
            // The launch speed is 30 units along the direction to the target.
            Momentum = Vector2.Normalize(vector) * 30;
        }

        public override void Play()
        {
            base.Play();
            Thrust(true);
            // Waiting until the ship is two image radii past the edge lets the sprite leave the
            // screen fully before it is flagged.
            if (Position.X > GravityWarsGame.NativeScreenSize.X + ImageRadius * 2)
            {
                Crashed = true;
            }
        }

        public override void ProcessCollisions()
        {

        }

        public override void Control()
        {
        }

        protected override void playJetSound()
        {
        }

        public override void Draw()
        {
            SpriteBatch b = Game.spriteBatch;
            // The flames are drawn first so that the ship sprite covers them.
            foreach (var flame in _flames)
            {
                flame.Draw(b);
            }
            base.Draw(b);
        }
   
    }
    
}
