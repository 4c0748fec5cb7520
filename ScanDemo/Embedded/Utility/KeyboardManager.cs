/*
 * Defines a keyboard notification hub: code inside the assembly wraps a KeyboardState in
 * KeyboardStateChangedEventArgs and calls OnKeyboardStateChanged, which raises
 * KeyboardStateChanged with this manager as sender. The power key, Num Lock and Caps Lock enable
 * flags are plain stored values that no code here reads when raising the event.
 */
using System;
using System.Windows.Forms;

namespace MiveRix.Embedded.Utility
{
    public class KeyBoardManager
    {
        public enum KeyboardState
        {
            PowerKeyPressed,
            CapLockOn,
            CapLockOff,
            NumLockOn,
            NumLockOff
        }

        public class KeyboardStateChangedEventArgs : EventArgs
        {
            private readonly KeyboardState mKeyboardState;

            internal KeyboardStateChangedEventArgs(KeyboardState state)
            {
                mKeyboardState = state;
            }

            public KeyboardState CurrentKeyState
            {
                get { return mKeyboardState; }
            }
        }

        public delegate void KeyboardStateChangedEventHandler(Object sender, KeyboardStateChangedEventArgs e);
        public event KeyboardStateChangedEventHandler KeyboardStateChanged;

        /// <summary>
        /// All three flags start false, because the empty constructor sets nothing.
        /// </summary>
        private bool mEnablePowerKey;
        private bool mEnableNumLock;
        private bool mEnableCapLock;

        internal KeyBoardManager()
        {
        }

        /// <summary>
        /// Raises nothing when there are no subscribers, so it can be called before anyone has
        /// attached a handler.
        /// </summary>
        internal void OnKeyboardStateChanged(KeyboardStateChangedEventArgs e)
        {
            if (KeyboardStateChanged != null)
            {
                KeyboardStateChanged(this, e);
            }
        }

        public bool EnablePowerKeyNotification
        {
            get { return mEnablePowerKey; }

            set { mEnablePowerKey = value; }
        }

        public bool EnableNumLockNotification
        {
            get { return mEnableNumLock; }

            set { mEnableNumLock = value; }
        }

        public bool EnableCapLockNotification
        {
            get { return mEnableCapLock; }

            set { mEnableCapLock = value; }
        }
    }
}
