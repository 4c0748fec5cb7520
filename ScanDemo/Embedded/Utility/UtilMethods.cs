/*
 * Static helpers that read device identity values through IOCTLDefs.GetDeviceInfo, find windows
 * through WinAPI calls, and drive power and reset through kernel I/O controls and two native
 * coredll exports. The single-argument GetDeviceInfo call yields text such as serial, part, date
 * and suffix values. The call with a second argument of 0 yields a number that the methods format,
 * compare or cast to KeyboardType or ScannerType. Every method rethrows exceptions unchanged with
 * throw;, so callers receive the original error and stack trace. The methods share no state, and
 * each call queries the device again.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MiveRix.Embedded.Utility
{
    public static class UtilMethods
    {
        #region public enums
        /// <summary>
        /// Members carry the raw numbers returned by the keyboard type query, which GetKeyboardType
        /// casts directly; a number with no member still casts and prints as the bare number.
        /// </summary>
        public enum KeyboardType
        {
            Key43 = 0x01, // 43 key ASCII
            Key56 = 0x02, // 56 key ASCII
            Key35 = 0x03, // 35 key ASCII
            Key25 = 0x04, // 25 key ASCII
            Key56CALC = 0x04, // 56 key ASCII with calculator keypad
            Key36 = 0x05, // 36 key ASCII with backlight
            Key29 = 0x0c // 29 key ASCII
        }

        /// <summary>
        /// GetScannerType casts the device number straight to this type, so an unlisted value
        /// becomes an unnamed ScannerType rather than Unknown.
        /// </summary>
        public enum ScannerType
        {
            Unknown = -1,
            None = 0x00,
            It4200 = 0x01, // Longmont Imager
            Se1200 = 0x02, // Laser
            Se1223 = 0x03, // Laser Omni
            RfId = 0x04, // X-Flash RFID reader
            It4000 = 0x05, // Longmont Close Range
            It4100 = 0x06, // Lynx
            It4300 = 0x07, // Dolphin Long Range
            It5100 = 0x08, // Moonshot Long Range
            It5300 = 0x09, // Aimerine
            IS4813 = 0x0E
        }
        #endregion

        #region InteropDecl

        /// <summary>
        /// SetCleanRebootFlag is called by ColdReboot before its warm-reset fallback, and
        /// GwesPowerOffSystem is called by SuspendDevice.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        static extern void SetCleanRebootFlag();

        [DllImport("coredll.dll", SetLastError = true)]
        extern static void GwesPowerOffSystem();

        #endregion

        #region Device Methods

        /// <summary>
        /// Prefers the SerialNumberEx value and falls back to SerialNumber only when that comes
        /// back as an empty string; whichever value is chosen is trimmed before it is returned.
        /// </summary>
        public static string GetSerialNumber()
        {
            String serialNumber = string.Empty;
            try
            {
                serialNumber = IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.SerialNumberEx);
                if (string.Compare(string.Empty, serialNumber) == 0)
                {
                    serialNumber = IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.SerialNumber);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return serialNumber.Trim();
        }

        /// <summary>
        /// Builds major, a dot, the minor number padded to two digits, then the suffix text: major
        /// 2, minor 7 and suffix "b" give "2.07b", while minor 12 gives "2.12b". The D2 format
        /// needs an integral value, which the numeric query supplies.
        /// </summary>
        public static string GetKernelVersion()
        {
            StringBuilder version;
            string kernelVersion;
            try
            {
                version = new StringBuilder();

                version.Append(IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.KernelMajorVersion, 0)
                                        .ToString().Trim());
                version.Append(".");
                version.Append(string.Format("{0:D2}", IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.KernelMinorVersion, 0)).Trim());
                version.Append(IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.KernelSuffixVersion).Trim());
                kernelVersion = version.ToString().Trim();
            }
            catch (Exception)
            {
                throw;
            }

            return kernelVersion;
        }

        /// <summary>
        /// Returns the device text trimmed; no date parsing is done.
        /// </summary>
        public static string GetKernelDate()
        {
            try
            {
                return IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.KernelDate).Trim();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same pattern as GetKernelDate, for the kernel time text.
        /// </summary>
        public static string GetKernelTime()
        {
            try
            {
                return IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.KernelTime).Trim();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same major.minor-plus-suffix layout as GetKernelVersion, using the bootloader values, so
        /// a minor of 3 is written as "03".
        /// </summary>
        public static string GetBootLoaderVersion()
        {
            System.Text.StringBuilder version;
            string bootLoaderVersion;
            try
            {
                version = new System.Text.StringBuilder();

                version.Append(IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.BootloaderMajorVersion, 0)
                                        .ToString().Trim());
                version.Append(".");
                version.Append(string.Format("{0:D2}", IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.BootloaderMinorVersion, 0)).Trim());
                version.Append(IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.BootloaderSuffixVersion).Trim());
                bootLoaderVersion = version.ToString().Trim();
            }
            catch (Exception)
            {
                throw;
            }

            return bootLoaderVersion;
        }

        /// <summary>
        /// Trimmed bootloader date text, not parsed.
        /// </summary>
        public static string GetBootLoaderDate()
        {
            try
            {
                return IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.BootloaderDate).Trim();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static string GetBootLoaderTime()
        {
            try
            {
                return IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.BootloaderTime).Trim();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same version layout for the keyboard: major 1, minor 0 and an empty suffix give "1.00".
        /// </summary>
        public static string GetKeyboardVersion()
        {
            System.Text.StringBuilder version;
            string keyboardVersion;
            try
            {
                version = new System.Text.StringBuilder();

                version.Append(IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.KeyboardMajorVersion, 0)
                                        .ToString().Trim());
                version.Append(".");
                version.Append(string.Format("{0:D2}", IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.KeyboardMinorVersion, 0)).Trim());
                version.Append(IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.KeyboardSuffixVersion).Trim());
                keyboardVersion = version.ToString().Trim();
            }
            catch (Exception)
            {
                throw;
            }

            return keyboardVersion;
        }

        public static KeyboardType GetKeyboardType()
        {
            try
            {
                return (KeyboardType)IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.KeyboardType, 0);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static ScannerType GetScannerType()
        {
            try
            {
                return (ScannerType)IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.ScannerType, 0);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The revision is read as a number and returned as its decimal text, so it never carries
        /// leading zeros or letters.
        /// </summary>
        public static string GetHardwareRev()
        {
            string hardwareRevision;
            try
            {
                hardwareRevision = IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.HardwareRevision, 0).ToString().Trim();
            }
            catch (Exception)
            {
                throw;
            }

            return hardwareRevision;
        }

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
        /// Same Ex-first fallback as GetSerialNumber, applied to the part number.
        /// </summary>
        public static string GetPartNumber()
        {
            String PartNumber = String.Empty;
            try
            {
                PartNumber = IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.PartNumberEx);
                if (string.Compare(string.Empty, PartNumber) == 0)
                {
                    PartNumber = IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.PartNumber);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return PartNumber.Trim();
        }

        /// <summary>
        /// Any positive touch panel type counts as present; zero or a negative value returns false.
        /// </summary>
        public static bool IsTouchPanel()
        {
            try
            {
                if (IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.TouchpanelType, 0) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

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
        /// The model number comes from the numeric query and is returned as decimal text, unlike
        /// the text-valued configuration number above.
        /// </summary>
        public static string GetModelNumber()
        {
            string strModel;
            try
            {
                strModel = IOCTLDefs.GetDeviceInfo(IOCTLDefs.HalStrings.ModelNumber, 0).ToString().Trim();
            }
            catch (Exception)
            {
                throw;
            }

            return strModel;
        }


        /// <summary>
        /// CPLD revision as the device reports it, trimmed.
        /// </summary>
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
        /// Returns the first window whose title equals CONTROL_TITLE and searches in three stages.
        /// The first stage checks the top-level window found by CLASSNAME. The second walks that
        /// window's children and follows each sibling's first-child chain at most five levels deep
        /// before moving to the next sibling. The third is a flat sibling walk that matches class
        /// and title together. The last two stages share one counter, so the flat walk gets only
        /// what is left of the 100-step budget.
        /// </summary>
        public static IntPtr GetWindowHandle(string CLASSNAME, string CONTROL_TITLE)
        {
            try
            {
                IntPtr hWindow = IntPtr.Zero;
                IntPtr tmpWindow;
                // One 128-character buffer is reused for every title and class read; cutting each
                // string at its first '\0' drops text left over from a longer earlier read.
                char[] title = new char[128];
                int infiniteLoop = 0;
                hWindow = WinAPI.sysFindWindow(CLASSNAME, null);
                WinAPI.sysGetWindowText(hWindow, title, title.Length);
                String strTitle = new string(title);
                strTitle = strTitle.Substring(0, strTitle.IndexOf('\0'));
                if (strTitle == CONTROL_TITLE)
                    return hWindow;

                // Moves to the first child of the class window; the do loop then steps across that
                // child's siblings.
                hWindow = WinAPI.sysGetWindow(hWindow, WinAPI.GetWindowType.Child);
                infiniteLoop = 0;

                do
                {
                    // tmpWindow remembers the current sibling, so that after descending through
                    // first children the walk resumes from it rather than from the deepest child
                    // reached.
                    tmpWindow = hWindow;
                    for (int depth = 0; depth < 5; depth++)
                    {
                        WinAPI.sysGetWindowText(hWindow, title, title.Length);
                        strTitle = new string(title);
                        strTitle = strTitle.Substring(0, strTitle.IndexOf('\0'));
                        if (strTitle == CONTROL_TITLE)
                            return hWindow;
                        else
                            hWindow = WinAPI.sysGetWindow(hWindow, WinAPI.GetWindowType.Child);
                        // A window with no child ends the descent for this sibling early.
                        if (hWindow == IntPtr.Zero)
                            break;
                    }

                    hWindow = tmpWindow;
                    hWindow = WinAPI.sysGetWindow(hWindow, WinAPI.GetWindowType.Next);
                    // Running out of siblings ends the child walk and starts the flat search with
                    // the count reached so far.
                    if (hWindow == IntPtr.Zero)
                        break;
                } while (++infiniteLoop <= 100);

                hWindow = IntPtr.Zero;
                // The flat search starts from the window GetWindow returns for IntPtr.Zero and
                // compares the class name first, reading the title only on a class match.
                hWindow = WinAPI.sysGetWindow(IntPtr.Zero, WinAPI.GetWindowType.Child);

                while (infiniteLoop++ < 100)
                {
                    WinAPI.sysGetClassName(hWindow, title, title.Length);
                    string strClass = new string(title);
                    strClass = strClass.Substring(0, strClass.IndexOf('\0'));
                    if (strClass == CLASSNAME)
                    {
                        WinAPI.sysGetWindowText(hWindow, title, title.Length);
                        strTitle = new string(title);
                        strTitle = strTitle.Substring(0, strTitle.IndexOf('\0'));
                        if (strTitle == CONTROL_TITLE)
                            return hWindow;
                    }
                    hWindow = WinAPI.sysGetWindow(hWindow, WinAPI.GetWindowType.Next);
                }
                // When the loop ends on the counter, the search reports failure as IntPtr.Zero,
                // whatever window it stopped on.
                if(infiniteLoop>=100)
                    hWindow = IntPtr.Zero;
                return hWindow;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Looks for a window of the WinAPI.NET_CLASSNAME class with the given title; if one
        /// exists, it is brought to the foreground and true is returned, otherwise false.
        /// </summary>
        public static bool IsAlreadyRunning(string windowName)
        {
            try
            {
                IntPtr hWindow = WinAPI.sysFindWindow(WinAPI.NET_CLASSNAME,
                                                       windowName);
                if (!hWindow.Equals(new IntPtr(0)))
                {
                    WinAPI.sysSetForegroundWindow(hWindow);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Opens COM4 first, using the handle only as a check that the port exists. A handle of -1
        /// (INVALID_HANDLE_VALUE) makes the method throw before any I/O control is sent. The handle
        /// is never passed to the kernel call. true selects Serial5VEnable and false selects
        /// Serial5VDisable.
        /// </summary>
        public static void EnableSerialPower(bool enable)
        {
            try
            {
                int bytesReturned = 0;
                bool bProceed = false;

                // Open the serial port:
                IntPtr hnd = WinAPI.sysCreateFileW("COM4:",
                        WinAPI.AccessType.Generic,
                        WinAPI.ShareMode.None,
                        IntPtr.Zero,
                        WinAPI.CreateType.OpenExisting,
                        WinAPI.FileAttributes.None,
                        IntPtr.Zero);

                if ((int)hnd == -1)
                {
                    throw new Exception("Device does not support this function.");
                }

                // ask HAL to turn on or off the serial port power
                IOCTLDefs.HalStrings IOCT;
                if (enable == true)
                    IOCT = IOCTLDefs.HalStrings.Serial5VEnable;
                else
                    IOCT = IOCTLDefs.HalStrings.Serial5VDisable;

                // The HAL call takes no input or output buffer; only its true/false result
                // matters, and it is checked after the port is closed.
                bProceed = IOCTLDefs.sysKernelIoControl(IOCT,
                                                    null,
                                                    0,
                                                    null,
                                                    0,
                                                    ref bytesReturned);

                // The port is held exclusively, so it is closed before any result is reported.
                WinAPI.sysCloseHandle(hnd);

                if (!bProceed)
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
        /// The kernel call's return value is discarded, so a refused reboot is not reported to the
        /// caller.
        /// </summary>
        public static void WarmReset()
        {
            try
            {
                int bytesReturned = 0;
                int outBuffer = 0;

                IOCTLDefs.sysKernelIoControl(IOCTLDefs.HalStrings.Reboot,
                                         null,
                                         0,
                                         ref outBuffer,
                                         0,
                                         ref bytesReturned);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Tries the ColdBoot I/O control first and falls back to WarmReset only when the kernel
        /// reports failure.
        /// </summary>
        public static void ColdReboot()
        {
            try
            {
                int bytesReturned = 0;
                int outBuffer = 0;
                bool retVal;

                retVal = IOCTLDefs.sysKernelIoControl(IOCTLDefs.HalStrings.ColdBoot,
                                                             null,
                                                             0,
                                                             ref outBuffer,
                                                             0,
                                                             ref bytesReturned);
                if (!retVal)
                {
                    SetCleanRebootFlag(); // We make sure that the reboot stays COLD after any Warmreset
                    UtilMethods.WarmReset();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Calls the native power-off export directly; any interop exception, such as a missing
        /// entry point, is rethrown.
        /// </summary>
        public static void SuspendDevice()
        {
            try
            {
                GwesPowerOffSystem();
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
