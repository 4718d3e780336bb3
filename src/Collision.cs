/*
 * Records one collision: the floater that was hit, the point of contact and the momentum involved,
 * all set once by the constructor.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace GravityWars
{
    public class Collision
    {
        public Floater CollisionObject;
        public Vector2 CollisionPoint;
        public Vector2 CollisionMomentum;

        public Collision(Floater floater, Vector2 collisionPoint, Vector2 collisionMomentum)
        {
            this.CollisionObject = floater;
            this.CollisionPoint = collisionPoint;
            this.CollisionMomentum = collisionMomentum;
        }
    }
}
