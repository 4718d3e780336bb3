/*
 * Spawns a heavy star off screen that pulls on other objects, drifts it across the play area
 * toward a random point near the center, and expires it once it is far past any edge. The
 * constructor fixes the path, builds a stack of spinning glow layers, shows a red warning and
 * plays a siren. Play moves the star, turns each layer by its own spin and counts frames. Draw
 * uses that frame count to pulse each layer's transparency, and while the star is off screen it
 * also draws an arrow toward it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GravityWars
{
    public class NeutronStar : Floater
    {
        public static int numLayers = 16;
        private layer[] layers;
        TextAnimation _warning;
        private int _frameCount = 0;
        private bool _warningPlayed = false;

        public NeutronStar(GravityWarsGame game)
            : base(game)
        {
            this.ExertsGravity = true;
            this.Image = GravityWarsGame.neutronStarTexture;
            this.Scale = 0.4f;
            // Mass is raised before Gravity is computed, since the gravity strength is taken from
            // the scaled mass.
            this.Mass *= 12.0f;
            this.Gravity = Floater.GravityStrength * this.Mass;

            ThreadSafeRandom r = GravityWarsGame.r;
            Position = Helpers.GetRandomPositionOffscreen(this.ImageRadius, 2.0f);
            // The target lies within a tenth of the width of the center: with maxX 1000,
            // r.Next(200) - 100 gives an offset of -100 to 99.
            float midX = GravityWarsGame.ScreenCenter.X + r.Next(GravityWarsGame.maxX / 5) - GravityWarsGame.maxX / 10;
            float midY = GravityWarsGame.ScreenCenter.Y + r.Next(GravityWarsGame.maxY / 5) - GravityWarsGame.maxY / 10;
            Vector2 randomPointCenter = new Vector2(midX, midY);
            // Speed runs from 0.5 up to 0.5 plus 0.99 of MaxMomentum, so the star always moves
            // even when r.Next returns 0.
            this.Momentum = Vector2.Normalize(randomPointCenter - this.Position) * (Floater.MaxMomentum * r.Next(100) / 100.0f + 0.5f);
            
            layers = new layer[numLayers];
            int l = 0;
            for (int i = 0; i < numLayers; i++)
            {
                layers[i].alpha = r.Next(100) / 100.0f * 0.1f + 0.1f;
                // l is advanced before it is read, so layer 0 takes texture 1, and the index wraps
                // back to 0 when it reaches the texture count.
                l++;
                if (l == GravityWarsGame.ThisGame.neutronStarLayerTexture.Length)
                    l = 0;
                layers[i].image = GravityWarsGame.ThisGame.neutronStarLayerTexture[l];
                layers[i].spin = MathHelper.ToRadians(r.Next(100) / 100.0f * 5.0f - 2.5f);
                layers[i].angle = MathHelper.ToRadians(r.Next(360));
                layers[i].pulseOffset = r.Next(100);
                // Each layer pulses with its own period of 15 to 44 frames and a phase of 0 to 99
                // frames, so the layers flicker out of step.
                layers[i].framesPerPulse = 15 + r.Next(30);
            }

            SpriteFont font = GravityWarsGame.ThisGame.fontCoalitionSmaller;
            string text = "WARNING! NEUTRON STAR APPROACHING!";
            Vector2 size = font.MeasureString(text);
            Vector2 position = new Vector2(GravityWarsGame.NativeScreenSize.X / 2.0f - size.X / 2.0f, 2.0f * size.Y);
            _warning = new TextAnimation(TextAnimType.positioned, text, font, position, 5.0f, 4.0f, Color.Red, 1.5f);

            GravityWarsGame.sirenSound.Play();
        }

        public override void Play()
        {
            this.Position += this.Momentum;
            float r = ImageRadius * 5;
            // Expiry waits until the center is more than five image radii past an edge of the
            // native screen.
            if (Position.X < -r || Position.Y < -r || Position.X > GravityWarsGame.NativeScreenSize.X+r || Position.Y > GravityWarsGame.NativeScreenSize.Y+r)
                this.Expired = true;

            for (int i = 0; i < numLayers; i++)
            {
                layers[i].angle += layers[i].spin;
            }

            _frameCount++;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!_warningPlayed)
            {
                // The warning keeps drawing while the star is still off screen or the animation is
                // unfinished. Once both have ended, the flag latches and the warning is never
                // drawn again.
                if (!Helpers.InScreenBounds(GravityWarsGame.NativeScreenSize, Position) || !_warning.Finished)
                    _warning.Draw(spriteBatch);
                else
                    _warningPlayed = true;
            }

            if (!Helpers.InScreenBounds(GravityWarsGame.NativeScreenSize, Position ))
            {
                Vector2 dir = GravityWarsGame.ScreenCenter - Position;
                float angle = Helpers.VectorToAngle(dir) + (float)Math.PI;
                // pos2 lies 60% of the way from the screen center toward the star, and adding pi
                // turns the angle of dir around so the arrow faces the star.
                Vector2 pos2 = GravityWarsGame.ScreenCenter - dir * 0.6f;
                spriteBatch.Draw(GravityWarsGame.arrowTexture, pos2, null, Color.White, angle, new Vector2(GravityWarsGame.arrowTexture.Width / 2, GravityWarsGame.arrowTexture.Height / 2), 0.65f, SpriteEffects.None, 1);

            }

            base.Draw(spriteBatch);

            for (int i = 0; i < numLayers; i++)
            {
                float pp = Helpers.Pulse(layers[i].framesPerPulse, _frameCount + layers[i].pulseOffset);
                float prealpha = pp*layers[i].alpha;
                // The layer alpha of 0.1 to 0.199 is scaled by the pulse before conversion to a
                // byte, which gives a faint yellow tint.
                byte alpha = (byte)(prealpha * 255.0f);
                Texture2D image = layers[i].image;
                Color color = new Color(255, 255, 0, (int)alpha);
                float angle = layers[i].angle;

                spriteBatch.Draw(image, this.Position, null, color, angle, new Vector2(layers[i].image.Width / 2, layers[i].image.Height / 2), Scale, SpriteEffects.None, 1);
            }
        }

        private struct layer
        {
            public Texture2D image;
            public float alpha;
            public float spin;
            public float angle;
            public int pulseOffset;
            public float framesPerPulse;
        }
    }
}
