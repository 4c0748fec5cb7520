/*
 * Holds one static flag, false by default, readable and settable anywhere.
 */
namespace MiveRix.SmartDevice.Classes
{
    public static class clsGlobals
    {
        public static bool DataDirty;
    }
}
