using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;


namespace MiveRix.Embedded.Utility
{
    /// <summary>
    /// Wraps three network actions that keep no state between calls: an ICMP echo through the
    /// Windows IP helper library, and two one-shot TCP sends that connect, write a buffer and
    /// close. Every method returns 1 for success and 0 for failure, and rethrows exceptions such as
    /// a malformed address string or a refused connection. No socket or handle outlives a call, so
    /// Dispose has nothing to release.
    /// </summary>
    public class SocketCommunication : IDisposable
    {
        public SocketCommunication() { }

        #region Wrapper methods for PInvoke
        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern IntPtr IcmpCreateFile();

        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern Int32 IcmpSendEcho(IntPtr icmpHandle, UInt32 destinationAddress, byte[] requestData, Int16 requestSize,
          IntPtr requestOptions, byte[] replyBuffer, Int32 replySize, Int32 timeout);

        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern Boolean IcmpCloseHandle(IntPtr handle);
        #endregion

        public void Dispose()
        {
            try
            {
                GC.SuppressFinalize(this);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <returns>0:Failed;1:Success</returns>
        public int PingAddress(string sIPAddress)
        {
            try
            {
                IntPtr icmpHandle;
                string data = "Ping";
                ASCIIEncoding myASCIIEncoding = new ASCIIEncoding();
                byte[] requestData = myASCIIEncoding.GetBytes(data);
                byte[] replyBufferData = Encoding.ASCII.GetBytes(new string('\0', 64));
                IPAddress.Parse(sIPAddress);
                UInt32 destinationAddress = BitConverter.ToUInt32(IPAddress.Parse(sIPAddress).GetAddressBytes(), 0);
                // A new ICMP handle is opened on every call and closed right after the send, which
                // waits up to 1000 milliseconds for a reply.
                icmpHandle = IcmpCreateFile();

                Int32 result = IcmpSendEcho(icmpHandle, destinationAddress, requestData,
                (Int16)requestData.Length, IntPtr.Zero, replyBufferData, replyBufferData.Length, 1000);

                IcmpCloseHandle(icmpHandle);

                // IcmpSendEcho returns the number of replies stored in the 64-byte buffer, so zero
                // means no reply within the timeout or an error.
                return (result == 0) ? 0 : 1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <returns>0:Failed; 1:Success</returns>
        public int SendMsgViaSocket(string sSendData, string sIPAddress, int PortNumber)
        {
            Socket socket = null;

            try
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(sIPAddress), PortNumber);
                socket.Connect(endPoint);
                ASCIIEncoding myASCIIEncoding = new ASCIIEncoding();
                int bytes = socket.Send(myASCIIEncoding.GetBytes(sSendData));

                // The number of bytes sent is compared with the string's character count; on a
                // match the socket is closed if it is still connected.
                if (bytes != sSendData.Length)
                {
                    return 0;
                }
                else
                {
                    if (socket.Connected) { socket.Close(); }
                }

                return 1;
            }
            catch (Exception ex)
            {
                if (socket != null) { socket.Close(); }
                throw ex;
            }
        }

        /// <returns>0:Failed; 1:Success</returns>
        public int SendImgViaSocket(byte[] imgBuff, int nLen, string sIPAddress, int PortNumber)
        {
            Socket socket = null;

            try
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(sIPAddress), PortNumber);
                socket.Connect(endPoint);
                // Send is given the whole of imgBuff, and nLen is only compared with the count
                // sent, so success needs nLen to equal that count; a 1024-byte buffer passed with
                // nLen 1000 returns 0.
                int bytes = socket.Send(imgBuff);

                if (bytes != nLen)
                {
                    return 0;
                }
                else
                {
                    if (socket.Connected) { socket.Close(); }
                }
            }
            catch (Exception ex)
            {
                if (socket != null) { socket.Close(); }
                throw ex;
            }

            return 1;
        }
    }
}
