/*
 * Creates a drifting rock of random size, spin and angle, placed away from the ships and launched
 * roughly tangential to the screen centre, with a collision mask and moment of inertia rebuilt
 * whenever its image changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
	public class SpaceRock : Floater
	{
		public SpaceRock(GravityWarsGame game)
			: base(game)
		{
			// Scale runs from 50/200 = 0.25 up to (50 + 49 + 99)/200 = 0.99, leaning toward the
			// middle since two random terms are added.
			Scale = ((float) (50 + GravityWarsGame.r.Next(50) + GravityWarsGame.r.Next(100))/200);
			Spin = ((float) (GravityWarsGame.r.Next(100))/100)*Floater.MaxSpin;
			Angle = MathHelper.ToRadians(GravityWarsGame.r.Next(360));
            Image = GravityWarsGame.rockTexture;
			// Set after Image so the mass used here comes from the assigned texture.
			Gravity = Floater.GravityStrength*Mass;

            Position = Helpers.GetRandomPositionAwayFromShips(GravityWarsGame.ThisGame.ships, 250, ImageRadius);
            
            Vector2 vectorFromCenter = Position - GravityWarsGame.ScreenCenter;
            float angleFromCenter = Helpers.VectorToAngle(vectorFromCenter);
            float momentumAngle = angleFromCenter + MathHelper.PiOver2 + MathHelper.ToRadians(GravityWarsGame.r.Next(20) - 10);
            Momentum = MaxMomentum*Helpers.AngleToVector(momentumAngle);
		}

        public override Texture2D Image
        {
            get { return _image; }
            set
            {
                base.Image = value;
                _collisionMask = CollisionEngine.MakeCollisionMask(_imageArray,10 , 0);
                _momentOfInertia = Helpers.GetMomentOfInertia(_imageArray, Origin);
            }
        }

	}
}
