/*
 * Detects and resolves collisions between sprite-based space objects, screen edges, beam points
 * and shields, with no state held between calls. Overlap tests map texel coordinates from one
 * object into another's texture through the world transforms, and read alpha values from Color[,]
 * arrays indexed [x, y]. Most passes visit every second texel, or use a precomputed collision mask
 * of such texels, to cut the work. Once contact points are found, the CalculateDeflection
 * overloads turn each point into a Deflection. AverageDeflection merges them, and
 * CalculateTransferredDeflection passes a deflection on through a second contact or a screen edge.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Linq;
namespace GravityWars
{
    public static class CollisionEngine
    {   
        /*-------------------------------------------------------------------------------
        *  Returns whether or not an object has collided with one or more of the screen
        *  edges. It will need an average position as well as the full collision mask.
        -------------------------------------------------------------------------------*/
        public static EdgeCollision EdgeCollide(Vector2 screenSize, SpaceObject obj)
        {
            //Each object has a minimum imagearray radius; if this object is permanently near the edge of the screen,
            //There's no point in going through the whole collision array to get collision data.
            float rad = obj.ImageRadius;
            // The object's position is its centre for this test: when it lies more than
            // ImageRadius inside all four edges, no edge can be touched. Example: radius 40 on an
            // 800-wide screen passes for X from 40 to 760, exclusive at both ends, and returns the
            // flags unset without walking any pixels.
            if (obj.Position.X > rad && obj.Position.Y > rad && obj.Position.X < screenSize.X-rad && obj.Position.Y < screenSize.Y - rad)
            {
                return new EdgeCollision();
            }
            
            // The sparse collision mask is used when the object has one. Otherwise the full image
            // is scanned texel by texel, which costs more per call.
            if (obj.CollisionMask != null)
                return checkEdgeCollisions(screenSize, obj.CollisionMask, obj.Transform);
            else
                return checkEdgeCollisions(obj.ImageArray, obj.Transform, screenSize);
        }

        /// <summary>
        /// Tests whether any solid texel, once moved into world space by mat, lies in the ring
        /// between innerRadius and outerRadius around center. The first texel found ends the
        /// search, so the cost depends on where in the scan the hit comes.
        /// </summary>
        public static bool RadiusCollision(Color[,] tex, Matrix mat, Vector2 center, float innerRadius, float outerRadius, byte alphaThreshold)
        {
            int texWidth = tex.GetLength(0);
            int texHeight = tex.GetLength(1);

            //Go row by row and column by column.
            int gridCount = 2;
            // Only even x and y are visited, about a quarter of the texels. A ring thinner than
            // the gap between samples can therefore be missed.
            for (int x1 = 0; x1 < texWidth; x1 += gridCount)
            {
                for (int y1 = 0; y1 < texHeight; y1 += gridCount)
                {
                    //Ignore this pixel if it's not solid
                    if (tex[x1, y1].A < alphaThreshold)
                        continue;

                    Vector2 v1 = new Vector2(x1, y1);
                    // mat maps texel coordinates to world coordinates, so center and both radii
                    // are in world units.
                    Vector2 v2 = Vector2.Transform(v1, mat);
                    float dist = Vector2.Distance(v2, center);

                    // Both bounds are inclusive. With inner 10 and outer 20, distances 10, 15 and
                    // 20 all count as hits, and 9.9 does not.
                    if (dist <= outerRadius && dist >= innerRadius)
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Same ring test as the texture overload, but over points already chosen as solid. No
        /// alpha check is made, and an empty mask returns false.
        /// </summary>
        public static bool RadiusCollision(List<Vector2> collisionMask, Matrix mat, Vector2 center, float innerRadius, float outerRadius)
        {
            for (int i = 0; i < collisionMask.Count; i++)
            {
                Vector2 v1 = collisionMask[i];
                Vector2 v2 = Vector2.Transform(v1, mat);
                float dist = Vector2.Distance(v2, center);

                if (dist <= outerRadius && dist >= innerRadius)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Single-point form of the ring test, used by beam checks against shields.
        /// </summary>
        public static bool RadiusCollision(Vector2 position, Vector2 center, float innerRadius, float outerRadius)
        {
            float dist = Vector2.Distance(position, center);

            return (dist <= outerRadius && dist >= innerRadius);
        }

        /// <summary>
        /// Builds an outline mask: solid texels on the even grid that lie within surfaceDepth of a
        /// transparent texel. Deep interior texels are left out, so later overlap tests walk far
        /// fewer points than a full scan.
        /// </summary>
        public static List<Vector2> MakeCollisionMask(Color[,] texture, float surfaceDepth, byte alphaThreshold)
        {
            List<Vector2> mask = new List<Vector2>();

            int texWidth = texture.GetLength(0);
            int texHeight = texture.GetLength(1);
            for (int x1 = 0; x1 < texWidth; x1+=2)
            {
                for (int y1 = 0; y1 < texHeight; y1 += 2)
                {
                    if (texture[x1, y1].A > alphaThreshold)
                    {
                        // A solid texel in the left or top band narrower than surfaceDepth is kept
                        // without the neighbour search.
                        if (x1 < surfaceDepth || y1 < surfaceDepth)
                        {
                            mask.Add(new Vector2(x1, y1));
                            continue;
                        }
                        // The search box is clamped to the texture, and its upper bounds are
                        // exclusive. Example: surfaceDepth 3 at (10, 10) covers x and y from 7 to
                        // 12. The (int) cast truncates, so a depth of 2.5 gives a box of ±2 while
                        // the distance test still uses 2.5.
                        int xMin = x1 - (int)surfaceDepth;
                        if (xMin < 0) xMin = 0;
                        int xMax = x1 + (int)surfaceDepth;
                        if (xMax > texWidth) xMax = texWidth;
                        int yMin = y1 - (int)surfaceDepth;
                        if (yMin < 0) yMin = 0;
                        int yMax = y1 + (int)surfaceDepth;
                        if (yMax > texHeight) yMax = texHeight;
                        bool foundSurface = false;
                        for (int x2 = xMin; x2 < xMax; x2++)
                        {
                            for (int y2 = yMin; y2 < yMax; y2++)
                            {
                                // Only neighbours strictly inside the circle of radius
                                // surfaceDepth count, so the box corners are ignored. A neighbour
                                // with alpha at or below the threshold marks the texel as surface.
                                float dist = (float)Math.Sqrt((x1-x2) * (x1-x2) + (y1-y2) * (y1-y2));
                                if (dist < surfaceDepth)
                                {
                                    if (texture[x2, y2].A <= alphaThreshold)
                                    {
                                        mask.Add(new Vector2(x1, y1));
                                        foundSurface = true;
                                        break;
                                    }
                                }                                
                            }
                            // Once the texel has been added, both loops stop, so each texel enters
                            // the mask at most once.
                            if (foundSurface)
                                break;
                        }
                    }
                }
            }

            return mask;
        }

        /// <summary>
        /// Keeps every solid texel on the even grid, with no outline filtering. The mask is larger
        /// than MakeCollisionMask's output but also covers the interior.
        /// </summary>
        public static List<Vector2> MakeSimpleCollisionMask(Color[,] tex, byte alphaThreshold)
        {
            List<Vector2> mask = new List<Vector2>();

            int texWidth = tex.GetLength(0);
            int texHeight = tex.GetLength(1);
            for (int x1 = 0; x1 < texWidth; x1 += 2)
            {
                for (int y1 = 0; y1 < texHeight; y1 += 2)
                {
                    if (tex[x1, y1].A > alphaThreshold)
                    {
                        mask.Add(new Vector2(x1, y1));
                    }
                }
            }

            return mask;
            
        }

        public static List<Vector2> MakeSimpleCollisionMask(Color[,] tex)
        {
            // Threshold 0 keeps any texel with nonzero alpha.
            return MakeSimpleCollisionMask(tex, 0);
        }

        /// <summary>
        /// Walks from collisionPoint one world unit at a time until it reaches a point that is
        /// clear of objHit's image. The direction is the unit vector of objHit.Momentum minus
        /// objHitting.Momentum, and the first clear point is returned.
        /// </summary>
        public static Vector2 GetNearestSurfacePoint(Vector2 collisionPoint, SpaceObject objHit, SpaceObject objHitting)
        {
            // Multiplying by -1 reverses the difference. Example: hit object at (0, 0) and hitting
            // object at (3, 0) give a drift direction of (-1, 0).
            Vector2 momentum = (objHitting.Momentum - objHit.Momentum) * -1;
            if (momentum == Vector2.Zero)
                return collisionPoint; //no relative motion, no direction to drift in
            
            Vector2 normal = Vector2.Normalize(momentum);

            Vector2 drift = collisionPoint;

            // The loop has no step limit. It ends only when IsPointClear returns true, which also
            // happens once the point maps outside the texture bounds.
            while (true)
            {
                drift += normal;

                if (IsPointClear(objHit.ImageArray, objHit.Transform, drift, objHit.AlphaThreshold))
                    break;
            }

            return drift;
        }
        /// <summary>
        /// Returns true if the point is not located on a solid pixel in tex1
        /// </summary>
        public static bool IsPointClear(Color[,] tex1, Matrix mat1, Vector2 point, byte alphaThreshold)
        {
            // mat1 maps texels to world, so its inverse maps the world point back into texel
            // space.
            Matrix mat1to2 = Matrix.Invert(mat1);

            Vector2 pos2 = Vector2.Transform(point, mat1to2);
            // Points that map outside the texture count as clear. The bounds are checked on the
            // float value, so -0.5 counts as outside and is not truncated to 0.
            if (pos2.X < 0 || pos2.X >= tex1.GetLength(0))
                return true;
            if (pos2.Y < 0 || pos2.Y >= tex1.GetLength(1))
                return true;


            byte a = tex1[(int)pos2.X, (int)pos2.Y].A;
            // A pixel whose alpha equals the threshold counts as solid here. The mask builders,
            // which use >, count it as empty.
            return (a < alphaThreshold);
        }

        /// <summary>
        /// Estimates the outward surface normal at collisionPoint. It samples 32 points on a circle
        /// of radius 6 and adds up the offsets of those that are clear of the object. On a flat
        /// edge only the outside half is clear, so the sum points away from the solid side.
        /// </summary>
        public static Vector2 GetNormalAtPoint(Vector2 collisionPoint, SpaceObject obj)
        {
            int res = 32;
            int dist = 6;
            float interval = MathHelper.TwoPi/res;
            Vector2 gradient = new Vector2(0, 0);
            float angle = 0;
            int openPoints = 0;
            for (int i = 0; i < res; i++)
            {
                Vector2 v = collisionPoint + Helpers.AngleToVector(angle)*dist;
                if (IsPointClear(obj.ImageArray, obj.Transform, v, obj.AlphaThreshold))
                {
                    openPoints++;
                    // Only clear samples add to the sum, so solid samples pull nothing toward the
                    // interior.
                    gradient += v - collisionPoint;
                }
                angle += interval;
            }
            // A zero vector means no usable normal. This happens when the point is fully outside
            // (all clear), fully inside (none clear), or when clear samples sit opposite each
            // other and cancel. Callers treat zero as a signal to discard.
            if (openPoints == res || openPoints == 0 || gradient == Vector2.Zero)
                return new Vector2(0, 0);
            else
                return Vector2.Normalize(gradient);
        }

        public static List<Vector2> TextureCollisionPoints(List<Vector2> collisionMask, Matrix mat1, Color[,] tex2, Matrix mat2)
        {
            return TextureCollisionPoints(collisionMask, mat1, tex2, mat2, 0);
        }

        /// <summary>
        /// Unlike TexturesCollide, this collects every mask point that lands on a texel of tex2
        /// with alpha above the threshold. The points are returned in world space, and the list is
        /// empty when nothing overlaps.
        /// </summary>
        public static List<Vector2> TextureCollisionPoints(List<Vector2> collisionMask, Matrix mat1, Color[,] tex2, Matrix mat2, byte alphaThreshold)
        {
            List<Vector2> overlapPoints = new List<Vector2>();
            
            // XNA multiplies row vectors on the left, so this product applies mat1 first (local to
            // world) and then the inverse of mat2 (world to tex2's texel space).
            Matrix mat1to2 = mat1 * Matrix.Invert(mat2);
            int texWidth = tex2.GetLength(0);
            int texHeight = tex2.GetLength(1);
            for (int i = 0; i < collisionMask.Count; i++)
            {
                Vector2 maskPoint = collisionMask[i];
                Vector2 pos2 = Vector2.Transform(maskPoint, mat1to2);
                // The cast truncates toward zero, so a fractional position is sampled at the texel
                // toward zero. Bounds are checked on the integer values.
                int x2 = (int)pos2.X;
                int y2 = (int)pos2.Y;
                if (x2 < 0 || x2 >= texWidth)
                    continue;
                if (y2 < 0 || y2 >= texHeight)
                    continue;
                if (tex2[x2, y2].A > alphaThreshold)
                {
                    // The stored point is the mask point moved into world space by mat1, not its
                    // tex2 position.
                    overlapPoints.Add(Vector2.Transform(maskPoint, mat1));
                }
            }

            return overlapPoints;
        }

        /// <summary>
        /// Full-texture form of the point collection. It scans tex1 on the even grid, and both
        /// textures count any nonzero alpha as solid, with no threshold parameter.
        /// </summary>
        public static List<Vector2> TextureCollisionPoints(Color[,] tex1, Matrix mat1, Color[,] tex2, Matrix mat2)
        {
            List<Vector2> overlapPoints = new List<Vector2>();

            // Transform mat1 from mat1 frame of reference to mat2 frame of reference
            Matrix mat1to2 = mat1 * Matrix.Invert(mat2);

            int texWidth = tex1.GetLength(0);
            int texHeight = tex1.GetLength(1);
            int mat2Width = tex2.GetLength(0);
            int mat2Height = tex2.GetLength(1);
            // For each point in mat1
            for (int x1 = 0; x1 < texWidth; x1+=2)
            {
                for (int y1 = 0; y1 < texHeight; y1+=2)
                {                    
                    Vector2 pos1 = new Vector2(x1, y1);
                    // Find the analogous position in the 2nd object space.
                    Vector2 pos2 = Vector2.Transform(pos1, mat1to2);

                    int x2 = (int)pos2.X;
                    int y2 = (int)pos2.Y;

                        // If the pixel is within the bounds of mat2
                    if ((x2 < 0) || (x2 >= mat2Width))
                        continue;
                    if ((y2 < 0) || (y2 >= mat2Height))
                        continue;
                            // If the pixel is a solid (non-transparent) pixel
                    if (tex1[x1, y1].A == 0)
                        continue;

                    if (tex2[x2, y2].A == 0)
                        continue;

                    overlapPoints.Add(Vector2.Transform(pos1, mat1));
                    
                }
            }

            return overlapPoints;
        }
        ///<summary>
        /// if a collision occurs between tex1 and tex2, will return the point in world space of the collision.
        /// will return a vector2 of -1,-1 if no collision is detected.
        /// </summary>
        public static Vector2 TexturesCollide(List<Vector2> collisionMask, Matrix mat1, Color[,] tex2, Matrix mat2)
        {
            return TexturesCollide(collisionMask, mat1, tex2, mat2, 0);
        }

        public static Vector2 TexturesCollide(Color[,] tex1, Matrix mat1, Color[,] tex2, Matrix mat2)
        {
            return TexturesCollide(tex1, mat1, tex2, mat2, 0, 0);
        }

        /// <summary>
        /// Returns the first mask point that lands on a solid texel of tex2, moved into world
        /// space. The mask order therefore decides which contact is reported when several exist.
        /// </summary>
        public static Vector2 TexturesCollide(List<Vector2> collisionMask, Matrix mat1, Color[,] tex2, Matrix mat2, byte alphaThreshold)
        {
            Matrix mat1to2 = mat1 * Matrix.Invert(mat2);

            int texWidth = tex2.GetLength(0);
            int texHeight = tex2.GetLength(1);
            for (int i = 0; i < collisionMask.Count; i++)
            {
                Vector2 maskPoint = collisionMask[i];
                Vector2 pos2 = Vector2.Transform(maskPoint, mat1to2);
                int x2 = (int)pos2.X;
                int y2 = (int)pos2.Y;
                if (x2 < 0 || x2 >= texWidth)
                    continue;
                if (y2 < 0 || y2 >= texHeight)
                    continue;
                if (tex2[x2, y2].A > alphaThreshold)
                {
                    return Vector2.Transform(maskPoint, mat1); //returning world space points.
                }
            }

            // GravityWarsGame.InvalidVector2 is the no-hit result, so callers compare against it
            // rather than against a null value.
            return GravityWarsGame.InvalidVector2;
        }

        /// <summary>
        /// CollisionEngine.TexturesCollide is a function that takes two textures, what point in world/viewable space they occupy, and
        /// determines whether or not pixels positively overlap. If so, it returns the collision point in world/viewable space. It returns (-1,-1)
        /// if they do not overlap.
        /// </summary>
        public static Vector2 TexturesCollide(Color[,] tex1, Matrix mat1, Color[,] tex2, Matrix mat2, byte alphaThreshold1, byte alphaThreshold2)
        {
            //  Transform mat1 from mat1 frame of reference to mat2 frame of reference
            Matrix mat1to2 = mat1 * Matrix.Invert(mat2);

            // Each texture has its own threshold here: a texel is solid when its alpha is strictly
            // above that threshold. The transform into tex2 space is only done for texels of tex1
            // that pass their own test.
            int texWidth = tex1.GetLength(0);
            int texHeight = tex1.GetLength(1);
            int mat2Width = tex2.GetLength(0);
            int mat2Height = tex2.GetLength(1);
            // For each point in mat1
            for (int x1 = 0; x1 < texWidth; x1+=2) //REDUCE the load
            {
                for (int y1 = 0; y1 < texHeight; y1+=2)
                {
                    
                    // If the pixel is a solid:
                    if (tex1[x1, y1].A > alphaThreshold1) 
                    {
                        Vector2 pos1 = new Vector2(x1, y1);

                        Vector2 pos2 = Vector2.Transform(pos1, mat1to2);

                        int x2 = (int)pos2.X;
                        int y2 = (int)pos2.Y;

                        // If the pixel is within the bounds of mat2
                        if ((x2 >= 0) && (x2 < mat2Width))
                        {
                            if ((y2 >= 0) && (y2 < mat2Height))
                            {
                                // If the pixel is a solid (ie not transparent) pixel:
                                if (tex2[x2, y2].A > alphaThreshold2)
                                {
                                    return Vector2.Transform(pos1, mat1); //now returning world space points.
                                }
                            }
                        }
                    }
                }
            }

            return GravityWarsGame.InvalidVector2;
        }
        
        /// <summary>
        /// Tests one beam point against the screen bounds, every object's solid pixels and every
        /// shield's ring. Collision is set on any hit, but CollisionObject is set only by an object
        /// pixel hit.
        /// </summary>
        public static BeamCollision DetectBeamCollision(Vector2 position, IEnumerable<SpaceObject> objs, IEnumerable<Shield> shields)
        {
            List<SpaceObject> objects = objs.ToList<SpaceObject>();
            BeamCollision output = new BeamCollision();
            // A point outside the native screen counts as a collision with no object, and returns
            // before any object or shield is checked. The bounds are inclusive, so x equal to the
            // width is still inside.
            if (position.X < 0 || position.X > GravityWarsGame.NativeScreenSize.X || position.Y < 0 || position.Y > GravityWarsGame.NativeScreenSize.Y)
            {
                output.Collision = true;
                return output;
            }
            // The loop does not stop at the first hit. If several objects cover the point, the
            // last one in the sequence is recorded.
            for (int i = 0; i < objects.Count(); i++)
            {
                SpaceObject obj = objects[i];
                if (!IsPointClear(obj.ImageArray, obj.Transform, position, obj.AlphaThreshold))
                {
                    output.Collision = true;
                    output.CollisionObject = obj;
                }
            }
            foreach (Shield s in shields)
            {
                // Shield radii are shared static values from Shield, so every shield tests the
                // same ring around its own position.
                if (RadiusCollision(position, s.Position, Shield.InnerRadius, Shield.OuterRadius))
                {
                    output.Collision = true;
                }
            }
            return output;
        }
    

        /// <summary>
        /// Moves each mask point into world space and raises one flag per screen side that a point
        /// reaches or passes. The comparisons use &lt;= 0 and &gt;= size, so touching the line
        /// counts. ONEDGE is true if any flag is set.
        /// </summary>
        private static EdgeCollision checkEdgeCollisions(Vector2 screenSize, List<Vector2> collisionMask, Matrix mat)
        {
            //Variables to return
            bool left = false;
            bool right = false;
            bool top = false;
            bool bottom = false;

            foreach (Vector2 maskPoint in collisionMask)
            {
                Vector2 pos2 = Vector2.Transform(maskPoint, mat);
                //Check X then Y.

                if (pos2.X <= 0) left = true;
                if (pos2.Y <= 0) top = true;
                if (pos2.X >= screenSize.X) right = true;
                if (pos2.Y >= screenSize.Y) bottom = true;
            }

            EdgeCollision e = new EdgeCollision();
            e.LEFT = left;
            e.RIGHT = right;
            e.TOP = top;
            e.BOTTOM = bottom;
            e.ONEDGE = (left || right || top || bottom);
            return e;
        }

        /// <summary>
        /// Same edge test as the mask overload, but over every texel with nonzero alpha, stride 1.
        /// Only the parameter order tells the two overloads apart.
        /// </summary>
        private static EdgeCollision checkEdgeCollisions(Color[,] tex, Matrix mat, Vector2 screenSize)
        {
            int texWidth = tex.GetLength(0);
            int texHeight = tex.GetLength(1);
            //Variables to return
            bool left = false;
            bool right = false;
            bool top = false;
            bool bottom = false;
            for (int x1 = 0; x1 < texWidth; x1++)
            {
                for (int y1 = 0; y1 < texHeight; y1++)
                {
                    
                   // If the pixel is a solid: 

                    if (tex[x1, y1].A > 0)
                    {
                        Vector2 pos1 = new Vector2(x1, y1);

                        Vector2 pos2 = Vector2.Transform(pos1, mat);
                        //Check X then Y.

                        if (pos2.X <= 0) left = true;
                        if (pos2.Y <= 0) top = true;
                        if (pos2.X >= screenSize.X) right = true;
                        if (pos2.Y >= screenSize.Y) bottom = true;
                    }
                    
                }
            }

            EdgeCollision e = new EdgeCollision();
            e.LEFT = left;
            e.RIGHT = right;
            e.TOP = top;
            e.BOTTOM = bottom;
            e.ONEDGE = (left || right || top || bottom);
            return e;
        }

        /// <summary>
        /// Averages a list of deflections. Entries must be non-null, since each entry's invalid
        /// flag is read. If no entry is valid, the result is marked invalid.
        /// </summary>
        public static Deflection AverageDeflection(List<Deflection> deflections)
        {
            int validDeflections = 0;
            Deflection avg = new Deflection();

            foreach (Deflection d in deflections)
            {
                // Only valid entries add to the deflection, spin, collision momentum and tangent
                // sums.
                if (!(d.invalid))
                {
                    avg.obj2LinearDeflection += d.obj2LinearDeflection;
                    avg.obj1LinearDeflection += d.obj1LinearDeflection;
                    avg.obj1SpinChange += d.obj1SpinChange;
                    avg.obj2SpinChange += d.obj2SpinChange;
                    avg.totalCollisionMomentum += d.totalCollisionMomentum;
                    avg.rotationTangent += d.rotationTangent;
                    validDeflections++;
                }

                // Every entry, valid or not, adds to the normal, point, object momentum and
                // inertia sums. CalculateDeflection fills object momentum and inertia even when it
                // marks an entry invalid.
                avg.surfaceNormal += d.surfaceNormal;
                avg.collisionPoint += d.collisionPoint;
                avg.totalObjectMomentum += d.totalObjectMomentum;
                avg.obj1Inertia += d.obj1Inertia;
            } 
            //divide by nOfDeflections
            avg.obj2LinearDeflection /= validDeflections;
            // The two groups divide by different counts. Example: three entries with one invalid
            // average spin over 2 and surfaceNormal over 3.
            avg.obj1LinearDeflection /= validDeflections;
            avg.obj1SpinChange /= validDeflections;
            avg.obj2SpinChange /= validDeflections;
            avg.totalCollisionMomentum /= validDeflections;
            avg.rotationTangent /= validDeflections;
            avg.obj1Inertia /= deflections.Count;
            avg.surfaceNormal /= deflections.Count;
            avg.collisionPoint /= deflections.Count;
            avg.totalObjectMomentum /= deflections.Count;
            
            //check for validity of deflection
            if (validDeflections == 0)
                avg.invalid = true;
            return avg;

        }

        /// <summary>
        /// Builds one Deflection for each screen edge the object touches while its momentum points
        /// out through that edge. An object moving back inward gets none, and a corner contact can
        /// give two.
        /// </summary>
        public static List<Deflection> GetEdgeDeflections(SpaceObject obj)
        {
            List<Deflection> output = new List<Deflection>();

            
            EdgeCollision ec = EdgeCollide(GravityWarsGame.NativeScreenSize, obj);
            Deflection d;
            if (ec.LEFT)
            {
                if (obj.Momentum.X < 0)
                {
                    d = new Deflection();
                    d.edgeCollision = EdgeCollisionType.left;
                    // The deflection is -2 times the outward component, so adding it reverses that
                    // component. Example: Momentum.X = -3 at the left edge gives (6, 0), which
                    // turns -3 into +3.
                    d.obj2LinearDeflection = new Vector2(obj.Momentum.X * -2, 0);
                    output.Add(d);
                }
            }

            if (ec.RIGHT)
            {
                if (obj.Momentum.X > 0)
                {
                    d = new Deflection();
                    d.edgeCollision = EdgeCollisionType.right;
                    d.obj2LinearDeflection = new Vector2(obj.Momentum.X * -2, 0);
                    output.Add(d);
                }
            }

            if (ec.TOP)
            {
                if (obj.Momentum.Y < 0)
                {
                    d = new Deflection();
                    d.edgeCollision = EdgeCollisionType.top;
                    d.obj2LinearDeflection = new Vector2(0, obj.Momentum.Y * -2);
                    output.Add(d);
                }
            }

            if (ec.BOTTOM)
            {
                if (obj.Momentum.Y > 0)
                {
                    d = new Deflection();
                    d.edgeCollision = EdgeCollisionType.bottom;
                    d.obj2LinearDeflection = new Vector2(0, obj.Momentum.Y * -2);
                    output.Add(d);
                }
            }

            return output;
        }

        /// <summary>
        /// Result of passing a deflection through a second contact. obj1 and the unprefixed fields
        /// describe the secondary contact's object, while obj2 and the Reflected fields describe
        /// the primary object's response.
        /// </summary>
        public class IndirectDeflection
        {
            public SpaceObject obj1; //the object that experienced the indirect deflection
            public SpaceObject obj2; //the object that was involved in the indirect deflection (calculating obj1's change)
            public float SpinChange;
            public Vector2 LinearDeflection;
            public float ReflectedSpinChange; //The change obj1 caused to obj2
            public Vector2 ReflectedLinearDeflection;
            public float ReflectedMomentumLength;
        }

        /// <summary>
        /// Passes primaryDeflection on through secondaryDeflection.
        /// primaryDeflection.collisionObject1 and its collisionPoint are read first, so the primary
        /// must come from a valid CalculateDeflection result. Returns null when the secondary
        /// contact would not push back.
        /// </summary>
        public static IndirectDeflection CalculateTransferredDeflection(Deflection primaryDeflection, Deflection secondaryDeflection)
        {
            IndirectDeflection output = new IndirectDeflection();
            Vector2 obj1Deflection = new Vector2();
            // Radius from the contact point to the primary object's centre. Rotating it by π/2
            // gives the direction that later picks out the spin part of the reflected push.
            Vector2 primaryTangent = primaryDeflection.collisionObject1.Center - primaryDeflection.collisionPoint;
            Vector2 primaryRotated = Helpers.RotateVector(primaryTangent, (float)Math.PI / 2);
            float primaryInertia = Helpers.RotationInertia(primaryDeflection.collisionObject1.MomentOfInertia, Vector2.Distance(primaryDeflection.collisionPoint, primaryDeflection.collisionObject1.Center));
            // For an edge contact, obj1 and its SpinChange and LinearDeflection stay at their
            // defaults. Only the reflected values for the primary object are filled.
            if (!(secondaryDeflection.edgeCollision == EdgeCollisionType.none))
            {
                
                switch (secondaryDeflection.edgeCollision)
                {
                    case EdgeCollisionType.left:
                        // As in GetEdgeDeflections, momentum already heading away from the edge
                        // gives no deflection. Otherwise the outward component is reversed by a
                        // factor of -2.
                        if (primaryDeflection.totalObjectMomentum.X > 0)
                            return null; //Not a valid deflection, you know
                        obj1Deflection = new Vector2(primaryDeflection.totalObjectMomentum.X * -2, 0);
                        break;
                    case EdgeCollisionType.right:
                        if (primaryDeflection.totalObjectMomentum.X < 0)
                            return null;
                        obj1Deflection = new Vector2(primaryDeflection.totalObjectMomentum.X * -2, 0);
                        break;
                    case EdgeCollisionType.top:
                        if (primaryDeflection.totalObjectMomentum.Y > 0)
                            return null;
                        obj1Deflection = new Vector2(0, primaryDeflection.totalObjectMomentum.Y * -2);
                        break;
                    case EdgeCollisionType.bottom:
                        if (primaryDeflection.totalObjectMomentum.Y < 0)
                            return null;
                        obj1Deflection = new Vector2(0, primaryDeflection.totalObjectMomentum.Y * -2);
                        break;
                }
                
            }
            else
            {
                //transferred deflections
                Vector2 primaryMomentum = primaryDeflection.totalObjectMomentum;
                //calculate obj1's new path as the object which experienced an indirect deflection.
                Vector2 s1Tangent = secondaryDeflection.collisionObject1.Center - secondaryDeflection.collisionPoint;               

                // ratio1 splits the primary momentum between its tangential and radial parts,
                // taken against the secondary object's radius. Example: magnitude0 3 and p1 1 give
                // ratio1 0.75, so resistance is 0.25 times the mass plus 0.75 times I1.
                Vector2 s1Rotated = Helpers.RotateVector(s1Tangent, (float)Math.PI / 2);
                float magnitude0 = Math.Abs(Helpers.LengthAlong(primaryMomentum, s1Rotated));
                float p1 = Math.Abs(Helpers.LengthAlong(primaryMomentum, secondaryDeflection.collisionPoint - secondaryDeflection.collisionObject1.Center)); 
                float ratio1 = magnitude0 / (magnitude0 + p1);
                float I1 = Helpers.RotationInertia(secondaryDeflection.collisionObject1.MomentOfInertia, Vector2.Distance(secondaryDeflection.collisionPoint, secondaryDeflection.collisionObject1.Center));
                float resistance = (1 - ratio1) * secondaryDeflection.collisionObject1.Mass + ratio1 * I1;
                float totalResistance = resistance + primaryDeflection.obj1Inertia;
                float ratio2 = resistance / totalResistance;
                // ratio2 is the secondary object's share of the total resistance. The secondary
                // object takes the (1 - ratio2) part of the primary momentum projected on its
                // normal, doubled and scaled by BodyElasticity.
                Vector2 s1CollisionMomentum = (Helpers.VectorProject(secondaryDeflection.surfaceNormal, primaryDeflection.totalObjectMomentum) * (1 - ratio2)) * 2 * GravityWarsGame.BodyElasticity;
                //We want to ensure that we are moving away from the surface.
                if (Helpers.LengthAlong(s1CollisionMomentum, secondaryDeflection.surfaceNormal) > 0)
                    return null;
                // The tangential component is scaled by mass over I1 and then turned into an angle
                // with Atan over the radius. So the spin change grows more slowly as the push gets
                // larger.
                float torque = Helpers.LengthAlong(s1CollisionMomentum, s1Rotated) * (secondaryDeflection.collisionObject1.Mass / I1);
                float angle = (float)Math.Atan(torque / s1Tangent.Length());
                Vector2 projectedChange = Helpers.VectorProject(s1Tangent, s1CollisionMomentum);

                //obj1 has been deflected; deflect obj2
                output.obj1 = secondaryDeflection.collisionObject1;
                output.LinearDeflection = projectedChange;
                output.SpinChange = angle;
                // The primary object is pushed back along its own surface normal. The push has the
                // magnitude of the transferred momentum, scaled by -2 and by ratio2, the
                // secondary's share of the resistance.
                obj1Deflection = Vector2.Normalize(primaryDeflection.surfaceNormal) * s1CollisionMomentum.Length() * -2 * ratio2;
                
            }

            //Continue as usual deflecting obj2.
            
            float reflectedTorque = Helpers.LengthAlong(obj1Deflection, primaryRotated) * (primaryDeflection.collisionObject1.Mass / primaryInertia);
            // The reflected spin and linear change follow the same torque, Atan and projection
            // steps as the secondary branch, here on the primary object's radius and inertia.
            float reflectedSpinChange = (float)Math.Atan((reflectedTorque / primaryTangent.Length()));
            Vector2 reflectedLinearDeflection = Helpers.VectorProject(primaryTangent, obj1Deflection);



            // obj2 is always the primary object, in both the edge branch and the transferred
            // branch.
            output.obj2 = primaryDeflection.collisionObject1;
            output.ReflectedLinearDeflection = reflectedLinearDeflection;
            output.ReflectedSpinChange = reflectedSpinChange;
            output.ReflectedMomentumLength = obj1Deflection.Length();
            return output;
        }

        /// <summary>
        /// Averages only SpinChange and LinearDeflection over the list. The object references and
        /// every Reflected field are left at their defaults.
        /// </summary>
        public static IndirectDeflection AverageSimpleDeflection(List<IndirectDeflection> deflections)
        {
            IndirectDeflection output = new IndirectDeflection();

            foreach (IndirectDeflection d in deflections)
            {
                output.SpinChange += d.SpinChange;
                output.LinearDeflection += d.LinearDeflection;
            }

            output.SpinChange /= deflections.Count;
            output.LinearDeflection /= deflections.Count;

            return output;
        }

        /// <summary>
        /// Deflection between a ship and a solid object at one contact point. Returns null when no
        /// normal can be found. Returns an entry marked invalid when the ship and object are not
        /// closing along the normal; that entry still carries totalObjectMomentum and obj1Inertia
        /// for AverageDeflection.
        /// </summary>
        public static Deflection CalculateDeflection(Vector2 collisionPoint, SpaceObject collisionObject, SpaceShip ship)
        {
            Deflection output = new Deflection();

            //Calculate the surface normal; do the collision math that follows.
            Vector2 surfaceNormal = GetNormalAtPoint(collisionPoint, collisionObject);

            if (surfaceNormal == Vector2.Zero)
            {
                return null; //We want to discard this deflection; call null when finding the average, will verify
            }

            output.surfaceNormal = surfaceNormal;
            output.collisionPoint = collisionPoint;
            
            // The object's velocity at the contact point is its spin contribution at that point
            // plus its linear momentum.
            Vector2 objectMomentum = Helpers.GetAngularMomentum(collisionPoint, collisionObject.Center, collisionObject.Spin); 
            Vector2 mobileMomentum = objectMomentum + collisionObject.Momentum; //total value of the collision object's momentum at this point.

            Vector2 mobileNormMomentum = Helpers.VectorProject(surfaceNormal, mobileMomentum); // Transpose object 1's momentum onto the surface normal
            Vector2 shipNormMomentum = Helpers.VectorProject(surfaceNormal, ship.Momentum) * -1; // Transpose object 2's momentum onto the surface normal, but reversed
            
            
            // The ship's normal component is negated before the sum, so a ship moving into the
            // surface adds in the same direction as the object's push. The sum is doubled and
            // scaled by BodyElasticity.
            Vector2 collisionMomentum = (shipNormMomentum + mobileNormMomentum) * 2 * GravityWarsGame.BodyElasticity;  // Use that information to find the correct deflection for object 1

            Vector2 t1 = Helpers.RotateVector(collisionObject.Center - collisionPoint, (float)Math.PI / 2); //create the rotation tangent.

            //THIS IS THE METHOD!  For a disparate collision surface point, we want to divide the inertia into the center of mass and the angular inertia
            //We take the SpaceShip as object 2,
            //We take the collision surface point's distance from the center as the origin, 'dist'
            //We take the distance in between the tangent line on some axis and the total momentum on some other axis.
            //t1 will then be used to transfer momentum.


            float MovingSpeed = Math.Abs(Helpers.LengthAlong(collisionMomentum, t1));
            float p1 = Math.Abs(Helpers.LengthAlong(collisionMomentum, collisionPoint - collisionObject.Center)); //correct.
            // ratio1 weighs the tangential part of the collision momentum against its radial part.
            // A mostly tangential hit leans on the rotational inertia I1, and a mostly radial hit
            // leans on the plain mass.
            float ratio1 = MovingSpeed / (MovingSpeed + p1);
            float I1 = Helpers.RotationInertia(collisionObject.MomentOfInertia, Vector2.Distance(collisionPoint, collisionObject.Center)); //our new center of rotation is the point where the ship has collided the collisionObject.
            float resistance = (1 - ratio1) * collisionObject.Mass + ratio1 * I1;

            // A result that is zero or negative along the normal means the bodies are separating.
            // Only the fields that AverageDeflection averages over all entries are filled;
            // collisionObject1 stays unset.
            if (Helpers.LengthAlong(collisionMomentum, surfaceNormal) <= 0)
            {
                output.invalid = true;
                output.totalObjectMomentum = mobileMomentum;
                output.obj1Inertia = resistance;
                return output;
            }
            
            float shipMass = ship.Mass;
            
            
            float totalResistance = shipMass + resistance;
            // The collision momentum is split by mass share. Example: ship mass 10 and resistance
            // 30 give ratio2 0.25, so the ship gets 0.75 of collisionMomentum and the object gets
            // -0.25.
            float ratio2 = shipMass / totalResistance;
            Vector2 SecondObjectDeflection = (collisionMomentum * (1 - ratio2));
            Vector2 FirstObjectDeflection = (collisionMomentum * ratio2 * -1); //Once we've used mat1's position to deflect the ShipComponent, and assuming the collision is PERFECT, we'll have none of that momentum left over for the ShipComponent. The rest will be redirected towards mat1

            // The object's spin change scales the tangential push by mass over I1, takes Atan over
            // the contact radius, and negates the result.
            float torque = Helpers.LengthAlong(FirstObjectDeflection, t1) * (collisionObject.Mass / I1);
            float angle = (float)Math.Atan(torque / (Vector2.Distance(collisionPoint, collisionObject.Center))) * -1;
            Vector2 projectedChange = Helpers.VectorProject(collisionObject.Center - collisionPoint, FirstObjectDeflection);

            output.obj1LinearDeflection = projectedChange;
            output.obj1SpinChange = angle;
            output.obj2LinearDeflection = SecondObjectDeflection;
            output.totalObjectMomentum = mobileMomentum;
            output.totalCollisionMomentum = collisionMomentum;
            output.collisionObject1 = collisionObject;
            output.collisionObject2 = ship;
            output.obj1Inertia = resistance;
            output.rotationTangent = t1;
            return output;
        }

        /// <summary>
        /// Deflection between two free objects at one contact point. Returns null when no normal is
        /// found or when the objects are not closing. Unlike the ship overload, obj1Inertia and
        /// rotationTangent are left unset, and spin uses no inertia scaling.
        /// </summary>
        public static Deflection CalculateDeflection(Vector2 collisionPoint, SpaceObject object1, SpaceObject object2)
        {
            Deflection output = new Deflection();
            Vector2 object1Momentum = Helpers.GetAngularMomentum(collisionPoint, object1.Center, object1.Spin);
            Vector2 object2Momentum = Helpers.GetAngularMomentum(collisionPoint, object2.Center, object2.Spin);

            Vector2 mobileMomentum = object1Momentum + object1.Momentum;
            Vector2 mobileMomentum2 = object2Momentum + object2.Momentum;
            

            Vector2 surfaceNormal;

            // The normal comes from the object with more pixels; equal counts pick object2.
            // GetNormalAtPoint points toward an object's clear side, so object1's normal points
            // toward object2. object2's normal is negated to point the same way.
            if (object1.PixelCount > object2.PixelCount)
            {
                surfaceNormal = GetNormalAtPoint(collisionPoint, object1);
            }
            else
            {
                surfaceNormal = GetNormalAtPoint(collisionPoint, object2) * -1; //Because the other object is adding to the radius.  Not going to return shoddy results; don't worry.
            }

            if (surfaceNormal == Vector2.Zero)
            {
                return null;
            }

            output.surfaceNormal = surfaceNormal;
            output.collisionPoint = collisionPoint;
            
            Vector2 normalMomentum1 = Helpers.VectorProject(surfaceNormal, mobileMomentum); // Transpose object 1's momentum onto the surface normal
            Vector2 normalMomentum2 = Helpers.VectorProject(surfaceNormal, mobileMomentum2) * -1; // Transpose object 2's momentum onto the surface normal
            
            Vector2 collisionMomentum = (normalMomentum1 + normalMomentum2) * 2 * GravityWarsGame.BodyElasticity;  // Use that information to find the correct deflection for object 1
            // A result that is not positive along the normal means the objects are separating. No
            // entry is produced, only null.
            if (Helpers.LengthAlong(collisionMomentum, surfaceNormal) <= 0)
            {
                //Both collision momentums cancel each other out because they are facing different ways on the same vector
                return null;
            }
            // Each object takes the other's mass share of the collision momentum. Example: masses
            // 1 and 3 give mRatio2 0.75, so object1 gets -0.75 and object2 gets 0.25 of
            // collisionMomentum.
            float mRatio2 = (object2.Mass / (object2.Mass + object1.Mass));
            Vector2 collisionAgainstOne = collisionMomentum * mRatio2 * -1;
            Vector2 collisionAgainstTwo = collisionMomentum * (1 - mRatio2);


            Vector2 t1 = Helpers.RotateVector(object1.Center - collisionPoint, (float)Math.PI / 2); 
            // Each torque is the push along that object's π/2-rotated radius. It becomes an angle
            // through Atan of torque over the contact distance, and the angle is negated.
            float torque = Helpers.LengthAlong(collisionAgainstOne, t1); 

            Vector2 t2 = Helpers.RotateVector(object2.Center - collisionPoint, (float)Math.PI / 2);
            float torque2 = Helpers.LengthAlong(collisionAgainstTwo, t2); 

            float angle = (float)Math.Atan((torque/Vector2.Distance(collisionPoint, object1.Center))) * -1;
            Vector2 projectedChange = Helpers.VectorProject(object1.Center - collisionPoint, collisionAgainstOne);

            float angle2 = (float)Math.Atan((torque2 / Vector2.Distance(collisionPoint, object2.Center))) * -1;
            Vector2 projectedChange2 = Helpers.VectorProject(object2.Center - collisionPoint, collisionAgainstTwo);
            output.obj1LinearDeflection = projectedChange;
            output.obj1SpinChange = angle;
            output.obj2LinearDeflection = projectedChange2;
            output.obj2SpinChange = angle2;
            output.totalObjectMomentum = mobileMomentum;
            output.totalCollisionMomentum = collisionMomentum;
            output.collisionObject1 = object1;
            output.collisionObject2 = object2;
            return output;
        }


        /// <summary>
        /// Result of DetectBeamCollision. Collision covers screen, object and shield hits, while
        /// CollisionObject stays null except for an object pixel hit.
        /// </summary>
        public struct BeamCollision
        {
            public bool Collision;
            public SpaceObject CollisionObject;
        }
    }
}
