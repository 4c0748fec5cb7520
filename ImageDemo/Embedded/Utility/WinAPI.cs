using System;
using System.Runtime.InteropServices;

namespace MiveRix.Embedded.Utility
{
    /// <summary>
    /// P/Invoke declarations for coredll.dll, the Windows CE system library. Every import but
    /// sysGetLastError sets last error, so a failing call can be followed by sysGetLastError.
    /// </summary>
    public static class WinAPI
    {
        /// <summary>
        /// This string is used to find CF controls that dervice from NETCF_AGL_BASE
        /// </summary>
        public const string NET_CLASSNAME = "#NETCF_AGL_BASE_";
        
        [DllImport("coredll.dll", EntryPoint = "EnableWindow", SetLastError=true, CharSet=CharSet.Unicode)]
        public static extern bool sysEnableWindow(
            IntPtr hWindowHandle, 
            bool bEnable);
        
        /// <summary>
        /// Either argument may be null to match any class or title. Returns IntPtr.Zero when no
        /// window matches.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "FindWindow", SetLastError=true, CharSet=CharSet.Unicode)]
        public static extern IntPtr sysFindWindow(
            string ClassName, 
            string WindowName);
        
        /// <summary>
        /// The high bit of the result is set while the key is down, so a negative result means
        /// pressed.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "GetAsyncKeyState", SetLastError=true, CharSet=CharSet.Unicode)]
        public static extern short sysGetAsyncKeyState(
            int VirtualKeyCode);

        /// <summary>
        /// ClassNameLength must not exceed ClassName.Length. The return value is the number of
        /// characters copied, so build the string with new string(buffer, 0, count).
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "GetClassName", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int sysGetClassName(
            IntPtr hHandle,
            char[] ClassName,
            int ClassNameLength);

        [DllImport("coredll.dll", EntryPoint = "GetForegroundWindow", SetLastError=true, CharSet=CharSet.Unicode)]
        public static extern IntPtr sysGetForegroundWindow();

        [DllImport("coredll.dll", EntryPoint = "GetKeyState", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern short sysGetKeyState(
            Int32 VirtualKey);

        /// <summary>
        /// Reads the calling thread's last error. Call it straight after the failing call, before
        /// any other system call can overwrite it.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "GetLastError", CharSet = CharSet.Unicode)]
        public static extern int sysGetLastError();

        [DllImport("coredll.dll", EntryPoint = "GetWindow", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr sysGetWindow(
            IntPtr hHandle,
            GetWindowType val);

        /// <summary>
        /// BufferMaxCount must not exceed ReceiveBuffer.Length. A zero return means no text or a
        /// failure.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "GetWindowText", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int sysGetWindowText(
            IntPtr hHandle,
            char[] ReceiveBuffer,
            int BufferMaxCount);

        /// <summary>
        /// Must use 'int' type for dwExtraInfo parameter.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "keybd_event", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern void sysKeyboardEvent(
            byte VirtualKeyCode,
            byte ScanCode,
            KeyFlags KeyFlag,
            int dwExtraInfo);

        /// <summary>
        /// Fails if the key combination is already registered. Release it with sysUnregisterHotKey
        /// using the same handle and id.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "RegisterHotKey", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool sysRegisterHotKey(
            IntPtr hHandle,
            HotkeyID id,
            HotkeyModify fsModifiers,
            int VirtualKeyCode);

        [DllImport("coredll.dll", EntryPoint = "SetForegroundWindow", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool sysSetForegroundWindow(
            IntPtr hHandle);

        [DllImport("coredll.dll", EntryPoint = "ShowWindow", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool sysShowWindow(
            IntPtr hHandle,
            WindowType type);

        [DllImport("coredll.dll", EntryPoint = "SystemParametersInfoW", SetLastError=true, CharSet=CharSet.Unicode)]
        public static extern bool sysSystemParametersInfoW(
            SystemQuery Action,
            Int32 uiParam,
            char[] pvParam,
            WinInit winInit);

        [DllImport("coredll.dll", EntryPoint = "UnregisterHotKey", SetLastError=true, CharSet=CharSet.Unicode)]
        public static extern bool sysUnregisterHotKey(
            IntPtr hHandle,
            HotkeyID id);

        /// <summary>
        /// On failure this returns INVALID_HANDLE_VALUE (-1), not IntPtr.Zero. Close a valid handle
        /// with sysCloseHandle.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "CreateFileW", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr sysCreateFileW(
            string lpFileName,
            AccessType dwDesiredAccess,
            ShareMode dwShareMode,
            IntPtr lpSecurityAttributes,
            CreateType dwCreationDisposition,
            FileAttributes dwFlagsAndAttributes,
            IntPtr hTemplateFile);

        [DllImport("coredll.dll", EntryPoint = "EventModify", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool sysEventModify(
            IntPtr hEventHandle,
            int state);

        /// <summary>
        /// A named event that already exists is opened rather than created. With bManualReset
        /// false, the event resets itself after releasing one waiting thread. Close the handle with
        /// sysCloseHandle.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "CreateEventW", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr sysCreateEventW(
            IntPtr lpEventAttributes,
            bool bManualReset,
            bool bInitialState,
            string lpName);

        [DllImport("coredll.dll", EntryPoint = "CloseHandle", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool sysCloseHandle(
            IntPtr hObjectHandle);

        /// <summary>
        /// The SetEvent function sets the state of the specified event object to signaled.
        /// </summary>
        /// <param name="hEventHandle">
        /// Handle to the event object to be set. The CreateEvent or OpenEvent 
        /// function returns this handle.
        /// </param>
        /// <returns>
        /// TRUE if the function succeeds.
        /// FALSE if the function fails.
        /// </returns>
        public static bool SetEvent(IntPtr hEventHandle)
        {
            // The state argument selects the action: 3 is used here to set the event, and 2 in
            // ResetEvent.
            return sysEventModify(hEventHandle, 3);
        }

        /// <summary>
        /// The ResetEvent function sets the specified event object to nonsignaled state.
        /// </summary>
        /// <param name="hEventHandle">
        /// Handle to the event object to be set. The CreateEvent or OpenEvent 
        /// function returns this handle.
        /// </param>
        /// <returns>
        /// TRUE if the function succeeds.
        /// FALSE if the function fails.
        /// </returns>
        public static bool ResetEvent(IntPtr hEventHandle)
        {
            return sysEventModify(hEventHandle, 2);
        }

        #region Enumerated Constants
        /// <summary>
        /// Access : The value can be any or all of those values,
        /// combined by using a bitwise OR operation. The combination 
        /// depends on the effect that you want. For general information 
        /// about file access and security, see File Security and Access Rights.
        /// </summary>
        public enum AccessType : uint
        {
            Generic = 0,
            /// <summary>
            /// Values may be OR-ed, for example GenericRead | GenericWrite = 0xC0000000 for read
            /// and write access.
            /// </summary>
            GenericRead = 0x80000000,
            GenericWrite = 0x40000000,
        }
        /// <summary>
        /// This parameter must be one of the following values, which specify 
        /// an action to take on files that exist, and on files that do not exist.
        /// </summary>
        public enum CreateType : int
        {
            CreateNew = 1,      // The function fails if the specified file exists.
            CreateAlways = 2,   // The function overwrites the file, if it exists.
            OpenExisting = 3,   // The function fails if the specified file does not exist.
            OpenAlways = 4,     // The function opens the file, if it exists.
            TruncateExisting = 5// When a file is opened, its size is truncated so that it is zero bytes long.
        }
        /// <summary>
        /// Some combinations of parameters affect whether FlushFileBuffers has 
        /// the desired effect. For more information about these restrictions, 
        /// see FlushFileBuffers. When FlushFileBuffers succeeds, all buffered 
        /// data of the specified file has been written to disk, and all cached 
        /// attributes of the file handle have been updated on the disk.
        /// </summary>
        [Flags]
        public enum FileAttributes : uint
        {
            None = 0,
            WriteThrough = 0x80000000,
            Overlapped = 0x40000000,
            NoBuffering = 0x20000000,
            RandomAccess = 0x10000000
        }
        /// <summary>
        /// Get window type/direction
        /// </summary>
        public enum GetWindowType : int
        {
            First = 0,  // Returns a handle to the first window.
            Last = 1,   // Returns a handle to the last window.
            Next = 2,   // Returns a handle to the next window.
            Previous = 3,   // Returns a handle to the previous window.
            Owner = 4,  // Returns the handle to the window's owner.
            Child = 5   // Returns a handle to the first child window.
        }

        /// <summary>
        /// Hotkey ID values (read-only).
        /// </summary>
        public enum HotkeyID : int
        {
            /// <summary>
            /// These ids are passed to both register and unregister, so each id must stay stable.
            /// The arrow ids are consecutive, 0xC510 to 0xC513.
            /// </summary>
            Scan = 0x0000C500,
            ArrowUp = 0x0000c510,
            ArrowDown = 0x0000c511,
            ArrowLeft = 0x0000c512,
            ArrowRight = 0x0000c513,
            Prior = 0x0000C520,
            Next = 0x0000C521
        }
        /// <summary>
        /// Shifting keyboard key modifier flag constants.
        /// </summary>
        public enum HotkeyModify : int
        {
            None = 0x0000,
            /// <summary>
            /// Modifiers are OR-ed, for example Control | Shift = 0x0006.
            /// </summary>
            Alt = 0x0001,
            Control = 0x0002,
            Shift = 0x0004,
            Win = 0x0008,
            Keyup = 0x1000
        }
        /// <summary>
        /// dwFlags: Key data flags
        /// </summary>
        public enum KeyFlags : int
        {
            ExtendedKey = 0x00000001,
            /// <summary>
            /// Each key press sent through sysKeyboardEvent needs a matching event with KeyUp, or
            /// the key stays down.
            /// </summary>
            KeyUp = 0x00000002
        }
        /// <summary>
        /// Share mode : The sharing mode of an object, which can be read, write, 
        /// both, or none, is an important factor in determining if you have 
        /// concurrent access to a file. This parameter can be 0 (zero) or any 
        /// combination of the available sharing modes.
        /// </summary>
        [Flags]
        public enum ShareMode : int
        {
            None = 0,
            Read = 1,
            Write = 2,
        }
        /// <summary>
        /// System parameters information, query (Get) or set type.
        /// </summary>
        public enum SystemQuery : int
        {
            /// <summary>
            /// Most pairs sit next to each other with Set one above Get. SetWorkArea (47) is below
            /// GetWorkArea (48), so never derive one code from the other by adding 1.
            /// </summary>
            GetAccessTimeout = 60,
            GetFontSmoothing = 74,
            GetHighContrast = 66,
            GetMouse = 3,
            GetMouseKeys = 54,
            GetScreenSaveTimeout = 14,
            GetShowSounds = 56,
            GetSoundsEntry = 64,
            GetStickyKeys = 58,
            GetToggleKeys = 52,
            GetWheelScrollLines = 104,
            GetWorkArea = 48,
            SetAccessTimeout = 61,
            SetFontSmoothing = 75,
            SetHighContrast = 67,
            SetMouse = 4,
            SetMouseKeys = 55,
            SetScreenSaveTimeout = 15,
            SetShowSounds = 57,
            SetSoundsEntry = 65,
            SetStickyKeys = 59,
            SetToggleKey = 53,
            SetWheelScrollLine = 105,
            SetWorkArea = 47
        }
        /// <summary>
        /// SystemParametersInfo: fWinIni values
        /// </summary>
        public enum WinInit : int
        {
            /// <summary>
            /// Combine the two flags as 0x03 to both store the change and broadcast it.
            /// </summary>
            UpdateIniFile = 0x01,
            SendChange = 0x02,
        }
        /// <summary>
        /// Window : App desktop window show/hide
        /// </summary>
        public enum WindowType : int
        {
            Hide = 0,
            ShowNormal = 1,
            Show = 5,
            /// <summary>
            /// ShowNA shows the window without activating it.
            /// </summary>
            ShowNA = 8
        }
        #endregion
    }
}
