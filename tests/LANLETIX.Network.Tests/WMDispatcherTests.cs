/*
 * Checks that a method matching WM_Delegate, invoked through the delegate, writes Result back into
 * the caller's message.
 */
using System;
using LANLETIX.Network;
using Microsoft.WindowsCE.Forms;
using Xunit;

public class WMDispatcherTests
{
    private static void Handle(ref Message m)
    {
        m.Result = (IntPtr)(m.Msg + 1);
    }

    [Fact]
    public void HandlerSetsTheResultOfTheMessageItIsHanded()
    {
        WM_Delegate handler = Handle;
        Message message = new Message { Msg = 0x400 };

        handler(ref message);

        // 0x400 + 1 gives 0x401.
        Assert.Equal((IntPtr)0x401, message.Result);
    }
}
