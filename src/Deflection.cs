/*
 * Holds the result of a collision between two space objects: each object's change in linear motion
 * and spin, their inertias, the contact point, the surface normal, the rotation tangent, momentum
 * totals and an edge-collision kind. It carries no behavior.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace GravityWars
{
    public class Deflection
    {
        public Vector2 obj1LinearDeflection;
        public Vector2 obj2LinearDeflection;
        public float obj1SpinChange;
        public float obj2SpinChange;
        public Vector2 totalObjectMomentum;
        public Vector2 surfaceNormal;
        public Vector2 collisionPoint;
        public SpaceObject collisionObject1;
        public float obj1Inertia;
        public float obj2Inertia;
        public bool invalid;
        public Vector2 rotationTangent;
        public Vector2 totalCollisionMomentum;
        public float objectSpin;
        public SpaceObject collisionObject2;
        public EdgeCollisionType edgeCollision = EdgeCollisionType.none;
        public int showCount = 1;
    }
}
