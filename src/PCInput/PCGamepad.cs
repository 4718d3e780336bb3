/*
 * Wraps a DirectInput joystick and turns each poll into an XNA GamePadState, so code written for
 * XNA pads can read a PC gamepad. The constructor sets the joystick data format and acquires the
 * device. GetState then reads the current state, maps raw buttons to Buttons flags, scales the
 * axes, and builds triggers and the D-pad from those results.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GravityWars.PCInput
{
	public class PCGamepad
	{
		protected Microsoft.DirectX.DirectInput.Device device;
		protected Microsoft.DirectX.DirectInput.DeviceCaps caps;

		/// <summary>
		/// (raw - center) / center maps a raw value of 0 to -1 and 65535 to +1.
		/// </summary>
		private const float center = 32767.5f;

		/// <summary>
		/// Index i is a raw DirectInput button, and the value is the bit position set in the XNA
		/// Buttons flags.
		/// </summary>
		public int[] ButtonMappings = new int[] { 
			14,
			12,
			13,
			15,
			8,
			9,
			23,
			22,
			4,
			5,
			6,
			7,
		};

		public PCGamepad(Guid gamepadInstanceGuid)
		{
			device = new Microsoft.DirectX.DirectInput.Device(gamepadInstanceGuid);
			device.SetDataFormat(Microsoft.DirectX.DirectInput.DeviceDataFormat.Joystick);
			device.Acquire();
			caps = device.Caps;
		}

		public GamePadState GetState()
		{
			Microsoft.DirectX.DirectInput.JoystickState state;
			try
			{
				state = device.CurrentJoystickState;
			}
			catch
			{
				// access lost: acquire again so that a later read works
				try
				{
					device.Acquire();
				}
				catch
				{
				}
				// A failed read reports a default state with nothing pressed.
				return new GamePadState();
			}
			
			int pov = state.GetPointOfView()[0];
			byte[] buttons = state.GetButtons();

			Buttons buttonState = (Buttons)0;
			// Capped at 12, the length of ButtonMappings, so devices with more buttons ignore the
			// extras.
			int buttonCount = Math.Min(caps.NumberButtons, 12);
			for (int i = 0; i < buttonCount; i++)
			{
				if (buttons[i] != 0)
					buttonState |= (Buttons)(1 << ButtonMappings[i]);
			}

			// Y is negated so that pushing up gives a positive value. The right stick comes from Z
			// and Rz, and only when the device has more than two axes.
			GamePadThumbSticks sticks = new GamePadThumbSticks(
				caps.NumberAxes <= 0 ? Vector2.Zero : new Vector2((state.X - center) / center, -(state.Y - center) / center),
				caps.NumberAxes <= 2 ? Vector2.Zero : new Vector2((state.Z - center) / center, -(state.Rz - center) / center));
			// A trigger is all or nothing: 1 if its mapped button bit is set, otherwise 0.
			GamePadTriggers triggers = new GamePadTriggers((0 < ((int)buttonState & (int)Buttons.LeftTrigger)) ? 1.0f : 0, (0 < ((int)buttonState & (int)Buttons.RightTrigger)) ? 1.0f : 0);
			GamePadButtons ButtonCollection = new GamePadButtons(buttonState);

			GamePadDPad dPad;
			// The POV is in hundredths of a degree clockwise from up, and a centered hat reads
			// negative. The argument order is up, down, left, right, so 4500 gives up and right,
			// while 18000 gives down only.
			if (pov >= 0)
				dPad = new GamePadDPad(((pov <= 27000 && pov >= 9000) ? ButtonState.Released : ButtonState.Pressed),
					((9000 < pov && pov < 27000) ? ButtonState.Pressed : ButtonState.Released),
					((18000 < pov) ? ButtonState.Pressed : ButtonState.Released),
					((0 < pov && pov < 18000) ? ButtonState.Pressed : ButtonState.Released));
			else
				dPad = new GamePadDPad();

			return new GamePadState(sticks, triggers, ButtonCollection, dPad);
		}
	}
}
