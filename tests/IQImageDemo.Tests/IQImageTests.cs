/*
 * Tests for the IQ image demo. Scans come from a text file named in `SCANNER_INPUT`: `Feed`
 * appends one tab-separated line of symbology, data and picture path, and `Trigger` presses the
 * key that starts a read. `Pump` then runs the message loop until the form puts a picture on the
 * tab. Dialogs opened by menu handlers are answered by `WhenOpen`, which posts a retrying check to
 * the Windows Forms synchronization context so it runs inside the dialog's modal loop. `Get`,
 * `Set` and `Call` reach the form's non-public fields and handlers by name. The shared static
 * `clsGlobals.DataDirty` flag is reset by the constructor and by tests that set it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MiveRix.Embedded.Decoding;
using MiveRix.SmartDevice;
using MiveRix.SmartDevice.Classes;
using Xunit;

/// <summary>
/// The jobs of the IQ Image Demo, driven through its main form as the trigger and the menus drive it.
/// Each test starts from the shipped settings and puts back the user's settings file afterwards.
/// </summary>
public class IQImageTests : IDisposable
{
    /// <summary>
    /// Deleted before each form is built, so the form writes its default settings there (the first
    /// test checks the file exists again).
    /// </summary>
    private const string ExmFile = "/Honeywell/IQImageDemo.exe.config.exm";
    /// <summary>
    /// One directory and one input file for the whole run. Scenes are rewritten under their own
    /// names per test.
    /// </summary>
    private static readonly string Dir = Path.Combine(Path.GetTempPath(), "iqimage-tests");
    private static readonly string Input = Path.Combine(Dir, "scanner-input.txt");
    private readonly string m_SavedExm;
    private readonly IQImage m_Form;

    static IQImageTests()
    {
        Directory.CreateDirectory(Dir);
        // Emptied only once per run, so lines from every test accumulate. The scanner takes them
        // in order, one per read.
        File.WriteAllText(Input, "");       // the scanner reads from the first line on, once a run
    }

    public IQImageTests()
    {
        // Set before the form is built, so its scanner reads this file.
        Environment.SetEnvironmentVariable("SCANNER_INPUT", Input);
        // `WhenOpen` posts through `SynchronizationContext.Current`. This context delivers those
        // posts through this thread's message loop, the one pumped by `DoEvents` and by modal
        // dialogs.
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        // The user's file content is kept, or null if there was none, so `Dispose` writes it back
        // only if it existed.
        m_SavedExm = File.Exists(ExmFile) ? File.ReadAllText(ExmFile) : null;
        File.Delete(ExmFile);
        clsGlobals.DataDirty = false;
        m_Form = new IQImage();
        m_Form.Show();
    }

    public void Dispose()
    {
        m_Form.Dispose();
        File.Delete(ExmFile);
        if (m_SavedExm != null)
            File.WriteAllText(ExmFile, m_SavedExm);
    }

    // A 400x300 scene: white, a black bar across the centre, a mid-gray block 40 px below it.
    private static string Scene(string name)
    {
        // The bar spans x 150–250, y 140–160, and the gray block (RGB 100) spans y 180–200. Later
        // asserts read the gray as 100 or as 0 to tell grayscale from binary output.
        string path = Path.Combine(Dir, name + ".png");
        using (Bitmap scene = new Bitmap(400, 300))
        using (Graphics g = Graphics.FromImage(scene))
        {
            g.Clear(Color.White);
            g.FillRectangle(Brushes.Black, 150, 140, 100, 20);
            g.FillRectangle(new SolidBrush(Color.FromArgb(100, 100, 100)), 150, 180, 100, 20);
            scene.Save(path, ImageFormat.Png);
        }
        return path;
    }

    private static void Feed(string symbology, string data, string picture)
    {
        // Appends instead of overwriting, because earlier lines are already consumed or still
        // queued for the scanner.
        File.AppendAllText(Input, symbology + "\t" + data + "\t" + picture + "\n");
    }

    private static void Pump(Func<bool> done)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // Asserts on timeout instead of returning false, so a capture that never lands fails the
        // test here.
        while (!done() && watch.ElapsedMilliseconds < 5000)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
        Assert.True(done(), "timed out");
    }

    private object Get(string field) { return Get(m_Form, field); }

    private static object Get(object o, string field)
    {
        return o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
    }

    private void Set(string field, object value)
    {
        // Writes a private field of the form, used to redirect the send port or reset a descriptor
        // before a call.
        typeof(IQImage).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m_Form, value);
    }

    private object Call(string method, params object[] args)
    {
        // Public is included with NonPublic so handlers of either visibility are found.
        return typeof(IQImage).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(m_Form, args);
    }

    private void Tab(int index) { ((TabControl)Get("IqTabControl")).SelectedIndex = index; }

    private string Text(string control) { return ((Control)Get(control)).Text; }

    private Image Picture(string pictureBox) { return ((PictureBox)Get(pictureBox)).Image; }

    private void Trigger()
    {
        // Sends key code 0xC1 to the form's KeyDown handler, which starts a read in these tests.
        Call("IQImage_KeyDown", m_Form, new KeyEventArgs((Keys)0xC1));
    }

    /// <summary>Runs the action once a dialog of type T (other than the main form) shows, from inside its modal loop.</summary>
    private void WhenOpen<T>(Action<T> action, Stopwatch watch = null) where T : Form
    {
        // Created once and passed to each retry, so the 10 s limit covers all attempts, not each
        // one.
        watch = watch ?? Stopwatch.StartNew();
        // The delegate runs the next time a message loop dispatches posts. That includes the
        // nested loop of the modal dialog opened by the `Menu` call that follows, so `WhenOpen`
        // must be called before the menu. With no visible dialog yet it posts itself again.
        SynchronizationContext.Current.Post(delegate
        {
            T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f != m_Form && f.Visible);
            if (dialog != null)
                action(dialog);
            else if (watch.ElapsedMilliseconds < 10000)         // one that never shows must not keep the pump busy
                WhenOpen(action, watch);
        }, null);
    }

    /// <summary>
    /// The sender is the form itself; the handlers here do not depend on it.
    /// </summary>
    private void Menu(string item) { Call(item + "_Click", m_Form, EventArgs.Empty); }

    private DecodeAssembly.IqImageDescriptors Noformat
    {
        // The descriptor of the unformatted tab (tab 3), as the `descriptors` table in
        // `ImageTypeSetsTheFormatOfTheSelectedTab` shows.
        get { return (DecodeAssembly.IqImageDescriptors)Get("m_intelImgDesc"); }
    }

    [Fact]
    public void StartUpSeedsTheSettingsFileAndReadsTheNoformatRegion()
    {
        Assert.True(File.Exists(ExmFile));
        Assert.Equal(200, Noformat.Width);
        Assert.Equal(100, Noformat.Height);
        Assert.Equal(9103, Get("imagePort"));
        Assert.Equal("127.0.0.1", Get("hostAddress"));
    }

    [Fact]
    public void DeliveryCaptureSplitsTrackingAndAddressAndShowsTheBinaryRegion()
    {
        // The data holds backslash-r backslash-n as literal characters, but the address box must
        // show a real CRLF. The first line becomes the tracking number and the rest the address.
        Feed("PDF417", @"1Z999\r\n12 Main St\r\nSpringfield", Scene("delivery"));
        Trigger();
        Pump(() => Picture("pictureBoxDelivery") != null);

        Assert.Equal("1Z999", Text("textBoxTracking"));
        Assert.Equal("12 Main St\r\nSpringfield", Text("textBoxDeliveryAddress"));
        Bitmap image = (Bitmap)Picture("pictureBoxDelivery");
        Assert.Equal(new Size(248, 116), image.Size);          // 124 x 58 at resolution 2
        Assert.Equal(0, image.GetPixel(124, 50).R);             // the gray block made black
        Assert.True(((MenuItem)Get("menuItemSaveImage")).Enabled);

        // Clear empties the picture and disables Save Image again.
        Menu("menuItemClear");
        Assert.Null(Picture("pictureBoxDelivery"));
        Assert.False(((MenuItem)Get("menuItemSaveImage")).Enabled);
    }

    [Fact]
    public void PostalCaptureGroupsTheDigitsByFour()
    {
        // Tab 1 is Postal.
        Tab(1);
        Feed("Code39", "123456789", Scene("postal"));
        Trigger();
        Pump(() => Picture("PostalPictureBox") != null);

        Assert.Equal("1234 5678 9", Text("PostalBarCodeBox"));
        // The postal region comes out 180 × 90, unlike the 200 × 100 unformatted default.
        Assert.Equal(new Size(180, 90), Picture("PostalPictureBox").Size);
    }

    [Fact]
    public void EmbedCaptureReadsTheParametersThenCapturesWithThem()
    {
        Tab(2);
        // Parameters sit between the two `@` marks; the text outside them ("AB" and "CD") is the
        // barcode. `B1` selects binary, shown as "Bin".
        Feed("Code128", "AB@A1,W100,H50,X-10,Y20,B1@CD", Scene("embed"));
        Trigger();
        Pump(() => Picture("pictureBoxEmbedded") != null);

        Assert.Equal("ABCD", Text("textBoxEmbeddedBarCode"));
        Assert.Equal(new[] { "A: 1", "W: 100", "H: 50", "X: -10", "Y: 20", "B: Bin" },
            new[] { "labelAspectRatio", "labelWidth", "labelHeight", "labelOffsetX", "labelOffsetY", "labelBitsPerPixel" }.Select(Text));
        // The picture is twice the W100 and H50 the code gave.
        Assert.Equal(new Size(200, 100), Picture("pictureBoxEmbedded").Size);
    }

    [Fact]
    public void UnformattedTabDialogSetsTheNoformatRegionOnOkAndKeepsItOnCancel()
    {
        // Tab 3 is the only tab where the Capture menu is enabled. Its handler opens the settings
        // dialog modally, so the answer is posted first.
        Tab(3);
        WhenOpen<frmIQsettings>(dialog =>
        {
            ((TextBox)Get(dialog, "textBoxWidth")).Text = "60";
            ((RadioButton)Get(dialog, "radioButtonGrayscale")).Checked = true;
            ((Button)Get(dialog, "buttonOK")).PerformClick();
        });
        Menu("menuItemCapture");
        Assert.Equal(60, Noformat.Width);
        Assert.Equal(DecodeAssembly.IqImageFormats.Grayscale, Noformat.Format);
        Assert.True(((MenuItem)Get("menuItemGrayScale")).Checked);

        string shown = null;
        // The dialog must show the width accepted before, and Cancel must leave the region as it
        // was.
        WhenOpen<frmIQsettings>(dialog =>
        {
            shown = ((TextBox)Get(dialog, "textBoxWidth")).Text;
            ((TextBox)Get(dialog, "textBoxWidth")).Text = "999";
            ((Button)Get(dialog, "buttonCancel")).PerformClick();
        });
        Menu("menuItemCapture");
        Assert.Equal("60", shown);
        Assert.Equal(60, Noformat.Width);

        // A read on the unformatted tab uses the 60-wide grayscale region just set.
        Feed("Code128", "FREE TEXT", Scene("noformat"));
        Trigger();
        Pump(() => Picture("IqPictureBox") != null);
        Bitmap image = (Bitmap)Picture("IqPictureBox");
        Assert.Equal(new Size(60, 100), image.Size);
        Assert.Equal(100, image.GetPixel(30, 90).R);           // the gray block kept gray
        Assert.Equal("FREE TEXT", Text("IqBarCodeBox"));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(3)]
    public void ImageTypeSetsTheFormatOfTheSelectedTab(int tab)
    {
        Tab(tab);
        Menu("menuItemGrayScale");
        // Tab 2 (Embed) has no entry because Image Type is disabled there; each other tab has its
        // own descriptor.
        string[] descriptors = { "m_deliveryImgDesc", "m_usPostalImgDesc", null, "m_intelImgDesc" };
        Assert.Equal(DecodeAssembly.IqImageFormats.Grayscale, ((DecodeAssembly.IqImageDescriptors)Get(descriptors[tab])).Format);
        // Changing the format counts as a settings change.
        Assert.True((bool)Call("HasDataChanged"));
    }

    [Fact]
    public void EmbedRetriesAnImagelessReadWithinTheDeadlineOfTheTriggerPress()
    {
        Tab(2);
        // The first line names a picture that does not exist, so that read has no image. The
        // second line is picked up on the retry.
        Feed("Code128", "NO@W40,H20@PICTURE", Path.Combine(Dir, "missing.png"));
        Feed("Code128", "OK@W40,H20@", Scene("retry"));
        Trigger();
        // The deadline is fixed at the trigger press; the retry must not push it back.
        uint deadline = (uint)Get("uStopTime");
        Pump(() => Picture("pictureBoxEmbedded") != null);

        Assert.Equal("OK", Text("textBoxEmbeddedBarCode"));
        Assert.Equal(deadline, Get("uStopTime"));
    }

    [Theory]
    [InlineData("", "")]
    [InlineData("1234", "1234")]
    [InlineData("12345678", "1234 5678")]
    public void PostalParsingGroupsByFour(string code, string shown)
    {
        // Postal text is split into groups of four digits, with a space between groups and none
        // after a final full group.
        Call("ParsePostalBarCode", code);
        Assert.Equal(shown, Text("PostalBarCodeBox"));
    }

    [Fact]
    public void ParsingTakesOneCharacterCodesAndReadsEightDigitsOfAValue()
    {
        // A one-character code is shown as is.
        Call("ParsePostalBarCode", "7");
        Assert.Equal("7", Text("PostalBarCodeBox"));

        string said = null;
        // The message box's text lives in its private `msgbox_text` field. A code with no `@`
        // section is refused.
        WhenOpen<Form>(box => { said = (string)Get(box, "msgbox_text"); box.Close(); });
        Assert.False((bool)Call("ParseEmbeddedBarCode", "Q"));
        Assert.Equal("No IQ Parameters", said);

        // W takes up to eight digits, so "00000100" reads as 100.
        Assert.True((bool)Call("ParseEmbeddedBarCode", "AB@W00000100,H50@CD"));
        Assert.Equal(new[] { "ABCD", "W: 100", "H: 50" }, new[] { (string)Get("m_strEmbeddedBarCode"), Text("labelWidth"), Text("labelHeight") });

        WhenOpen<Form>(box => { said = (string)Get(box, "msgbox_text"); box.Close(); });
        // With nine digits, W takes the first eight ("00000010" = 10) and the leftover digit is
        // reported as unknown. The call returns false, yet W and H are already applied.
        Assert.False((bool)Call("ParseEmbeddedBarCode", "AB@W000000100,H60@CD"));     // the ninth digit is no parameter
        Assert.Equal(new[] { "Unknown Parameters", "W: 10", "H: 60" }, new[] { said, Text("labelWidth"), Text("labelHeight") });
    }

    [Theory]
    [InlineData("@W8,H-4@XY", "XY", 8, -4, 0, 2, DecodeAssembly.IqImageFormats.Grayscale)]
    [InlineData("P@R3,B1,X-120@Q", "PQ", 0, 0, -120, 3, DecodeAssembly.IqImageFormats.Binary)]
    public void EmbedParsingAppliesEachParameter(string code, string text, int width, int height, int x, int resolution, DecodeAssembly.IqImageFormats format)
    {
        // Starting from an all-zero grayscale descriptor, any field a case does not set stays 0.
        // Without an R the resolution still comes out 2, and without a B the format stays
        // grayscale.
        Set("m_embeddedImgDesc", new DecodeAssembly.IqImageDescriptors(0, 0, 0, 0, 0, 0, DecodeAssembly.IqImageFormats.Grayscale));
        Assert.True((bool)Call("ParseEmbeddedBarCode", code));
        var d = (DecodeAssembly.IqImageDescriptors)Get("m_embeddedImgDesc");
        Assert.Equal(new object[] { text, width, height, x, resolution, format },
            new object[] { Get("m_strEmbeddedBarCode"), d.Width, d.Height, d.OffsetX, d.Resolution, d.Format });
    }

    [Fact]
    public void HasDataChangedSeesTogglesAndTheSymbologyDirtyFlag()
    {
        Assert.False((bool)Call("HasDataChanged"));
        // Toggling Sounds twice returns to the saved state, and the check then reports no change.
        Menu("menuItemSounds");
        Assert.True((bool)Call("HasDataChanged"));
        Menu("menuItemSounds");
        Assert.False((bool)Call("HasDataChanged"));
        clsGlobals.DataDirty = true;
        Assert.True((bool)Call("HasDataChanged"));
        clsGlobals.DataDirty = false;
    }

    [Fact]
    public void SymbologyUntickStopsDecodingAndExitWithYesSavesItAndAutoSend()
    {
        WhenOpen<SymEnables>(dialog =>
        {
            ((CheckBox)Get(dialog, "checkBoxPDF")).CheckState = CheckState.Unchecked;   // as a tap does (Mono raises CheckStateChanged only so)
            dialog.Close();
        });
        Menu("menuItemSymbologies");
        Assert.True(clsGlobals.DataDirty);

        ((DecodeAssembly)Get("m_decodeAssembly")).ScanTimeout = 200;
        Feed("PDF417", "NOT READ", Scene("disabled"));
        WhenOpen<Form>(box => box.Close());                     // the failure message
        Trigger();
        // With PDF417 off the read fails: the tracking box shows "s_NO_DECODE" and no picture is
        // set.
        Pump(() => Text("textBoxTracking") == "s_NO_DECODE");
        Assert.Null(Picture("pictureBoxDelivery"));

        Menu("menuItemAutoSend");
        // Exit asks whether to save the changed settings; Yes writes PDFEnabled and AutoSend to
        // the settings file.
        WhenOpen<Form>(box => box.DialogResult = DialogResult.Yes);   // "Save Setting Changes?"
        Menu("menuItemExit");
        clsGlobals.DataDirty = false;
        string exm = File.ReadAllText(ExmFile);
        Assert.Contains("<Key id=\"PDFEnabled\">false</Key>", exm);
        // A new form reads the saved file back, so AutoSend starts ticked.
        using (IQImage again = new IQImage())
            Assert.True(((MenuItem)Get(again, "menuItemAutoSend")).Checked);
    }

    [Fact]
    public void PortConfigHandsTheSettingsInTakesThemBackOnOkAndDisposesTheDialog()
    {
        int shown = 0;
        RFSetup setup = null;
        WhenOpen<RFSetup>(dialog =>
        {
            setup = dialog;
            // The dialog is handed the current port (9103 by default). On OK its new port is taken
            // back into `imagePort`.
            shown = dialog.TCPPort;
            dialog.TCPPort = 9200;
            dialog.DialogResult = DialogResult.OK;
        });
        Menu("menuItemRFSettings");
        Assert.Equal(9103, shown);
        Assert.Equal(9200, Get("imagePort"));
        Assert.True(setup.IsDisposed);      // left to the finalizer, its Dispose ends the process on Mono
    }

    [Fact]
    public void AutoSendAndSendCurrentEachDeliverOneJpegWithTheTextAboveTheImage()
    {
        // Port 0 lets the system pick a free port, which then replaces the form's send port.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Set("imagePort", ((IPEndPoint)listener.LocalEndpoint).Port);
        Set("bHideWarnings", true);
        // With AutoSend on, the capture below sends once by itself; Send Current sends a second
        // time.
        Menu("menuItemAutoSend");
        Tab(1);
        Feed("Code39", "42", Scene("send"));
        Trigger();
        Pump(() => Picture("PostalPictureBox") != null);

        Menu("menuItemSendImage");
        for (int i = 0; i < 2; i++)                             // the automatic send, then Send Current
        {
            var accept = listener.AcceptTcpClientAsync();
            Assert.True(accept.Wait(5000), "nothing sent");
            using (TcpClient client = accept.Result)
            using (MemoryStream received = new MemoryStream())
            {
                // `CopyTo` reads until the sender closes the connection, so each accepted client
                // holds one whole JPEG.
                client.GetStream().CopyTo(received);
                received.Position = 0;
                using (Image jpeg = Image.FromStream(received))
                {
                    Assert.Equal(ImageFormat.Jpeg.Guid, jpeg.RawFormat.Guid);
                    // One line of barcode text adds a 24 px band above the 180 × 90 picture.
                    Assert.Equal(new Size(180, 90 + 24), jpeg.Size);     // one line of text: a 24 px band
                }
            }
        }
        listener.Stop();
        // The temporary JPEG written for sending is gone afterwards.
        Assert.False(File.Exists("/IqImgTmp.jpg"));
    }

    // Runs the menu item; its save dialog gets the name typed in (no extension) and Save, any other box is closed.
    private void SaveAs(string item, string name)
    {
        // `Menu` blocks inside the modal dialog, and this timer keeps firing from that dialog's
        // loop until the `using` disposes it.
        using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
        {
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f != m_Form && f.Visible);
                // A form with an editable combo box is taken as the save dialog: the name is typed
                // there and Save is pressed. Any other form gets OK.
                ComboBox box = dialog?.Controls.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                if (box != null)
                    box.Text = name;
                dialog?.Controls.OfType<Button>().FirstOrDefault(b => b.Text == (box != null ? "Save" : "OK"))?.PerformClick();
            };
            timer.Start();
            Menu(item);
        }
    }

    [Fact]
    public void SaveBarCodeWritesTheTabsTextAsTxt()
    {
        Tab(1);
        Feed("Code39", "123456789", Scene("savetext"));
        Trigger();
        Pump(() => Picture("PostalPictureBox") != null);
        string file = Path.Combine(Dir, "saved");
        File.Delete(file + ".txt");
        // The name has no extension; the saved file gets ".txt" added.
        SaveAs("menuItemSaveBarCode", file);
        // The file holds the grouped text exactly as the postal box shows it.
        Assert.Equal("1234 5678 9", File.ReadAllText(file + ".txt"));
    }

    [Fact]
    public void SaveImageWritesTheTabsPictureAsJpeg()
    {
        Feed("PDF417", "1Z999", Scene("saveimage"));
        Trigger();
        Pump(() => Picture("pictureBoxDelivery") != null);
        string file = Path.Combine(Dir, "saved");
        File.Delete(file + ".jpg");
        SaveAs("menuItemSaveImage", file);
        using (Image saved = Image.FromFile(file + ".jpg"))
        {
            Assert.Equal(ImageFormat.Jpeg.Guid, saved.RawFormat.Guid);
            // The JPEG keeps the size of the picture on the tab.
            Assert.Equal(Picture("pictureBoxDelivery").Size, saved.Size);
        }
    }

    [Fact]
    public void AboutShowsTheProgramVersionAndCopyright()
    {
        string[] shown = new string[3];
        WhenOpen<MiveRix.Embedded.Utility.AboutBox>(about =>
        {
            shown = new[] { about.Text, about.AssemblyVersion, about.AssemblyCopyrightAttribute };
            about.Close();
        });
        Menu("menuItemAbout");
        Assert.Equal(new[] { "IQImageDemo", "2.1.11.0", "Copyright \u00a9 2009" }, shown);
    }

    [Fact]
    public void TabChangeEnablesTheUnformattedTabOnlyOnNoformatAndImageTypeNotOnEmbed()
    {
        // Capture is enabled only on the unformatted tab. On the Embed tab Image Type is disabled
        // as well.
        Assert.False(((MenuItem)Get("menuItemCapture")).Enabled);     // at start, on Delivery
        Tab(3);
        Assert.True(((MenuItem)Get("menuItemCapture")).Enabled);
        Tab(2);
        Assert.False(((MenuItem)Get("menuItemCapture")).Enabled);
        Assert.False(((MenuItem)Get("menuItemImageType")).Enabled);
    }
}
