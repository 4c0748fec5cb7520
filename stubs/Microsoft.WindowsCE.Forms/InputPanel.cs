// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the soft input panel of Windows CE.
// The desktop host has a real keyboard and no soft panel, so the panel never comes up:
// Enabled stays false (EnabledChanged is never raised), and its bounds are an empty strip at
// the bottom of the primary screen.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel
    {
#pragma warning disable 67
        public event EventHandler EnabledChanged;
#pragma warning restore 67

        public bool Enabled
        {
            get { return false; }
            set { }
        }

        public Rectangle Bounds
        {
            get
            {
                Rectangle screen = Screen.PrimaryScreen.Bounds;
                return new Rectangle(screen.Left, screen.Bottom, screen.Width, 0);
            }
        }
    }
}
