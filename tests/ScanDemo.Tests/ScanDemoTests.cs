/*
 * Exercises the scan demo's main Decode form end to end. Handlers and private fields are reached
 * by reflection, and results are read from the form's text box, the saved settings and the scanner
 * object. Scanner reads come from lines in a temporary file named by the SCANNER_INPUT variable,
 * and each trigger press consumes the next line. The constructor resets the application settings
 * from the .default copy, and Start writes the input, rewinds the reader and shows the form. A 50
 * ms WinForms timer, running only while Pump processes messages, answers message and About boxes
 * and records their texts in m_Boxes for the tests to assert on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MiveRix.Embedded.Decoding;
using MiveRix.SmartDevice;
using MiveRix.SmartDevice.Component;
using Xunit;

namespace ScanDemo.Tests
{
    /// <summary>
    /// The jobs of ScanDemo through its own forms, on the settings in \Honeywell (reset to the
    /// shipped defaults before each test) and the lines of a SCANNER_INPUT file. Message boxes and
    /// the About box are answered by a timer that records their texts.
    /// </summary>
    public class ScanDemoTests : IDisposable
    {
        /// <summary>
        /// The key code sent to OnKeyDown and OnKeyUp as the scanner trigger.
        /// </summary>
        private const Keys Trigger = (Keys)0xC1;
        /// <summary>
        /// Reflection lookups use this so that both private and static members are found.
        /// </summary>
        private static readonly BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly string m_Input = Path.Combine(Path.GetTempPath(), "ScanDemo.Tests.input.txt");
        private readonly System.Windows.Forms.Timer m_BoxCloser = new System.Windows.Forms.Timer();
        /// <summary>
        /// Texts of the boxes answered so far, plus the text of any exception thrown while
        /// answering. Tests use it to check what was shown.
        /// </summary>
        private readonly List<string> m_Boxes = new List<string>();
        /// <summary>
        /// The button caption clicked on message boxes. A button captioned "OK" is clicked whatever
        /// this holds.
        /// </summary>
        private string m_Answer = "Yes";
        private Decode m_Decode;

        /// <summary>
        /// Runs once for the type, so the resources and title are loaded before any test
        /// constructor or form needs them.
        /// </summary>
        static ScanDemoTests()
        {
            Startup.Locale.SetResourceFile("MiveRix.SmartDevice.ResourceFiles.Locale", typeof(Decode).Assembly);
            Startup.Common.m_ApplicationTitle = Startup.Locale.GetResourceFileString("ApplicationTitle");
        }

        public ScanDemoTests()
        {
            // With a WindowsFormsSynchronizationContext installed, work posted through
            // SynchronizationContext.Current comes back to this thread's message queue, which Pump
            // drains.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // Overwrites the application settings with the shipped defaults, so settings written
            // by one test do not leak into the next. RF settings are not reset here.
            File.Copy(Startup.Common.ExeDirectory + @"\" + Startup.Common.AppConfigExmName + ".default", Startup.Common.AppConfigExm, true);
            // Set before any Start so the scanner can find the input file.
            Environment.SetEnvironmentVariable("SCANNER_INPUT", m_Input);
            m_BoxCloser.Interval = 50;
            m_BoxCloser.Tick += delegate { AnswerBoxes(); };
            m_BoxCloser.Start();
        }

        public void Dispose()
        {
            m_BoxCloser.Dispose();
            // Disposing a form removes it from OpenForms, so the loop runs over a copied list.
            foreach (Form form in new List<Form>(Application.OpenForms.Cast()))
                form.Dispose();
        }

        #region Helpers
        /// <summary>
        /// An exception thrown in a timer tick would escape into the message loop. Recording it in
        /// m_Boxes instead makes any assertion on the boxes fail with its text.
        /// </summary>
        private void AnswerBoxes()
        {
            try
            {
                AnswerBox();
            }
            catch (Exception e)
            {
                m_Boxes.Add(e.ToString());
            }
        }

        /// <summary>
        /// Forms are matched by type name, and the text and buttons of a message box come from its
        /// private fields. At most one box is answered per tick, so several boxes take several
        /// ticks.
        /// </summary>
        private void AnswerBox()
        {
            foreach (Form form in Application.OpenForms.Cast())
            {
                if (form.GetType().Name == "MessageBoxForm")
                {
                    m_Boxes.Add((string)form.GetType().GetField("msgbox_text", Any).GetValue(form));
                    // '&' is stripped so that a mnemonic caption such as "&Yes" still matches
                    // m_Answer.
                    foreach (Button button in (Button[])form.GetType().GetField("buttons", Any).GetValue(form))
                        if (button != null && (button.Text.Replace("&", "") == m_Answer || button.Text == "OK"))
                        {
                            button.PerformClick();
                            return;
                        }
                }
                else if (form.GetType().Name == "AboutBox" && form.Visible)
                {
                    // A hidden AboutBox is skipped, and a visible one is recorded as "About " plus
                    // its caption.
                    m_Boxes.Add("About " + form.Text);
                    form.Close();
                    return;
                }
            }
        }

        /// <summary>Starts the main screen with the given symbols in front of the scanner.</summary>
        private Decode Start(params string[] lines)
        {
            File.WriteAllLines(m_Input, lines);
            // The input reader keeps its position in a static field, so it is rewound to 0 to
            // start at the first line of the new file.
            typeof(DecodeAssembly).Assembly.GetType("MiveRix.Embedded.Decoding.ScannerInput").GetField("s_Next", Any).SetValue(null, 0);
            m_Decode = new Decode();
            // Registered as the application's Decode form, for the code that reaches it through
            // Startup.
            Startup.frmDecode = m_Decode;
            Startup.Common.ActiveForm = Common.ApplicationForm.Decode;
            m_Decode.Show();
            // Lets the form finish loading before the test acts on it.
            Pump(100);
            return m_Decode;
        }

        private static void Pump(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            // Timer ticks and scanner events run only while messages are processed. The 5 ms sleep
            // keeps the loop from spinning at full speed.
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary>A trigger press held long enough for one read.</summary>
        private static void Press(Form form)
        {
            Call(form, "OnKeyDown", new KeyEventArgs(Trigger));
            Pump(250);
            // The release is pumped for 50 ms so that its handling finishes before the test reads
            // the text.
            Call(form, "OnKeyUp", new KeyEventArgs(Trigger));
            Pump(50);
        }

        private static object Call(object target, string method, params object[] args)
        {
            // Returns the handler's return value, or null for a void method.
            return target.GetType().GetMethod(method, Any).Invoke(target, args);
        }

        private static void Click(object form, string menuItem)
        {
            // The menu item itself is passed as sender, as the form's own menu would pass it.
            Call(form, menuItem + "_Click", Field<object>(form, menuItem), EventArgs.Empty);
        }

        private static T Field<T>(object target, string name)
        {
            // Walks the base types because GetField does not return private fields that are
            // declared on a base class.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, Any);
                if (field != null)
                    return (T)field.GetValue(target);
            }
            throw new MissingFieldException(name);
        }

        private string Text
        {
            get { return Field<TextBox>(m_Decode, "txtBarcodeData").Text; }
        }

        private static string Setting(string xpath)
        {
            // All setting paths are XPath below the ConfigDoc root of the file.
            return Startup.Common.ReadSetting(Common.ExmFileTypes.Application, "ConfigDoc/" + xpath);
        }

        private DecodeAssembly Scanner
        {
            get { return Field<DecodeAssembly>(m_Decode, "oDecodeAssembly"); }
        }
        #endregion

        #region Jobs
        [Fact]
        public void SecondStartFindsTheFirstInstance()
        {
            // A fresh GUID name keeps this test from meeting an instance left by another run.
            string name = "ScanDemo.Tests." + Guid.NewGuid().ToString("N");
            // The first call registers the name and finds nothing, and the second call finds the
            // first.
            Assert.False(new PreviousInstance().PreviousInstanceExist(name, "Scan Demo"));
            Assert.True(new PreviousInstance().PreviousInstanceExist(name, "Scan Demo"));
        }

        [Fact]
        public void TriggerShowsEachSymbolAndClearEmptiesTheBox()
        {
            // Each press reads the next line in order: the Code128 text first, then the QR text.
            Start("Code128\tABC-128", "QR\thttps://example.test/q");
            Press(m_Decode);
            Assert.Equal("ABC-128", Text);
            Press(m_Decode);
            Assert.Equal("https://example.test/q", Text);
            Click(m_Decode, "mnuitmFileClear");
            Assert.Equal("", Text);
            Assert.Empty(m_Boxes);
        }

        [Fact]
        public void AimerPhaseComesFirstAndAShortPressReadsNothing()
        {
            // Written before Start so the form loads the 400 ms aimer phase.
            Startup.Common.WriteSetting(Common.ExmFileTypes.Application, "ConfigDoc/Section[@name='General']/Key[@id='AimerDuration']", "400");
            Start("Code128\tAIMED");
            // A 250 ms press ends inside the 400 ms aimer phase, so nothing is read.
            Press(m_Decode);
            Assert.Equal("", Text);
            Call(m_Decode, "OnKeyDown", new KeyEventArgs(Trigger));
            // Holding for 650 ms outlasts the aimer phase, so the line is read.
            Pump(650);
            Assert.Equal("AIMED", Text);
        }

        [Fact]
        public void ViewStatisticsShowsSymbologyLengthCountAndTimes()
        {
            Start("Code39\tONE", "EAN13\t4006381333931");
            Click(m_Decode, "mnuitmSetupViewStatistics");
            Press(m_Decode);
            Press(m_Decode);
            // With statistics on, the box shows the second symbol, followed by CRLF and the
            // statistics lines, and the count covers both reads.
            Assert.StartsWith("4006381333931\r\n", Text);
            Assert.Contains("Symbology :: EAN-13 (d/]E0)", Text);
            Assert.Contains("Length :: 13", Text);
            Assert.Contains("Count :: 2", Text);
            Assert.Matches(@"Avg Time :: \d+ ms", Text);
            Assert.Equal("true", Setting("Section[@name='General']/Key[@id='ViewStatistics']"));
        }

        [Fact]
        public void AutomaticScansAfterTheSavedDelayUntilTheTrigger()
        {
            Start("Code128\tAUTO-1", "Code128\tAUTO-2");
            Click(m_Decode, "mnuitmSetupAutoScanDelay");
            // The delay is set to 1 second and then saved through the save handler.
            Field<NumericUpDown>(m_Decode, "nupdnSeconds").Value = 1;
            Call(m_Decode, "picAutoScanDelaySave_Click", null, EventArgs.Empty);
            Assert.Equal("1", Setting("Section[@name='General']/Key[@id='AutoScanDelay']"));

            Click(m_Decode, "mnuitmScanAutomatic");
            Assert.Equal("true", Setting("Section[@name='General']/Key[@id='AutoScan']"));
            // 1500 ms covers the 1-second delay and one read.
            Pump(1500);
            Assert.Equal("AUTO-1", Text);
            // A key down alone is enough to leave automatic mode and save AutoScan as false.
            Call(m_Decode, "OnKeyDown", new KeyEventArgs(Trigger));
            Assert.Equal(Decode.ScanModeType.Manual, m_Decode.ScanMode);
            Assert.Equal("false", Setting("Section[@name='General']/Key[@id='AutoScan']"));
        }

        [Fact]
        public void ContinuousIsSavedAndAutomaticTurnsItOff()
        {
            Start();
            Click(m_Decode, "mnuitmScanContinuous");
            Assert.Equal("true", Setting("Section[@name='General']/Key[@id='ContinuousScan']"));
            // Switching to automatic unchecks and disables continuous, saves it as false, and
            // leaves the scanner with an Int32.MaxValue timeout.
            Click(m_Decode, "mnuitmScanAutomatic");
            MenuItem continuous = Field<MenuItem>(m_Decode, "mnuitmScanContinuous");
            Assert.False(continuous.Checked);
            Assert.False(continuous.Enabled);
            Assert.Equal("false", Setting("Section[@name='General']/Key[@id='ContinuousScan']"));
            Assert.Equal(Int32.MaxValue, Scanner.ScanTimeout);
        }

        [Fact]
        public void DecodeModeIsSavedAndSetOnTheScanner()
        {
            Start();
            // Several decode-mode items share one handler, and the sender decides which mode is
            // applied.
            Call(m_Decode, "mnuitmSetupDecodeModeOption_Click", Field<MenuItem>(m_Decode, "mnuitmSetupDecodeModeALD"), EventArgs.Empty);
            Assert.Equal("ALD", Setting("Section[@name='Property']/Section[@name='Decode']/Key[@id='DecodeMode']"));
            Assert.Equal(DecodeAssembly.DecodeModes.ALD, Scanner.DecodeMode);
        }

        [Fact]
        public void EnableAimerSwitchesTheScanningLights()
        {
            Start();
            // The first click turns the lights to None, and the second click saves AimerOnly.
            Click(m_Decode, "mnuitmSetupEnableAimer");
            Assert.Equal(DecodeAssembly.ScanningLightsModes.None, Scanner.ScanningLightsMode);
            Click(m_Decode, "mnuitmSetupEnableAimer");
            Assert.Equal("AimerOnly", Setting("Section[@name='Property']/Section[@name='Decode']/Key[@id='ScanningLightsMode']"));
        }

        [Fact]
        public void CenteringIsSavedForTheEnginesSeriesAndApplied()
        {
            Start();
            Click(m_Decode, "mnuitmSetupCentering");
            // The centering key sits in a section named for the engine series.
            Assert.Equal("true", Setting("Section[@name='Property']/Section[@name='Decode']/Section[@name='Centering (Series 5000 Image Engine)']/Key[@id='Enable']"));
            bool enabled = false;
            DecodeAssembly.CenteringWindow window = new DecodeAssembly.CenteringWindow(0, 0, 0, 0);
            // enabled is filled through the ref argument from the configured setup.
            Scanner.GetDecodeCenteringWindow(DecodeAssembly.SetupTypes.Configured, ref enabled, window);
            Assert.True(enabled);
        }

        [Fact]
        public void OcrFontIsSavedAndOcrLinesReadOnlyWithAFont()
        {
            Start("OCR\tLINE-1", "OCR\tLINE-2");
            // With no OCR font set, this press consumes LINE-1 and shows nothing, so the next
            // press reads LINE-2.
            Press(m_Decode);
            Assert.Equal("", Text);
            // Several OCR font items share one handler, and the sender picks font B.
            Call(m_Decode, "mnuitmSetupOCROption_Click", Field<MenuItem>(m_Decode, "mnuitmSetupOCR_B"), EventArgs.Empty);
            Assert.Equal("B", Setting("Section[@name='Property']/Section[@name='Decode']/Section[@name='OCR']/Key[@id='OcrFont']"));
            Press(m_Decode);
            Assert.Equal("LINE-2", Text);
        }

        [Fact]
        public void SoundIsSavedAndRestoreDefaultsPutsItBack()
        {
            Start();
            // Sound starts on, so the click saves false, and restoring the defaults puts back true
            // along with the checked menu item.
            Click(m_Decode, "mnuitmSetupSound");
            Assert.Equal("false", Setting("Section[@name='General']/Key[@id='Sound']"));
            Click(m_Decode, "mnuitmFileRestoreDefaults");
            Assert.Equal("true", Setting("Section[@name='General']/Key[@id='Sound']"));
            Assert.True(Field<MenuItem>(m_Decode, "mnuitmSetupSound").Checked);
        }

        [Fact]
        public void SaveLastImageWritesThePictureOfTheLastRead()
        {
            string picture = Path.Combine(Path.GetTempPath(), "ScanDemo.Tests.png");
            using (Bitmap bitmap = new Bitmap(24, 12))
                bitmap.Save(picture, System.Drawing.Imaging.ImageFormat.Png);
            // Removes any earlier file so that only this run's save can pass the check.
            File.Delete(@"\My Documents\LastImage.png");
            // The third field on the input line names the picture that is returned with the read.
            Start("QR\tPICTURE\t" + picture);
            Press(m_Decode);
            Click(m_Decode, "mnuitmFileSaveLastImage");
            Assert.Equal(new[] { "Last image saved." }, m_Boxes);
            // The image is loaded from a copy of its bytes, which leaves the file itself free.
            using (Image saved = Image.FromStream(new MemoryStream(File.ReadAllBytes(@"\My Documents\LastImage.png"))))
                Assert.Equal(new Size(24, 12), saved.Size);
        }

        [Fact]
        public void WriteConfigLogAppendsTheSettingsAndVersions()
        {
            Start();
            string before = File.Exists(@"\ScanDemo.Config.txt") ? File.ReadAllText(@"\ScanDemo.Config.txt") : "";
            Click(m_Decode, "mnuitmFileWriteConfigLog");
            // Only the text appended by this click is checked.
            string added = File.ReadAllText(@"\ScanDemo.Config.txt").Substring(before.Length);
            Assert.Contains("Application: ScanDemo v1.0.0.0", added);
            // Line endings are normalised so that the check does not depend on
            // Environment.NewLine.
            Assert.Contains("-> QR\r\n", added.Replace(Environment.NewLine, "\r\n"));
            Assert.Contains("Decode Mode: FullOmni", added);
            Assert.Contains("End Scan Demo Config", added);
            Assert.Equal(new[] { Startup.Locale.GetResourceFileString("Decode_WriteConfig") }, m_Boxes);
        }

        [Fact]
        public void AutoSendDeliversTheShownTextToTheRfAddress()
        {
            // Port 0 makes the listener take any free port, which is then handed to the form.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                Start("Code128\tSEND-ME");
                m_Decode.RF_IP_Address = "127.0.0.1";
                m_Decode.RF_TCP_Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
                Click(m_Decode, "mnuitmFileAutoSend");
                Press(m_Decode);
                // Pending is true only if the read connected before the press returned.
                Assert.True(listener.Pending());
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    byte[] buffer = new byte[256];
                    int read = client.GetStream().Read(buffer, 0, buffer.Length);
                    // Doubled NULs are collapsed before the check, which needs the text followed
                    // by a NUL.
                    Assert.StartsWith("SEND-ME\0", Encoding.ASCII.GetString(buffer, 0, read).Replace("\0\0", "\0"));
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void RefusedAutoSendAsksAndYesStopsSending()
        {
            // Starting and then stopping a listener yields a port where nobody listens, so the
            // connection is refused.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            string port = ((IPEndPoint)closed.LocalEndpoint).Port.ToString();
            closed.Stop();
            Start("Code128\tREFUSED");
            m_Decode.RF_IP_Address = "127.0.0.1";
            m_Decode.RF_TCP_Port = port;
            Click(m_Decode, "mnuitmFileAutoSend");
            Press(m_Decode);
            // The refusal box is answered with m_Answer, which is "Yes" by default, and that turns
            // auto-send off.
            Assert.Equal(new[] { Startup.Locale.GetResourceFileString("Decode_RFSocketRefused") }, m_Boxes);
            Assert.False(m_Decode.RF_AutoSend);
        }

        /// <summary>
        /// Cases: the octet 256 is refused, "0000" and 65536 fall outside the accepted ports, and
        /// 80 and 65535 are saved.
        /// </summary>
        [Theory]
        [InlineData("127.0.0.1", "9177", null)]
        [InlineData("127.0.0.256", "9177", "RFSetup_MissingRFIP")]
        [InlineData("127.0.0.1", "80", null)]
        [InlineData("127.0.0.1", "65535", null)]
        [InlineData("127.0.0.1", "0000", "RFSetup_MissingRFPort")]
        [InlineData("127.0.0.1", "65536", "RFSetup_MissingRFPort")]
        public void RfSetupSavesOnlyAValidAddressAndPort(string ip, string port, string refusal)
        {
            Start();
            string oldIp = m_Decode.RF_IP_Address, oldPort = m_Decode.RF_TCP_Port;
            try
            {
                Startup.Common.DisplayForm(Common.ApplicationForm.RFSetup);
                RFSetup rf = Startup.Common.frmRFSetup;
                Field<TextBox>(rf, "txtIPAddress").Text = ip;
                Field<TextBox>(rf, "txtTCPPort").Text = port;
                Call(rf, "mnuitmRFClose_Click", null, EventArgs.Empty);
                // Closing the form either saves the port or refuses it, and a refusal leaves the
                // old value in place.
                string saved = Startup.Common.ReadSetting(Common.ExmFileTypes.RfSettings, "ConfigDoc/Section[@name='ScanDemo']/Key[@id='TCPPort']");
                if (refusal == null)
                {
                    Assert.Equal(port, saved);
                    Assert.Equal(Common.ApplicationForm.Decode, Startup.Common.ActiveForm);
                }
                else
                {
                    Assert.Equal(oldPort, saved);
                    // The refusal is the last box shown.
                    Assert.Equal(Startup.Locale.GetResourceFileString(refusal), m_Boxes[m_Boxes.Count - 1]);
                }
            }
            finally
            {
                // The constructor does not reset the RF settings file, so the old address and port
                // are written back here.
                Startup.Common.WriteSetting(Common.ExmFileTypes.RfSettings, "ConfigDoc/Section[@name='ScanDemo']/Key[@id='IPAddress']", oldIp);
                Startup.Common.WriteSetting(Common.ExmFileTypes.RfSettings, "ConfigDoc/Section[@name='ScanDemo']/Key[@id='TCPPort']", oldPort);
            }
        }

        [Fact]
        public void SymbologyCloseAppliesTheUncheckedSymbology()
        {
            Start("QR\tNOT-READ", "Code128\tREAD");
            Click(m_Decode, "mnuitmSetupSymbology");
            Symbology symbology = Startup.Common.frmSymbology;
            // The configurator's first child control is the checked list of symbologies.
            CheckedListBox list = (CheckedListBox)Field<Control>(symbology, "ctlSymbologyConfigurator").Controls[0];
            list.SetItemChecked(list.Items.IndexOf("QR Code"), false);
            Click(symbology, "mnuitmClose");
            Assert.Equal("false", Setting("Section[@name='Symbology']/Section[@name='QR Code']/Key[@id='Enable']"));
            // The QR line is consumed without being shown, and the Code128 line is read by the
            // next press.
            Press(m_Decode);
            Assert.Equal("", Text);
            Press(m_Decode);
            Assert.Equal("READ", Text);
        }

        [Fact]
        public void AboutShowsTheProgram()
        {
            Start();
            Click(m_Decode, "mnuitmHelpAbout");
            Assert.Equal(new[] { "About ScanDemo" }, m_Boxes);
        }

        [Theory]
        [InlineData("No", true)]
        [InlineData("Yes", false)]
        public void ExitEndsTheProgramOnlyOnYes(string answer, bool stillOpen)
        {
            Start();
            // "No" keeps the form visible, and "Yes" ends the program and hides it.
            m_Answer = answer;
            Call(m_Decode, "mnuitmFileExit_Click", null, EventArgs.Empty);
            Pump(100);
            Assert.Equal(Startup.Locale.GetResourceFileString("Common_ExitApplication"), m_Boxes[0]);
            Assert.Equal(stillOpen, m_Decode.Visible);
        }

        [Fact]
        public void ExitEndsTheProgramWhenTheSettingsCouldNotBeSeeded()
        {
            Start();
            string shipped = Startup.Common.ExeDirectory + @"\" + Startup.Common.AppConfigExmName + ".default";
            // Removing both the default file and the settings file leaves nothing for a new Common
            // to seed from.
            File.Move(shipped, shipped + ".away");
            File.Delete(Startup.Common.AppConfigExm);
            Common firstRun;
            try
            {
                firstRun = new Common();
            }
            finally
            {
                // Puts both files back even if the constructor throws, so later tests still have
                // them.
                File.Move(shipped + ".away", shipped);
                File.Copy(shipped, Startup.Common.AppConfigExm, true);
            }
            // Drops any boxes shown during the failed construction, so the check below covers Exit
            // alone.
            m_Boxes.Clear();
            firstRun.Exit();
            Pump(100);
            // Exit on this Common closes the form without asking.
            Assert.Empty(m_Boxes);
            Assert.False(m_Decode.Visible);
        }
        #endregion

        #region Rules
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OneTriggerPressStartsOneRead(bool backFromAutomatic)
        {
            Start("Code128\tONCE");
            // Turning automatic on and then pressing the trigger returns the form to manual mode
            // before the counted press.
            if (backFromAutomatic)
            {
                Click(m_Decode, "mnuitmScanAutomatic");
                Call(m_Decode, "OnKeyDown", new KeyEventArgs(Trigger));
                Call(m_Decode, "OnKeyUp", new KeyEventArgs(Trigger));
                Pump(50);
            }
            List<DecodeAssembly.ResultCodes> results = new List<DecodeAssembly.ResultCodes>();
            // Subscribed after Start, so only results from the press below are counted, and
            // exactly one Success is expected.
            Scanner.DecodeEvent += delegate (object sender, DecodeAssembly.DecodeEventArgs e) { results.Add(e.ResultCode); };
            Press(m_Decode);
            Assert.Equal(new[] { DecodeAssembly.ResultCodes.Success }, results.ToArray());
            Assert.Equal("ONCE", Text);
        }

        [Fact]
        public void SavedViewStatisticsIsLoadedCheckedAndLeftAsSaved()
        {
            // Written before Start so the form loads the saved value.
            Startup.Common.WriteSetting(Common.ExmFileTypes.Application, "ConfigDoc/Section[@name='General']/Key[@id='ViewStatistics']", "true");
            Start();
            Assert.True(Field<MenuItem>(m_Decode, "mnuitmSetupViewStatistics").Checked);
            Assert.Equal("true", Setting("Section[@name='General']/Key[@id='ViewStatistics']"));
        }

        [Fact]
        public void TriggerReleasedBeforeTheDecodeCancelsAndLeavesTheSymbol()
        {
            Start("Code128\tKEPT");
            Call(m_Decode, "OnKeyDown", new KeyEventArgs(Trigger));
            // Releasing at once cancels the read without consuming the line, so the next full
            // press still reads KEPT.
            Call(m_Decode, "OnKeyUp", new KeyEventArgs(Trigger));
            Pump(250);
            Assert.Equal("", Text);
            Press(m_Decode);
            Assert.Equal("KEPT", Text);
        }

        [Fact]
        public void StatisticsRestartWhenTurnedOnAgain()
        {
            Start("Code128\tA", "Code128\tB");
            Click(m_Decode, "mnuitmSetupViewStatistics");
            Press(m_Decode);
            // Turning statistics off and back on resets the count, so the later read reports 1.
            Click(m_Decode, "mnuitmSetupViewStatistics");
            Click(m_Decode, "mnuitmSetupViewStatistics");
            Press(m_Decode);
            Assert.Contains("Count :: 1", Text);
        }
        #endregion
    }

    internal static class FormCollectionExtensions
    {
        /// <summary>
        /// Copies the forms into a list, so callers can close or dispose forms while they iterate.
        /// </summary>
        internal static IEnumerable<Form> Cast(this FormCollection forms)
        {
            List<Form> list = new List<Form>();
            foreach (Form form in forms)
                list.Add(form);
            return list;
        }
    }
}
