/*
 * Models one movable, drawable sprite object and derives its physical data from its texture.
 * Assigning Image converts the texture to a colour array and derives the bounding radius, pixel
 * count and weighted-centre origin from it. The setters for Position, Angle, Scale and Origin each
 * rebuild one partial matrix and mark the combined Transform dirty, and Transform is rebuilt only
 * when it is next read. Play advances the object by Momentum and Spin, ProcessEdgeCollisions
 * bounces it back inside the screen, and DetectCollision runs a radius test, then a corner-in-box
 * test, then a pixel test in CollisionEngine. Disintegrate hands the object to a particle effect
 * once and marks it Expired. Image must be assigned before collision, bounds or drawing code runs,
 * because those read its array and dimensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GravityWars
{
    public class SpaceObject:IPlayable
    {
        #region Fields and Properties
        /// <summary>
        /// Writes go through the lock on _expiredLock in the Expired setter; Disintegrate relies on this flag
        /// so an object breaks apart only once.
        /// </summary>
        bool _expired = false;
        protected object _expiredLock = new object();

        protected float _angle = 0;
        private Matrix _scaleMatrix;
        private Matrix _positionMatrix;
        private Matrix _rotationMatrix;
        private Matrix _originMatrix;
        protected Vector2 _origin = Vector2.Zero;
        protected Matrix _translationMatrix;
        /// <summary>
        /// Set by every partial-matrix change, so the setters stay cheap and the matrix product is
        /// computed at most once per read of Transform.
        /// </summary>
        private bool _dirtyMatrix;

        protected Vector2 _position;
        protected float _scale = 1f;
        protected float _mass = 0f;
        protected Vector2 _center = Vector2.Zero;

        protected float _momentOfInertia;

        protected List<Vector2> _collisionMask;
        /// <summary>
        /// This object's own opacity cutoff, handed to CollisionEngine when building the collision
        /// mask and when comparing image arrays.
        /// </summary>
        protected byte _alphaThreshold = 5;
        protected float _particleOversampling = 1;

        protected Texture2D _image;
        protected Color[,] _imageArray;
        protected float _imageRadius;
        protected int _pixelCount;       

        public byte Red = 255;
        public byte Green = 255;
        public byte Blue = 255;
        public byte Alpha = 255;

        /// <summary>
        /// Displacement added to Position on each Play call, in screen units per call.
        /// </summary>
        public Vector2 Momentum = new Vector2();
        /// <summary>
        /// Radians added to Angle on each Play call; the Angle setter wraps the sum back into the
        /// range -π to π.
        /// </summary>
        public float Spin;
        public Matrix ScaleMatrix
        {
            get { return _scaleMatrix; }
        }

        public Matrix PositionMatrix
        {
            get { return _positionMatrix; }
        }

        public Matrix RotationMatrix
        {
            get { return _rotationMatrix; }
        }

        public Matrix OriginMatrix
        {
            get { return _originMatrix; }
        }

        public byte AlphaThreshold
        {
            get { return _alphaThreshold; }
        }

        public float ParticleOversampling
        {
            get { return _particleOversampling; }
        }

        public Vector2 Position
        {
            get { return _position; }
            // The dirty flag must be set before recalculateCenter, because that method reads
            // Transform and needs it rebuilt with the new position matrix. Center is refreshed
            // only here, not when Angle or Scale change.
            set
            {
                _position = value;
                _positionMatrix = Matrix.CreateTranslation(_position.X, _position.Y, 0);
                _dirtyMatrix = true;
                recalculateCenter();
            }
        }

        public float Angle
        {
            get { return _angle; }
            set
            {
                _angle = MathHelper.WrapAngle(value);
                _rotationMatrix = Matrix.CreateRotationZ(_angle);
                _dirtyMatrix = true;
            }
        }

        public bool Expired
        {
            get { return _expired; }
            set
            {
                lock (_expiredLock)
                {
                    _expired = value;
                }
            }
        }

        public float Scale
        {
            get { return _scale; }
            set
            {
                _scale = value;
                _scaleMatrix = Matrix.CreateScale(_scale);
                _dirtyMatrix = true;
            }
        }

        public Vector2 Origin
        {
            get
            {
                // A zero origin counts as not yet computed, so once an image exists an origin
                // deliberately set to zero is replaced by the weighted centre when it is read.
                if (_origin != Vector2.Zero)
                    return _origin;
                else if (ImageArray == null)
                    return Vector2.Zero;

                _origin = Helpers.WeightedCenter(ImageArray);
                // The origin is negated so the origin pixel is moved to (0,0) before rotation and
                // scaling, which makes the object turn and scale about that point.
                _originMatrix = Matrix.CreateTranslation(_origin.X * -1, _origin.Y * -1, 0);
                _dirtyMatrix = true;
                return _origin;
            }
            set
            {
                _origin = value;
                _originMatrix = Matrix.CreateTranslation(_origin.X * -1, _origin.Y * -1, 0);
                _dirtyMatrix = true;
            }
        }

        public float Mass
        {
            get
            {
                // Zero means not yet computed, so setting Mass to 0 forces a recount on the next
                // read. For example, a count of 100 at scale 2 gives 100 * 2 * 2 = 400.
                if (_mass != 0)
                    return _mass;

                _mass = Helpers.PixelCount(ImageArray) * _scale*_scale;
                return _mass;
            }
            set
            {
                _mass = value;
            }
        }

        public Vector2 Center
        {
            get { return _center; }
        }

        public float ImageRadius
        {
            get
            {
                if (_image == null)
                {
                    return 0f;
                }
                return _imageRadius;
            }
        }

        public Color[,] ImageArray
        {
            get { return _imageArray; }
        }

        public virtual Texture2D Image
        {
            get { return _image; }
            set
            {
                // The radius uses the scale in effect at assignment and is not recomputed when
                // Scale changes later. At scale 1 it is half the diagonal: a 30x40 image gives
                // sqrt(900 + 1600) / 2 = 25.
                _image = value;
                _imageArray = Helpers.TextureTo2DArray(_image);
                _imageRadius = (float)Math.Sqrt(_image.Height * _image.Height + _image.Width * _image.Width) * _scale / 2;
                _pixelCount = Helpers.PixelCount(_imageArray);
                Origin = Helpers.WeightedCenter(_imageArray);
            }
        }
        
        public int PixelCount
        {
            get{ return _pixelCount;}
        }

        public List<Vector2> CollisionMask
        {
            // Built on first read, so objects that are never tested against a mask skip the cost.
            get
            {
                if (_collisionMask == null)
                {
                    MakeCollisionMask();
                }
                return _collisionMask;
            }
            set { _collisionMask = value; }
        }

        public Matrix Transform
        {
            // The product is origin, then rotation, then scale, then position. It maps texture
            // pixel coordinates to screen coordinates.
            get
            {
                if (_dirtyMatrix)
                    recalculateTranslationMatrix();
                return _translationMatrix;
            }
        }

        public float MomentOfInertia
        {
            get { return _momentOfInertia; }
        }

        public Vector2[] BoundingCorners
        {
            // The four texture corners are mapped through Transform, giving the rotated and scaled
            // box on screen. A new array is allocated on each read.
            get
            {
                return new Vector2[]{ 
                    Vector2.Transform(Vector2.Zero, Transform), 
                    Vector2.Transform(new Vector2(Image.Width, 0), Transform), 
                    Vector2.Transform(new Vector2(0, Image.Height), Transform), 
                    Vector2.Transform(new Vector2(Image.Width, Image.Height), Transform)
                };
            }
        }
        
        #endregion

        #region Constructors

        public SpaceObject()
        {
            _rotationMatrix = Matrix.CreateRotationZ(0);
            _scaleMatrix = Matrix.CreateScale(1f);
            _positionMatrix = Matrix.CreateTranslation(0, 0, 0);

        }
        #endregion
                
        #region Public Methods



        public bool PointIsInBoundingBox(Vector2 point)
        { 
            // Maps the screen point back into texture space, so the test becomes a plain inclusive
            // range check against the image size.
            Matrix invTransMatrix = Matrix.Invert(Transform);            
            Vector2 pointTex = Vector2.Transform(point, invTransMatrix);            
            
            return pointTex.X >= 0f && pointTex.X <= Image.Width &&
                    pointTex.Y >= 0f && pointTex.Y <= Image.Height;                
        }

        /// <summary>
        /// Reports overlap only when some corner of one box lies inside the other. Each of the four
        /// corners is tested in both directions.
        /// </summary>
        public bool BoundingBoxesIntersect(SpaceObject obj)
        {
            Vector2[] bc1 = obj.BoundingCorners;
            Vector2[] bc2 = this.BoundingCorners;
            for (int i = 0; i < 4; i++)
            {
                if (PointIsInBoundingBox(bc1[i])) return true;
                if (obj.PointIsInBoundingBox(bc2[i])) return true;
            }
            return false;           
        }

        public void MakeCollisionMask()
        {
                _collisionMask = CollisionEngine.MakeSimpleCollisionMask(this.ImageArray, _alphaThreshold);            
        }
                
        /// <summary>
        /// Determines if there is overlap of opaque pixels between the two
        /// objects where others are not opaque.
        /// </summary>
        /// <param name="obj">the other object</param>
        /// <returns></returns>
        public virtual Vector2 DetectCollision(SpaceObject obj)
        {
            return DetectCollision(obj, obj.AlphaThreshold);
        }

        /// <summary>
        /// The tests run from cheapest to most expensive, and each earlier test can end the call
        /// with GravityWarsGame.InvalidVector2, which means no collision. The radius check uses the
        /// two positions, not the centres.
        /// </summary>
        public virtual Vector2 DetectCollision(SpaceObject obj, byte alphaThreshold)
        {

            if (Vector2.Distance(obj.Position, Position) > obj.ImageRadius + this.ImageRadius)
	        {
                return GravityWarsGame.InvalidVector2;
	        }

            if (!BoundingBoxesIntersect(obj))
                return GravityWarsGame.InvalidVector2;

            if(_collisionMask!=null && obj.CollisionMask!=null)
            {
                if(obj.CollisionMask.Count < obj.CollisionMask.Count)
                {
                    return obj.DetectCollision(this,alphaThreshold);
                }
            }

            // Without a mask, both image arrays are compared, each with its own threshold. With a
            // mask, only this object's mask points are checked against the other image using the
            // given threshold.
            if (_collisionMask == null)
            {
                return CollisionEngine.TexturesCollide(ImageArray, Transform, obj.ImageArray, obj.Transform, _alphaThreshold, alphaThreshold);
            }
            else
            {
                return CollisionEngine.TexturesCollide(_collisionMask, this.Transform, obj.ImageArray, obj.Transform, alphaThreshold);
            }
        }

        /// <summary>
        /// Both changes go through the setters, so the rotation and position matrices, the dirty
        /// flag and Center all update. For example, Momentum (2,-1) moves (100,100) to (102,99).
        /// </summary>
        public virtual void Play()
        {
            Angle = Angle + Spin;
            Position = Position + Momentum;
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            Color c = new Color(Red,Green,Blue,Alpha);
            // Origin is passed as the sprite origin so the drawing pivots about the same point as
            // Transform. The layer depth is 1.
            spriteBatch.Draw(Image, Position, null, c, Angle, Origin, Scale, SpriteEffects.None, 1);
        }
                
        public EdgeCollision ProcessEdgeCollisions()
        {
            // CollisionEngine reports which screen edges the object touches. Nothing changes if it
            // touches none.
            EdgeCollision results=CollisionEngine.EdgeCollide(GravityWarsGame.NativeScreenSize,this);
            if (results.ONEDGE==false)
                return results;

            Vector2 tmpPosition = Position;

            
            if (results.TOP)
            {
                // A component is reversed only when it points into the edge, so an object already
                // moving away is not turned back. For example, Momentum.Y = -3 at the top becomes
                // 3.
                if (Momentum.Y < 0)
                {
                  Momentum.Y =  Momentum.Y * -1;
                }
                // The object is also nudged one pixel inward so it moves off the edge.
                tmpPosition.Y = tmpPosition.Y + 1;
            }

            if (results.BOTTOM)
            {
                if (Momentum.Y > 0)
                {
                    Momentum.Y = Momentum.Y * -1;
                }
                tmpPosition.Y = tmpPosition.Y - 1;
            }

            if (results.LEFT)
            {
                if (Momentum.X < 0)
                {
                    Momentum.X = Momentum.X * -1;
                }
                tmpPosition.X = tmpPosition.X + 1;
            }

            if (results.RIGHT)
            {
                if (Momentum.X > 0)
                {
                    Momentum.X = Momentum.X * -1;
                }
                tmpPosition.X = tmpPosition.X - 1;
            }

            // Position is assigned once, through its setter, after all edges are handled, so
            // matrices and Center are rebuilt a single time.
            Position = tmpPosition;
            return results;
        }

        public bool OffScreen()
        {
            // The allowed margin is twice the radius past each side. With radius 25, X below -50
            // or above maxX + 50 counts as off screen.
            if (Position.X < 0 - ImageRadius*2)
                return true;
            if (Position.X > GravityWarsGame.maxX + ImageRadius*2)
                return true;
            if (Position.Y < 0 - ImageRadius*2)
                return true;
            if (Position.Y > GravityWarsGame.maxY + ImageRadius*2)
                return true;
            return false;

        }

        #endregion

        #region Private Methods

        private void recalculateCenter()
        {
            _center = Helpers.TextureToScreenCoords(this.Transform, this.Origin);
        }
        private void recalculateTranslationMatrix()
        {
            // In XNA's row-vector order this applies the origin shift first and the screen
            // translation last.
            _translationMatrix = _originMatrix * _rotationMatrix * _scaleMatrix * _positionMatrix;

            _dirtyMatrix = false;
        }

        public virtual void Disintegrate(Vector2 collisionPoint, float disintegrationPower, float explosionForceAttenuation)
        {
            if (!Expired)
            {                
                // Sets the particle block size so that the particle count stays near
                // MaxDisintegrationParticles. For example, 10000 pixels with a maximum of 400
                // gives sqrt(25) = 5. The size is never below 2 and is one larger when gameIsSlow
                // is set.
                int pieceSize = (int)(Math.Sqrt((double)this.PixelCount / (double)GravityWarsGame.ThisGame.MaxDisintegrationParticles));
                if (pieceSize < 2) pieceSize = 2;                
                if (GravityWarsGame.gameIsSlow) pieceSize++;
                
                // A valid collision point chooses the explosive effect, which pushes particles
                // away from that point with the given power and attenuation. Otherwise the plain
                // effect is used.
                if (collisionPoint != GravityWarsGame.InvalidVector2)
                {
                    ExplosiveDisintegration expD = new ExplosiveDisintegration(this, GravityWarsGame.ThisGame.DisintegrationLifeTime, true, pieceSize, 1f, collisionPoint, disintegrationPower, explosionForceAttenuation);
                    Disintegration.AddToGameList(expD);
                }
                else
                {
                    Disintegration d = new Disintegration(this, 0, GravityWarsGame.ThisGame.DisintegrationLifeTime, true, null, null, pieceSize, false, 1f);
                    Disintegration.AddToGameList(d);
                }
                // Set after the effect is queued. This makes any later call skip the whole block,
                // so the sound and particles happen once.
                Expired = true;

                GravityWarsGame.boffSound.Play();
            }
        }

        /// <summary>
        /// Passes the invalid vector, which always selects the plain, non-explosive disintegration.
        /// </summary>
        public virtual void Disintegrate()
        {
            Disintegrate(GravityWarsGame.InvalidVector2,0f,0f);
        }

        #endregion
    }
}
