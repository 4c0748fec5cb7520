// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the soft input panel of Windows CE.
// The desktop host has a real keyboard and no soft panel: Enabled is kept and reported,
// and the panel's bounds are an empty strip at the bottom of the primary screen.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel
    {
        private bool m_Enabled;

        public event EventHandler EnabledChanged;

        public bool Enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (EnabledChanged != null)
                    EnabledChanged(this, EventArgs.Empty);
            }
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
