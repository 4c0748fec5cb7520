/*
 * Defines a battery notification hub: code inside the assembly builds an immutable Battery
 * snapshot and an ACLineStatus, wraps them in BatteryChangedEventArgs and passes that to
 * OnBatteryChanged, which raises BatteryChanged to subscribers. The EnableBatteryNotifications
 * flag is only stored; nothing in this file reads it before raising the event. The constructors
 * are internal, so only the owning assembly can create the manager or its event data.
 */
using System;
using System.Windows.Forms;
using MiveRix.Embedded.Utility;

namespace MiveRix.Embedded.Utility
{
    public class BatteryManager
    {
        /// <summary>
        /// Values below UnknownStatus are distinct single bits and can be tested with a mask, but
        /// UnknownStatus has all eight low bits set, so it also matches any such mask test.
        /// </summary>
        public enum BatteryState
        {
            High = 0x01,
            Low = 0x02,
            Critical = 0x04,
            Charging = 0x08,
            NoSystemBattery = 0x80,
            UnknownStatus = 0xff,
        }

        public enum ACLineStatus
        {
            Offline = 0x00000000,
            Online = 0x00000001,
            Unknown = 0x000000ff
        }

        /// <summary>
        /// Read-only snapshot of one battery: both values are fixed at construction, so a handler
        /// can keep it without seeing later readings.
        /// </summary>
        public class Battery
        {
            private readonly BatteryState mBatteryState;
            private readonly int mBatteryLifePercent;

            internal Battery(BatteryState batteryState, int batteryLifePercent)
            {
                mBatteryState = batteryState;
                mBatteryLifePercent = batteryLifePercent;
            }

            public BatteryState BatteryState
            {
                get { return mBatteryState; }
            }

            public int BatteryLifePercentage
            {
                get { return mBatteryLifePercent; }
            }
        }

        public class BatteryChangedEventArgs : EventArgs
        {
            private readonly ACLineStatus mAcLineStatus;
            private readonly Battery mMainBattery;

            internal BatteryChangedEventArgs(ACLineStatus aclLineStatus, Battery mainBattery)
            {
                mMainBattery = mainBattery;
                mAcLineStatus = aclLineStatus;
            }

            public Battery MainBattery
            {
                get { return mMainBattery; }
            }

            public ACLineStatus AcLineStatus
            {
                get { return mAcLineStatus; }
            }

        }

        public delegate void BatteryChangedEventHandler(Object sender, BatteryChangedEventArgs e);

        public event BatteryChangedEventHandler BatteryChanged;

        private bool mEnableBattery = false;

        internal BatteryManager()
        {
            mEnableBattery = false;
        }

        /// <summary>
        /// Does nothing when no handler is attached, and passes this manager as the sender.
        /// </summary>
        internal void OnBatteryChanged(BatteryChangedEventArgs e)
        {
            if (BatteryChanged != null)
            {
                BatteryChanged(this, e);
            }
        }

        public bool EnableBatteryNotifications
        {
            get { return mEnableBattery; }
            set { mEnableBattery = value; }
        }
    }
}
