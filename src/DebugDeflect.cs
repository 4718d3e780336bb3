/*
 * Draws the vectors held by a Deflection as coloured lines from its collision point, so a
 * collision response can be inspected on screen. DrawDeflect scales each vector by 50, or by 1000
 * for the spin terms, so that small values become visible. DrawLine stretches the pixel texture
 * along each vector. Both methods draw through the game's shared SpriteBatch, so they must run
 * between its Begin and End.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
    /// <summary>
    /// Static class with methods to visualize the vectors calculated in the Deflection class
    /// </summary>
    public static class DebugDeflect
    {
        public static void DrawDeflect(Deflection deflection)
        {
            Vector2 origin = deflection.collisionPoint;

            DrawLine(origin, origin + deflection.rotationTangent * 50, Color.Red);

            DrawLine(origin, origin + deflection.collisionObject1.Momentum * 50, Color.Purple);

            DrawLine(origin, origin + deflection.obj2LinearDeflection * 50, Color.Orange);
            DrawLine(origin, origin + deflection.obj1LinearDeflection * 50, Color.Blue);

            // The white line shows only the size of the spin, while the green line keeps the sign
            // of obj1SpinChange, so a negative change points against the tangent.
            DrawLine(origin, origin + deflection.rotationTangent * Math.Abs(deflection.objectSpin) * 1000, Color.White);
            DrawLine(origin, origin + deflection.rotationTangent * deflection.obj1SpinChange * 1000, Color.Green);
        }

        public static void DrawLine(Vector2 a, Vector2 b, Color col)
        {
            // Origin (0.5, 0) pins the middle of the texture's top edge to point a.
            Vector2 origin = new Vector2(0.5f, 0f);
            Vector2 v = b - a;
            Texture2D tx = GravityWarsGame.pixel;
            float angle;
            Vector2 scale = new Vector2(1f, v.Length() / tx.Height);
            // The texture's length runs along its Y axis, so a quarter turn is subtracted. For v =
            // (10, 0), Atan2 gives 0, and the angle -PiOver2 turns the Y axis onto +X. The Y scale
            // is length over texture height, so the line spans exactly from a to b.
            angle = (float)Math.Atan2(v.Y, v.X) - MathHelper.PiOver2;
            GravityWarsGame.ThisGame.spriteBatch.Draw(tx, a, null, col, angle, origin, scale, SpriteEffects.None, 1);
        }
    }
}
