/*
 * Runs a drifting mine that orbits the screen centre, pulses a red light, and blows up when it
 * touches an active shield. Construction places it away from the ships with a sideways launch, and
 * Play reuses the floater physics before checking shields. On explosion it spawns a fireball,
 * plays a sound and splits into eight debris pieces that fly outward from where they sat on the
 * mine.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
    public class Mine : Floater
    {
        public static int Damage = 700;
        private float _framesPerPulse = 40;
        private int _frameCount = 0;
        private byte _alpha = 255;

        private static float minExplosionVelocity = 8;
        private static float maxExplosionVelocity = 16;


        public Mine(GravityWarsGame game)
            : base(game)
        {
            Scale = 1f;
            // Spin starts between 0 and 0.99 × MaxSpin, always in the same direction.
            Spin = ((float)(GravityWarsGame.r.Next(100)) / 100) * Floater.MaxSpin;
            Angle = MathHelper.ToRadians(GravityWarsGame.r.Next(360));
            Image = GravityWarsGame.mineTexture;
            Gravity = Floater.GravityStrength * Mass;

            // Position must be set after Image because ImageRadius comes from the texture.
            Position = Helpers.GetRandomPositionAwayFromShips(GravityWarsGame.ThisGame.ships, 250, ImageRadius);

            Vector2 vectorFromCenter = Position - GravityWarsGame.ScreenCenter;
            float angleFromCenter = Helpers.VectorToAngle(vectorFromCenter);
            // Momentum is roughly tangential to the centre: 90° past the outward direction plus a
            // random offset of -10° to +9°, at full MaxMomentum.
            float momentumAngle = angleFromCenter + MathHelper.PiOver2 + MathHelper.ToRadians(GravityWarsGame.r.Next(20) - 10);
            Momentum = MaxMomentum * Helpers.AngleToVector(momentumAngle);
        }

        public override Texture2D Image
        {
            get { return _image; }
            set
            {
                // The base setter runs first, so the collision mask and moment of inertia are
                // built from the newly assigned image data.
                base.Image = value;
                _collisionMask = CollisionEngine.MakeCollisionMask(_imageArray, 10, 0);
                _momentOfInertia = Helpers.GetMomentOfInertia(_imageArray, Origin);
            }
        }


        public override void Play()
        {
            base.Play();
            // Physics run before the shield test, so the check uses this frame's new position.
            checkShieldCollisions(); 
            _frameCount++;
        }

        private void checkShieldCollisions()
        {
            // The loop stops as soon as the mine has expired, so one call explodes it at most once
            // even when shields overlap.
            for (int i = 0; i < GravityWarsGame.ThisGame.shields.Count && !Expired; i++)
            {
                if (GravityWarsGame.ThisGame.shields[i].Active)
                {
                    // A cheap centre-distance test screens out far shields before the mask-level
                    // ring test.
                    if (Vector2.Distance(Center, GravityWarsGame.ThisGame.shields[i].Position) <= (ImageRadius + Shield.OuterRadius))
                    {
                        if (CollisionEngine.RadiusCollision(CollisionMask, Transform, GravityWarsGame.ThisGame.shields[i].Position, Shield.InnerRadius, Shield.OuterRadius))
                        {
                            Explode();
                        }
                    }
                }
            }
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            float pulse = Helpers.Pulse(_framesPerPulse, _frameCount);
            // The pulse value is scaled into a byte alpha, so it fades the red light in and out
            // every 40 frames of Play.
            _alpha = (byte)(pulse * 255);
            // The image centre is pushed through the mine's transform so the light follows
            // rotation and scale.
            Vector2 effectsPosition = Vector2.Transform(new Vector2(Image.Width / 2, Image.Height / 2), Transform);
            Texture2D effectTexture = GravityWarsGame.roundParticleTexture;
            spriteBatch.Draw(GravityWarsGame.roundParticleTexture,effectsPosition, null, new Color(255,0,0,(int)_alpha),0, new Vector2(effectTexture.Width/2, effectTexture.Height / 2),.5f, SpriteEffects.None, 1);


        }
        public override void Explode()
        {
            Fireball.AddToGameList(new Fireball(this)
            {
                TotalFrames = 20,
                ParticleLifeTimeRatio = 2,
                InitialParticles = 100,
                PositionScattering = 2,
                MaxMomentum = 1.5f
            });
            GravityWarsGame.shipExplodeSound.Play(1, 0, Helpers.GetPanValue(Position.X));
            Expired = true;
            // make parts of the mine fly off in random directions
            assembleDebris();
        }
        private void assembleDebris()
        {
            // Uses debris textures 0 to 7, one per piece.
            for (int i = 0; i < 8; i++)
            {
                Debris d = new Debris(GravityWarsGame.ThisGame);
                d.Image = GravityWarsGame.debrisTexture[i];
                d.Angle = Angle;
                d.Scale = Scale;
                Vector2 newPosition = Vector2.Transform(Vector2.Zero, Transform);
                // The mine's transformed top-left corner plus the piece's origin rotated and
                // scaled gives the spot that piece covered in the intact mine.
                d.Position = newPosition + Vector2.Transform(d.Origin,RotationMatrix*ScaleMatrix);
                Vector2 vectorFromCenter = Vector2.Normalize(d.Position - Position);
                // Each piece flies away from the mine's position at 8 + 8 × a random scale (0.5
                // gives 12) on top of the mine's own momentum.
                d.Momentum = vectorFromCenter * (minExplosionVelocity + (maxExplosionVelocity - minExplosionVelocity) * Helpers.GetRandomScale()) + Momentum;
                d.Spin = Helpers.GetRandomScale() * Floater.MaxSpin;
                Debris.AddToGameList(d);
            }
        }
    }
}
