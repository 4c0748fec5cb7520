// Stand-in for the decoder of the handheld's scanner SDK. The symbols in front of the scanner are
// the lines of SCANNER_INPUT (see ScannerInput). A read takes the next line: an enabled symbology
// decodes, a disabled one or no line left gives the no-decode result once ScanTimeout has passed.
// Results are raised on the thread that asked for the read, after that call has returned.
using System;
using System.Threading;
using System.Windows.Forms;
using MiveRix.Embedded.Hardware;

namespace MiveRix.Embedded.Decoding
{
    public partial class DecodeAssembly : IDisposable
    {
        // The demos were written against different SDK versions; the spellings of one result share its value.
        public enum ResultCodes
        {
            Success = 0, s_Success = 0,
            TimeOutDecodeFailed = 1, s_NO_DECODE = 1,
            SystemBusy = 2, s_IN_PROGRESS = 2,
            s_NO_CCD_SUPPORT = 3,
            InvalidConfiguration = 4
        }

        public enum SetupTypes { Configured, PermanentPowerRam, Main }

        public delegate void DecodeEventHandler(object sender, DecodeEventArgs e);

        public event DecodeEventHandler DecodeEvent;

        public class DecodeEventArgs : EventArgs
        {
            internal DecodeEventArgs(ResultCodes resultCode, ScannerLine line, DecodeException decodeException)
            {
                ResultCode = resultCode;
                DecodeException = decodeException;
                Exception = decodeException;
                if (line != null)
                {
                    Message = line.Data;
                    CodeId = ScannerInput.CodeId(line);
                    AimId = ScannerInput.AimId(line);
                    Length = line.Data.Length;
                }
            }

            public ResultCodes ResultCode { get; private set; }
            public string Message { get; private set; }
            public string CodeId { get; private set; }
            public string AimId { get; private set; }
            public int Length { get; private set; }
            public DecodeException DecodeException { get; private set; }
            public Exception Exception { get; private set; }
        }

        private const int DecodeTime = 100;     // ms from the start of a read to a decoded symbol

        private readonly Device m_Device = new Device();
        private readonly Sound m_Sound = new Sound();
        private int m_ScanTimeout = 5000;
        private int m_Read;                     // number of the read in progress; 0 when idle
        private int m_LastRead;
        private ScannerLine m_LastLine;         // the last decoded line: Save Last Image and the SRAM capture
        private ManualResetEvent m_Cancel;

        public DecodeAssembly()
        {
            TriggerKey.Install();
        }

        public Device Device
        {
            get { return m_Device; }
        }

        public Sound Sound
        {
            get { return m_Sound; }
        }

        public int ScanTimeout
        {
            get { return m_ScanTimeout; }
            set { m_ScanTimeout = value; }
        }

        public bool ScanInProgress
        {
            get { return m_Read != 0; }
        }

        public void EnableSymbology(SymbologyConfigurator.Symbologies symbology, bool enable)
        {
            SymbologyConfigurator.SetEnabled(symbology, enable);
        }

        public void ScanBarcode()
        {
            StartRead(delegate (ScannerLine line)
            {
                OnDecode(line != null
                    ? new DecodeEventArgs(ResultCodes.Success, line, null)
                    : new DecodeEventArgs(ResultCodes.TimeOutDecodeFailed, null,
                        new DecodeException(ResultCodes.TimeOutDecodeFailed, "No symbol was decoded before the scan timeout.")));
            });
        }

        public void CancelScanBarcode()
        {
            CancelRead();
        }

        public void Dispose()
        {
            CancelRead();
        }

        private void OnDecode(DecodeEventArgs e)
        {
            if (DecodeEvent != null)
                DecodeEvent(this, e);
        }

        /// <summary>
        /// Starts a read. done gets the decoded line, or null when nothing decoded within ScanTimeout.
        /// A read asked for while one runs is answered with SystemBusy; a cancelled read answers nothing.
        /// </summary>
        internal void StartRead(Action<ScannerLine> done)
        {
            SynchronizationContext context = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
            if (m_Read != 0)
            {
                context.Post(delegate
                {
                    OnDecode(new DecodeEventArgs(ResultCodes.SystemBusy, null,
                        new DecodeException(ResultCodes.SystemBusy, "A read is already in progress.")));
                }, null);
                return;
            }
            int read = m_Read = ++m_LastRead;
            ManualResetEvent cancel = m_Cancel = new ManualResetEvent(false);
            int timeout = m_ScanTimeout;
            ThreadPool.QueueUserWorkItem(delegate
            {
                // The symbol is taken once the decode time has passed: a read cancelled sooner
                // leaves it in front of the scanner for the next one.
                int decodeTime = Math.Min(DecodeTime, Math.Max(timeout, 0));
                if (cancel.WaitOne(decodeTime))
                    return;
                ScannerLine line = ScannerInput.Next();
                bool decoded = line != null && SymbologyConfigurator.IsEnabled(line.Symbology);
                if (!decoded && cancel.WaitOne(Math.Max(timeout, 0) - decodeTime))
                    return;
                context.Post(delegate
                {
                    if (m_Read != read)
                        return;
                    m_Read = 0;
                    if (decoded)
                        m_LastLine = line;
                    done(decoded ? line : null);
                }, null);
            });
        }

        internal void CancelRead()
        {
            m_Read = 0;
            if (m_Cancel != null)
                m_Cancel.Set();
        }
    }

    public class DecodeException : Exception
    {
        public DecodeException(DecodeAssembly.ResultCodes resultCode, string message)
            : base(message)
        {
            ResultCode = resultCode;
        }

        public DecodeAssembly.ResultCodes ResultCode { get; private set; }
    }
}
