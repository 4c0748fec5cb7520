/*
 * Wraps an ICMP echo through iphlpapi.dll and two one-shot TCP sends over IPv4, each of which
 * connects, writes once and closes. The class has no fields, so every call stands alone and the
 * methods can be called in any order. Each method returns 1 for success and 0 for no echo reply or
 * a short send. Exceptions are passed on to the caller, and an open socket is closed first.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Runtime.InteropServices;

namespace MiveRix.Embedded.Utility
{
	public class SocketCommunication:IDisposable
	{
		[DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern IntPtr IcmpCreateFile();
		[DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern int IcmpSendEcho(IntPtr icmpHandle, uint destinationAddress, byte[] requestData, Int16 requestSize, IntPtr requestOptions, byte[] replyBuffer, int replySize, int timeout);
		[DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern bool IcmpCloseHandle(IntPtr handle);

		public SocketCommunication()
		{
		}
		
		#region Dispose
		/// <summary>
		/// No handle is held between calls, so disposing only suppresses finalization.
		/// </summary>
		public void Dispose()
		{
			try
			{
				GC.SuppressFinalize(this);
			}
			catch (Exception l_Ex)
			{
				throw (l_Ex);
			}
		}
		#endregion
		
		
		#region PingAddress
		// Performs the ping operation on the given IP Address
		public int PingAddress(string sIPAddress)
		{
			try
			{
				ASCIIEncoding l_ASCIIEncoding = new ASCIIEncoding();
				const string sData = "Ping";
				IPAddress lIPAddress;
				IntPtr hPing;
				uint uAddress;
				int nReply;

				byte[] SendData = l_ASCIIEncoding.GetBytes(sData);
				// This 64-byte zero-filled buffer receives the echo reply, and its length is
				// passed as the reply size.
				byte[] ReceiveData = Encoding.ASCII.GetBytes(new string('\0', 64));

				lIPAddress = IPAddress.Parse(sIPAddress);
				// GetAddressBytes gives the four bytes in network order, and reading them into a
				// uint as they stand keeps that byte layout for IcmpSendEcho.
				uAddress = BitConverter.ToUInt32(lIPAddress.GetAddressBytes(), 0);

				hPing = IcmpCreateFile();
				// The call waits up to 1000 ms and returns the count of replies received, where 0
				// means no reply or an error.
				nReply = IcmpSendEcho(hPing, uAddress, SendData, (Int16)SendData.Length, IntPtr.Zero, ReceiveData, ReceiveData.Length, 1000);
				// The handle is closed before the result is checked, so it is released whether or
				// not a reply came.
				IcmpCloseHandle(hPing);
				
				if (0 == nReply)
				    return 0;
				else
					return 1;
			}
			catch(Exception l_Ex)
			{
				throw l_Ex;
			}
		}
		#endregion
		

		#region SendMsgViaSocket
		// Sends the string to the destination IP address using sockets
		public int SendMsgViaSocket(string sSendData, string sIPAddress, int PortNumber)
		{
			Socket l_Socket = null;

			try
			{
				l_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

				IPEndPoint l_IPEndPoint = new IPEndPoint(IPAddress.Parse(sIPAddress), PortNumber);
	            l_Socket.Connect(l_IPEndPoint);

	            ASCIIEncoding l_ASCIIEncoding = new ASCIIEncoding();
				
	            int nSent = l_Socket.Send(l_ASCIIEncoding.GetBytes(sSendData));
	            
	            // With ASCII each character becomes one byte, so a full send makes nSent equal the
	            // string length; for example, "ABC" sends 3 bytes.
	            if (nSent != sSendData.Length)
	            {
	                l_Socket.Close();
				    return 0;
	            }
	            
	            if (l_Socket.Connected)
					l_Socket.Close();

           		return 1;
			}
			catch (Exception l_Ex)
			{
			    // l_Socket is still null only when the Socket constructor itself threw, and then
			    // there is nothing to close.
			    if (l_Socket != null)
					l_Socket.Close();
			    
				throw l_Ex;
			}
        }
		#endregion
		
		
        #region SendImgViaSocket
		// Sends the buffer to the destination IP address using sockets
        public int SendImgViaSocket( byte[] imgBuff,int nLen, string sIPAddress, int PortNumber)
		{
			Socket l_Socket = null;
			
			try
			{
				l_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					
				IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(sIPAddress), PortNumber);
	            l_Socket.Connect(endPoint);
	            
	            // Only the first nLen bytes of the array are sent, and the result is then checked
	            // against nLen.
	            int nSent = l_Socket.Send(imgBuff, nLen, SocketFlags.None);
				
	            if (nSent != nLen)
	            {
	                l_Socket.Close();
				    return 0;
	            }

	            if (l_Socket.Connected)
					l_Socket.Close();
	            
	            return 1;
			}
			catch(Exception l_Ex)
			{
			    if (l_Socket != null)
					l_Socket.Close();

				throw l_Ex;
			}
		}
		#endregion
	}
}
