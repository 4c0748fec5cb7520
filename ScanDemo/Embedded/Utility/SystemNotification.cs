using System;
using System.Runtime.InteropServices;

namespace MiveRix.Embedded.Utility
{
    #region class SystemNotification
    /// <summary>
    /// Reads the power and keyboard lock states of the device: the AC line and main battery from
    /// GetSystemPowerStatusEx, Caps Lock and Num Lock from the toggle bit of GetKeyState.
    /// </summary>
    public static class SystemNotification
    {
        /// <summary>
        /// Windows virtual-key codes for the Caps Lock and Num Lock keys, as GetKeyState takes
        /// them.
        /// </summary>
        private const int VK_CAPITAL = 0x14;
        private const int VK_NUMLOCK = 0x90;

        /// <summary>
        /// Sequential layout so the fields line up with the native struct; the reserved bytes keep
        /// the offsets, so no field may be moved, removed or resized.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEM_POWER_STATUS_EX
        {
            public byte ACLineStatus;
            public byte BatteryFlag;
            public byte BatteryLifePercent;
            public byte Reserved1;
            public uint BatteryLifeTime;
            public uint BatteryFullLifeTime;
            public byte Reserved2;
            public byte BackupBatteryFlag;
            public byte BackupBatteryLifePercent;
            public byte Reserved3;
            public uint BackupBatteryLifeTime;
            public uint BackupBatteryFullLifeTime;
        }

        /// <summary>
        /// Passing true for fUpdate reads fresh values from the driver instead of cached ones.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "GetSystemPowerStatusEx", SetLastError = true)]
        private static extern bool GetSystemPowerStatusEx(ref SYSTEM_POWER_STATUS_EX pStatus, bool fUpdate);

        #region GetACLineStatus
        public static BatteryManager.ACLineStatus GetACLineStatus()
        {
            // The raw byte is cast as is, so 255 (unknown) gives an ACLineStatus whether or not
            // that enum names it.
            return (BatteryManager.ACLineStatus)GetPowerStatus().ACLineStatus;
        }
        #endregion

        #region GetBatteryLife
        /// <summary>
        /// Percent of the main battery's charge; 255 when it is not known (no system battery).
        /// </summary>
        public static int GetBatteryLife()
        {
            return GetPowerStatus().BatteryLifePercent;
        }
        #endregion

        #region GetCapslockKeyState
        public static KeyBoardManager.KeyboardState GetCapslockKeyState()
        {
            // Bit 0 is the lock's toggle state, not whether the key is held down.
            return ((WinAPI.sysGetKeyState(VK_CAPITAL) & 1) != 0) ? KeyBoardManager.KeyboardState.CapLockOn : KeyBoardManager.KeyboardState.CapLockOff;
        }
        #endregion

        #region GetNumlockKeyState
        public static KeyBoardManager.KeyboardState GetNumlockKeyState()
        {
            return ((WinAPI.sysGetKeyState(VK_NUMLOCK) & 1) != 0) ? KeyBoardManager.KeyboardState.NumLockOn : KeyBoardManager.KeyboardState.NumLockOff;
        }
        #endregion

        private static SYSTEM_POWER_STATUS_EX GetPowerStatus()
        {
            SYSTEM_POWER_STATUS_EX status = new SYSTEM_POWER_STATUS_EX();
            // Throws on failure, since the zeroed struct would read as AC offline with a 0 percent
            // battery.
            if (!GetSystemPowerStatusEx(ref status, true))
            {
                throw new InvalidOperationException("GetSystemPowerStatusEx failed.");
            }
            return status;
        }
    }
    #endregion class SystemNotification
}
