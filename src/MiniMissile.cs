/*
 * Variant of the homing missile that is smaller, weaker and shorter-lived, always using cheap
 * direct tracking and a quieter launch and hit. It swaps only constructor values and overrides
 * steering, sound and explosion.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace GravityWars
{
    class MiniMissile : Missile
    {

        public MiniMissile(SpaceShip owner) : base(owner)
        {
            // These overwrite the values the base constructor set, which has already chosen a
            // target and played the base launch sound.
            Scale = .4f;
            Damage = 350;
            _lifeTime = 260;
            _flamesPerFrame = 8;

        }
        protected override void steer()
        {
            // Losing a crashed target stops steering for good, since Play only steers while a
            // target is held.
            if (Target.Crashed)
            {
                _foundTarget = false;
            }
            else trackTargetSimple();
        }
        protected override void LaunchSound()
        {
            _firingSound = GravityWarsGame.missileSound.CreateInstance();
            // Quieter and higher-pitched than the standard missile's launch.
            _firingSound.Volume = .1f;
            _firingSound.Pan = Helpers.GetPanValue(Owner.Position.X);
            _firingSound.Pitch = 1;
            _firingSound.Play();
        }
        public override void Explode()
        {
            if (_firingSound.State == SoundState.Playing)
            {
                _firingSound.Stop();
            }
            Expired = true;
            Explosion explosion = new Explosion(this, 4);
            explosion.Sound = GravityWarsGame.missileHit;
            explosion.Volume = .4f;
            // Pushes and sounds less than a full missile: force 20 against 50, volume 0.4 against
            // 1, 20 fireball particles against 50.
            explosion.ExplosionForce = 20;
            Owner.Game.explosions.Add(explosion);
            Fireball.AddToGameList(new Fireball(this)
            {
                TotalFrames = 40,
                ParticleLifeTimeRatio = .8f,
                InitialParticles = 20
            });
        }
    }
}
