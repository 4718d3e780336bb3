using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
    /// <summary>
    /// Static class containing many methods of value to the game
    /// </summary>
    public static class Helpers
    {
        //  ROTATION METHODS
        /// <summary>
        /// Take a Xna.Framework.Vector2 and yield a rotated one
        /// </summary>
        /// <param name="vector">the vector to rotate</param>
        /// <param name="radians">the radians with which to rotate</param>
        /// <returns>the rotated vector</returns>
        public static Vector2 RotateVector(Vector2 vector, float radians)
        {
            float vectorRotation = VectorToAngle(vector);
            vectorRotation += radians;
            return AngleToVector(vectorRotation) * vector.Length();
        }
        /// <summary>
        /// returns a unit Vector2 with X and Y components of the direction given
        /// </summary>
        /// <param name="angle">the angle to turn into a unit vector</param>
        /// <returns>the unit vector</returns>
        public static Vector2 AngleToVector(float angle)
        {
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }
        
        /// <summary>
        /// given a vector, what angle does this represent?
        /// essentially like referencing an arctan table, but now
        /// we have trig functions in .Net!
        /// </summary>
        /// <param name="vector">a  vector to be turned to an angle</param>
        /// <returns>the angle</returns>
        public static float VectorToAngle(Vector2 vector)
        {
            return (float)Math.Atan2(vector.Y, vector.X);
        }

        /// <summary>
        /// returns a transformation matrix that leaves something at source
        /// looking towards target
        /// </summary>
        /// <param name="source">current position</param>
        /// <param name="target">position to orient towards</param>
        /// <returns>the transformation matrix</returns>
        public static Matrix Reorient(Vector2 source, Vector2 target)
        {
            Vector2 reorient = target - source;
            float reorientAngle = VectorToAngle(reorient);
            Matrix reorientMatrix = Matrix.CreateTranslation(-source.X, -source.Y, 0) *
                Matrix.CreateRotationZ(-reorientAngle);

            return reorientMatrix;
        }
        /// <summary>
        /// method to describe angular momentum, angular force
        /// is torque, which has the dimensions of force times distance,
        /// units of newton-metres.
        /// However, in this game the ships can 'spin' or have 'angular velocity',
        /// and so angular momentum is defined.
        /// this method returns the object's force, given a point on its surface being struck
        /// by a velocity from which we can find our resulting force
        /// </summary>
        /// <param name="surfacePoint">the point struck, which isn't the centre of mass</param>
        /// <param name="objectCenter">the centre of mass</param>
        /// <param name="spin">the angular velocity, that momentum is ejected at in a manner that is tangential to objectCenter stretching towards surfacePoint</param>
        /// <returns></returns>
        public static Vector2 GetAngularMomentum(Vector2 surfacePoint, Vector2 objectCenter,float spin)
        {
            Vector2 vectorBetween = objectCenter - surfacePoint;
            float distance = vectorBetween.Length();
            
            //get orthogonal with the two sine rule
            float orthoDist = distance * (float)Math.Sin(spin);
            Vector2 momentum = (Vector2.Normalize(RotateVector(vectorBetween,-MathHelper.PiOver2))) * orthoDist;
            return momentum;
        }
        
        //RANDOMIZED VECTOR METHODS
        /// <summary>
        /// returns a random angle in radians, taken from whole degrees 0-359
        /// </summary>
        /// <returns>random angle around a circle</returns>
        public static float GetRandomAngle()
        {
            return MathHelper.ToRadians((float)GravityWarsGame.r.Next(360));
        }
        /// <summary>
        /// averages any number of vectors into a single vector
        /// </summary>
        /// <param name="vectors"> a list of any number of vectors</param>
        /// <returns>the average vector</returns>
        public static Vector2 VectorAverage(List<Vector2> vectors)
        {
            Vector2 sum = Vector2.Zero;
            for (int i = 0; i < vectors.Count; i++)
            {
                sum += vectors[i];
            }
            return sum / vectors.Count;
        }
        /// <summary>
        /// make up a random unit vector pointing in a random direciton
        /// </summary>
        /// <returns>the unit vector</returns>
        public static Vector2 GetRandomVector()
        {
            return AngleToVector(GetRandomAngle());
        }
        public static float GetRandomScale()
        {
            return (float)GravityWarsGame.r.Next(1000) / 1000f;
        }
        /// <summary>
        /// make a random scale from 0 to ceiling
        /// </summary>
        public static float GetRandomScale(float ceiling)
        {
            return Helpers.GetRandomScale() * ceiling;
        }

        // MISC. HELPERS
        /// <summary>
        /// produces a float value from -1 to 1 from an X position on the screen,
        /// this can be used for stereo calculations.
        /// </summary>
        /// <param name="xPosition">X position to be transposed onto the panning space</param>
        public static float GetPanValue(float xPosition)
        {
            //center it to the screen
            float pan = ((xPosition / (GravityWarsGame.NativeScreenSize.X)) - .5f) * 2f;
            // make sure pan is not above 1 and not below -1
            if (pan > 1f) pan = 1f;
            else if (pan < -1f) pan = -1f;
            return pan;
        }
        /// <summary>
        /// Produces a value between 0 and 1 that rises and falls over time. This can
        /// be useful for making things pulse, like for instance a neutralized ship in gravity wars.
        /// </summary>
        /// <param name="frequency">The amount of time in seconds for half a pulse period</param>
        /// <param name="time">the time in seconds from where the pulse started.</param>
        /// <returns></returns>
        public static float Pulse(float frequency, float time)
        {
            float sinein = (float)Math.PI / frequency * time;
            float scale = ((float)Math.Sin(sinein) + 1f) / 2f;
            return scale;
        }
 
        // GRAVITY METHODS
        /// <summary>
        /// this method returns a gravity from any floaters in space that exert it.
        /// </summary>
        /// <param name="floaters">all objects in space, what pulls will influence our gravity</param>
        /// <param name="position">if this position is nearer the planet it will be influenced
        /// by that planet's gravity greater than one far away.</param>
        /// <param name="scaleGravityInRadius">if true, gravity will drop off to zero as position
        /// nears a planet's center once inside its radius. If false, closenesss will influence in increase in gravity which
        /// comes to a maximum at the center.</param>
        public static Vector2 GravitationMomentum(List<Floater> floaters, Vector2 position, bool scaleGravityInRadius)
        {
            Vector2 totalGravity = Vector2.Zero;
            for (int i = 0; i < floaters.Count; i++)
            {
                if (floaters[i].ExertsGravity)
                {
                    Vector2 relativePosition = floaters[i].Position - position;
                    float pullStrength = floaters[i].Gravity / (relativePosition.LengthSquared() + .0001f);
                    float scaleGrav = 1.0f;
                    if (scaleGravityInRadius)
                    {
                        float planetDist = relativePosition.Length();
                        if (planetDist < floaters[i].ImageRadius)
                        {// when we get close the planet will turn off gravity
                            scaleGrav = planetDist / floaters[i].ImageRadius;
                        }
                    }
                    totalGravity += relativePosition * pullStrength * scaleGrav;
                }
            }
            return totalGravity;
        }

        /// <summary>
        /// create a random vector positioned offscreen, good idea to periodically move offscreen
        /// asteroids to another random offscreen location to sort of recylce them
        /// </summary>
        /// <param name="objectRadius">radius of the object to appear in space</param>
        /// <param name="radiiFromBorder">the new position must be (rediiFromBorder * objectRadius)
        /// away from the border of the game screen</param>
        /// <returns>the random vector</returns>
        public static Vector2 GetRandomPositionOffscreen(float objectRadius, float radiiFromBorder)
        {
            ThreadSafeRandom tsr = GravityWarsGame.r;
            Vector2 randLocation;
            if (tsr.Next((int)GravityWarsGame.NativeScreenSize.X + (int)GravityWarsGame.NativeScreenSize.Y)
                < GravityWarsGame.NativeScreenSize.X)
            {
                randLocation.X = GravityWarsGame.r.Next(
                (int)(GravityWarsGame.maxX + radiiFromBorder * objectRadius * 2)) - (objectRadius * radiiFromBorder);
                if (tsr.Next(2) == 0)
                    randLocation.Y = (objectRadius * -radiiFromBorder);
                else
                    randLocation.Y = GravityWarsGame.maxY + (objectRadius * radiiFromBorder);
            }
            else
            {
                randLocation.Y = tsr.Next(
                (int)(GravityWarsGame.maxY + radiiFromBorder * objectRadius * 2)) - (objectRadius * radiiFromBorder);
                if (tsr.Next(2) == 0)
                    randLocation.X = (objectRadius * -radiiFromBorder);
                else
                    randLocation.X = GravityWarsGame.maxX + (objectRadius * radiiFromBorder);
            }

            return randLocation;
        }
        public static Vector2 GetRandomPointNearScreenCenter(float centerProportion)
        {
            float RandX = GravityWarsGame.ScreenCenter.X + GravityWarsGame.r.Next
                ((int)(GravityWarsGame.NativeScreenSize.X * centerProportion)) 
                - (GravityWarsGame.NativeScreenSize.X * (centerProportion / 2f));
            float RandY = GravityWarsGame.ScreenCenter.Y + GravityWarsGame.r.Next
                ((int)(GravityWarsGame.NativeScreenSize.Y * centerProportion)) 
                - (GravityWarsGame.maxY * (centerProportion / 2f));
            return new Vector2(RandX, RandY);
        }

        public static Vector2 GetRandomPositionAwayFromShips(List<SpaceShip> ships, float minDistance, float objectRadius)
        {
            Vector2 randLocation;
            bool tooClose;
            int runCount = 0;
            do
            {
                runCount++;
                if (runCount > 200)
                {
                    if (minDistance > 0)
                    {
                        return GetRandomPositionAwayFromShips(ships, 0, objectRadius);
                    }
                    return GetRandomPositionOffscreen(objectRadius, 1);
                }
                tooClose = false;
                randLocation.X = GravityWarsGame.r.Next((int)(
                    GravityWarsGame.NativeScreenSize.X - 2 * objectRadius)) + objectRadius;
                randLocation.Y = GravityWarsGame.r.Next((int)(
                    GravityWarsGame.NativeScreenSize.Y - 2 * objectRadius)) + objectRadius;
                foreach (SpaceShip ship in ships)
                {
                    if (Vector2.Distance(randLocation, ship.Position) < minDistance)
                    {
                        tooClose = true;
                    }
                }
            }
            while (tooClose); // keep tryin until no collisions
            return randLocation;
        }

        // VECTOR MATH METHODS
        public static Vector2 VectorProject(Vector2 Target, Vector2 Source)
        {
            if (Source == Vector2.Zero || Target == Vector2.Zero)
                return Vector2.Zero;
            float dot;
            Vector2.Dot(ref Source, ref Target, out dot);
            return (dot / Target.LengthSquared()) * Target;
        }

        
        /// <summary>
        /// this algorithm returns the speed at which two objects are closing
        /// Note that approaching objects have : 1 positive result, and those
        /// that would recede are at negative values.
        /// </summary>
        /// <param name="obj1">object 1</param>
        /// <param name="obj2">object 2</param>
        /// <returns>approach speed</returns>
        public static float ApproachSpeed(SpaceObject obj1, SpaceObject obj2)
        {
            // approach speed is the critical velocity at collision in the textures
            // needed to get their momentums, so you need only look at their momentum
            // in one dimension because the collision only matters in that direction

            // cross rotate the momentum back into the other ships standing
            Vector2 rotateMe = obj2.Position - obj1.Position;
            float rotation = VectorToAngle(rotateMe);
            Matrix rotateObj1Matrix = Matrix.CreateRotationZ(-rotation); // rotate back into ship one's frame
            float obj1Speed = Vector2.Transform( // rotate ship one so that we can get
                obj1.Momentum,     // the rotated momentum in one dimension
                rotateObj1Matrix).X; // X value contains what we want to know
            float obj2Speed = Vector2.Transform(
                obj2.Momentum, // rotate it and get a value on one axis
                rotateObj1Matrix).X; // only x value is of any signficance
            // if they're touching, these reflect how quickly they are colliding
            // in their ship one's frame...
            obj2Speed *= -1; // reverse so that gotcha's are avoided if writing downstream methods;
            // by making obj2Speed negative, we can add the speeds
            // if they're coming towards one another, do you catch that!
            float approachSpeed = obj1Speed + obj2Speed;
            return approachSpeed;
        }

        /// <summary>
        /// produces a value for how far v1 goes along v2 (or how long the shadow of v1 would
        /// be along v2, where shadow are parralel rays of light coming down on v1)
        /// </summary>
        /// <param name="v1">the vector on which a shadow would be produced</param>
        /// <param name="v2">the vector providing the parallel rays</param>
        /// <returns>the shadow distance</returns>
        public static float LengthAlong(Vector2 v1, Vector2 v2)
        {
            float rotation = VectorToAngle(v2);
            Matrix reorienter = Matrix.CreateRotationZ(-rotation); // rotate back into v2's frame
            float trueV1 = Vector2.Transform( // rotate v1 so that we can get
                v1,     // its length in one dimension
                reorienter).X; // X value contains what we want to know
            return trueV1;
        }

        /// <summary>
        /// produces the center of mass of an array or pixel colors by over-sampling by 1
        /// i.e. samples every pixel of the texture.
        ///  This is an alpha threshold of 0, and may give incorrect results
        /// for textures with low alphas, such as pixels around an edge.
        /// Other, overloaded methods take an alpha threshold for people with such textures.
        /// </summary>
        /// <param name="tex">the texture to get the center of mass of</param>
        public static Vector2 WeightedCenter(Color[,] tex)
        {
            return WeightedCenter(tex, 0);
        }
        /// <summary>
        /// produces the center of mass of an array or pixel colors by over-sampling by 1
        /// i.e. samples every pixel of the texture.
        /// </summary>
        /// <param name="tex">the texture to get the center of mass of</param>
        /// <param name="alphaThreshold">the limit of alpha, below which we won't sample,
        /// so if the alpha threshold were 80 and the color at tex[x,y] had a .Alpha of
        /// 95 it would be sampled, but not if it were 80, exclusive. 
        /// raising this value up can remove pixels that are not significiant.
        /// </param>
        public static Vector2 WeightedCenter(Color[,] tex, byte alphaThreshold)
        {
            int numberMass = 0;
            Vector2 weightedCenter = new Vector2(0, 0);
            int width = tex.GetLength(0);
            int height = tex.GetLength(1);
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (tex[i, j].A > alphaThreshold)
                    {
                        numberMass++;
                        weightedCenter += new Vector2(i, j);
                    }
                }
            }
            return weightedCenter / numberMass;
        }
        /// <summary>
        /// produces a count of all pixels sampled in an array. So if you have
        /// an object with a silly edge and you've called WeightedCenter on it,
        /// then this method could tell you how accurate that value is.
        /// the alphaThreshold defaults to 0. 
        /// </summary>
        /// <param name="tex">the texture to count the pixels of</param>
        public static int PixelCount(Color[,] tex)
        {
            return PixelCount(tex, 0);
        }

        /// <summary>
        /// see above, this method excludes counting pixels below 
        /// a threshold as set by alpha threshold. In the case where an object has
        /// blending you probalby are going to not want some close to transparent
        /// alpha values included in the count.
        /// </summary>
        /// <param name="tex">the texture to count the pixels of</param>
        public static int PixelCount(Color[,] tex, byte alphaThreshold)
        {
            int numberMass = 0;
            int width = tex.GetLength(0);
            int height = tex.GetLength(1);
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (tex[i, j].A > alphaThreshold)
                    {
                        numberMass++;
                    }
                }
            }
            return numberMass;
        }

        public static bool InScreenBounds(Vector2 screenSize, Vector2 pos)
        {
            return (pos.X > 0f && pos.X < screenSize.X && pos.Y > 0f && pos.Y < screenSize.Y);
        }

        static public bool IsOffScreen(SpaceObject obj, 
            Vector2 ScreenSize)
        {
            return (obj.Position.X < 0f - obj.ImageRadius
            || obj.Position.X - obj.ImageRadius > ScreenSize.X
            || obj.Position.Y - obj.ImageRadius > ScreenSize.Y
            || obj.Position.Y < 0f - obj.ImageRadius);
        }
        
        public static bool InScreenBounds(Vector2 screenSize, Vector2 pos, float border)
        {
            return (pos.X > 0f + border && pos.X + border < screenSize.X
            && pos.Y > 0f + border && pos.Y + border < screenSize.Y);
        }

        /// <summary>
        /// returns the texture's position in screen coords, after
        /// the passed in transformation
        /// </summary>
        /// <param name="texCoords">the coordinates in the texture</param>
        /// <returns>the translated vector2</returns>
        public static Vector2 TextureToScreenCoords(Matrix mat1, Vector2 texCoords)
        {
            return Vector2.Transform(texCoords, mat1);
        }

        /// <summary>
        /// returns a List of particledata that can be used
        /// to make an object out of the texture, use this method
        /// only in moderation, say when creating a new object earlier
        /// in its life. It only cares bout the alpha of the texture,
        /// sampling at only fixed intervals. You can decrease the interval
        /// samled and it is linear, increasing cpu intensity and smoothing out
        /// the interpolation of the texture.
        /// </summary>
        /// <param name="tex">the texture to sample</param>
        /// <param name="mat">the transformation that will send the 
        /// particle to the proper screen coordinates</param>
        /// <param name="sample">how often to sample the texture</param>
        /// <param name="screenScale">how big is the texture
        /// compared to the screen</param>
        /// <param name="alphaThreshold">the limit at which the
        /// sample will be taken. If the alpha is above this
        /// limit, the particle will be produced. You can set this to 0
        /// to effectively not use this param.</param>
        /// <returns>a list of particles, do what you want with it mmm,
        /// make a new object, or just render that as grains of sand, :)</returns>
        public static List<ParticleData> GetParticleData(Color[,] tex, Matrix mat, 
            int sample, Vector2 screenScale, byte alphaThreshold)
        {
            return GetParticleData(tex, mat, sample, screenScale, alphaThreshold, 1f);
        }
        public static List<ParticleData> GetParticleData(Color[,] tex, Matrix mat, 
            int sample, Vector2 screenScale, byte alphaThreshold, float overSampling)
        {
            int overAmount = (int)overSampling;
            float overProportion = overSampling - overAmount;
            float xunitsize = sample / screenScale.X;
            float yunitsize = sample / screenScale.Y;
            List<ParticleData> particles = new List<ParticleData>();
            int x = tex.GetLength(0);
            int y = tex.GetLength(1);
            for (float i = 0; i < x; i += sample)
            {
                for (float j = 0; j < y; j += sample)
                {
                    if (tex[(uint)i, (uint)j].A > alphaThreshold)
                    {
                        Vector2 vector2 = new Vector2(i, j);
                        Vector2 position = Vector2.Transform(vector2, mat);
                        int amount = overAmount;
                        if (overProportion > 0)
                        {
                            //Produce overAmount plus one with Chance(overProportion);
                            if (GetRandomScale() < overProportion)
                            {
                                amount++;
                            }
                        }
                        for (int k = 0; k < amount; k++)
                        {
                            ParticleData particleData;
                            particleData = new ParticleData();
                            particleData.pos = position;
                            particleData.color = new Color(tex[(uint)i, (uint)j].R, tex[(uint)i, (uint)j].G, tex[(uint)i, (uint)j].B);
                            particles.Add(particleData);
                        }
                    }
                }
            }
            return particles;
        }
        /// <summary>
        /// returns a List of Vector2 that can be used
        /// to make an object out of the texture, use this method
        /// only in moderation, say when creating a new object earlier
        /// in its life. It only cares whether a pixel of the texture is
        /// transparent, sampling at intervals given by the screen scale.
        /// </summary>
        /// <param name="tex">the texture to sample</param>
        /// <param name="mat">the transformation that will send the 
        /// particle to the proper screen coordinates</param>
        /// <param name="screenScale">how big is the texture
        /// compared to the screen, you can make screen parts
        /// detailed by increasing this, but it is difficult to use</param>
        /// <returns>a list of screen average coordinated vectors to the points in a texture</returns>
        public static List<Vector2> ScreenPoints(Color[,] tex, Matrix mat, Vector2 screenScale)
        {
            float xunitsize = 1 / screenScale.X;
            float yunitsize = 1 / screenScale.Y;
            List<Vector2> particles = new List<Vector2>();
            int x = tex.GetLength(0);
            int y = tex.GetLength(1);
            for (float i = 0; i < x; i += xunitsize)
            {
                for (float j = 0; j < y; j += yunitsize)
                {
                    if (tex[(uint)i, (uint)j].A != 0)
                    {
                        Vector2 point = new Vector2(i, j);
                        Vector2 position = Vector2.Transform(point, mat);
                        particles.Add(position);
                    }
                }
            }
            return particles;
        }
        /// <summary>
        /// get an array of colors from a texture, good for pixelperfect
        /// collision detection
        /// </summary>
        /// <param name="texture">the texture to get the colords of</param>
        public static Color[,] TextureTo2DArray(Texture2D texture)
        {
            Color[] colors1D = new Color[texture.Width * texture.Height];
            bool trying = false;
            do
            {
                try
                {
                    texture.GetData(colors1D);
                    trying = false;
                }
                catch (InvalidOperationException)
                {
                    trying = true;
                }
            }
            while (trying);
            Color[,] colors2D = new Color[texture.Width, texture.Height];
            for (int x = 0; x < texture.Width; x++)
                for (int y = 0; y < texture.Height; y++)
                    colors2D[x, y] = colors1D[x + y * texture.Width];
            return colors2D;
        }

        /// <summary>
        /// this is somewhat of an ugly hack, taking in a hand made
        /// texture of a line that will when scaled Y-wise display some
        /// orientation of a drawing from points a to b. That so, you only want to do this
        /// to draw from a to b only in a particular color, simple as that. 
        /// Sort of for debugging, really.
        /// </summary>
        /// <param name="tex">the line texture</param>
        /// <param name="col">the color of the line</param>
        public static void DrawLine(Texture2D tex, Vector2 a, Vector2 b, Color col)
        {
            Vector2 lineOrigin = new Vector2(.5f, 0);
            Vector2 difference = b - a;
            float angle;
            Vector2 scale = new Vector2( 1, (difference.Length() / (float)tex.Height));
                angle = (float)Math.Atan2(difference.Y, difference.X) - (float)Math.PI / 2.0f;
            GravityWarsGame.ThisGame.spriteBatch.Draw(tex, a, null, col, angle, lineOrigin,
                scale, SpriteEffects.None, 1.0f);
        }
        /// <summary>
        /// Provides the best looking resolution that the monitor supports in fullscreen mode, while
        /// displaying something close to the native aspect. 
        /// </summary>
        /// <param name="nativeResolution">The ideal resolution, the aspect ratio it keeps is considered optimal.</param>
        /// <param name="modes">The possible display modes, probably from GraphicsDevice.Adapter.SupportedDisplayModes </param>
        /// <returns>A Vector2 pointing out the ideal fullscreen resolution, or nativeResolution
        /// when the display supports it.</returns>
        internal static Vector2 GetBestResolution(Vector2 nativeResolution, IEnumerable<DisplayMode> modes)            
        {
            float nativeAspect = nativeResolution.X / nativeResolution.Y;
            // if the native resolution is scanned out, then use it, otherwise proceed
            if (modes.Where(m => m.Width == nativeResolution.X && m.Height == nativeResolution.Y).Count() > 0)
                return nativeResolution;

            // Filter the list down to only those resolutions that share the same aspect ratio
            modes = modes.Where(m => m.AspectRatio == nativeAspect);
            // if there are modes use the one with the maximum width.
            if (modes.Count() > 0)
            {
                var sorted = modes.OrderBy(m => m.Width);
                DisplayMode winner = sorted.Last();
                return new Vector2(winner.Width, winner.Height);
            }
            // otherwise use the widest supported mode that is no wider than the native resolution
            DisplayMode maxWinner = (
                GraphicsAdapter.DefaultAdapter.SupportedDisplayModes.Where(m => m.Width <= nativeResolution.X)
                .OrderBy(m => m.Width)
                .Reverse()
                .First());
            return new Vector2(maxWinner.Width, maxWinner.Height);
        }

        /// <summary>
        /// returns the moment of inertial about the given origin, sampling every pixel
        /// with an alpha above 0.
        /// </summary>
        /// <param name="tex">the 2D color array of a texture</param>
        /// <param name="origin">global origin</param>
        /// <returns>the moment of inertia</returns>
        internal static float GetMomentOfInertia(Color[,] tex, Vector2 origin)
        {
            return GetMomentOfInertia(tex, origin, 0f);
        }

        /// <summary>
        /// same as above, convenience to give an alpha threshold
        /// </summary>
        /// <param name="tex">the 2D color array of a texture</param>
        /// <param name="origin">global origin</param>
        /// <returns>the moment of inertia</returns>
        internal static float GetMomentOfInertia(Color[,] tex, Vector2 origin, float alphaThreshold)
        {
            float momentOfInertia = 0;
            int width = tex.GetLength(0);
            int height = tex.GetLength(1);
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (tex[i, j].A > alphaThreshold)
                    {
                        Vector2 position = new Vector2(i, j);
                        Vector2 distanceVect = position - origin;
                        momentOfInertia += (float)Math.Pow(distanceVect.Length(), 2);
                    }
                }
            }
            return momentOfInertia;
        }

        /// <summary>
        /// divides the moment of inertia by the squared distance from the centre,
        /// which can be used to normalize down the angular velocity after a force has been applied
        /// to it.
        /// </summary>
        /// <param name="momentOfInertia">the moment of inertia in pixel space</param>
        /// <param name="distanceFromCentre">dstance from the object's center
        /// in pixel space</param>
        /// <returns></returns>
        internal static float RotationInertia(float momentOfInertia, float distanceFromCentre)
        {
            return (momentOfInertia) / (float)Math.Pow(distanceFromCentre, 2);
        }

        internal static Vector2 GetRandomPositionAwayFromShipsAndScreenCenter(List<SpaceShip> ships, float minDistanceFromObject, float minDistanceFromScreenCenter, float objectRadius, Vector2 screenCenter)
        {
            Vector2 newPosition; 
            do
            {
                newPosition = GetRandomPositionAwayFromShips(ships, minDistanceFromObject, objectRadius);
            }
            while (Vector2.Distance(newPosition, screenCenter) < minDistanceFromScreenCenter);
            return newPosition;
        }
    }
}
