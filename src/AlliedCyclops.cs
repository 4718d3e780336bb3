/*
 * Defines an allied ship on the player-one team whose stats are fixed in init and which, once
 * badly damaged, randomly plays a mayday sound during Play and stops it on death. Both
 * constructors run init after the base constructor, and the positional one then sets Position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace GravityWars
{
    public class AlliedCyclops : SpaceShip
    {
        SoundEffectInstance maydayCall;
        /// <summary>
        /// Separates the first mayday, tried at a 1 in 100 chance per Play call, from later ones,
        /// tried at 1 in 300.
        /// </summary>
        bool playedMayday = false;
        public AlliedCyclops(int player, GravityWarsGame g,Vector2 position) 
            : base(player, g)
        {
            init();
            Position = position;
        }

        public AlliedCyclops(int player, GravityWarsGame g) 
            : base(player, g)
        {
            init();
        }

        private void init()
        {
            Image = GravityWarsGame.shipTextureP7;
            Team = Alliance.player1;
            JetPosition = new Vector2(53f, 32f);
            JetSeparation = 0;
            GunPosition.Add(new Vector2(23f, 18f));
            GunPosition.Add(new Vector2(23f, 48f));
            LaserPosition = new Vector2(8f, 32f);
            MaxEnergy = (int)(1000 * GravityWarsGame.GlobalShipStrength);
            // Scaled by the global strength and truncated to int; at strength 1 this gives 2250,
            // so Play's mayday threshold is 2250 / 5 = 450.
            MaxHealth = (int)(2250 * GravityWarsGame.GlobalShipStrength);
            RotationSpeed = 0.060f;
            ThrustPerFrame = .12f;
            _flamesPerFrame = 10;
            // A per-ship instance lets Play check its State and lets Die stop it.
            maydayCall = GravityWarsGame.maydaySound.CreateInstance();
         }

        public override void Play()
        {
            base.Play();
            if (Health < MaxHealth / 5 && !GravityWarsGame.Status.GameWon)
            {
                // Skipping while it plays keeps the call from restarting partway through.
                if (maydayCall.State != SoundState.Playing)
                {
                    if (!playedMayday)
                    {
                        if (GravityWarsGame.r.Next(100) == 0)
                        {
                            maydayCall.Play();
                            playedMayday = true;
                        }
                    }
                    else
                    {
                        if (GravityWarsGame.r.Next(300) == 0)
                            maydayCall.Play();
                    }
                } 
            }
        }

        protected override void Die()
        {
            base.Die();
            // Without this, a call already playing would continue after the ship dies.
            if (maydayCall.State == SoundState.Playing)
            {
                maydayCall.Stop();
            }
        }
    }
}
