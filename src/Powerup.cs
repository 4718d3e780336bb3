/*
 * Creates a pick-up that drifts in from off screen, pulses in size and, when a ship hits it,
 * applies one effect chosen by its type before removing itself. The constructor picks the image
 * for the type and aims the pick-up at a point near the screen center with no mass or gravity.
 * Play runs the base update and then sets the pulsing scale. Hit applies the effect, plays a
 * panned sound, starts a ring effect and marks the pick-up expired.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GravityWars
{
    public class Powerup : Floater
    {
        public PowerupType PowerType;
        int _frameCount = 0;
        public int framesPerPulse = 40;
        public static float BaseRadius = 42;

        public Powerup(GravityWarsGame game, PowerupType type)
            : base(game)
        {
            PowerType = type;
            _game = game;
            // A type not listed here keeps whatever Image the base constructor left.
            switch (this.PowerType)
            {
                case PowerupType.Energy:
                    this.Image = GravityWarsGame.powerupEnergyTexture;
                    break;
                case PowerupType.Health:
                    this.Image = GravityWarsGame.powerupTexture;
                    break;
                case PowerupType.Gun:
                    this.Image = GravityWarsGame.powerupGunTexture;
                    break;
                case PowerupType.Missile:
                    this.Image = GravityWarsGame.powerupMissileTexture;
                    break;
                case PowerupType.Laser:
                    this.Image = GravityWarsGame.powerupLaserTexture;
                    break;
                case PowerupType.Life:
                    this.Image = GravityWarsGame.powerupLifeTexture;
                    break;
                case PowerupType.Shield:
                    this.Image = GravityWarsGame.powerupShieldTexture;
                    break;
                case PowerupType.Ally:
                    this.Image = GravityWarsGame.powerupAllyTexture;
                    break;
            }

            // With Gravity set to zero below, the pick-up exerts no pull on other objects.
            this.Mass = 0.0f;
            this.Spin = 0.0f;
            this.Angle = 0.0f;
            this.Position = Helpers.GetRandomPositionOffscreen(this.ImageRadius, 2.0f);
            Vector2 randomPointCenter = Helpers.GetRandomPointNearScreenCenter(5);
            // Speed is 0 to 0.99 of MaxMomentum, so when r.Next returns 0 the pick-up starts with
            // no momentum.
            this.Momentum = Vector2.Normalize(randomPointCenter - this.Position) * Floater.MaxMomentum * (float)GravityWarsGame.r.Next(100) / 100.0f;
            this.Gravity = 0.0f;
        }

        public override void Play()
        {
            base.Play();
            float pp = Helpers.Pulse(framesPerPulse, _frameCount) * 0.1f;
            // Scale swings around 0.95 by 0.1 times the pulse value, over framesPerPulse frames,
            // which defaults to 40.
            this.Scale = 0.95f + pp;
            _frameCount++;
        }

        public void Hit(SpaceShip ship)
        {
            if (this.PowerType == PowerupType.Energy)
            {
                ship.Energy = ship.MaxEnergy;
            }
            else if (this.PowerType == PowerupType.Health)
            {
                ship.Health = ship.MaxHealth;
            }
            else if (this.PowerType == PowerupType.Missile)
            {
                ship.Missiles += 1;
            }
            else if (this.PowerType == PowerupType.Gun)
            {
                ship.GunPowerup();
            }
            else if (this.PowerType == PowerupType.Laser)
            {
                ship.LaserPowerup();
            }
            else if (this.PowerType == PowerupType.Life)
            {
                // PlayerNum is 1-based, hence the -1 when indexing players.
                GravityWarsGame.ThisGame.players[ship.PlayerNum - 1].Lives += 1;
            }
            else if (this.PowerType == PowerupType.Shield)
            {
                // Every shield this ship already owns is marked expired before one new shield is
                // added, so shields from pick-ups do not stack.
                foreach (Shield sh in GravityWarsGame.ThisGame.shields)
                {
                    if (sh.Owner == ship)
                    {
                        sh.Expired = true;
                    }
                }
                Shield.AddToGameList(new Shield(ship));
            }
            else if (this.PowerType == PowerupType.Ally)
            {
                // Ally only sets queueAlly on the game; no ship is created here.
                GravityWarsGame.ThisGame.queueAlly = true;
            }
            // The sound is panned by the pick-up's horizontal position.
            GravityWarsGame.powerupSound.Play(1.0f, 0.0f, Helpers.GetPanValue(this.Position.X));
            PowerupRing.AddToGameList(new PowerupRing(this));
            this.Expired = true;
        }
    }
}
