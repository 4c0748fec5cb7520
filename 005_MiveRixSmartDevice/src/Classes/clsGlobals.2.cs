using System;

namespace MiveRix.SmartDevice.Classes
{
	/// <summary>
	/// Summary description for clsGlobals.
	/// </summary>
	public static class clsGlobals
	{
		#region MEMBER DECLARATIONS
        /// <summary>
        /// Set by screens when settings differ. Nothing shown resets it.
        /// </summary>
        public static Boolean DataDirty = false ;
		#endregion
	}
}
