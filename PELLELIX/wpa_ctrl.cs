/*
 * Client end of a command channel to a supplicant process, built on Windows CE point-to-point
 * message queues from coredll. open creates a send queue named after the adapter and a private
 * reply queue named from the process id and a counter; request prefixes each command with that
 * reply-queue name, writes it, and waits up to the timeout for the answer. recv and pending poll
 * the reply queue without waiting, and attach/detach send ATTACH/DETACH through request while
 * tracking the result. open must succeed before the other calls are useful, and close releases
 * both handles.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;
using System.Diagnostics;

namespace PELLELIX
{
    using System.Runtime.InteropServices;

    // Entry points in c
    // 
    //"CreateMsgQueue", "OpenMsgQueue", "ReadMsgQueue", "WriteMsgQueue"
    //"CloseMsgQueue", "GetMsgQueueInfo"
    class wpa_ctrl
    {
        /// <summary>
        /// Timeout in milliseconds (8 seconds) used for both the write and the read in request.
        /// </summary>
        private const uint MSQQUEUETIMEOUTMS = 8000;

        /// <summary>
        /// Sequential layout keeps the field order the native call expects; dwSize is filled from
        /// Marshal.SizeOf before each use.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MSGQUEUEOPTIONS
        {
            public uint dwSize;
            public uint dwFlags;
            public uint dwMaxMessages;
            public uint cbMaxMessage;
            public int bReadAccess;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MSGQUEUEINFO
        {
            public uint dwSize;
            public uint dwFlags;
            public uint dwMaxMessages;
            public uint cbMaxMessage;
            public uint dwCurrentMessages;
            public uint dwMaxQueueMessages;
            public UInt16 wNumReaders;
            public UInt16 wNumWriters;
        }

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern IntPtr CreateMsgQueue(string lpName, ref MSGQUEUEOPTIONS lpOptions);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern IntPtr OpenMsgQueue(IntPtr hSrcProc, IntPtr hMsgQ, ref MSGQUEUEOPTIONS lpOptions);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int ReadMsgQueue(IntPtr hMsgQ, byte[] lpBuffer, uint cbBufferSize, out uint lpNumberOfBytesRead, uint dwTimeout, out uint pdwFlags);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int WriteMsgQueue(IntPtr hMsgQ, byte[] lpBuffer, uint cbDataSize, uint dwTimeout, uint dwFlags);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int GetMsgQueueInfo(IntPtr hMsgQ, ref MSGQUEUEINFO lpInfo);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int CloseMsgQueue(IntPtr hMsgQ);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern uint GetCurrentProcessId();

        /// <summary>
        /// -1 is the "no handle" sentinel; open and close treat both -1 and 0 as invalid.
        /// </summary>
        private IntPtr recv_h = new IntPtr(-1);
        private IntPtr send_h = new IntPtr(-1);

        /// <summary>
        /// Suffix for the reply-queue name, so each open in the same process gets a fresh name:
        /// first "-0", then "-1".
        /// </summary>
        private uint counter = 0;
        /// <summary>
        /// Reply-queue name, also prepended to every command in request.
        /// </summary>
        private string name;
        private bool connected = false;
        private bool attached = false;

        public bool open(string ctrl_path)
        {
            IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
            IntPtr NULL = new IntPtr(0);

            connected = false;

            MSGQUEUEOPTIONS msgOptions = new MSGQUEUEOPTIONS();
            // Size is taken from the managed struct so it matches the marshalled layout.
            msgOptions.dwSize = (uint)Marshal.SizeOf(msgOptions);
            msgOptions.dwFlags = 0;
            msgOptions.dwMaxMessages = 0;
            msgOptions.cbMaxMessage = 256;
            msgOptions.bReadAccess = 0;
	    
	    //store wpa_supplicant adapter path.
	    if (ctrl_path == null || ctrl_path.Length == 0) 
	    {
	      ctrl_path = "WpaSupplicant";
	    }
	    else 
	    {
	       // An adapter such as "wlan0" gives the queue name "WpaSupplicant-wlan0"; null or empty
	       // uses the bare name.
	       ctrl_path = "WpaSupplicant-" + ctrl_path;
	    }

            send_h = CreateMsgQueue(ctrl_path, ref msgOptions);
            if (send_h.Equals(INVALID_HANDLE_VALUE) || send_h.Equals(NULL))
            {
                return false;
            }

            MSGQUEUEINFO msgInfo = new MSGQUEUEINFO();
            msgInfo.dwSize = (uint)Marshal.SizeOf(msgInfo);
            msgInfo.dwFlags = 0;

            // A send queue with no readers means nothing is listening on the other side, so both
            // handles are released and reset to the sentinel.
            if (GetMsgQueueInfo(send_h, ref msgInfo) != 0 && msgInfo.wNumReaders == 0 ) 
	    {
                CloseMsgQueue(send_h);
                CloseMsgQueue(recv_h);
                send_h = recv_h = INVALID_HANDLE_VALUE;
                return false;
            }

            // The options are reused for the reply queue, now with read access and messages of up
            // to 4096 bytes.
            msgOptions.dwFlags = 2;
            msgOptions.cbMaxMessage = 4096;
            msgOptions.bReadAccess = 1;

            // For process 42 on the first open this yields "WpaSupplicantCli-42-0".
            name = "WpaSupplicantCli-" + Process.GetCurrentProcess().Id.ToString() + "-" + counter.ToString();
            counter++;

            // When the reply queue does not open, the send queue is closed again and open fails.
            recv_h = CreateMsgQueue(name, ref msgOptions);
            if (recv_h.Equals(INVALID_HANDLE_VALUE) || recv_h.Equals(NULL))
            {
                // close releases the send queue created above and clears connected.
                close();
                return false;
            }

            // Set only after both queues exist; request refuses to run until then.
            connected = true;
            return true;
        }

        public void close()
        {
            IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
            IntPtr NULL = new IntPtr(0);

            if (!send_h.Equals(INVALID_HANDLE_VALUE) && !send_h.Equals(NULL))
	    {
                CloseMsgQueue(send_h);
            }

            if (!recv_h.Equals(INVALID_HANDLE_VALUE) && !recv_h.Equals(NULL))
	    {
                CloseMsgQueue(recv_h);
            }

            send_h = recv_h = INVALID_HANDLE_VALUE;

            connected = false;
        }

        public bool request(string _cmd, ref string reply)
        {
            // With reply queue "WpaSupplicantCli-42-0" and command "STATUS" the message is
            // "WpaSupplicantCli-42-0 STATUS".
            string cmd = name + " " + _cmd;
            uint reply_len = 8192;
            byte[] reply_buf = new byte[reply_len];
            byte[] cmd_buf = new byte[cmd.Length];
            char[] cmd_charbuf = cmd.ToCharArray();

	    // is it connected ?
            if (!is_connected())
         	{
                return false;
	    }

            // Each char is cast to its low byte, so only single-byte characters survive unchanged;
            // no terminator is added.
            for (int i = 0; i < cmd.Length; i++)
	        {
                cmd_buf[i] = (byte)cmd_charbuf[i];
	    }

            // "Send" command
            if (WriteMsgQueue(send_h, cmd_buf, (uint)cmd.Length, MSQQUEUETIMEOUTMS, 0) == 0)
	        {
	        int w32error = Marshal.GetLastWin32Error();
                return false;
	    }

            // "Receive" answer
            uint reply_rcv_len;
            uint pdwflags;
                    
            // Blocks up to the timeout for one reply message; the 8192-byte buffer is larger than
            // the 4096-byte message limit set in open.
            if (ReadMsgQueue(recv_h, reply_buf, reply_len, out reply_rcv_len, MSQQUEUETIMEOUTMS, out pdwflags) == 0)
            {
                int w32error = Marshal.GetLastWin32Error();
                return false;
            }

            // Only the bytes actually received are converted, so stale buffer contents never reach
            // the caller.
            reply = byte_to_string(reply_buf, reply_rcv_len);

            return true;
        }

        public bool recv(ref string reply)
        {
            // Specially for control interface, we cannot block, or
            // the structures within the daemon could literally hang because of
            // mutex trying to lock forever.
            uint reply_len = 4096;
            byte[] reply_buf = new byte[reply_len];
            uint reply_rcv_len;
            uint pdwflags=0;

            // A zero timeout makes the read return at once, giving false when no message is
            // waiting or the read fails.
            if (ReadMsgQueue(recv_h, reply_buf, reply_len, out reply_rcv_len, 0, out pdwflags) == 0)
            {
                int w32error = Marshal.GetLastWin32Error();
                return false;
            }

            reply = byte_to_string(reply_buf, reply_rcv_len);

            return true;
        } 

	private string byte_to_string(byte[] buf, uint len)
	{
	    // Each byte is widened straight to a char with no encoding step, then surrounding
	    // whitespace such as a trailing newline is trimmed.
	    char[] tmp = new char[len];
            for (int i = 0; i < len; i++)
	    {
                tmp[i] = (char)buf[i];
            }
            string reply = new string(tmp);
            reply = reply.Trim();
	    return reply;
	}
        

	private bool attach_helper(bool attach)
	{
	    bool ret;
	    // Placeholder only; a successful request overwrites it with the reply.
	    string reply = "tmp";

            if (attach)
	    {
	        ret = this.request("ATTACH", ref reply);
            }
	    else 
	    {
		ret = this.request("DETACH", ref reply);
	    }

	    // A failed exchange clears attached whichever direction was requested.
	    if (!ret) 
	    {
	        attached = false;
		return false;
	    }

	    // Only an exact "OK" changes the state; any other reply returns false and leaves attached
	    // as it was.
	    if (reply == "OK") 
	    {
	        attached = attach;
		return true;
	    }
		    
	    return false;
	}
	
	public bool attach() 
	{
            return this.attach_helper(true);
        }
	
	
	public bool detach() 
	{
	    return this.attach_helper(false);
        }
	

        public bool pending()
        {
            MSGQUEUEINFO msgInfo = new MSGQUEUEINFO();
            msgInfo.dwSize = (uint)Marshal.SizeOf(msgInfo);
            msgInfo.dwFlags = 0;

            // True only when the queue query succeeds and at least one message is waiting; nothing
            // is read, so a following recv consumes it.
            return GetMsgQueueInfo(recv_h, ref msgInfo) != 0 && msgInfo.dwCurrentMessages != 0;
        }

        public bool is_connected()
        {
            return this.connected;
        }

        public bool is_attached()
        {
            return this.attached;
        }
    }
}
