/*
 * Wraps one player's pad so callers can ask whether a direction or Start is held and whether it
 * was newly pressed. GetState shifts the current snapshot into LastState and reads a new one. It
 * must therefore be called once per frame before the New properties are read, since a second call
 * in the same frame makes an unchanged press look old. Both checks treat the D-pad and a left
 * thumbstick pushed past 0.5 as the same direction.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GravityWars
{
    /// <summary>
    /// Class that encodes the state of the 360 controller, so that
    /// changes can be envoked on less than input dimension basis
    /// (1 or 2 dimensions) without additional bookkeeping everywhere.
    /// </summary>
    public class ControllerState
    {
        public GamePadState LastState;
        public GamePadState PadState;

        private int _playerIndex;

        /// <summary>
        /// Creates a new ControllerState structure for the player.
        /// </summary>
        /// <param name="playerIndex">Use 0-3, as per Controller class.</param>
        public ControllerState(int playerIndex)
        {
            _playerIndex = playerIndex;
            // Right after construction LastState is the default state, in which every button reads
            // Released. A button already held then reads as newly pressed until the next GetState.
            GetState();
        }

        public void GetState()
        {
            LastState = PadState;
            if (GamePad.GetState((PlayerIndex)_playerIndex).IsConnected)
            {
                PadState = GamePad.GetState((PlayerIndex)_playerIndex);
            }
            else
            {
                    // When the XNA pad is not connected, the state comes from the PC gamepad list
                    // at the same index. If there is none, a default state is used, with nothing
                    // pressed and the sticks centered.
                    if (PCInput.PCGamepadManager.Pads.Count > _playerIndex)
                        PadState  = PCInput.PCGamepadManager.Pads[_playerIndex].GetState();
                    else
                        PadState = new GamePadState();
            }
            
        }

        public bool Down
        {
            get { return PadState.DPad.Down == ButtonState.Pressed || PadState.ThumbSticks.Left.Y < -.5f; }
        }

        public bool Up
        {
            get { return PadState.DPad.Up == ButtonState.Pressed || PadState.ThumbSticks.Left.Y > .5f; }
        }

        public bool Left
        {
            get { return PadState.DPad.Left == ButtonState.Pressed || PadState.ThumbSticks.Left.X < -.5f; }
        }

        public bool Right
        {
            get { return PadState.DPad.Right == ButtonState.Pressed || PadState.ThumbSticks.Left.X > .5f; }
        }

        public bool NewDown
        {
            get
            {
                // A stick push counts as new only when the previous reading was strictly inside
                // the 0.5 threshold, so holding the stick past it reports once.
                return (PadState.DPad.Down == ButtonState.Pressed
                    && LastState.DPad.Down == ButtonState.Released)
                    || (PadState.ThumbSticks.Left.Y < -.5f
                    && LastState.ThumbSticks.Left.Y > -.5f);
            }
        }

        public bool NewUp
        {
            get
            {
                return (PadState.DPad.Up == ButtonState.Pressed
                    && LastState.DPad.Up == ButtonState.Released)
                    || (PadState.ThumbSticks.Left.Y > .5f
                    && LastState.ThumbSticks.Left.Y < .5f);
            }
        }

        public bool NewLeft
        {
            get
            {
                return (PadState.DPad.Left == ButtonState.Pressed
                    && LastState.DPad.Left == ButtonState.Released)
                    || (PadState.ThumbSticks.Left.X < -.5f
                    && LastState.ThumbSticks.Left.X > -.5f);
            }
        }

        public bool NewRight
        {
            get
            {
                return (PadState.DPad.Right == ButtonState.Pressed
                    && LastState.DPad.Right == ButtonState.Released)
                    || (PadState.ThumbSticks.Left.X > .5f
                    && LastState.ThumbSticks.Left.X < .5f);
            }
        }

        public bool NewStart
        {
            get
            {
                return (PadState.Buttons.Start == ButtonState.Pressed
                    && LastState.Buttons.Start == ButtonState.Released);
            }
        }
    }
}
