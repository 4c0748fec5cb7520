/*
 * Drives the signature capture form end to end through the Ui helpers. Each test builds a pad with
 * Ui.NewPad and draws the zigzag on its signature control with simulated mouse events. It then
 * invokes the form's private handlers by reflection while Ui.Answering answers the modal boxes
 * they open. Results are read back from files in fresh temp paths, from pixel brightness of saved
 * images, from bytes received on a loopback TcpListener, and from the form's private fields.
 * Settings tests first point the form at edited copies of the shipped default .exm files with
 * Ui.TempSettings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using MiveRix.Embedded.SignatureUserControl;
using MiveRix.SmartDevice;
using MiveRix.SmartDevice.Component;
using Xunit;
using Pad = SignatureCapture.SignatureCapture;

public class SignatureCaptureTests
{
    /// <summary>
    /// The points alternate between y=80 and y=40, so each one is a stroke vertex; a dark pixel at
    /// Zigzag[1] or Zigzag[2] shows the stroke was really rendered rather than an empty image.
    /// </summary>
    static readonly Point[] Zigzag = { new Point(20, 80), new Point(60, 40), new Point(100, 80), new Point(140, 40) };

    static SignatureControl Pen(Pad pad)
    {
        return (SignatureControl)Ui.Pen(pad);
    }

    static bool Dark(string image, Point p)
    {
        // The bitmap is disposed right after the one pixel read, so the image file is not kept
        // open; a brightness under 0.5 counts as ink.
        using (Bitmap b = new Bitmap(image))
            return b.GetPixel(p.X, p.Y).GetBrightness() < 0.5f;
    }

    static string Rf(string rf, string host, int port)
    {
        return rf.Replace(">127.0.0.1<", ">" + host + "<").Replace(">9101<", ">" + port + "<");
    }

    static int FreePort()
    {
        // Port 0 lets the system pick an unused port, and the listener is stopped right away, so
        // nothing listens there and a connection to it is refused.
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    [Fact]
    public void DrawingEnablesSaveImageAndClearEmptiesThePad()
    {
        using (Pad pad = Ui.NewPad())
        {
            MenuItem save = (MenuItem)Ui.Get(pad, "menuItemSaveImage");
            Ui.Stroke(Pen(pad), Zigzag);
            // The File menu handler recomputes the Save Image item's Enabled state, so it is
            // opened again after each change before the check.
            Ui.Click(pad, "OnFileMenu");
            Assert.True(save.Enabled);

            Ui.Click(pad, "OnClear");
            Ui.Click(pad, "OnFileMenu");
            Assert.False(save.Enabled);
        }
    }

    [Fact]
    public void PenWidthAndCheckBoxesSetThePad()
    {
        using (Pad pad = Ui.NewPad())
        {
            // Loads the shipped defaults first, so the checks do not depend on whatever settings
            // the pad started with.
            Ui.TempSettings(pad);
            ((NumericUpDown)Ui.Get(pad, "PenWidthUpDown")).Value = 7;
            ((CheckBox)Ui.Get(pad, "HideSignatureLineCheckBox")).Checked = true;
            ((CheckBox)Ui.Get(pad, "HideOverlayCheckBox")).Checked = true;
            ((CheckBox)Ui.Get(pad, "SignPromptAlwaysVisibleCheck")).Checked = false;

            Assert.Equal(7, Pen(pad).PenWidth);
            // Checking a Hide box turns the matching pad property off, so each checked box shows
            // up as false here.
            Assert.False(Pen(pad).HorizLineVisible);
            Assert.False(Pen(pad).ShowOverlayText);
            Assert.False(Pen(pad).PromptShowAlways);
        }
    }

    [Fact]
    public void OverlayShowsTodaysDateAndTwelveHourTime()
    {
        using (Pad pad = Ui.NewPad())
            Assert.Matches(@"^Today is \S+ (1[0-2]|[1-9]):[0-5][0-9] (AM|PM)$", Pen(pad).OverlayText);
    }

    // File › Save Image with the filter of the given type and a name typed without extension.
    static string SaveImage(Pad pad, string type)
    {
        // The name has no extension because the form appends the filter's own, which is why the
        // returned path adds "." + type.
        string file = Path.Combine(Path.GetTempPath(), "sig-" + Guid.NewGuid().ToString("N"));
        // ImageTypes is a private nested enum, so it is found with NonPublic and parsed from the
        // extension name, e.g. "png".
        Ui.Set(pad, "lastImageFilter", Enum.Parse(typeof(Pad).GetNestedType("ImageTypes", BindingFlags.NonPublic), type));
        Ui.Answering(() => Ui.Click(pad, "OnSaveImage"), file);
        return file + "." + type;
    }

    // The form casts its own ImageTypes (the file extension) to the pad's ImgFormat.
    [Theory]
    [InlineData("jpg", "FFD8FF")]
    [InlineData("png", "89504E")]
    [InlineData("bmp", "424D")]
    public void SaveImageWritesTheSignatureInTheFormatOfTheFilter(string type, string magic)
    {
        using (Pad pad = Ui.NewPad())
        {
            Ui.Stroke(Pen(pad), Zigzag);

            string file = SaveImage(pad, type);

            // The first three bytes become hex without dashes, e.g. FF-D8-FF becomes "FFD8FF"; the
            // bitmap magic is only "424D", which StartsWith still matches.
            Assert.StartsWith(magic, BitConverter.ToString(File.ReadAllBytes(file), 0, 3).Replace("-", ""));
            Assert.True(Dark(file, Zigzag[1]));
        }
    }

    // The typed name's extension is replaced by the filter's, which names a file that exists: No
    // to overwriting reopens the dialog, and Cancel there ends the save.
    [Fact]
    public void SaveImageCancelledAfterDecliningTheOverwriteSavesNothing()
    {
        using (Pad pad = Ui.NewPad())
        {
            // A fresh directory holding base name "sig" ensures the only existing file is the
            // empty sig.jpg written next.
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sig-" + Guid.NewGuid().ToString("N"))).FullName, "sig");
            File.WriteAllText(file + ".jpg", "");
            Ui.Stroke(Pen(pad), Zigzag);
            List<string> said = new List<string>();
            // A private timer stands in for Ui.Answering here because the boxes need No and then
            // Cancel instead of Yes and Save.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                    {
                        Button no = Ui.Find(f, "No"), save = Ui.Find(f, "Save");
                        // A box with a No button is the overwrite prompt; any other visible modal
                        // form is taken for the save dialog.
                        said.Add(no != null ? "No" : "Save dialog");
                        foreach (ComboBox c in f.Controls.OfType<ComboBox>().Where(c => c.DropDownStyle != ComboBoxStyle.DropDownList))
                            c.Text = said.Count == 1 ? file + ".bmp" : file + "-new";
                        (no ?? (said.Count == 3 ? Ui.Find(f, "Cancel") : save)).PerformClick();
                    }
                };
                timer.Start();
                Ui.Click(pad, "OnSaveImage");
            }

            Assert.Equal(new[] { "Save dialog", "No", "Save dialog" }, said.ToArray());
            // The pre-made file keeps its zero length, so declining the overwrite left it
            // untouched.
            Assert.Equal(0, new FileInfo(file + ".jpg").Length);
        }
    }

    [Fact]
    public void VectorSavedThenLoadedBringsTheSignatureBack()
    {
        using (Pad pad = Ui.NewPad())
        {
            string vec = Path.Combine(Path.GetTempPath(), "sig-" + Guid.NewGuid().ToString("N"));
            Ui.Stroke(Pen(pad), Zigzag);
            // The form appends ".vec" to the typed name, which is why loading answers with vec +
            // ".vec".
            Ui.Answering(() => Ui.Click(pad, "OnSaveVector"), vec);
            Ui.Click(pad, "OnClear");

            Ui.Answering(() => Ui.Click(pad, "OnLoadVector"), vec + ".vec");

            // Clearing first means the ink at Zigzag[2], (100,80), can only come from the loaded
            // vector.
            Assert.True(Dark(SaveImage(pad, "png"), Zigzag[2]));
        }
    }

    [Fact]
    public void SendDeliversExactlyOneJpegToTheConfiguredPort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            using (Pad pad = Ui.NewPad())
            {
                Ui.TempSettings(pad, null, rf => Rf(rf, "127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
                Ui.Stroke(Pen(pad), Zigzag);

                // No box may open, so the send reports neither success nor failure through a
                // message box.
                Assert.Empty(Ui.Answering(() => Ui.Click(pad, "menuItemSendCurrent_Click")));

                List<byte[]> got = new List<byte[]>();
                // Only connections already pending are drained, so the send must have connected
                // before the click handler returned.
                while (listener.Pending())
                    using (TcpClient c = listener.AcceptTcpClient())
                    using (MemoryStream m = new MemoryStream())
                    {
                        // CopyTo reads until the pad closes its side, so each entry is one
                        // complete transfer.
                        c.GetStream().CopyTo(m);
                        got.Add(m.ToArray());
                    }
                byte[] jpeg = Assert.Single(got);
                // FF D8 opens a JPEG and FF D9 ends it, so both together show the whole image
                // arrived in one connection.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, new byte[] { jpeg[0], jpeg[1] });
                Assert.Equal(new byte[] { 0xFF, 0xD9 }, new byte[] { jpeg[jpeg.Length - 2], jpeg[jpeg.Length - 1] });
                Assert.False(File.Exists("\\SigCtrlTmp.jpg"));
            }
        }
        finally
        {
            // Stopping in finally frees the port even when an assertion fails.
            listener.Stop();
        }
    }

    [Theory]
    [InlineData("127.0.0.1", "Transfer Exception: ")]   // nothing listens on the port
    [InlineData("", "General Exception: ")]             // no host to ping
    public void SendSaysWhyItFailed(string host, string message)
    {
        using (Pad pad = Ui.NewPad())
        {
            Ui.TempSettings(pad, null, rf => Rf(rf, host, FreePort()));
            Ui.Stroke(Pen(pad), Zigzag);

            List<string> said = Ui.Answering(() => Ui.Click(pad, "menuItemSendCurrent_Click"));

            // Exactly one box must open, and its text starts with the failure category for that
            // host.
            Assert.StartsWith(message, Assert.Single(said));
        }
    }

    [Theory]
    [InlineData("abc", "9100", true, "Invalid IP Address")]
    [InlineData("0.1.2.3", "9100", true, "Invalid IP Address")]
    [InlineData("127.0.0.1", "80", true, "Invalid Port Number")]
    [InlineData("127.0.0.1", "9100 x", true, "Invalid Port Number")]
    [InlineData(" 127.0.0.1 ", "9100", true, null)]
    [InlineData("127.0.0.1", "9100", false, "RFSend Not Enabled, Enable It Now?")]
    public void PortConfigChecksAddressAndPortThenPingsAndAccepts(string ip, string port, bool rfEnable, string last)
    {
        using (RFSetup dlg = new RFSetup())
        {
            dlg.IpAddress = ip;
            ((TextBox)Ui.Get(dlg, "txtTCPImagePort")).Text = port;
            dlg.RFEnable = rfEnable;
            dlg.HideWarnings = false;

            // Yes is answered to every box, including "Save Port Config?" and the enable question,
            // so the rfEnable=false case ends enabled.
            List<string> said = Ui.Answering(() => Ui.Click(dlg, "menuItemClose_Click"));

            Assert.Equal("Save Port Config?", said[0]);
            // When no later box is expected, the last box said is the first one.
            Assert.Equal(last ?? said[0], said[said.Count - 1]);
            // Only the Invalid messages reject the input; a rejected dialog keeps DialogResult
            // None and stays open.
            bool accepted = last == null || !last.StartsWith("Invalid");
            Assert.Equal(accepted ? DialogResult.OK : DialogResult.None, dlg.DialogResult);
            if (accepted)
            {
                Assert.Equal("127.0.0.1", dlg.IpAddress);
                Assert.Equal(9100, dlg.TCPPort);
                Assert.True(dlg.RFEnable);
            }
        }
    }

    [Fact]
    public void PortConfigMenuTakesBackTheAcceptedSettingsAndDisposesTheDialog()
    {
        using (Pad pad = Ui.NewPad())
        {
            RFSetup setup = null;
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    // The setup dialog is edited once; afterwards later ticks do nothing.
                    if (setup != null)
                        return;
                    setup = Application.OpenForms.OfType<RFSetup>().FirstOrDefault(f => f.Visible);
                    if (setup != null)
                    {
                        setup.TCPPort = 9200;
                        // Setting DialogResult on the shown modal dialog closes it, so the menu
                        // handler returns with OK.
                        setup.DialogResult = DialogResult.OK;
                    }
                };
                timer.Start();
                Ui.Click(pad, "menuItemRFSettings_Click");
            }

            Assert.Equal(9200, Ui.Get(pad, "imagePort"));
            Assert.True(setup.IsDisposed);      // left to the finalizer, its Dispose ends the process on Mono
        }
    }

    [Theory]
    [InlineData("SignatureCapture", 9101)]
    [InlineData("Other", 9102)]   // no SignatureCapture section: the ImageDemo one is read
    public void SettingsFilesSetHostPortAndControls(string section, int port)
    {
        using (Pad pad = Ui.NewPad())
        {
            Ui.TempSettings(pad,
                app => app.Replace("\"PromptAlways\">1", "\"PromptAlways\">0").Replace("\"PenWidth\">2", "\"PenWidth\">5").Replace("\"RFEnable\">1", "\"RFEnable\">0"),
                rf => rf.Replace("\"SignatureCapture\"", "\"" + section + "\""));

            Assert.Equal(port, Ui.Get(pad, "imagePort"));
            Assert.False(((CheckBox)Ui.Get(pad, "SignPromptAlwaysVisibleCheck")).Checked);
            Assert.False(Pen(pad).PromptShowAlways);
            Assert.Equal(5, Pen(pad).PenWidth);
            // RFEnable 0 disables the Send menu item.
            Assert.False(((MenuItem)Ui.Get(pad, "menuItemSendCurrent")).Enabled);
        }
    }

    [Theory]
    [InlineData(9100, 2, true)]    // only Port Config changed the port
    [InlineData(9101, 4, true)]
    [InlineData(9101, 2, false)]
    public void EscAsksToSaveChangedSettingsAndWritesBothFiles(int port, int penWidth, bool asks)
    {
        using (Pad pad = Ui.NewPad())
        {
            // The returned paths are the app settings file first and the RF file second.
            string[] files = Ui.TempSettings(pad);
            pad.Show();
            // The shipped port is 9101 and pen width 2, so the first two cases change exactly one
            // setting and the last changes nothing.
            Ui.Set(pad, "imagePort", port);
            ((NumericUpDown)Ui.Get(pad, "PenWidthUpDown")).Value = penWidth;

            List<string> said = Ui.Answering(() => Ui.Call(pad, "SignatureCapture_KeyDown", pad, new KeyEventArgs(Keys.Escape)));

            Assert.Equal(asks ? new[] { "Save Setting Changes?" } : new string[0], said.ToArray());
            // Both files hold the current values afterwards: written after Yes when something
            // changed, and already equal to the defaults when nothing did.
            Assert.Equal(port.ToString(), new ConfigurationManagerEXM(files[1]).ReadSetting("ConfigDoc/Section[@name='SignatureCapture']/Key[@id='TCPPort']"));
            Assert.Equal(penWidth.ToString(), new ConfigurationManagerEXM(files[0]).ReadSetting("ConfigDoc/Section[@name='General']/Key[@id='PenWidth']"));
        }
    }

    [Fact]
    public void StartCopiesTheSettingsShippedBesideTheExe()
    {
        string app = "/Honeywell/SignatureCapture.exe.config.exm";
        // The existing file is kept and restored in finally; when none existed, the copy made at
        // startup is left in place.
        string keep = File.Exists(app) ? File.ReadAllText(app) : null;
        File.Delete(app);
        try
        {
            using (Ui.NewPad())
                Assert.True(File.Exists(app));
        }
        finally
        {
            if (keep != null)
                File.WriteAllText(app, keep);
        }
    }

    [Fact]
    public void AboutShowsNameVersionAndCopyright()
    {
        using (Pad pad = Ui.NewPad())
        {
            // The About form has no msgbox_text, so its entry is built from its type name and its
            // visible labels.
            string about = Assert.Single(Ui.Answering(() => Ui.Click(pad, "OnAbout")));

            Assert.StartsWith("AboutBox: SignatureCapture | Ver. 1.0.0.0", about);
            Assert.Contains("Copyright", about);
        }
    }
}
