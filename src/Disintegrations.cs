/*
 * Breaks a game object into colored particles and animates them flying apart while they fade out
 * over a fixed number of frames. A constructor samples the object's image into particle data and
 * makes one DisintegrationParticle per entry. Play advances the frame count, sets the fade and
 * moves every particle on the thread pool, blocking until all work items finish. Draw then renders
 * the particles with the current alpha. ExplosiveDisintegration builds its own particles so that
 * they are pushed away from a chosen origin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Threading;
using System.Collections.Concurrent;

namespace GravityWars
{
	public class Disintegration
	{
		/* This class uses the data structures returned by Helpers.GetParticleData, which defines a set of particle objects, 
		 *	each with a color and a position. GetParticleData builds a data "image" that can be used
		 * to create an object that looks just like the original, but easier to animate. This one creates the particle data,
		 * and then lets the particles fly apart while they fade out, until the set number of frames has passed.
		 * 
		 * Particle movement is spread across the thread pool.
		 */ 
		public SpaceObject obj;

		protected DisintegrationParticle[] particles;
		public float MomentumFrameMultiplier = 0.995f;
		public int TotalFrames = 300;
		public bool Expired = false;
		public int FrameCount = 0;
		public int PieceSize = 1;
		float _alpha = 255.0f;
		Color? _colorOverride = null;

		//This is the constructor that is called to make a standard Disintegration out of a given object.
		//You can call this one along with AddToGameList, for example
		// to create a disintegration from a list of hidden objects.
		public Disintegration(SpaceObject sourceObject, float explosiveForce, int totalFrames, bool addObjectMomentum, Color? colorOverride, float? momentumFrameMultiplier, int pieceSize, bool useRoundParticles, float scale)
		{
			// Setup must run first, since it assigns obj, which the particle sampling reads.
			initDisintegration(sourceObject, totalFrames, colorOverride, pieceSize, momentumFrameMultiplier);
			List<ParticleData> particleData = Helpers.GetParticleData(this.obj.ImageArray, this.obj.Transform, pieceSize, GravityWarsGame.ScreenScale, this.obj.AlphaThreshold, this.obj.ParticleOversampling);
			this.particles = new DisintegrationParticle[particleData.Count];
			for (int i = 0; i < particleData.Count; i++)
			{
				particles[i] = new DisintegrationParticle(particleData[i], explosiveForce, addObjectMomentum, this, useRoundParticles, scale);				
			}
		}

		protected Disintegration(SpaceObject sourceObject, int totalFrames, Color? colorOverride, int pieceSize, float? momentumFrameMultiplier)
		{
			initDisintegration(sourceObject, totalFrames, colorOverride, pieceSize, momentumFrameMultiplier);
		}

		protected void initDisintegration(SpaceObject sourceObject, int totalFrames, Color? colorOverride, int pieceSize, float? momentumFrameMultiplier)
		{
			obj = sourceObject;
			if (GravityWarsGame.gameIsSlow && GravityWarsGame.economizeIfSlow)
			{
				// Under the slow-game economy the lifetime is quartered, and Play also counts two
				// frames per call, so 300 frames end after 38 calls.
				totalFrames /= 4;
			}
			this.PieceSize = pieceSize;
			if (colorOverride.HasValue)
				this._colorOverride = colorOverride;
			if (momentumFrameMultiplier.HasValue)
				this.MomentumFrameMultiplier = momentumFrameMultiplier.Value;
			this.TotalFrames = totalFrames;
		}

		public void Play()
		{
			this.FrameCount++;
			if (GravityWarsGame.gameIsSlow && GravityWarsGame.economizeIfSlow)
			{
				this.FrameCount++;
			}
			if (FrameCount >= this.TotalFrames)
			{
				this.Expired = true;				
			}
			else
			{
				// Alpha falls linearly to zero: at frame 150 of 300 it is 127.5.
				this._alpha = 255.0f * (1.0f - (float)FrameCount / (float)TotalFrames);

				//split the work across the thread pool
				int iterations = (int)Math.Ceiling((double)this.particles.Length / (double)(GravityWarsGame.numCores * 2));
				List<DisintegrationPlayParams> plist = new List<DisintegrationPlayParams>();
				for (int i = 0; i < GravityWarsGame.numCores * 2; i++)
				{
					DisintegrationPlayParams dp = new DisintegrationPlayParams();
					dp.autoEvent = new AutoResetEvent(false);
					dp.FirstParticle = i * iterations;
					dp.LastParticle = (i + 1) * iterations;
					if (dp.LastParticle > this.particles.Length)
						dp.LastParticle = this.particles.Length;
					plist.Add(dp);
					// The struct is boxed when queued, but its AutoResetEvent is a reference, so
					// the worker signals the same event this loop waits on.
					ThreadPool.QueueUserWorkItem(new WaitCallback(this.moveParticles), dp);
				}
				foreach (var dp in plist)
				{
					// Waiting on every event ensures that all particles have moved before Play
					// returns.
					dp.autoEvent.WaitOne();
					dp.autoEvent.Dispose();
				}
			}
		}

		private void moveParticles(object dp)
		{
			DisintegrationPlayParams d = (DisintegrationPlayParams)dp;
			// Each work item touches only its own index range, so no two threads move the same
			// particle.
			for (int i = d.FirstParticle; i < d.LastParticle; i++)
			{
				particles[i].Move(this);
			}
			d.autoEvent.Set();

		}

		//This struct holds the parameter information for each work item.
		struct DisintegrationPlayParams
		{
			public AutoResetEvent autoEvent;
			public int FirstParticle;
			public int LastParticle;
		}

		public void Draw(SpriteBatch spriteBatch)
		{
            for (int i = 0; i < this.particles.Length; i++)
            {
                DisintegrationParticle p = particles[i];
                Color color;
                if (!_colorOverride.HasValue)
                    color = new Color((int)p.Color.R, (int)p.Color.G, (int)p.Color.B, (int)((byte)_alpha));
                else
                    color = new Color((int)_colorOverride.Value.R, (int)_colorOverride.Value.G,(int)_colorOverride.Value.B,(int)((byte)_alpha));
                p.Draw(spriteBatch, color);

            }

		}

		static object locker = new Object(); // This allows locking based on our lock object, to ensure that methods are only accessed from one thread simultaneously

		public static void AddToGameList(Disintegration d)
		{
			// Additions to the game's disintegration list are serialized through one static lock.
			lock (Disintegration.locker) // synchronize
			{
				GravityWarsGame.ThisGame.disintegrations.Add(d);
			}
		}

	}

	class ExplosiveDisintegration : Disintegration
	{
		/*
		 *	This works basically like a normal Disintegration, except that you can specify particular forces and particular origin points
		 * for the explosive force, so that the pieces fly outward from the given origin.
		 */ 
		public ExplosiveDisintegration(SpaceObject sourceObject, int totalFrames, bool addObjectMomentum, int pieceSize, float scale, Vector2 disintegrationOrigin, float disintegrationForce, float explosionForceAttenuation)
			: base(sourceObject, totalFrames, null, pieceSize, null)
		{
			// Particles get no general explosive force and use square textures; instead, each is
			// pushed outward from disintegrationOrigin, and this sampling call passes no
			// oversampling argument.
			List<ParticleData> particleData = Helpers.GetParticleData(this.obj.ImageArray, this.obj.Transform, pieceSize, GravityWarsGame.ScreenScale, this.obj.AlphaThreshold);
			this.particles = new DisintegrationParticle[particleData.Count];
			for (int i = 0; i < particleData.Count; i++)
			{
				particles[i] = new DisintegrationParticle(particleData[i], 0.0f, addObjectMomentum, this, false, scale, disintegrationOrigin, disintegrationForce, explosionForceAttenuation);
			}
		}

	}

}
