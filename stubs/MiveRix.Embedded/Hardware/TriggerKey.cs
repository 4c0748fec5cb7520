// Stand-in for the handheld's scan trigger. The trigger sends the virtual key 0xC1, which no
// desktop key produces, so F12 stands for it: F12 down and up are taken from the message loop and
// raised as KeyDown/KeyUp with key code 0xC1 on the form it went to, and announced to the SDK's own
// listeners with that form as sender (the imager starts its capture on them).
using System;
using System.Reflection;
using System.Windows.Forms;

namespace MiveRix.Embedded.Hardware
{
    internal sealed class TriggerKey : IMessageFilter
    {
        internal const Keys Trigger = (Keys)0xC1;
        private const int WM_KEYDOWN = 0x100;
        private const int WM_KEYUP = 0x101;

        private static TriggerKey s_Filter;
        private bool m_Down;

        internal static event EventHandler Pressed;
        internal static event EventHandler Released;

        /// <summary>Installs the filter once for the program.</summary>
        internal static void Install()
        {
            if (s_Filter != null)
                return;
            s_Filter = new TriggerKey();
            Application.AddMessageFilter(s_Filter);
        }

        public bool PreFilterMessage(ref Message m)
        {
            if ((m.Msg != WM_KEYDOWN && m.Msg != WM_KEYUP) || ((int)m.WParam.ToInt64() & 0xFFFF) != (int)Keys.F12)
                return false;
            bool down = m.Msg == WM_KEYDOWN;
            if (down == m_Down)
                return true;            // auto-repeat of a held trigger
            m_Down = down;
            // The form the key went to: the active one, else the form of the focused window
            // (Mono under X without a window manager often keeps no active form).
            Form form = Form.ActiveForm;
            if (form == null)
            {
                Control target = Control.FromChildHandle(m.HWnd);
                form = target == null ? null : target.FindForm();
            }
            // After a dialog no window has the focus: the trigger goes to the visible form.
            if (form == null)
                foreach (Form open in Application.OpenForms)
                    if (open.Visible)
                        form = open;
            EventHandler listeners = down ? Pressed : Released;
            // The imager starts its capture before the form sees the trigger go down.
            if (down && listeners != null)
                listeners(form, EventArgs.Empty);
            if (form != null)
            {
                string method = down ? "OnKeyDown" : "OnKeyUp";
                typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(form, new object[] { new KeyEventArgs(Trigger) });
            }
            if (!down && listeners != null)
                listeners(form, EventArgs.Empty);
            return true;
        }
    }
}
