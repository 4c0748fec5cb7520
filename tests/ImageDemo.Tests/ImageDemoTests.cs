/*
 * Tests for the image demo. The constructor builds `ImageProcessing` much as the startup code
 * does, after backing up both settings files and copying the shipped defaults over the application
 * file. The imager reads the two-tone scene named in `IMAGER_INPUT`. `m_Answerer`, a 100 ms
 * WinForms timer, answers every modal dialog once it has been open 700 ms, taking answers queued
 * by `Click` and recording each dialog's title and message text. `Listen` runs a TCP listener on
 * the configured RF port to collect what each send delivers. `Dispose` returns to the image form,
 * disposes it and restores both files byte for byte.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MiveRix.Embedded.Imaging;
using MiveRix.SmartDevice;
using MiveRix.SmartDevice.Classes;
using Xunit;

/// <summary>
/// Drives the image form the way Startup.Main starts it, with IMAGER_INPUT naming a picture
/// (left half white, right half black) and the program's own settings files, which each test
/// puts back as they were.
/// </summary>
public class ImageDemoTests : IDisposable
{
    private const string AppExm = "/Honeywell/ImageDemo.exe.config.exm";
    private const string RfExm = "/Honeywell/DemoRfSettings.exm";
    /// <summary>
    /// One scene path for all tests, rewritten by each constructor.
    /// </summary>
    private static readonly string Scene = Path.Combine(Path.GetTempPath(), "imagedemo-scene.png");
    private readonly byte[] m_AppBackup;
    private readonly byte[] m_RfBackup;
    private readonly ImageProcessing m_Form;
    /// <summary>
    /// Answers for the dialogs a `Click` opens, used in the order the dialogs appear. When the
    /// queue is empty the answer is Cancel.
    /// </summary>
    private readonly Queue<DialogResult> m_Answers = new Queue<DialogResult>();
    private readonly List<string> m_Dialogs = new List<string>();
    private readonly List<string> m_Texts = new List<string>();
    /// <summary>
    /// When each dialog was first seen, so it is answered only after 700 ms.
    /// </summary>
    private readonly Dictionary<Form, DateTime> m_Opened = new Dictionary<Form, DateTime>();
    private readonly System.Windows.Forms.Timer m_Answerer = new System.Windows.Forms.Timer();

    public ImageDemoTests()
    {
        using (Bitmap scene = new Bitmap(64, 48))
        using (Graphics g = Graphics.FromImage(scene))
        {
            g.Clear(Color.Black);
            // The left 32 of 64 columns are white and the rest black, which is what `AssertScene`
            // checks.
            g.FillRectangle(Brushes.White, 0, 0, 32, 48);
            scene.Save(Scene, ImageFormat.Png);
        }
        Environment.SetEnvironmentVariable("IMAGER_INPUT", Scene);
        // The resource file and title are set before the form is built, so menus and the title use
        // the locale texts.
        Startup.Locale.SetResourceFile("MiveRix.SmartDevice.ResourceFiles.Locale", typeof(Startup).Assembly);
        Startup.Common.m_ApplicationTitle = Startup.Locale.GetResourceFileString("ApplicationTitle");
        // Both settings files must already exist; `ReadAllBytes` throws otherwise.
        m_AppBackup = File.ReadAllBytes(AppExm);
        m_RfBackup = File.ReadAllBytes(RfExm);
        // The defaults shipped beside the exe replace the application settings, so every test
        // starts from the same values.
        File.Copy(Path.Combine(Startup.Common.ExeDirectory, "ImageDemo.exe.config.exm.default"), AppExm, true);
        Startup.gbl_Settings = new clsStickyAppSettings();
        // Stored on `Startup` as well, as `Startup.Common.DisplayForm` and the settings code work
        // through it.
        m_Form = Startup.frmImageProcessing = new ImageProcessing();
        m_Form.Show();
        m_Answerer.Interval = 100;
        m_Answerer.Tick += delegate
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                if (f.Modal && Opened(f))
                {
                    // A dialog that the test did not expect is closed too (and counted), so no
                    // test waits on it.
                    m_Dialogs.Add(f.Text);
                    // `msgbox_text` exists only on message boxes, so other dialogs record null.
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    m_Texts.Add(text == null ? null : (string)text.GetValue(f));
                    DialogResult answer = m_Answers.Count > 0 ? m_Answers.Dequeue() : DialogResult.Cancel;
                    // The search includes nested controls. Mnemonic `&` marks are removed before
                    // comparing with "Open" or "Save".
                    Button open = Buttons(f).FirstOrDefault(b => b.Text.Replace("&", "") == "Open" || b.Text.Replace("&", "") == "Save");
                    // OK on a file dialog presses its Open or Save button, so the file name in it
                    // is used. Any other answer is set as `DialogResult`, which closes the modal
                    // form.
                    if (answer == DialogResult.OK && open != null)
                        open.PerformClick();
                    else
                        f.DialogResult = answer;
                    // The file dialog's form comes back for the next showing: it waits anew.
                    m_Opened.Remove(f);
                }
        };
        m_Answerer.Start();
        // Lets the form finish its first layout and paint.
        Pump(200);
    }

    public void Dispose()
    {
        m_Answerer.Dispose();
        // If a test left another application form showing (as RF Setup does), the image form is
        // shown again before disposal.
        if (Startup.Common.ActiveForm != Common.ApplicationForm.ImageProcessing)
            Startup.Common.DisplayForm(Common.ApplicationForm.ImageProcessing);
        m_Form.Dispose();
        Pump(50);
        File.WriteAllBytes(AppExm, m_AppBackup);
        File.WriteAllBytes(RfExm, m_RfBackup);
    }

    /// <summary>True once the dialog has been up for a while (the file dialog's own threads
    /// must finish filling it before it closes).</summary>
    private bool Opened(Form dialog)
    {
        if (!m_Opened.ContainsKey(dialog))
            m_Opened[dialog] = DateTime.Now;
        // Returns false on first sight and true once 700 ms have passed since then.
        return DateTime.Now - m_Opened[dialog] > TimeSpan.FromMilliseconds(700);
    }

    private static IEnumerable<Button> Buttons(Control parent)
    {
        // Recursive, so buttons inside panels or other containers are found. Each control's own
        // button comes before its children's.
        foreach (Control c in parent.Controls)
        {
            if (c is Button)
                yield return (Button)c;
            foreach (Button b in Buttons(c))
                yield return b;
        }
    }

    private static void Pump(int ms)
    {
        DateTime end = DateTime.Now.AddMilliseconds(ms);
        // Waits the full time whatever happens; unlike the other test files there is no condition
        // to stop early.
        while (DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>Clicks the menu item reached by these texts, answering the dialogs it opens.</summary>
    private void Click(Form form, string[] path, params DialogResult[] answers)
    {
        // Answers are queued before the click, because the dialog may open during `PerformClick`.
        foreach (DialogResult answer in answers)
            m_Answers.Enqueue(answer);
        Menu menu = form.Menu;
        foreach (string text in path)
            menu = menu.MenuItems.Cast<MenuItem>().First(item => item.Text == text);
        ((MenuItem)menu).PerformClick();
        Pump(100);
    }

    private void Click(params string[] path)
    {
        Click(m_Form, path);
    }

    private ImagingUserControl Imager
    {
        get { return (ImagingUserControl)typeof(ImageProcessing).GetField("oImage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m_Form); }
    }

    private object Field(string name)
    {
        return typeof(ImageProcessing).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m_Form);
    }

    private void Key(Keys key)
    {
        // `OnKeyDown` is protected on `Control`, so it is invoked by reflection to deliver the key
        // straight to the form.
        typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(m_Form, new object[] { new KeyEventArgs(key) });
    }

    /// <summary>Whether the imager view shows white at this point.</summary>
    private bool WhiteAt(int x, int y)
    {
        using (Bitmap view = new Bitmap(Imager.Width, Imager.Height))
        {
            Imager.DrawToBitmap(view, new Rectangle(Point.Empty, view.Size));
            // Brightness above 0.9 counts as white; the scene is pure white or black.
            return view.GetPixel(x, y).GetBrightness() > 0.9f;
        }
    }

    /// <summary>The trigger (F12, as the SDK stand-in takes it from the message loop) pressed or released.</summary>
    private void Trigger(int message)
    {
        Type filter = typeof(ImagingUserControl).Assembly.GetType("MiveRix.Embedded.Hardware.TriggerKey");
        // 0x100 and 0x101 are the Win32 WM_KEYDOWN and WM_KEYUP codes. The message is given
        // straight to the trigger's private static message filter, as if the loop had filtered it.
        Message m = Message.Create(m_Form.Handle, message, (IntPtr)Keys.F12, IntPtr.Zero);
        ((IMessageFilter)filter.GetField("s_Filter", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).PreFilterMessage(ref m);
    }

    private void Capture()
    {
        Click("Image", "AutoCapture");
        // AutoCapture is switched on for 700 ms and off again; the last frame stays in the imager.
        Pump(700);
        Click("Image", "AutoCapture");
    }

    private static string Setting(string file, string section, string key)
    {
        // Reads `Section[@name]/Key[@id]` from the XML settings file; throws if either is missing.
        return System.Xml.Linq.XDocument.Load(file).Descendants("Section").First(s => (string)s.Attribute("name") == section)
            .Elements("Key").First(k => (string)k.Attribute("id") == key).Value;
    }

    /// <summary>Asserts the picture is the scene: white on the left, black on the right.</summary>
    private static void AssertScene(Bitmap picture)
    {
        Assert.Equal(new Size(64, 48), picture.Size);
        // Sample points sit well inside the white left half and the black right half.
        Assert.True(picture.GetPixel(8, 24).GetBrightness() > 0.9f);
        Assert.True(picture.GetPixel(56, 24).GetBrightness() < 0.1f);
    }

    /// <summary>Listens on the RF port of the settings and gives back what each connection sent.</summary>
    private static List<byte[]> Listen(Action act)
    {
        // The port is read from the RF settings, so sends from the form reach this listener.
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(Setting(RfExm, "ImageDemo", "TCPPort")));
        List<byte[]> received = new List<byte[]>();
        listener.Start();
        try
        {
            // Accepts connections until the listener is stopped, reading each until the sender
            // closes. Stop makes `AcceptTcpClient` throw a `SocketException`, which ends the
            // thread.
            Thread reader = new Thread(() =>
            {
                try
                {
                    while (true)
                        using (TcpClient client = listener.AcceptTcpClient())
                        using (MemoryStream data = new MemoryStream())
                        {
                            client.GetStream().CopyTo(data);
                            // Locked because the list is filled on this thread while the test
                            // thread will read it.
                            lock (received) received.Add(data.ToArray());
                        }
                }
                catch (SocketException) { }
            });
            reader.Start();
            act();
            // Gives the last connection time to be read before the listener stops.
            Pump(300);
        }
        finally
        {
            listener.Stop();
        }
        return received;
    }

    [Fact]
    public void StartsWithTheLocaleTextsAndTheSettingsBesideTheExe()
    {
        Assert.Equal("Image Processing", m_Form.Text);
        Assert.Equal(new[] { "File", "Image", "Setup", "Help" }, m_Form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
        MenuItem restore = m_Form.Menu.MenuItems[0].MenuItems.Cast<MenuItem>().First(m => m.Text == "Restore Defaults");
        Assert.True(restore.Enabled);
        // Read from the RF settings at start-up.
        Assert.Equal("127.0.0.1", m_Form.RF_IP_Address);
    }

    [Fact]
    public void CaptureShowsTheImagerPictureAndSendDeliversItAsJpeg()
    {
        Capture();
        // Send must open exactly one connection carrying a JPEG of the scene.
        List<byte[]> received = Listen(() => Click("File", "Send"));
        Assert.Single(received);
        using (Bitmap sent = new Bitmap(new MemoryStream(received[0])))
        {
            Assert.Equal(ImageFormat.Jpeg.Guid, sent.RawFormat.Guid);
            AssertScene(sent);
        }
    }

    [Fact]
    public void SendDeliversOnlyTheGivenLengthOfTheBufferAndReportsSuccess()
    {
        int sent = 0;
        // Only the first 4 of the 6 bytes are sent, and the return value 1 means the send
        // succeeded.
        List<byte[]> received = Listen(() => sent = new MiveRix.Embedded.Utility.SocketCommunication()
            .SendImgViaSocket(new byte[] { 1, 2, 3, 4, 5, 6 }, 4, "127.0.0.1", int.Parse(Setting(RfExm, "ImageDemo", "TCPPort"))));
        Assert.Equal(1, sent);
        Assert.Equal(new[] { new byte[] { 1, 2, 3, 4 } }, received);
    }

    [Fact]
    public void TriggerCapturesWhileHeldAndFreesTheMenus()
    {
        Trigger(0x100);
        // While the trigger is held the Image menu is disabled.
        Assert.False(m_Form.Menu.MenuItems[1].Enabled);
        Pump(700);
        Trigger(0x101);
        Assert.True(m_Form.Menu.MenuItems[1].Enabled);
        // Releasing the trigger ends the capture and re-enables the menu. The frame taken while
        // held stays in the imager.
        Assert.False(Imager.AutoCapture);
        using (Image shown = Imager.GetImage())
            AssertScene((Bitmap)shown);
    }

    [Fact]
    public void ZoomAndScrollKeysMoveTheView()
    {
        Capture();
        Click("Image", "Zoom");
        // The view is narrowed to 40 × 100, so the zoomed picture no longer fits and keys move it.
        // At the start (10, 40) is white and (10, 25) is not.
        Imager.Bounds = new Rectangle(0, 0, 40, 100);
        Assert.True(WhiteAt(10, 40) && !WhiteAt(10, 25));
        Key(Keys.D6);
        Assert.True(WhiteAt(20, 40) && WhiteAt(10, 25));
        Key(Keys.Right);
        Assert.False(WhiteAt(20, 40));
        Key(Keys.D4);
        // After 6, Right and 4 the view matches its starting position again.
        Assert.True(WhiteAt(10, 40) && !WhiteAt(10, 25));
    }

    [Theory]
    [InlineData("Image", "Properties", "Size: 64 x 48\r\nDepth: 256 (8 bit)")]
    [InlineData("Help", "Shortcut Keys", "SCAN : Captures an image")]
    public void InformationBoxesShowTheirText(string menu, string item, string text)
    {
        // OK closes the information box; its message text is the only one recorded.
        Click(m_Form, new[] { menu, item }, DialogResult.OK);
        Assert.Contains(text, m_Texts.Single());
    }

    [Fact]
    public void SetupItemsSwitchTheImagerAndTheSettings()
    {
        Click("Setup", "Aimer");
        Click("Setup", "Illumination");
        Click("Setup", "Sound");
        // Each Setup item toggles a setting. From the defaults, Aimer and Illumination end on and
        // Sound off, in the imager and in the sticky settings alike.
        Assert.True(Imager.Aimer && Startup.gbl_Settings.Aimer);
        Assert.True(Imager.Illumination && Startup.gbl_Settings.Illumination);
        Assert.False(Startup.gbl_Settings.Sound);
    }

    [Fact]
    public void SaveAsWritesThePictureAndAsksBeforeOverwriting()
    {
        string name = Path.Combine(Path.GetTempPath(), "imagedemo", "saved.png");
        Directory.CreateDirectory(Path.GetDirectoryName(name));
        // With filter index 3 the file is written as the given name plus ".PNG".
        File.Delete(name + ".PNG");
        FileDialog dialog = (FileDialog)Field("dialogFileSave");
        dialog.FileName = name;
        dialog.FilterIndex = 3;
        Capture();
        Click(m_Form, new[] { "File", "Save As..." }, DialogResult.OK);
        File.WriteAllText(name + ".PNG", "old");
        // When the file exists, the overwrite warning gets No. Save As is shown again and
        // cancelled, so the old file is kept.
        Click(m_Form, new[] { "File", "Save As..." }, DialogResult.OK, DialogResult.No, DialogResult.Cancel);
        Assert.Equal("old", File.ReadAllText(name + ".PNG"));
        // This time the warning gets Yes, and the picture replaces the old file.
        Click(m_Form, new[] { "File", "Save As..." }, DialogResult.OK, DialogResult.Yes);
        Assert.Equal(new[] { "Save As", "Save As", "Save File Warning", "Save As", "Save As", "Save File Warning" }, m_Dialogs);
        using (Bitmap saved = new Bitmap(new MemoryStream(File.ReadAllBytes(name + ".PNG"))))
        {
            Assert.Equal(ImageFormat.Png.Guid, saved.RawFormat.Guid);
            AssertScene(saved);
        }
    }

    [Fact]
    public void AutoSendSendsWhenCaptureStopsAndOnceMoreFromItsTimer()
    {
        Click("File", "AutoSend");
        List<byte[]> received = Listen(() => { Capture(); Pump(1200); });
        // One send when capture stops and one more from the AutoSend timer.
        Assert.Equal(2, received.Count);
    }

    [Fact]
    public void FailedAutoSendAnsweredYesTurnsAutoSendOff()
    {
        // Port 0 gets a free port, and the listener is stopped at once, so nothing listens there
        // and the send fails.
        TcpListener unused = new TcpListener(IPAddress.Loopback, 0);
        unused.Start();
        m_Form.RF_TCP_Port = ((IPEndPoint)unused.LocalEndpoint).Port.ToString();
        unused.Stop();
        Click("File", "AutoSend");
        // Yes answers the failure prompt that appears while capturing; it must turn AutoSend off.
        Click(m_Form, new[] { "Image", "AutoCapture" }, DialogResult.Yes);
        Pump(2000);
        Click("Image", "AutoCapture");
        Assert.False(Startup.gbl_Settings.AutoSend);
        // Only that one prompt may appear.
        Assert.Equal(new[] { "Image Processing" }, m_Dialogs);
    }

    [Fact]
    public void SaveWritesTheImageAsBmp()
    {
        Capture();
        // Two seconds of slack absorbs file timestamp rounding. The newest matching file in /My
        // Documents is taken as the one just written.
        DateTime before = DateTime.Now.AddSeconds(-2);
        Click("File", "Save");
        FileInfo saved = new DirectoryInfo("/My Documents").GetFiles("ImageDemo.bmp*").OrderBy(f => f.LastWriteTime).Last();
        Assert.True(saved.LastWriteTime >= before);
        using (Bitmap picture = new Bitmap(new MemoryStream(File.ReadAllBytes(saved.FullName))))
        {
            Assert.Equal(ImageFormat.Bmp.Guid, picture.RawFormat.Guid);
            AssertScene(picture);
        }
    }

    [Theory]
    [InlineData(DialogResult.OK, true)]
    [InlineData(DialogResult.Cancel, false)]
    public void OpenLoadsThePictureOnlyOnOk(DialogResult answer, bool loaded)
    {
        string other = Path.Combine(Path.GetTempPath(), "imagedemo", "open.png");
        Directory.CreateDirectory(Path.GetDirectoryName(other));
        using (Bitmap picture = new Bitmap(20, 10))
            picture.Save(other, ImageFormat.Png);
        ((FileDialog)Field("dialogFileOpen")).FileName = other;
        Capture();
        // OK loads the 20 × 10 picture; Cancel keeps the 64 × 48 capture.
        Click(m_Form, new[] { "File", "Open" }, answer);
        using (Image shown = Imager.GetImage())
            Assert.Equal(loaded ? new Size(20, 10) : new Size(64, 48), shown.Size);
    }

    [Theory]
    [InlineData(DialogResult.Yes, "Signature (BW)", "true")]
    [InlineData(DialogResult.No, "Normal", "false")]
    public void ExitOffersToSaveTheChangedSettings(DialogResult save, string profile, string aimer)
    {
        Click("Image", "Profile", "Signature (BW)");
        Click("Setup", "Aimer");
        // The first Yes confirms exiting; the second answer decides whether the changed profile
        // and aimer are saved.
        Click(m_Form, new[] { "File", "Exit" }, DialogResult.Yes, save);
        Assert.Equal(new[] { "Image Processing", "Image Processing" }, m_Dialogs);
        Assert.Equal(profile, Setting(AppExm, "Property", "Profile"));
        Assert.Equal(aimer, Setting(AppExm, "Property", "Aimer"));
    }

    [Fact]
    public void RestoreDefaultsPutsTheDefaultFileBack()
    {
        Click("Setup", "Sound");
        // The file now disagrees with the default, so a restore is visible in both the file and
        // the settings object.
        Startup.Common.WriteSetting(Common.ExmFileTypes.Application, "ConfigDoc/Section[@name='General']/Key[@id='Sound']", "false");
        Click(m_Form, new[] { "File", "Restore Defaults" }, DialogResult.Yes);
        Assert.Equal("true", Setting(AppExm, "General", "Sound"));
        Assert.True(Startup.gbl_Settings.Sound);
    }

    [Theory]
    [InlineData("127.0.0.1", "9107", true)]
    [InlineData("256.0.0.1", "9107", false)]
    [InlineData("127.0.0.1", "910", true)]
    [InlineData("127.0.0.1", "50000", true)]
    [InlineData("127.0.0.1", "0000", false)]
    [InlineData("127.0.0.1", "65536", false)]
    public void RfSetupSavesOnlyAnAddressAndPortThatPassTheChecks(string ip, string port, bool saved)
    {
        Click("Setup", "RF Setup...");
        // The RF Setup form is kept by `Startup.Common`; its address and port boxes are filled
        // directly.
        RFSetup rf = Startup.Common.frmRFSetup;
        rf.Controls["txtIPAddress"].Text = ip;
        rf.Controls["txtTCPPort"].Text = port;
        // Closing asks Yes to save and then shows an OK box. When the address or port fails its
        // check, one more box appears, hence two dialogs instead of one.
        Click(rf, new[] { "Close RF Setup" }, DialogResult.Yes, DialogResult.OK);
        Pump(1200);
        Assert.Equal(saved, Setting(RfExm, "ImageDemo", "TCPPort") == port);
        Assert.Equal(saved, m_Form.RF_TCP_Port == port);
        // Valid here: ports 910 and 50000. Refused: 0000, 65536 and the address 256.0.0.1.
        Assert.Equal(saved ? 1 : 2, m_Dialogs.Count);
    }

    [Fact]
    public void AboutShowsTheProgramsNameAndVersion()
    {
        Click(m_Form, new[] { "Help", "About" }, DialogResult.OK);
        Assert.Equal(new[] { "ImageDemo" }, m_Dialogs);
    }

    [Theory]
    [InlineData("Normal", "Normal")]
    [InlineData("Signature (GS)", "Signature (GS)")]
    [InlineData("normal", null)]
    [InlineData(null, null)]
    public void StickySettingsKeepOnlyTheSixProfiles(string profile, string kept)
    {
        clsStickyAppSettings settings = new clsStickyAppSettings();
        // The setter keeps only names that match a known profile exactly: "normal" in lower case
        // comes back as null, and so does null.
        settings.Profile = profile;
        Assert.Equal(kept, settings.Profile);
    }
}
