/*
 * Floating gems that drift in from off screen, carry a points value and shatter when
 * disintegrated; Diamond is a variant worth more that adds a flash burst. The constructor places a
 * gem off screen and sends it toward a point near the center at a random fraction of the maximum
 * speed. Play expires a gem only after it has once been on screen and then leaves it. Disintegrate
 * expires it with a one-time shatter effect and sound.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GravityWars
{
    public class Gem : Floater
    {
        private bool _hasAppeared = false;
        public int PointsValue = 100;

        public Gem(GravityWarsGame game) : base(game)
        {
            // These gems look better if slightly smaller, which
            // increases gamma rendering errors, so we decrease
            // the alpha threshold and increase particle oversampling.
            _alphaThreshold = 250;
            _particleOversampling = 3;
            Spin = ((float)GravityWarsGame.r.Next(100) / 100f) * Floater.MaxSpin;
            Angle = MathHelper.ToRadians((float)GravityWarsGame.r.Next(360));
            // Scale is set before Image because the Image setter multiplies the moment of inertia
            // by the scale squared.
            Scale = 1f;
            Image = GravityWarsGame.gemTexture;
            Position = Helpers.GetRandomPositionOffscreen(ImageRadius, 2);
            Vector2 dest = Helpers.GetRandomPointNearScreenCenter(5);
            Momentum = Vector2.Normalize(dest - Position) * Floater.MaxMomentum * (float)GravityWarsGame.r.Next(100) / 100f;
        }

        public override Texture2D Image
        {
            get { return _image; }
            set
            {
                base.Image = value;
                // Every texture change, including the one in Diamond, also rebuilds the collision
                // mask.
                _momentOfInertia = Helpers.GetMomentOfInertia(_imageArray, Origin, AlphaThreshold) * _scale * _scale;
                MakeCollisionMask();
            }
        }

        public override void Play()
        {
            base.Play();

            // If the gem has ever gone on screen, then it will disappear
            // when it goes offscreen.
            bool onscreen = !Helpers.IsOffScreen(this, GravityWarsGame.NativeScreenSize);

            if (!_hasAppeared)
            {
                if (onscreen)
                {
                    _hasAppeared = true;
                }
            }
            else
            {
                if (!onscreen)
                {
                    Expired = true;
                }
            }
        }

        public override void Disintegrate(Vector2 collisionPoint, float disintegrationPower, float explosionForceAttenuation)
        {
            // The Expired check makes repeat calls do nothing, so a gem shatters and plays its
            // sound once.
            if (!Expired)
            {
                int pieceSize = 8;
                Disintegration d = new Disintegration(this, 0, GravityWarsGame.ThisGame.DisintegrationLifeTime, true, null, null, pieceSize, false, 1f);
                Disintegration.AddToGameList(d);
                Expired = true;
                GravityWarsGame.smashSound.Play(1, 0, Helpers.GetPanValue(Position.X));
            }
        }
    }

    public class Diamond : Gem
    {
        public Diamond(GravityWarsGame game)
            : base(game)
        {
            PointsValue = 500;
            // The base constructor already placed the gem using the plain gem image's radius. This
            // setter only swaps the texture, inertia and mask.
            Image = GravityWarsGame.diamondTexture;
        }

        public override void Disintegrate(Vector2 collisionPoint, float disintegrationPower, float explosionForceAttenuation)
        {
            FlashBurst fb = new FlashBurst(this.Position, this.Momentum, this.ImageRadius * 0.75f);
            FlashBurst.AddToGameList(fb);
            base.Disintegrate(collisionPoint, disintegrationPower, explosionForceAttenuation);
        }
    }
}
