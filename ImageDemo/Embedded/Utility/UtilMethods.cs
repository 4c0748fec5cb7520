namespace MiveRix.Embedded.Utility
{
    #region Namespaces.

    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    #endregion

    /// <summary>
    /// Contains methods for reading device information.
    /// </summary>
    public static class UtilMethods
    {
        #region Enumerators

        /// <summary>
        /// Keyboard types
        /// </summary>
        public enum KeyboardType
        {
            /// <summary>
            ///  43 key standard
            /// </summary>
            Key43 = 1,

            /// <summary>
            /// 56 key with calc button
            /// </summary>
            Key56 = 2,

            /// <summary>
            /// 35 key standard
            /// </summary>
            Key35 = 3,

            /// <summary>
            /// 25 key numeric
            /// </summary>
            Key25 = 4,

            /// <summary>
            /// 56 button with calc (5100 scanner laser scanner module has only 25 key buttons)
            /// </summary>
            Key56CALC = 4,

            /// <summary>
            /// 36 key standard
            /// </summary>
            Key36 = 5,

            /// <summary>
            /// Dolphin 7900 QWERTY
            /// </summary>
            Key29 = 12
        }

        /// <summary>
        /// Scanner types
        /// </summary>
        public enum ScannerType
        {
            /// <summary>
            /// There is no scanner on this unit.
            /// </summary>
            Unknown = -1,

            /// <summary>
            /// There is no scanner on this unit.
            /// </summary>
            None = 0,

            /// <summary>
            /// It4200 integrated camera with integrated bar code reader.
            /// </summary>
            It4200 = 1,

            /// <summary>
            /// Se1200 items scanner engine.
            /// </summary>
            Se1200 = 2,

            /// <summary>
            /// Se1200 item scanner engine.
            /// </summary>
            Se1223 = 3,

            /// <summary>
            /// L-900 RF ID Reader.
            /// </summary>
            RfId = 4,

            /// <summary>
            /// It4000 linear imager e.g., 7900 laser scanner module.
            /// </summary>
            It4000 = 5,

            /// <summary>
            /// It4100, adapted, linear imager e.g., 7900 contact scanner module.
            /// </summary>
            It4100 = 6,

            /// <summary>
            /// It4300 imager integrated camera with integrated bar code reader.
            /// </summary>
            It4300 = 7,

            /// <summary>
            /// It5100, non-adapted, linear imager e.g., 7900 laser scanner module.
            /// </summary>
            It5100 = 8,

            /// <summary>
            /// It5300 imager for pistol-type decode.
            /// </summary>
            It5300 = 9,

            /// <summary>
            /// 4813 Imager.
            /// </summary>
            IS4813 = 14
        }
        
        #endregion

        #region DLLs.

        /// <summary>
        /// Set a flag in the Registry that causes the device to do a clean startup on
        /// the next device refresh.  This function is only available on the Dolphin 9500/9550.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "SetCleanRebootFlag", SetLastError = true)]
        private static extern void sysSetCleanRebootFlag();

        /// <summary>
        /// Turn the unit off.  Depending on how the hair spring for the power switch on this Xscale
        /// and how the powersupply circuit is hooked to the front-end switch, the power off command
        /// may appear to have little affect.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "GwesPowerOffSystem", SetLastError = true)]
        private static extern void sysGwesPowerOffSystem();
        #endregion   
        
        #region Public methods

        /// <summary>
        /// Gets the kernal version as major version + . + minor version with suffix appended to the
        /// end, ie. 1.08.iMn
        /// </summary>
        /// <returns>The kernel version</returns>
        public static string GetKernelVersion()
         {
             // Reads major, minor and suffix as three separate queries. With major 1, minor 8 and
             // suffix "iMn" the result is "1.08iMn", because the minor number is zero-padded to
             // two digits. A failed integer query yields 0, so an unsupported device gives "0.00"
             // plus whatever suffix was read.
             StringBuilder sb;
            string strReturn;

            try
            {
                sb = new StringBuilder();
                
                sb.Append(IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.KernelMajorVersion, 0).ToString().Trim());
                sb.Append(".");
                sb.Append(string.Format("{0:D2}", IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.KernelMinorVersion, 0)).Trim());
                sb.Append(IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.KernelSuffixVersion).Trim());
                strReturn = sb.ToString().Trim();
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace, so callers see the interop or
                // marshalling exception unchanged.
                throw;
            }

            return strReturn;
        }

        /// <summary>
        /// Gets the kernal date field of this device (mm/dd/yyyy).
        /// </summary>
        /// <returns>The kernel date</returns>
        public static string GetKernelDate()
        {
            string strReturn;

            try
            {
                // An empty string here means the query failed or the field is blank, because the
                // string overload of GetDeviceInfo returns string.Empty on failure.
                strReturn = IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.KernelDate).Trim();
            }
            catch (Exception)
            {
                throw;
            }

            return strReturn;
        }

        /// <summary>
        /// Gets the kernal time field of this device (hh:mm:ss).
        /// </summary>
        /// <returns>The kernel time</returns>
        public static string GetKernelTime()
        {
            string strReturn;

            try
            {
                strReturn = IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.KernelTime).Trim();
            }
            catch (Exception)
            {
                throw;
            }

            return strReturn;
        }

        /// <summary>
        /// Gets the boot loader version as major version + . + minor version with suffix appended to the
        /// end, ie. 1.08.iMb
        /// </summary>
        /// <returns>The boot loader version</returns>
        public static string GetBootLoaderVersion()
        {
            // Same layout as the kernel version: major 2, minor 5 and suffix "iMb" give "2.05iMb".
            // The minor number is always padded to at least two digits.
            StringBuilder sb;
            string strReturn;

            try
            {
                sb = new StringBuilder();
                
                sb.Append(IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.BootloaderMajorVersion, 0).ToString().Trim());
                sb.Append(".");
                sb.Append(string.Format("{0:D2}", IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.BootloaderMinorVersion, 0)).Trim());
                sb.Append(IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.BootloaderSuffixVersion).Trim());
                strReturn = sb.ToString().Trim();
            }
            catch (Exception)
            {
                throw;
            }

            return strReturn;
        }

        /// <summary>
        /// Gets the bootloader date field of this device (mm/dd/yyyy).
        /// </summary>
        /// <returns>The boot loader date</returns>
        public static string GetBootLoaderDate()
        {
            string strReturn;

            try
            {
                strReturn = IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.BootloaderDate).Trim();
            }
            catch (Exception)
            {
                throw;
            }

            return strReturn;
        }

        /// <summary>
        /// Gets the build time field of this device (hh:mm:ss).
        /// </summary>
        /// <returns>The boot loader time</returns>
        public static string GetBootLoaderTime()
        {
            string strReturn;

            try
            {
                strReturn = IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.BootloaderTime).Trim();
            }
            catch (Exception)
            {
                throw;
            }

            return strReturn;
        }

        /// <summary>
        /// Gets the embedded keyboard major, minor, and suffix version of this device
        /// </summary>
        /// <returns>The keyboard version as Major.MinorSuffix, i.e., 1.06iMb</returns>
        public static string GetKeyboardVersion()
        {
            StringBuilder sb;
            string strReturn;

            try
            {
                sb = new StringBuilder();
                
                // The keyboard codes use the keyboard device type rather than the HAL, but they go
                // through the same KernelIoControl path.
                sb.Append(IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.KeyboardMajorVersion, 0).ToString().Trim());
                sb.Append(".");
                sb.Append(string.Format("{0:D2}", IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.KeyboardMinorVersion, 0)).Trim());
                sb.Append(IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.KeyboardSuffixVersion).Trim());
                strReturn = sb.ToString().Trim();
            }
            catch (Exception)
            {
                throw;
            }

            return strReturn;
        }

        /// <summary>
        /// Gets the keyboard type in the unit.
        /// </summary>
        /// <returns>The Keyboard type</returns>
        public static KeyboardType GetKeyboardType()
        {
            try
            {
                // The raw number is cast without a range check, so a value with no enum member
                // still comes back as that number. Key25 and Key56CALC share the value 4, so a
                // result of 4 can show up under either name.
                return (KeyboardType)IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.KeyboardType, 0);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the scanner type in this device
        /// </summary>
        /// <returns>The scanner type</returns>
        public static ScannerType GetScannerType()
        {
            try
            {
                // A failed query yields 0, which maps to ScannerType.None rather than Unknown.
                return (ScannerType)IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.ScannerType, 0);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the unit's hardware rev
        /// </summary>
        /// <returns>The hardware revision</returns>
        public static string GetHardwareRev()
        {
            string strReturn;

            try
            {
                // The revision is numeric, so it is converted to text. A failed query reads as
                // "0".
                strReturn = IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.HardwareRevision, 0).ToString().Trim();
            }
            catch (Exception)
            {
                throw;
            }

            return strReturn;
        }

        /// <summary>
        /// Gets this device's manufacturing date (YYMMDD)
        /// </summary>
        /// <returns>The manufacturing date</returns>
        public static string GetManufacturingDate()
        {
            try
            {                
                return IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.ManufactureDate).Trim();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets this device's serial number
        /// </summary>
        /// <returns>The device's Serial Number</returns>
        public static string GetSerialNumber()
        {
            string strReturn = string.Empty;

            try
            {
                // The extended serial number is tried first. Only an empty result, which also
                // covers a failed query, falls back to the shorter field.
                strReturn = IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.SerialNumberEx);
                if (0 == string.Compare(string.Empty, strReturn))
                {
                    strReturn = IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.SerialNumber);
                }
            }
            catch (Exception)
            {
                throw;
            }

            // Trimming happens after the fallback, so a value made only of spaces is not treated
            // as empty and does not trigger the fallback.
            return strReturn.Trim();
        }

        /// <summary>
        /// Gets this device's part number
        /// </summary>
        /// <returns>The part number</returns>
        public static string GetPartNumber()
        {
            string strReturn = string.Empty;

            try
            {
                // Same fallback as the serial number: the extended part number is used unless it
                // comes back empty.
                strReturn = IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.PartNumberEx);
                if (0 == string.Compare(string.Empty, strReturn))
                {
                    strReturn = IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.PartNumber);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return strReturn.Trim();
        }
        
        /// <summary>
        /// Is there a touch panel on the device.
        /// </summary>
        /// <returns>True if unit is touch panel</returns>
        public static bool IsTouchPanel()
        {
            try
            {
                // Any positive touch panel type counts as present. A failed query returns 0 and so
                // reads as no touch panel.
                if (IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.TouchpanelType, 0) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch(Exception)
            {
                throw;
            }
        }
    
   
        /// <summary>
        /// Gets the unit's configuration number.
        /// </summary>
        /// <returns>The config number</returns>
        public static string GetConfigurationNumber()
        {
            try
            {
                return IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.ConfigurationNumber).Trim();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the device model number.
        /// </summary>
        /// <returns>The device model number</returns>
        public static string GetModelNumber()
        {
            string strReturn;

            try
            {
                strReturn = IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.ModelNumber, 0).ToString().Trim();
            }
            catch (Exception)
            {
                throw;
            }

            return strReturn;
        }

        /// <summary>
        /// Gets the CPLD version of this device.
        /// </summary>
        /// <returns>The CPLD Version</returns>
        public static string GetCPLDVersion()
        {
            try
            {
                return IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.CpldRevision).Trim();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the window handle for the specified window class name and control title.
        /// </summary>
        /// <param name="CLASSNAME">Indicates the classname, #32770 for MessageBox Window name for Msg Box</param>
        /// <param name="CONTROL_TITLE">Indicates the control window title, text for the button, edit; text in the title bar for the window.</param>
        /// <returns>The window handle</returns>
        public static IntPtr GetWindowHandle(string CLASSNAME, string CONTROL_TITLE)
        {
            // Searches in three passes and returns the first window whose text equals
            // CONTROL_TITLE. Pass 1 uses FindWindow by class. Pass 2 walks the children of that
            // window and their siblings. Pass 3 walks windows from the root, matching both class
            // and title. The result is IntPtr.Zero when nothing matches.
            try
            {
                IntPtr windowHandle = IntPtr.Zero;
                IntPtr tempHandle;
                // One 128-char buffer is shared by every text and class-name read. The text is cut
                // at the first NUL, because the rest of the buffer can still hold older contents.
                char[] titleChars = new char[128];
                int i = 0;
                string title = null;

                // First try to find the window using FindWindow
                windowHandle = WinAPI.sysFindWindow(CLASSNAME, null);
                WinAPI.sysGetWindowText(windowHandle, titleChars, titleChars.Length);
                title = new String(titleChars);
                title = title.Substring(0, title.IndexOf('\0'));
                if (title == CONTROL_TITLE)
                {
                    return windowHandle;
                }

                //second try to find the window using GetWindows
                windowHandle = WinAPI.sysGetWindow(windowHandle, WinAPI.GetWindowType.Child);
                i = 0;
                do
                {
                    tempHandle = windowHandle;

                    for (int j = 0; j < 5; j++)
                    {
                        WinAPI.sysGetWindowText(windowHandle, titleChars, titleChars.Length);
                        title = new String(titleChars);
                        title = title.Substring(0, title.IndexOf('\0'));
                        if (title == CONTROL_TITLE)
                        {
                            return windowHandle;
                        }

                        windowHandle = WinAPI.sysGetWindow(windowHandle, WinAPI.GetWindowType.Child);

                        if (windowHandle == IntPtr.Zero)
                        {
                            break;
                        }
                    }

                    // Goes back to the sibling this level started from before stepping to its Next
                    // sibling, so the depth probe does not change the horizontal walk.
                    windowHandle = tempHandle;
                    windowHandle = WinAPI.sysGetWindow(windowHandle, WinAPI.GetWindowType.Next);

                    if (windowHandle == IntPtr.Zero)
                    {
                        break;
                    }
                } while (++i <= 100);

                //third try to find the window searching from the begin
                windowHandle = IntPtr.Zero;
                windowHandle = WinAPI.sysGetWindow(IntPtr.Zero, WinAPI.GetWindowType.Child);
                // Counts afresh, so this pass looks at up to 100 windows whatever pass 2 used.
                i = 0;
                while (i++ < 100)
                {
                    WinAPI.sysGetClassName(windowHandle, titleChars, titleChars.Length);
                    string cName = new String(titleChars);
                    cName = cName.Substring(0, cName.IndexOf('\0'));
                    if (cName == CLASSNAME)
                    {
                        WinAPI.sysGetWindowText(windowHandle, titleChars, titleChars.Length);
                        title = new String(titleChars);
                        title = title.Substring(0, title.IndexOf('\0'));
                        if (title == CONTROL_TITLE)
                        {
                            return windowHandle;
                        }
                    }

                    windowHandle = WinAPI.sysGetWindow(windowHandle, WinAPI.GetWindowType.Next);
                }

                // not found
                if (i >= 100)
                {
                    windowHandle = IntPtr.Zero;
                }

                return windowHandle;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Method verifies if the current running test application is already opened.
        /// If found, it will restore and bring the application to focus.  
        /// </summary>
        /// <param name="windowName">Indicates the test window name</param>
        /// <returns>True if window is found</returns>
        public static bool IsAlreadyRunning(string windowName)
        {
            // first try to find the window using FindWindow
            try
            {
                // Matches only a top-level window of this class whose title is exactly windowName.
                // On a match the window is brought to the front, so a second launch can switch to
                // the running instance.
                IntPtr windowHandle = WinAPI.sysFindWindow(WinAPI.NET_CLASSNAME, windowName);

                if (windowHandle != IntPtr.Zero)
                {
                    WinAPI.sysSetForegroundWindow(windowHandle);

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Enables the five volt power to the COM4.
        /// </summary>
        public static void EnableSerialPower(bool enable)
        {
            try
            {
                //First test to make sure we are running on a device the supports this
                int bytesReturned = 0;
                bool isSupported = false;
                // The port is opened only to check that COM4 exists on this device, shared so that
                // a port already open elsewhere still counts, and closed again at once. The power
                // is then switched through KernelIoControl, not through this handle.
                IntPtr handle = WinAPI.sysCreateFileW("COM4:", WinAPI.AccessType.Generic, WinAPI.ShareMode.Read | WinAPI.ShareMode.Write, IntPtr.Zero, WinAPI.CreateType.OpenExisting, WinAPI.FileAttributes.None, IntPtr.Zero);

                // -1 is INVALID_HANDLE_VALUE, meaning there is no COM4 to power.
                if ((int)handle == -1)
                {
                    throw new Exception("Device does not support this function.");
                }
                WinAPI.sysCloseHandle(handle);
              
                //Enable or disable
                IOCTLDefs.HalStrings code;
                if (enable)
                {
                    code = IOCTLDefs.HalStrings.Serial5VEnable;
                }
                else
                {
                    code = IOCTLDefs.HalStrings.Serial5VDisable;
                }

                // The kernel reports false for a code it does not implement, and this is turned
                // into an exception for the caller.
                isSupported = IOCTLDefs.sysKernelIoControl(code, null, 0, null, 0, ref bytesReturned);

                if (!isSupported)
                {
                    throw new Exception("Kernel does not support this function.");
                }                                
            }
            catch (Exception)
            {
                throw;
            }
        }
    
        /// <summary>
        /// Restarts the device and clears memory.
        /// </summary>
        public static void WarmReset()
        {
            try
            {
                int bytesReturned = 0;
                int outBuf = 0;
                // The return value is ignored. If the reboot IOCTL fails, the method returns
                // normally.
                IOCTLDefs.sysKernelIoControl(IOCTLDefs.HalStrings.Reboot, null, 0, ref outBuf, 0, ref bytesReturned);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Restarts the device and clears memory.
        /// </summary>
        public static void ColdReboot()
        {
            //First try to perform a cold reboot, that is supported by Dolphin 6500.  For 9500s the
            //function will fail, and we need to do a clean rebot using a registry setting before a warm reset.
            try
            {
                int bytesReturned = 0;
                int outBuf = 0;
                // If the cold boot code is rejected, the fallback is to set the clean-startup flag
                // first and then warm reset. The order matters, because the flag must already be
                // set when the restart happens.
                bool success = IOCTLDefs.sysKernelIoControl(IOCTLDefs.HalStrings.ColdBoot, null, 0, ref outBuf, 0, ref bytesReturned);
                if (!success)
                {
                    sysSetCleanRebootFlag();
                    WarmReset();
                }
            }
            catch (Exception)
            {
                throw;
            }

            return;
        }

        /// <summary>
        /// Suspends the device.  The device will continue all operations on a resume.
        /// </summary>
        public static void SuspendDevice()
        {
            try
            {
                // Calls GwesPowerOffSystem. The summary above notes that on some hardware this may
                // appear to have little effect.
                sysGwesPowerOffSystem();                
            }           
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
