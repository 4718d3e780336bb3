/*
 * Defines a light ship with lasers disabled and no missiles that carries two beam turrets on its
 * hull, plus a shared lock-guarded random number source. The ship owns its turrets. Each frame it
 * updates itself, moves the turrets to their mount points through its transform and lets them
 * play. It also passes disintegration, explosion and drawing on to them. ThreadSafeRandom wraps
 * one static Random behind a lock so that several threads can draw numbers from it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GravityWars
{
    public class BeamSlinger : SpaceShip
    {
        public BeamTurret[] Turrets = new BeamTurret[2];
        Vector2 _axisCenter = new Vector2(22.0f, 33.0f);
        Vector2 turretPos1 = new Vector2(22.0f, 3.0f);
        Vector2 turretPos2 = new Vector2(22.0f, 63.0f);

        public BeamSlinger(int player, GravityWarsGame game) : base(player, game)
        {
            Image = GravityWarsGame.shipTextureP11;
            MaxHealth = (int)(1200 * GravityWarsGame.GlobalShipStrength);
            MaxEnergy = (int)(1000 * GravityWarsGame.GlobalShipStrength);
            MaxMissiles = 0;
            this.RotationSpeed = 0.025f;
            this.ThrustPerFrame = 0.2f;
            _flamesPerFrame = 15;
            PointsValue = 70;
            NumJets = 2;
            JetPosition = new Vector2(28.0f, 18.0f);
            JetSeparation = 30.0f;

            this.LasersEnabled = false;

            for (int i = 0; i < 2; i++)
            {
                // Turrets are built with player number -1 and this ship as their owner.
                Turrets[i] = new BeamTurret(-1, game, this);
            }
            positionTurrets();
        }

        public override void Play()
        {
            base.Play();
            // Mount points are re-transformed after base.Play each frame, so the turrets stay
            // fixed to the hull as it moves and turns.
            positionTurrets();
            for (int i = 0; i < Turrets.Length; i++)
            {
                Turrets[i].Play();
            }
        }

        private void positionTurrets()
        {
            Turrets[0].Position = Vector2.Transform(turretPos1, Transform);
            Turrets[1].Position = Vector2.Transform(turretPos2, Transform);
        }
        
        public override void Disintegrate(Vector2 collisionPoint)
        {
            base.Disintegrate(collisionPoint);

            Turrets[0].Disintegrate();
            Turrets[1].Disintegrate();
        }

        public override void Explode()
        {
            base.Explode();

            Turrets[0].Explode();
            Turrets[1].Explode();
        }

        public override void Draw()
        {
            base.Draw();

            for (int i = 0; i < Turrets.Length; i++)
            {
                Turrets[i].Draw(Game.spriteBatch);
            }
        }

    }

    public class ThreadSafeRandom
    {
        /// <summary>
        /// One Random is shared by every instance, and each call locks it because System.Random is
        /// not built for concurrent use.
        /// </summary>
        private static Random random = new Random();
        public ThreadSafeRandom() { }

        public int Next()
        {

            lock (random) // synchronize
            {
                return random.Next();
            }
        }

        public int Next(int n)
        {
            lock(random) // synchronize
            {
                return random.Next(n);
            }
        }

        /// <summary>
        /// Returns a value from n up to n2 - 1, matching Random.Next.
        /// </summary>
        public int Next(int n, int n2)
        {
            lock (random) // synchronize
            {
                return random.Next(n, n2);
            }
        }
    }
}
