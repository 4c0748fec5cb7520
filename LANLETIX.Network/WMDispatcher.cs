/*
 * Declares a callback signature for handlers that receive Windows CE window messages.
 */
using Microsoft.WindowsCE.Forms;

namespace LANLETIX.Network
{
	/// <summary>
	/// Message is a struct, so passing it by ref lets a handler change fields such as Result.
	/// </summary>
	public delegate void WM_Delegate(ref Message m);
}
