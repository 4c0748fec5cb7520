// Stand-in for Microsoft.WindowsCE.Forms.Message, a Windows message as the Compact Framework passes it.
using System;

namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        public IntPtr HWnd { get; set; }
        public int Msg { get; set; }
        public IntPtr WParam { get; set; }
        public IntPtr LParam { get; set; }
        public IntPtr Result { get; set; }
    }
}
