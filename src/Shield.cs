/*
 * Shield draws a wobbling ring of particles around its owning ship and plays a looped buzz while
 * it is active. Each Play follows the owner's position, counts down its lifetime and rotates
 * randomly moving harmonics. In the last 100 frames it randomly flickers off and on. It expires
 * when the owner crashes or the lifetime ends, and then stops and disposes the buzz. Draw sums the
 * harmonics into a radius for each angle step, for each of the eight rings.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
    public class Shield : IPlayable
    {
        private SpaceShip _owner;
        public Vector2 Position;
        public static int LifeTime = 400;
        private int _frameCount = 0;
        private bool _active = true;
        public bool Active
        {
            get { return this._active; }
        }

        public bool Expired = false;

        public static float InnerRadius = 62f;
        public static float Radius = 67f;
        public static float OuterRadius = 72f;

        private static float drawStep = MathHelper.ToRadians(1.5f);
        private static float amplitude = 4f;
        private static float baseRotationSpeed = MathHelper.ToRadians(8f);

        private struct Harmonic
        {
            public float rootPosition;
            public float rotationSpeed;
        }
        

        /// <summary>
        /// Second index picks one of 8 rings and first index one of 5 harmonics added to that
        /// ring's radius.
        /// </summary>
        private Harmonic[,] harmonics = new Harmonic[5, 8];

        private static Color _color = new Color(155, 70, 255);

        private SoundEffectInstance buzz;
        /// <summary>
        /// Buzz starts looping as soon as the shield is created, so every shield must reach Stop to
        /// end the sound.
        /// </summary>
        public Shield(SpaceShip owner)
        {
            _owner = owner;
            this.Position = owner.Position;
            buzz = GravityWarsGame.buzzSound.CreateInstance();
            buzz.IsLooped = true;
            buzz.Volume = 0.2f;
            buzz.Play();
            
            for (int i = 0; i < harmonics.GetLength(1); i++)
            {
                for (int j = 0; j < harmonics.GetLength(0); j++)
                {
                    harmonics[j, i].rootPosition = Helpers.GetRandomAngle();
                    // Harmonic speeds are centred on zero, so harmonics can turn either way.
                    harmonics[j, i].rotationSpeed = baseRotationSpeed * (Helpers.GetRandomScale()-0.5f);
                }
            }
        }

        public void Stop()
        {
            buzz.Stop();
            buzz.Dispose();
        }

        public SpaceShip Owner
        {
            get { return _owner; }
        }

        public void Play()
        {
            if (Owner.Crashed)
            {
                Expired = true; Stop();
                return;
            }
            Position = Owner.Position;
            buzz.Pan = Helpers.GetPanValue(Position.X);
            _frameCount++;
            int timeLeft = LifeTime - _frameCount;
            if (timeLeft <= 0)
            {
                Expired = true;
                Stop();
                return;
            }

            // In the last 100 frames, flicker grows more likely as time runs out. A roll of
            // r.Next(100) above timeLeft switches the shield off, so at timeLeft 50 only rolls
            // above 50 do.
            if (timeLeft < 100)
            {
                if (GravityWarsGame.r.Next(100) > timeLeft)
                {
                    // Short-circuit sound plays only on the switch from active to inactive, not on
                    // every inactive frame.
                    if (_active == true)
                    {
                        GravityWarsGame.shortCircuitSound.Play(1f, 0f, Helpers.GetPanValue(Position.X));
                        _active = false;
                        buzz.Pause();
                    }
                }
                else
                {
                    if (buzz.State == SoundState.Paused) buzz.Resume();
                    _active = true;
                }
            }

            for (int i = 0; i < harmonics.GetLength(1); i++)
            {
                for (int j = 0; j < harmonics.GetLength(0); j++)
                {
                    harmonics[j, i].rootPosition += harmonics[j, i].rotationSpeed;
                        // Speed is re-rolled every frame after the move, so harmonics jitter
                        // instead of turning smoothly.
                        harmonics[j, i].rotationSpeed = baseRotationSpeed * (Helpers.GetRandomScale()-0.5f);
                }
            }
        }
        

        private static object locker = new object();
        /// <summary>
        /// Adds to the game's shield list under a lock.
        /// </summary>
        public static void AddToGameList(Shield s)
        {
            lock (locker)
            {
                GravityWarsGame.ThisGame.shields.Add(s);

            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Inactive shields draw nothing, so flicker also hides the ring.
            if (_active)
            {
                Texture2D image = GravityWarsGame.shieldParticleTexture;
                Color c = new Color(255, 255, 255, 20);
                for (int i = 0; i < harmonics.GetLength(1); i++)
                {
                    // Steps 1.5 degrees around the circle, about 240 sprites per ring and about
                    // 1920 per frame for all 8 rings.
                    for (float step = -MathHelper.Pi; step < MathHelper.Pi; step += drawStep)
                    {
                        float r = Radius;
                        for (int j = 0; j < harmonics.GetLength(0); j++)
                        {
                            // Each harmonic moves the radius up or down by at most half the
                            // amplitude of its pulse, with a width of pi/(j+1), centred at that
                            // harmonic's root angle.
                            r += ((Helpers.Pulse(MathHelper.Pi / (j + 1), step - harmonics[j, i].rootPosition) - 0.5f)
                                                                        * amplitude);
                        }

                        Vector2 pos = Position + new Vector2((float)Math.Cos(step) * r, (float)Math.Sin(step) * r);
                        spriteBatch.Draw(image, pos, null, c, 0f,
                            new Vector2(image.Width / 2, image.Height / 2), 0.5f, SpriteEffects.None, 1f);
                    }
                }
            }

        }
    }
}
