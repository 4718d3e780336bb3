/*
 * Comet flies in a straight line from off screen toward a point near the screen centre and sheds a
 * trail of sparks. Each Play moves the comet and adds a fixed batch of new sparks. It then drops
 * expired sparks and advances the rest in parallel on the thread pool. Play blocks until every
 * worker has signalled, so the spark list is never changed while workers read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Threading;

namespace GravityWars
{
    public class Comet : SpaceObject
    {
        /// <summary>
        /// New sparks added on every Play call, so the trail grows by this many per frame until
        /// older sparks expire.
        /// </summary>
        private static int SparksPerFrame = 50;
        private List<CometSpark> sparks = new List<CometSpark>();
        private static float Speed = 4f;

        /// <summary>
        /// Momentum is the unit direction toward the chosen attractor times Speed, so every comet
        /// moves 4 units per frame.
        /// </summary>
        public Comet()
        {
            Image = GravityWarsGame.particleTexture[0];
            Position = Helpers.GetRandomPositionOffscreen(300f, 1f);
            Vector2 attractor = Helpers.GetRandomPointNearScreenCenter(0.2f);
            this.Momentum = Vector2.Normalize(attractor - Position) * Speed;
        }
        
        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (CometSpark cs in sparks)
            {
                cs.Draw(spriteBatch);
            }
        }

        public override void Play()
        {
            Position += Momentum;
            // Expiry uses twice the screen bounds, so the comet can travel well past the edge
            // before it is dropped.
            if (Math.Abs(Position.X) > 2 * GravityWarsGame.maxX ||
                Math.Abs(Position.Y) > 2 * GravityWarsGame.maxY)
                Expired = true;
            for (int i = 0; i < SparksPerFrame; i++)
            {
                sparks.Add(new CometSpark(this));
            }

            // Walks backwards so that RemoveAt does not shift the indices still to be visited.
            for (int i = sparks.Count - 1; i >= 0; i--)
            {
                if (sparks[i].Expired)
                {
                    sparks.RemoveAt(i);
                    continue;
                }
                    
                
            }

            int processorsUsed = GravityWarsGame.numCores * 2;
            // Splits the sparks into equal ranges, rounded up: 101 sparks over 8 workers gives 13
            // each, and the last range 91..104 is clipped to 101.
            int sparksPerWorker = (int)Math.Ceiling((double)sparks.Count / (double)processorsUsed);
            List<GravityWarsGame.ListPlayParams> autoEvents = new List<GravityWarsGame.ListPlayParams>();

            for (int i = 0; i < processorsUsed; i++)
            {
                GravityWarsGame.ListPlayParams p = new GravityWarsGame.ListPlayParams();
                p.autoEvent = new AutoResetEvent(false);
                p.First = i * sparksPerWorker;
                p.Last = (i + 1) * sparksPerWorker;
                // With few sparks, later workers can get First greater than Last. For example, 10
                // sparks over 8 workers gives worker 6 First 12 and Last 10, and its loop simply
                // does nothing.
                if (p.Last > sparks.Count) p.Last = sparks.Count; 

                autoEvents.Add( p);
                ThreadPool.QueueUserWorkItem(
                new WaitCallback(PlaySparks), p);
            }
            // Waits on every worker before returning, then disposes its event.
            foreach (GravityWarsGame.ListPlayParams ape in autoEvents)
            {
                ape.autoEvent.WaitOne();
                ape.autoEvent.Dispose();
            }
        }

        /// <summary>
        /// Thread-pool callback: plays only the half-open range First..Last of sparks, then signals
        /// its event so Play can continue.
        /// </summary>
        private void PlaySparks(object s)
        {
            GravityWarsGame.ListPlayParams ape = 
                (GravityWarsGame.ListPlayParams)s;
            for (int j = ape.First; j < ape.Last; j++)
            {
                sparks[j].Play();
            }
                        
            ape.autoEvent.Set();
        }


        
    }
}
