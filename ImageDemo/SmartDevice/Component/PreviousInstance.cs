using System;
using System.Text;
using System.Runtime.InteropServices;

namespace MiveRix.SmartDevice.Component
{
	/// <summary>
	/// Dispose capability is included. Please call it inside using block after 
	/// object allocation, for better/efficient memory management.
	/// </summary>
	public class PreviousInstance : IDisposable
	{
		#region Local variables
		private const int		ERROR_ALREADY_EXISTS = 183;
		private string			m_WindowTitle;
		#endregion

		#region Dll Import
		[DllImport("coredll.dll", EntryPoint = "CreateMutexW", SetLastError=true, CharSet=CharSet.Unicode)]
		private static extern int CreateMutex([In] IntPtr lpMutexAttributes, [In] bool InitialOwner, [In] string MutexName);
		
		[DllImport("coredll.dll", SetLastError=true, CharSet=CharSet.Unicode)]
		private static extern int EnumWindows	([In] [MarshalAs(UnmanagedType.FunctionPtr)] DelegateMethodEnumWindows lpEnumFunc, [In] int lParam);
		
		[DllImport("coredll.dll", SetLastError=true, CharSet=CharSet.Unicode)]
		private static extern int GetWindowText	([In] IntPtr hWnd, StringBuilder lpString, [In] int nMaxCount);
		
		[DllImport("coredll.dll", SetLastError=true, CharSet=CharSet.Unicode)]
		private static extern bool SetForegroundWindow([In] IntPtr hWnd);
		#endregion

		public PreviousInstance()
		{
		}
		
		#region Dispose
		public void Dispose()
		{
		    try
		    {
		        GC.SuppressFinalize(this);
		    }
		    catch (Exception lException)
		    {
		        throw (lException);
		    }
		}
		#endregion
		

		#region PreviousInstanceExist Method
		/// <summary>
		/// The first caller creates the named mutex and gets false. Later callers get true after
		/// the matching window is brought forward. The handle is never closed, so the name stays
		/// held for the life of the process.
		/// </summary>
		public bool PreviousInstanceExist(string l_ApplicationName, string l_WindowTitle)
		{
			try
			{
				CreateMutex(IntPtr.Zero, true, l_ApplicationName);
				
				// CreateMutex also succeeds when the name already exists. Only the last error
				// tells the two cases apart; it is the one the runtime kept from the call, as the
				// runtime may overwrite the thread's last error before a second native call.
				if(Marshal.GetLastWin32Error() == ERROR_ALREADY_EXISTS)
				{
					m_WindowTitle = l_WindowTitle;
					// EnumWindows calls back synchronously, so the delegate only has to live for
					// the duration of this call.
					EnumWindows( new DelegateMethodEnumWindows(ProcessWindowTitle), 0);
					return true;
				}
				else
					return false;
			}
			catch (Exception l_Ex)
			{
				throw (l_Ex);
			}
		}
		#endregion
		

		#region ProcessWindowTitle Method
		private delegate int DelegateMethodEnumWindows(IntPtr hWnd, int lParam);
		
		private int ProcessWindowTitle(IntPtr hWnd, int lParam)
		{
		    try
		    {
		        StringBuilder sSB = new StringBuilder(1024);
			
		        // Titles longer than 1024 characters are cut short.
		        GetWindowText(hWnd, sSB, 1024);
		    
		        if(sSB.Length > 0)
		        {
		            String sWindowTitle = sSB.ToString();
		            // This is a case-sensitive substring match, so a title of "Imaging Demo"
		            // matches "Demo". Returning 0 stops the enumeration at the first match, and
		            // returning 1 continues it.
		            if(sWindowTitle.IndexOf(m_WindowTitle) > -1)
		            {
		                SetForegroundWindow(hWnd);
		                return 0;
		            }
		        }
			
		        return 1;
		    }
		    catch (Exception lEx)
		    {
		        throw (lEx);
		    }
		}
		#endregion
	}
}
