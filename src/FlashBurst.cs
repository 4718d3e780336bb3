/*
 * FlashBurst spawns white flashes scattered around a moving point. The number per frame falls off
 * linearly until Duration is reached. The burst itself draws nothing and only adds Flash objects
 * to the game's list each Play.
 */
using Microsoft.Xna.Framework;

namespace GravityWars
{
    public class FlashBurst
    {
        public float Dispersion;
        public Vector2 Position;
        public Vector2 Momentum;
        private int frameCount = 0;
        public int Duration = 40;

        public int InitialFlashesPerFrame = 5;

        public bool Expired = false;

        public FlashBurst(Vector2 position, 
                            Vector2 momentum,
                            float dispersion)
        {
            this.Position = position;
            this.Momentum = momentum;
            this.Dispersion = dispersion;
        }

        public void Play()
        {
            frameCount++;
            
            // Checks for equality, so the burst expires on exactly frame Duration. No flashes are
            // spawned on that frame.
            if (frameCount == Duration)
            {
                Expired = true;
                return;
            }
            float progress = frameCount / (float)Duration;
            
            // Count fades linearly and is truncated: frame 1 of 40 gives 4 flashes, and frame 20
            // gives 2.
            int flashes = (int)(InitialFlashesPerFrame*(1 - progress));
            Position += Momentum;
            for(int i = 0; i < flashes; i++)
            {
                // Each flash is offset in a random direction by a random distance scaled by
                // Dispersion.
                Flash f = new Flash(Position + Helpers.GetRandomVector() * Helpers.GetRandomScale(Dispersion), 
                                                Color.White, 5,0.6f, false);
                Flash.AddToGameList(f);
            }
        }

        private static object locker = new object();
        /// <summary>
        /// Adds to the game's burst list under a lock.
        /// </summary>
        public static void AddToGameList(FlashBurst f)
        {
            lock (locker)
            {
                GravityWarsGame.ThisGame.flashBursts.Add(f);
            }
        }

    }
}
