// Stand-in for Managed DirectX's Microsoft.DirectX.DirectInput (a Windows device API).
// It holds only the members PCInput/ calls and hands on to MonoGame's Joystick API:
// each attached joystick is one device, its instance Guid carries its MonoGame index.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.DirectX.DirectInput
{
    /// <summary>
    /// Maps MonoGame's Joystick API onto the DirectInput calls: GetDevices packs each connected
    /// joystick index into the first four bytes of a Guid, Device reads it back, and each
    /// CurrentJoystickState read converts MonoGame axes, buttons and first hat.
    /// </summary>
    public enum DeviceType { Joystick }

    public enum EnumDevicesFlags { AttachedOnly }

    public enum DeviceDataFormat { Joystick }

    public class DeviceInstance
    {
        public Guid InstanceGuid;
    }

    public class DeviceList : List<DeviceInstance>
    {
    }

    public static class Manager
    {
        /// <summary>Largest joystick index asked of MonoGame.</summary>
        const int MaxJoysticks = 8;

        /// <summary>
        /// Both arguments are ignored here, unlike DirectInput, which filters devices by type and
        /// flags.
        /// </summary>
        public static DeviceList GetDevices(DeviceType type, EnumDevicesFlags flags)
        {
            DeviceList list = new DeviceList();
            for (int i = 0; i < MaxJoysticks; i++)
            {
                if (Joystick.GetCapabilities(i).IsConnected)
                {
                    list.Add(new DeviceInstance { InstanceGuid = new Guid(i, 0, 0, new byte[8]) });
                }
            }
            return list;
        }
    }

    public struct DeviceCaps
    {
        public int NumberAxes;
        public int NumberButtons;
    }

    /// <summary>
    /// Axes run from 0 to 65535 (centre 32767.5); the point of view is in hundredths of a degree
    /// clockwise from up, -1 when centred; a pressed button reads 128.
    /// </summary>
    public class JoystickState
    {
        public int X, Y, Z, Rz;
        int[] _pointOfView = new int[] { -1 };
        byte[] _buttons;

        internal JoystickState(Microsoft.Xna.Framework.Input.JoystickState state)
        {
            int[] axes = new int[4];
            for (int i = 0; i < axes.Length; i++)
            {
                axes[i] = i < state.Axes.Length ? state.Axes[i] + 32768 : 32767;
            }
            X = axes[0]; Y = axes[1]; Z = axes[2]; Rz = axes[3];

            _buttons = new byte[state.Buttons.Length];
            for (int i = 0; i < _buttons.Length; i++)
            {
                _buttons[i] = (byte)(state.Buttons[i] == ButtonState.Pressed ? 128 : 0);
            }

            if (state.Hats.Length > 0)
            {
                JoystickHat hat = state.Hats[0];
                int x = (hat.Right == ButtonState.Pressed ? 1 : 0) - (hat.Left == ButtonState.Pressed ? 1 : 0);
                int y = (hat.Up == ButtonState.Pressed ? 1 : 0) - (hat.Down == ButtonState.Pressed ? 1 : 0);
                if (x != 0 || y != 0)
                {
                    double degrees = Math.Atan2(x, y) * 180 / Math.PI;
                    _pointOfView[0] = (int)Math.Round((degrees + 360) % 360 * 100);
                }
            }
        }

        public int[] GetPointOfView() { return _pointOfView; }

        public byte[] GetButtons() { return _buttons; }
    }

    public class Device
    {
        readonly int _index;

        public Device(Guid instanceGuid)
        {
            _index = BitConverter.ToInt32(instanceGuid.ToByteArray(), 0);
        }

        /// <summary>
        /// Both bodies are empty here, whereas DirectInput's SetDataFormat and Acquire set the data
        /// format and take access to the device.
        /// </summary>
        public void SetDataFormat(DeviceDataFormat format) { }

        public void Acquire() { }

        public DeviceCaps Caps
        {
            get
            {
                JoystickCapabilities c = Joystick.GetCapabilities(_index);
                return new DeviceCaps { NumberAxes = c.AxisCount, NumberButtons = c.ButtonCount };
            }
        }

        public JoystickState CurrentJoystickState
        {
            get
            {
                Microsoft.Xna.Framework.Input.JoystickState state = Joystick.GetState(_index);
                if (!state.IsConnected) throw new InvalidOperationException("Joystick detached");
                return new JoystickState(state);
            }
        }
    }
}
