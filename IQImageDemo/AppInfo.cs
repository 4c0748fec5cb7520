/*
 * Holds the product's identifying text as compile-time constants, visible only within this
 * assembly.
 */
namespace MiveRix.SmartDevice
{
    /// <summary>
    /// Only constants live here, so no instance is needed.
    /// </summary>
    public class AppInfo
    {
        internal const string PRODUCT_NAME = "IQImageDemo";
        internal const string PRODUCT_VERSION = "2.1.11";
        internal const string COPYRIGHT = "Copyright © 2009";
        internal const string TRADEMARK = "Example Devices";
        internal const string COMPANY = "Example Devices Inc";
    }
}
