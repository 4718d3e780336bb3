/*
 * Turns keyboard and gamepad input into movement and firing for a human-controlled ship. On top of
 * SpaceShip it adds energy costs, powerup and mine handling, and an energy bar. The constructor
 * picks key bindings from the player number and control schema, and sets health and energy limits
 * from the difficulty. On each Control call, the nested ShipControllerState rebuilds its flags
 * from the keyboard and a gamepad, and the ship then rotates, thrusts and fires from those flags.
 * Computer-driven ships skip all of this and use the base behavior.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace GravityWars
{
    public abstract class PlayerShip : SpaceShip
    {
        #region fields
        /// <summary>
        /// Holds a snapshot of one ship's input, refilled by GetState on each call. It reads the
        /// owner's private key fields, so it must be built with the ship it serves.
        /// </summary>
        public class ShipControllerState
        {
            Vector2[] ts = new Vector2[3];
            PlayerShip _owner;

            /// <summary>
            /// Turn direction and amount, from -1 to 1. A key gives a full ±1, while a gamepad
            /// stick can give a fraction.
            /// </summary>
            public float Rotate = 0;
            public bool Thrust = false;
            public bool FireLaser = false;
            public bool FireGun = false;
            public bool FireMissile = false;

            public ShipControllerState(PlayerShip owner) { _owner = owner; }

            /// <summary>
            /// Clears every flag, then applies the keyboard, then the gamepad. A boolean ends up
            /// true if either source asks for it. For rotation, later sources replace earlier ones
            /// in the order keyboard, left stick, D-pad, so the last active one wins.
            /// </summary>
            public void GetState()
            {
                Rotate = 0;
                Thrust = false;
                FireLaser = FireGun = FireMissile = false;

                KeyboardState keyboard = Keyboard.GetState();
                // If both turn keys are held, the right key wins because its check comes second.
                if (keyboard.IsKeyDown(_owner._left)) Rotate = -1;
                if (keyboard.IsKeyDown(_owner._right)) Rotate = 1;
                if (keyboard.IsKeyDown(_owner._thrust)) Thrust = true;
                if (keyboard.IsKeyDown(_owner._fireGun)) FireGun = true;
                if (keyboard.IsKeyDown(_owner._fireLaser)) FireLaser = true;
                if (keyboard.IsKeyDown(_owner._fireMissile)) FireMissile = true;

                // controller:
                int controllerNum = _owner.PlayerNum - 1;

                // Player 1 maps to PlayerIndex.One and player 2 to PlayerIndex.Two. If that pad is
                // not connected, the DirectInput pad at the same list position is used. If neither
                // exists, a default state with nothing pressed leaves only the keyboard input.
                GamePadState state = GamePad.GetState((PlayerIndex)controllerNum);
                if (state.IsConnected)
                {
                    state = GamePad.GetState((PlayerIndex)controllerNum);
                }
                else if (PCInput.PCGamepadManager.Pads.Count > controllerNum)
                {
                    state = PCInput.PCGamepadManager.Pads[controllerNum].GetState();
                }
                else {
                    state = new GamePadState();
                }

                // The 0.1 dead zone stops a resting stick from cancelling keyboard turning. Past
                // it, the raw X value (e.g. 0.5 at half tilt) replaces Rotate.
                if (Math.Abs(state.ThumbSticks.Left.X) > 0.1) Rotate = state.ThumbSticks.Left.X;
                if (state.ThumbSticks.Right.Y > 0.3) Thrust = true;

                if (state.DPad.Left == ButtonState.Pressed) Rotate = -1;
                if (state.DPad.Right == ButtonState.Pressed) Rotate = 1;
                if (state.DPad.Up == ButtonState.Pressed) Thrust = true;

                // Triggers count only when fully pressed, that is, at exactly 1.
                if (state.Buttons.A == ButtonState.Pressed 
                    || state.Triggers.Right == 1 
                    || state.Triggers.Left == 1)
                    FireGun = true;
                if (state.Buttons.B == ButtonState.Pressed
                    || state.Buttons.LeftShoulder == ButtonState.Pressed
                    || state.Buttons.RightShoulder == ButtonState.Pressed)
                    FireLaser = true;
                if (state.Buttons.X == ButtonState.Pressed) FireMissile = true;
            }
        }

        ShipControllerState _controllerState;

        /// <summary>
        /// Default bindings, used by player 1 unless the constructor swaps them.
        /// </summary>
        Keys _left = Keys.Left;
        Keys _right = Keys.Right;
        Keys _thrust = Keys.Up;
        Keys _fireGun = Keys.RightShift;
        Keys _fireLaser = Keys.RightControl;
        Keys _fireMissile = Keys.Enter;
        #endregion

        #region construction
        /// <summary>
        /// Any player number other than 2 keeps player 1's team and keys. Only in one-player mode
        /// can player 1's keys come from the game's control schema.
        /// </summary>
        public PlayerShip(int player, GravityWarsGame g):base(player, g)
        {
            Team = Alliance.player1;
            _controllerState = new ShipControllerState(this);

            if (player == 2)
            {
                Team = Alliance.player2;
                _left = Keys.A;
                _right = Keys.D;
                _thrust = Keys.W;
                _fireGun = Keys.LeftShift;
                _fireLaser = Keys.LeftControl;
                _fireMissile = Keys.Tab;
            }
            else if (player == 1 && GravityWarsGame.Status.Mode == PlayerMode.onePlayer)
            {
                // We will use the control schema
                if (g.ControlSchema == ControlSchema.Schema2)
                {
                    // Schema 2 keeps the arrow keys but moves firing to the left-hand modifiers
                    // and Tab.
                    _left = Keys.Left;
                    _right = Keys.Right;
                    _thrust = Keys.Up;
                    _fireGun = Keys.LeftShift;
                    _fireLaser = Keys.LeftControl;
                    _fireMissile = Keys.Tab;
                }
                else if (g.ControlSchema == ControlSchema.Schema3)
                {
                    // Schema 3 steers with WASD, fires with the right-hand modifiers, and launches
                    // missiles with Space.
                    _left = Keys.A;
                    _right = Keys.D;
                    _thrust = Keys.W;
                    _fireGun = Keys.RightShift;
                    _fireLaser = Keys.RightControl;
                    _fireMissile = Keys.Space;
                }
            }
            
            // Limits by case: normal gives 2500 health and 1000 energy. Easy, or any two-player
            // game, gives 3000 and 1500. Hard gives 2000 health and leaves energy at 1000.
            MaxHealth = 2500;
            MaxEnergy = 1000;
            if (g.DifficultyLevel == Microsoft.Xna.Framework.GamerServices.GameDifficulty.Easy
                || GravityWarsGame.Status.Mode == PlayerMode.twoPlayer)
            {
                MaxHealth = 3000;
                MaxEnergy = 1500;
            }
            else if (g.DifficultyLevel == Microsoft.Xna.Framework.GamerServices.GameDifficulty.Hard)
            {
                MaxHealth = 2000;
            }
            // The global strength factor scales both limits and truncates the result, e.g. 2500 ×
            // 1.5 = 3750.
            MaxHealth = (int)(MaxHealth * GravityWarsGame.GlobalShipStrength);
            MaxEnergy = (int)(MaxEnergy * GravityWarsGame.GlobalShipStrength);
            
            MaxMissiles = 3;
            RotationSpeed = 0.06f;
            ThrustPerFrame = 0.12f;
            _flamesPerFrame = 10;
        }
        #endregion

        #region methods overridden
        /// <summary>
        /// Rotation is RotationSpeed times the input, so a half-tilted stick turns 0.03 per call
        /// against 0.06 for a key. Thrust receives the flag on every call, so releasing the input
        /// ends it.
        /// </summary>
        public override void Control()
        {
            if (ComputerPlayer)
            {
                base.Control();
            }
            else
            {
                _controllerState.GetState();

                Rotate(RotationSpeed * _controllerState.Rotate);
                Thrust(_controllerState.Thrust);
                if (_controllerState.FireGun) FireGun();
                if (_controllerState.FireLaser) FireLaser();
                if (_controllerState.FireMissile) FireMissile();
            }
        }
        /// <summary>
        /// Handles player-only hits with powerups and mines before the shared base checks. The list
        /// is walked backwards, so removing an entry at or after i during the loop leaves the
        /// entries still to visit in place.
        /// </summary>
        public override void ProcessCollisions()
        {
            for (int i = Game.floaters.Count - 1; i >= 0; i--)
            {
                Floater f = Game.floaters[i];
                if (f is Powerup)
                {
                    // Powerups use a plain radius test. A touched powerup applies its effect and
                    // is flagged expired rather than removed here.
                    if (CollisionEngine.RadiusCollision(CollisionMask, Transform,
                        f.Center, 0, Powerup.BaseRadius * f.Scale))
                    {
                        ((Powerup)f).Hit(this);
                        ((Powerup)f).Expired = true;
                    }
                }
                else if (f is Mine)
                {
                    // A result of InvalidVector2 from DetectCollision means there was no contact.
                    if (DetectCollision(f) != GravityWarsGame.InvalidVector2)
                    {
                        f.Explode();
                        // In invincible mode the mine still explodes but health is left alone.
                        if (!GravityWarsGame.Status.InvincibleMode)
                        {
                            Health -= Mine.Damage;
                            if (Health < 0)
                            {
                                // A destroyed ship returns at once, skipping the remaining
                                // floaters and the base collision pass.
                                Explode(); return;
                            }
                        }
                    }
                }
            }

            base.ProcessCollisions();
        }
        /// <summary>
        /// Refuses to fire below MinimumEnergy. Energy is charged only when the base shot succeeds,
        /// at 15 per gun position, so two guns cost 30.
        /// </summary>
        public override bool FireGun()
        {
            if (Energy < MinimumEnergy)
            {
                return false;
            }
            if (!base.FireGun()) return false;
            Energy -= GunPosition.Count * 15;
            return true;
        }
        /// <summary>
        /// Same rule as FireGun, at 25 per laser, so three lasers cost 75.
        /// </summary>
        public override bool FireLaser()
        {
            if (Energy < MinimumEnergy)
            {
                return false;
            }
            if (!base.FireLaser()) return false;
            Energy -= NumLasers * 25;
            return true;
        }
        public override void Draw()
        {
            base.Draw();

            SpriteBatch s = Game.spriteBatch;
            // Power guns draw an extra sprite at each gun position, transformed into world space
            // and rotated with the ship.
            if (PowerGuns)
            {
                Vector2 origin = new Vector2(GravityWarsGame.powerGunTexture.Width / 2,
                        GravityWarsGame.powerGunTexture.Height / 2);
                foreach (Vector2 gp in GunPosition)
                {
                    Vector2 p = Vector2.Transform(gp, Transform);
                    s.Draw(GravityWarsGame.powerGunTexture, p, null, Color.White, Angle, origin, Scale,
                        SpriteEffects.None, 1.0f);
                }
            }

            // The bar is blue normally, orange under 400 energy, and red under MinimumEnergy. The
            // red check comes last, so it wins when both apply.
            Color barColor = new Color(70, 150, 255);
            if (Energy < 400)
            {
                barColor = Color.Orange;
            }
            if (Energy < MinimumEnergy)
            {
                barColor = Color.Red;
            }
            // A full bar is 40 pixels long; e.g. 500 of 1000 energy gives 20. Its left edge is 20
            // left of the ship's position, so a full bar is centred, 15 pixels above the image
            // radius.
            float energyPercent = (float)Energy / (float)MaxEnergy;
            int length = (int)(40 * energyPercent);
            Vector2 EnergyBarLoc = new Vector2(Position.X - 20, Position.Y - this.ImageRadius - 15);
            Vector2 barSize = new Vector2(length, 5);

            // The pixel texture is stretched by barSize, which is passed as its scale on each
            // axis.
            s.Draw(GravityWarsGame.pixel, EnergyBarLoc, null, barColor,
                        0f, new Vector2(0f, 0f), barSize,
                        SpriteEffects.None, 1.0f);
        }
        #endregion
    }

    
}
