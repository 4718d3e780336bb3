/*
 * Keeps a static list of gamepad wrappers, one for each attached DirectInput joystick. The list is
 * filled when the class is first used and rebuilt on each RefreshPads call, and its positions
 * serve as pad indexes.
 */
using System.Collections.Generic;
using Microsoft.DirectX.DirectInput;

namespace GravityWars.PCInput
{
    public static class PCGamepadManager
    {
        public static List<PCGamepad> Pads;

        static PCGamepadManager()
        {
            Pads = new List<PCGamepad>();

            RefreshPads();
        }

        public static void RefreshPads()
        {
            DeviceList devices = Manager.GetDevices(DeviceType.Joystick, EnumDevicesFlags.AttachedOnly);
            Pads.Clear();
            foreach (DeviceInstance device in devices)
            {
                Pads.Add(new PCGamepad(device.InstanceGuid));
            }
        }
    }
}
