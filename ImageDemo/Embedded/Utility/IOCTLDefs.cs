namespace MiveRix.Embedded.Utility
{
    #region Namespaces.

    using System;
    using System.Runtime.InteropServices;

    #endregion
    
    /// <summary>
    /// Contains all the IOCTL controls for returning hardware and kernel information
    /// </summary>
    internal static class IOCTLDefs
    {
        #region Enumerators

        /// <summary>
        /// Defines IO Control codes for Hal.
        /// </summary>
        internal enum HalStrings : uint
        {
            /// <summary>
            /// Warm Boot
            /// </summary>
            Reboot = 0x0101003C,
            /// <summary>
            /// Cold Boot
            /// </summary>
            ColdBoot = 0x010125CC,
            /// <summary>
            /// HW rev
            /// </summary>
            HardwareRevision = 0x010120D4,
            /// <summary>
            /// Scanner Type
            /// </summary>
            ScannerType = 0x010120D8,
            /// <summary>
            /// Manufacturing date
            /// </summary>
            ManufactureDate = 0x010123F0,
            /// <summary>
            /// Serial Number
            /// </summary>
            SerialNumber = 0x010123F4,
            /// <summary>
            /// Extended Serial Number
            /// </summary>
            SerialNumberEx = 0x01012418,
            /// <summary>
            /// Part Number
            /// </summary>
            PartNumber = 0x010123F8,
            /// <summary>
            /// Extended Part Number
            /// </summary>
            PartNumberEx = 0x0101241C,
            /// <summary>
            /// Touch panel type
            /// </summary>
            TouchpanelType = 0x010123FC,
            /// <summary>
            /// Special Part Number
            /// </summary>
            SpecialPartNumber = 0x01012400,
            /// <summary>
            /// Model Number
            /// </summary>
            ModelNumber = 0x01012404,
            /// <summary>
            /// CPLD Major, Minor, Compose (MCC) version
            /// </summary>
            CpldRevision = 0x010123A4,
            /// <summary>
            /// Configuration Number
            /// </summary>
            ConfigurationNumber = 0x01012424,
            /// <summary>
            /// Bootloader Major version
            /// </summary>
            BootloaderMajorVersion = 0x01012260,
            /// <summary>
            /// Bootloader Minor Version
            /// </summary>
            BootloaderMinorVersion = 0x01012264,
            /// <summary>
            /// Bootloader Suffix Version
            /// </summary>
            BootloaderSuffixVersion = 0x01012268,
            /// <summary>
            /// Bootloader Date
            /// </summary>
            BootloaderDate = 0x0101226C,
            /// <summary>
            /// Bootloader Time
            /// </summary>
            BootloaderTime = 0x01012270,
            /// <summary>
            /// Kernel Major Version
            /// </summary>
            KernelMajorVersion = 0x01012580,
            /// <summary>
            /// Kernel Minor Version
            /// </summary>
            KernelMinorVersion = 0x01012584,
            /// <summary>
            /// Kernel Suffix Version
            /// </summary>
            KernelSuffixVersion = 0x01012588,
            /// <summary>
            /// Kernel Date
            /// </summary>
            KernelDate = 0x0101258C,
            /// <summary>
            /// Kernel Time
            /// </summary>
            KernelTime = 0x01012590,
            /// <summary>
            /// keyboard type enumeration
            /// </summary>
            KeyboardType = 0x000B20D0,
            /// <summary>
            /// Keyboard Major Version
            /// </summary>
            KeyboardMajorVersion = 0x000B20D4,
            /// <summary>
            /// Keyboard Minor Version
            /// </summary>
            KeyboardMinorVersion = 0x000B20D8,
            /// <summary>
            /// Keyboard Suffix Version
            /// </summary>
            KeyboardSuffixVersion = 0x000B20DC,
            /// <summary>
            /// battery serial number
            /// </summary>
            BatterySerialNumber = 0x002920D0,
            /// <summary>
            /// external five volt supply on
            /// </summary>
            FiveVoltEnable = 17,
            /// <summary>
            /// external five volt supply off
            /// </summary>
            FiveVoltDisable = 18,
            /// <summary>
            /// Supply Voltage to the Com Port Enable
            /// </summary>
            Serial5VEnable = 0x001B20F8,
            /// <summary>
            /// Supply Voltage to the Com Port Disable
            /// </summary>
            Serial5VDisable = 0x001B20FC
         }

        #endregion

        #region Constants

        /// <summary>
        /// Device types taken from the high word of a Windows CE IOCTL code.
        /// </summary>
        private const uint FILE_DEVICE_HAL = 0x00000101;
        private const uint FILE_DEVICE_KEYBOARD = 0x0000000b;
        private const uint FILE_DEVICE_BATTERY = 0x00000029;
        private const uint FILE_DEVICE_SERIAL_PORT = 0x0000001b;

        private const uint METHOD_BUFFERED = 0;
        private const uint FILE_ANY_ACCESS = 0x00000000;

        /// <summary>
        /// Layout: device type in bits 16 and up, access in bits 14-15, function number in bits
        /// 2-13, and method in bits 0-1. For example, IOCTL_HAL = 0x0101 &lt;&lt; 16 = 0x01010000,
        /// so Reboot 0x0101003C is function 0x0F (0x3C &gt;&gt; 2). The HalStrings values are
        /// written out in full and are not built from these constants.
        /// </summary>
        private const uint IOCTL_HAL = (FILE_DEVICE_HAL << 16) | (FILE_ANY_ACCESS << 14) | METHOD_BUFFERED;
        private const uint IOCTL_KB = (FILE_DEVICE_KEYBOARD << 16) | (FILE_ANY_ACCESS << 14) | METHOD_BUFFERED;
        private const uint IOCTL_BAT = (FILE_DEVICE_BATTERY << 16) | (FILE_ANY_ACCESS << 14) | METHOD_BUFFERED;
        private const uint IOCTL_SERIAL = (FILE_DEVICE_SERIAL_PORT << 16) | (FILE_ANY_ACCESS << 14) | METHOD_BUFFERED;
        
        #endregion

        #region DLLs.

        /// <summary>
        /// Performs actions outside of the standard Windows CE API calls. (Wrapper for coredll.dll method.)
        /// </summary>
        /// <param name="dwIoControlCode">I/O control code to be performed.</param>
        /// <param name="lpInBuf">Data buffer that contains the data required to perform the operation.</param>
        /// <param name="nInBufSize">Size of lpInBuf, in bytes.</param>
        /// <param name="lpOutBuf">Data buffer that receives the data returned by the operation.</param>
        /// <param name="nOutBufSize">Size of lpOutBuf, in bytes.</param>
        /// <param name="bytesReturned">Receives the size, in bytes, of the data returned.</param>
        /// <returns>True if method succeeds, False if it fails.</returns>
        [DllImport("coredll.dll", EntryPoint = "KernelIoControl", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool sysKernelIoControl(HalStrings dwIoControlCode, string lpInBuf, int nInBufSize, char[] lpOutBuf, int nOutBufSize, ref int bytesReturned);

        /// <summary>
        /// Performs actions outside of the standard Windows CE API calls. (Wrapper for coredll.dll method.)
        /// </summary>
        /// <param name="dwIoControlCode">I/O control code to be performed.</param>
        /// <param name="lpInBuf">Data buffer that contains the data require to perform the operation.</param>
        /// <param name="nInBufSize">Size of lpInBuf, in bytes.</param>
        /// <param name="lpOutBuf">Data buffer that receives the data returned by the operation.</param>
        /// <param name="nOutBufSize">Size of lpOutBuf, in bytes.</param>
        /// <param name="bytesReturned">Receives the size, in bytes, of the data returned.</param>
        /// <returns>True if method succeeds, False if it fails.</returns>
        [DllImport("coredll.dll", EntryPoint = "KernelIoControl", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool sysKernelIoControl(HalStrings dwIoControlCode, string lpInBuf, int nInBufSize, ref int lpOutBuf, int nOutBufSize, ref int bytesReturned);

        /// <summary>
        /// Sends a control code directly to a specified device driver, causing the corresonding device to perform the corresponding operation.
        /// </summary>
        /// <param name="hDevice">Handle to the device on which the operation is to be performed.</param>
        /// <param name="dwIoControlCode">I/O control code to be performed.</param>
        /// <param name="lpInBuf">Data buffer that contains the data.</param>
        /// <param name="nInBufSize">Size of the buffer pointed to by lpInBuffer.</param>
        /// <param name="lpOutBuf">Data buffer that receives the data that is returned.</param>
        /// <param name="nOutBufSize">The size of lpOutBuffer.</param>
        /// <param name="bytesReturned">A pointer to the actual number of bytes returned.</param>
        /// <param name="lpOverlapped">A pointer to an OVERLAPPED structure</param>
        /// <returns>If the operation completes successfully, the return value is nonzero.</returns>
        [DllImport("coredll.dll", EntryPoint = "DeviceIoControl", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool sysDeviceIoControl(IntPtr hDevice, uint dwIoControlCode, char[] lpInBuf, uint nInBufSize, char[] lpOutBuf, uint nOutBufSize, ref int bytesReturned, IntPtr lpOverlapped);
        
        /// <summary>
        /// Gets device info as an int
        /// </summary>
        /// <param name="code">The device string to query for</param>
        /// <param name="defaultValue">The value returned when the query fails</param>
        /// <returns>The requested number</returns>
        internal static int GetDeviceInfo(HalStrings code, int defaultValue)
        {
            int bytesReturned = 0;
            // The buffer size is 4 bytes, the size of an int. The value passed in as defaultValue
            // is both the output buffer and the fallback: if the call fails or writes nothing, it
            // is returned unchanged. That is why callers pass 0.
            int bufferSize = Marshal.SizeOf(defaultValue);
            // The success flag is not checked, so failure can only be seen as the default value
            // coming back.
            sysKernelIoControl(code, null, 0, ref defaultValue, bufferSize, ref bytesReturned);

            return defaultValue;
        }

        /// <summary>
        /// Gets device info as string
        /// </summary>
        /// <param name="code">The device string to query for</param>
        /// <returns>The requested string</returns>
        internal static string GetDeviceInfo(HalStrings code)
        {
            int bytesReturned = 0;
            // The buffer holds 128 UTF-16 chars (256 bytes), but the size passed is
            // Marshal.SizeOf of a char (its marshalled size, 1) times 128, so 128 bytes.
            // Longer device strings cannot be returned whole.
            char[] info = new char[128];
            char a = 'a';
            int bufferSize = Marshal.SizeOf(a) * 128;
            bool retCode = sysKernelIoControl(code, null, 0, info, bufferSize, ref bytesReturned);
            if (false == retCode)
            {
               // Callers rely on string.Empty meaning "not available", for example in the serial
               // and part number fallbacks.
               return string.Empty;
            }

            string data = new string(info);
            char[] charsEnd = new char[1]; //{ '\0' }
            // Drops the unused zero-filled tail of the buffer. Spaces are left alone, and callers
            // trim those.
            return data.TrimEnd(charsEnd);
        }
        
        #endregion
    }
}
