/*
 * Runs a device imaging demo in which each of four tabs captures an image region tied to a decoded
 * barcode and shows the decoded text beside it. A key press sets the capture flags and a deadline
 * and calls CaptureIqImage, which picks the region descriptor for the selected tab. Results come
 * back through the decoder callbacks: IqImageEvent for images on every tab, and IqBarCodeEvent for
 * the Embed tab, which parses '@' parameters and then starts a second, SRAM capture. A successful
 * result fills the tab's controls, can be sent to a host as a JPEG with the text drawn above the
 * image, and enables the save and send menus. Settings are read from two .exm files at startup
 * into pairs of starting and current fields, and HasDataChanged compares those pairs so the
 * closing handler can offer to write them back. The selected tab index is cast to the TabPages
 * enum throughout, so the tab order and the enum must stay in step.
 */
namespace MiveRix.SmartDevice
{
    using MiveRix.Embedded.Decoding;
    using MiveRix.Embedded.Hardware;
    using MiveRix.Embedded.Utility;
    using MiveRix.SmartDevice.Classes;
    using MiveRix.SmartDevice.Component;
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using IqImageDescriptors = MiveRix.Embedded.Decoding.DecodeAssembly.IqImageDescriptors;
    using IqImageFormats = MiveRix.Embedded.Decoding.DecodeAssembly.IqImageFormats;
    using IqImageTypes = MiveRix.Embedded.Decoding.DecodeAssembly.IqImageTypes;
    using ResultCodes = MiveRix.Embedded.Decoding.DecodeAssembly.ResultCodes;
    using IqImageEventArgs = MiveRix.Embedded.Decoding.DecodeAssembly.IqImageEventArgs;

    /// <summary>
    /// Main form: one tab per capture mode, trigger-key handling, decode callbacks, save and send,
    /// and loading and saving settings to the .exm files.
    /// </summary>
    public class IQImage : Form
    {
        /// <summary>
        /// Capture region for the Noformat tab. It is loaded from the IQSettings section, replaced
        /// by whatever the settings form returns in menuItemCapture_Click, and written back by
        /// WriteExmFiles.
        /// </summary>
        private IqImageDescriptors m_intelImgDesc = new IqImageDescriptors();
        /// <summary>
        /// Baseline holding the Noformat values as loaded. ReadIQImageSettings fills it field by
        /// field, and HasDataChanged only compares against it; it is never passed to the decoder.
        /// </summary>
        private IqImageDescriptors m_StartingIntelImgDesc = new IqImageDescriptors();
        /// <summary>
        /// Fixed capture region for the Delivery tab; only its Format changes at run time, from the
        /// menu or the saved settings.
        /// </summary>
        private IqImageDescriptors m_deliveryImgDesc = new IqImageDescriptors(1, 2, 44, 124, 58, 2, IqImageFormats.Binary);
        /// <summary>
        /// Fixed capture region for the Postal tab; negative offsets place the image region
        /// relative to the barcode rather than inside it.
        /// </summary>
        private IqImageDescriptors m_usPostalImgDesc = new IqImageDescriptors(23, -8, -58, 180, 90, 1, IqImageFormats.Binary);
        /// <summary>
        /// Filled in from the '@'-delimited parameters of each embedded barcode before the second
        /// capture stage.
        /// </summary>
        private IqImageDescriptors m_embeddedImgDesc = new IqImageDescriptors();
        /// <summary>
        /// Decoder shared by every capture path. It raises IqImageEvent and DecodeEvent, and its
        /// Device and Sound members drive the two LEDs and the success and failure sounds used
        /// throughout this class.
        /// </summary>
        private DecodeAssembly m_decodeAssembly = new DecodeAssembly();
        /// <summary>
        /// One remembered text file name per tab, indexed by tab position; the length must match
        /// the tab count, because the constructor fills it from TabPages.
        /// </summary>
        private string[] m_strTextFilename = new string[4];
        /// <summary>
        /// One remembered image file name per tab, indexed the same way as m_strTextFilename.
        /// </summary>
        private string[] m_strImgFilename = new string[4];
        /// <summary>
        /// Last image format chosen in the save dialog. It starts as JPEG and preselects the
        /// matching filter the next time the dialog opens.
        /// </summary>
        private ImageFormat m_imgFmt = ImageFormat.Jpeg;
        /// <summary>
        /// Delivery and Postal formats as loaded by ReadExmFiles; HasDataChanged compares them with
        /// the current descriptor formats to decide whether to offer a save.
        /// </summary>
        private IqImageFormats m_StartingDeliveryFormat;
        private IqImageFormats m_StartingPostalFormat;
        /// <summary>
        /// Created once in the constructor and reused each time the Capture menu opens it, so
        /// whatever state the form keeps carries over between openings.
        /// </summary>
        private frmIQsettings m_frmIQSettings;
        /// <summary>
        /// True from trigger press until a result, failure or key release; while set, a second
        /// trigger press and tab-change menu updates are ignored.
        /// </summary>
        private bool bCapturing;
        /// <summary>
        /// Set on the trigger press and cleared on key release, after a failed automatic send, or
        /// when an embedded barcode is rejected. While it is set, KeyDown will not start another
        /// capture, even after bCapturing has been cleared.
        /// </summary>
        private bool bKeyDown;
        /// <summary>
        /// Re-entrancy guard, so a key event raised while KeyDown is still running is dropped.
        /// </summary>
        private bool bInTriggerDown;
        /// <summary>
        /// Last text shown on the Noformat tab, including error text. It is kept apart from the
        /// text box so IqTabControl_SelectedIndexChanged can restore it.
        /// </summary>
        private string m_strBarCode;
        /// <summary>
        /// Tick count after which the Embed tab stops retrying on a no-decode result.
        /// </summary>
        private uint uStopTime;
        /// <summary>
        /// Embedded barcode text with the '@' parameters removed. ParseEmbeddedBarCode sets it, and
        /// it is shown and sent only once the image capture that follows has succeeded.
        /// </summary>
        private string m_strEmbeddedBarCode;
        /// <summary>
        /// VerifyExmFilesExist replaces both paths before they are read, building the main name
        /// from the assembly name. If that method throws before it reaches its second assignment,
        /// the RF path keeps this initial value.
        /// </summary>
        private string exmRfFileName = @"\Honeywell\DemoRFSettings.exm";
        private string exmFileName = @"\Honeywell\IqImageDemo.exe.config.exm";
        /// <summary>
        /// Used by SendDataToHost both to ping the host and to send the image bytes.
        /// </summary>
        private SocketCommunication socket = new SocketCommunication();
        /// <summary>
        /// Each persisted setting is held twice: the starting value read from file and the current
        /// value that menus and dialogs change. HasDataChanged compares the two.
        /// </summary>
        private string startingHostAddress = defaultHostAddress;
        private string hostAddress = defaultHostAddress;
        private int startingImagePort = defaultImagePort;
        private int imagePort = defaultImagePort;
        /// <summary>
        /// Folder on the device that holds both settings files. VerifyExmFilesExist builds both
        /// paths from it.
        /// </summary>
        private const string ipsmDirectory = @"\Honeywell";
        private bool startingAutoSend;
        private bool bAutoSend;
        /// <summary>
        /// Section selectors for the .exm files. The RF file is tried with the IQImageDemo section
        /// first and then the ImageDemo section, while the General section of the main file holds
        /// the options.
        /// </summary>
        private const string iqImageDemoSection = "ConfigDoc/Section[@name='IQImageDemo']";
        private const string ImageDemoSection = "ConfigDoc/Section[@name='ImageDemo']";
        private const string configSection = "ConfigDoc/Section[@name='General']";
        private bool startingEnableSend = defaultEnableSend;
        private bool bEnableSend = defaultEnableSend;
        private bool startingHideWarnings = defaultHideWarnings;
        private bool bHideWarnings = defaultHideWarnings;
        /// <summary>
        /// SendDataToHost makes at most nRetryCount + 1 send attempts, so with the default of 0 it
        /// sends once.
        /// </summary>
        private int startingRetryCount;
        private int nRetryCount;
        /// <summary>
        /// These defaults reach the fields through the initializers above, and they stay in place
        /// whenever ReadExmFiles cannot read the matching keys.
        /// </summary>
        private const string defaultHostAddress = "192.168.0.1";
        private const int defaultImagePort = 6001;
        private const bool defaultAutoSend = false;
        private const bool defaultEnableSend = true;
        private const bool defaultHideWarnings = false;
        private const int defaultRetryCount = 0;
        private bool startingPlaySounds = defaultPlaySounds;
        private bool bPlaySounds = defaultPlaySounds;
        private const bool defaultPlaySounds = true;
        /// <summary>
        /// Backing fields for RF_IP_Address and RF_TCP_Port. They are separate from hostAddress and
        /// imagePort, which are the values SendDataToHost actually uses.
        /// </summary>
        private string m_RF_IP_Address;
        private string m_RF_TCP_Port;
        /// <summary>
        /// Disposed in Dispose only when it is not null.
        /// </summary>
        private IContainer components = null;
        private MainMenu iqMainMenu;
        private MenuItem menuItemFile;
        private MenuItem menuItemExit;
        private MenuItem menuItemView;
        private MenuItem menuItemClear;
        private MenuItem menuItemHelp;
        private MenuItem menuItemAbout;
        private MenuItem menuItemSaveBarCode;
        private MenuItem menuItemSaveImage;
        private MenuItem menuItem10;
        private MenuItem menuItemSettings;
        private MenuItem menuItemSymbologies;
        private MenuItem menuItemCapture;
        private TabPage unTabPage;
        private TextBox IqBarCodeBox;
        private Panel IqPicturePanel;
        private PictureBox IqPictureBox;
        private TabPage PostalPage;
        private TextBox PostalBarCodeBox;
        private Panel PostalPanel;
        private PictureBox PostalPictureBox;
        private TabPage deliveryTabPage;
        private Panel panelDelivery;
        private PictureBox pictureBoxDelivery;
        private TextBox textBoxDeliveryAddress;
        private TextBox textBoxTracking;
        private Label labelImage;
        private Label labelAddress;
        private Label labelTrackingNumber;
        private TabControl IqTabControl;
        private Label labelPostalTracking;
        private Label labelPostalImage;
        private Label labelBarCode;
        private Label labelUnformatted;
        private TabPage EmbeddedPage;
        private Label labelEmbeddedBarcode;
        private TextBox textBoxEmbeddedBarCode;
        private Label labelIqImage;
        private Panel panelSettings;
        private Label labelHeight;
        private Label labelWidth;
        private Label labelOffsetY;
        private Label labelOffsetX;
        private Label labelBitsPerPixel;
        private Label labelAspectRatio;
        private Panel panelEmbeddedImage;
        private PictureBox pictureBoxEmbedded;
        private Label labelSettings;
        private MenuItem menuItem2;
        private MenuItem menuItemRFSettings;
        private MenuItem menuItemImageType;
        private MenuItem menuItemBinary;
        private MenuItem menuItemGrayScale;
        private MenuItem menuItemSendImage;
        private MenuItem menuItemSounds;
        private MenuItem menuItem1;
        private MenuItem menuItemAutoSend;

        /// <summary>
        /// Wires decoder events, enables only the five demo symbologies, loads or creates the
        /// settings files, then centres each tab's controls.
        /// </summary>
        public IQImage()
        {
            // InitializeComponent has to run first, because everything below reads the menus, tabs
            // and control sizes it creates, and ReadExmFiles sets menu checks.
            this.InitializeComponent();
            try
            {
                // Both handlers are attached before any capture can start. IqImageEvent receives
                // image results for every tab, while IqBarCodeEvent receives the plain scan that
                // only the Embed tab issues.
                this.m_decodeAssembly.IqImageEvent += new DecodeAssembly.IqImageEventHandler(this.IqImageEvent);
                this.m_decodeAssembly.DecodeEvent += new DecodeAssembly.DecodeEventHandler(this.IqBarCodeEvent);
                // A scan and its retries run for at most 30 seconds.
                this.m_decodeAssembly.ScanTimeout = 30000;
            }
            catch (DecodeException)
            {
                // Close is requested only when the decoder setup throws, and the constructor still
                // carries on with the lines below afterwards.
                this.Close();
            }
            // Turns every symbology off first, so only the ones enabled below are active.
            this.m_decodeAssembly.EnableSymbology(SymbologyConfigurator.Symbologies.All, false);
            this.m_decodeAssembly.EnableSymbology(SymbologyConfigurator.Symbologies.AztecDecode, true);
            this.m_decodeAssembly.EnableSymbology(SymbologyConfigurator.Symbologies.Code128, true);
            this.m_decodeAssembly.EnableSymbology(SymbologyConfigurator.Symbologies.Code39, true);
            this.m_decodeAssembly.EnableSymbology(SymbologyConfigurator.Symbologies.Codabar, true);
            this.m_decodeAssembly.EnableSymbology(SymbologyConfigurator.Symbologies.PDF417, true);
            // The control box is hidden only when the OS version string exactly equals the value
            // tested here; any other version string keeps it.
            if (Environment.OSVersion.ToString() == "Microsoft Windows CE 5.0.0")
            {
                this.ControlBox = false;
            }
            // The files must exist before ReadExmFiles, which otherwise silently keeps the field
            // defaults.
            this.VerifyExmFilesExist();
            this.ReadExmFiles();
            // A zero aspect ratio means no IQ settings were read, so the settings form starts from
            // its own defaults.
            if (this.m_intelImgDesc.AspectRatio != 0)
            {
                // The settings form is seeded with the descriptor loaded from file, so its fields
                // open on the saved Noformat region.
                this.m_frmIQSettings = new frmIQsettings(this.m_intelImgDesc);
            }
            else
            {
                this.m_frmIQSettings = new frmIQsettings();
            }
            // Centres each tab's controls horizontally; for example, a tab width of 238 and a
            // picture width of 228 gives x = 5.
            int x = (this.IqTabControl.Width - this.IqPictureBox.Width) / 2;
            this.IqPicturePanel.Left = x;
            this.IqBarCodeBox.Left = x;
            // Each tab is centred on its own reference width: the Delivery picture box, the Postal
            // panel and the Embed image panel. For Delivery, (238 - 221) / 2 = 8.
            x = (this.IqTabControl.Width - this.pictureBoxDelivery.Width) / 2;
            this.panelDelivery.Left = x;
            this.textBoxDeliveryAddress.Left = x;
            this.textBoxTracking.Left = x;
            x = (this.IqTabControl.Width - this.PostalPanel.Width) / 2;
            this.PostalPanel.Left = x;
            this.PostalBarCodeBox.Left = x;
            x = (this.IqTabControl.Width - this.panelEmbeddedImage.Width) / 2;
            this.panelEmbeddedImage.Left = x;
            this.textBoxEmbeddedBarCode.Left = x;
            this.panelSettings.Left = x;
            // Index 0 is the Delivery tab. InitializeComponent already selects it, and
            // ReadExmFiles has already relied on that when it called SetImageType.
            this.IqTabControl.SelectedIndex = 0;
            // Default save names are the tab captions, for example "\Delivery"; this needs at
            // least four tab pages.
            for (int nIndex = 0; nIndex < this.m_strTextFilename.Length; nIndex++)
            {
                this.m_strTextFilename[nIndex] = @"\" + this.IqTabControl.TabPages[nIndex].Text;
                this.m_strImgFilename[nIndex] = @"\" + this.IqTabControl.TabPages[nIndex].Text;
            }
        } 

        /// <summary>
        /// Stores a value for other code to read or set; sending does not use it, because
        /// SendDataToHost works from hostAddress.
        /// </summary>
        public string RF_IP_Address
        {
            get
            {
                return this.m_RF_IP_Address;
            }
            set
            {
                this.m_RF_IP_Address = value;
            }
        }

        /// <summary>
        /// Holds the port as a string, unlike imagePort, which is the int that SendDataToHost
        /// passes to the socket.
        /// </summary>
        public string RF_TCP_Port
        {
            get
            {
                return this.m_RF_TCP_Port;
            }
            set
            {
                this.m_RF_TCP_Port = value;
            }
        }

        /// <summary>
        /// Starts a capture for the selected tab; the Embed tab only scans at first, and
        /// IqBarCodeEvent starts the image capture once the barcode is parsed.
        /// </summary>
        public void CaptureIqImage()
        {
            // The selected tab is cleared before the decoder call, so an old image never sits
            // beside a new result. menuItemClear_Click, called just below, runs the same method
            // again.
            this.ClearCurrentPage();
            try
            {
                this.menuItemClear_Click(this, new EventArgs());
                // The selected index picks the descriptor. Delivery, Postal and Noformat each
                // request an IQ565 capture, and the image arrives later through IqImageEvent
                // rather than being returned here.
                switch ((TabPages)this.IqTabControl.SelectedIndex)
                {
                    case TabPages.DeliveryPage:
                        this.m_decodeAssembly.CaptureIqImage(IqImageTypes.IQ565, this.m_deliveryImgDesc);
                        break;

                    case TabPages.PostalPage:
                        this.m_decodeAssembly.CaptureIqImage(IqImageTypes.IQ565, this.m_usPostalImgDesc);
                        break;

                    case TabPages.EmbeddedPage:
                        // The Embed tab reads only a barcode at this stage, because its capture
                        // region is unknown until IqBarCodeEvent has parsed the '@' parameters.
                        this.m_decodeAssembly.ScanBarcode();
                        break;

                    case TabPages.UnformattedPage:
                        this.m_decodeAssembly.CaptureIqImage(IqImageTypes.IQ565, this.m_intelImgDesc);
                        break;
                }
            }
            catch (DecodeException exception)
            {
                // On a decoder exception both LEDs go off and the message is shown. bCapturing and
                // bKeyDown stay set, so the key release in IQImage_KeyUp is what clears them.
                this.m_decodeAssembly.Device.SetLED(Device.LedColor.red, Device.LedState.off);
                this.m_decodeAssembly.Device.SetLED(Device.LedColor.green, Device.LedState.off);
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// GetTickCount returns milliseconds since system start as a uint. IQImage_KeyDown uses it
        /// to set uStopTime, and IqImageEvent uses it to test the Embed retry deadline.
        /// </summary>
        [DllImport("Coredll", SetLastError=true)]
        private static extern uint GetTickCount();
        /// <summary>
        /// Sets the format only for the selected tab's descriptor.
        /// </summary>
        private void SetImageType(bool bBinary)
        {
            // Because only the selected tab's descriptor changes, calling this while another tab
            // is current alters that tab instead. ReadExmFiles relies on Delivery being the
            // current tab when it calls this.
            switch ((TabPages)this.IqTabControl.SelectedIndex)
            {
                case TabPages.DeliveryPage:
                    this.m_deliveryImgDesc.Format = bBinary ? IqImageFormats.Binary : IqImageFormats.Grayscale;
                    break;

                case TabPages.PostalPage:
                    this.m_usPostalImgDesc.Format = bBinary ? IqImageFormats.Binary : IqImageFormats.Grayscale;
                    break;

                case TabPages.EmbeddedPage:
                    this.m_embeddedImgDesc.Format = bBinary ? IqImageFormats.Binary : IqImageFormats.Grayscale;
                    break;

                case TabPages.UnformattedPage:
                    this.m_intelImgDesc.Format = bBinary ? IqImageFormats.Binary : IqImageFormats.Grayscale;
                    break;
            }
        }

        /// <summary>
        /// Clears only the selected tab and disables save and send, because nothing is on screen to
        /// act on.
        /// </summary>
        private void ClearCurrentPage()
        {
            // Only the controls of the current tab are reset, so results on the other tabs stay
            // visible when the user switches back to them.
            switch ((TabPages)this.IqTabControl.SelectedIndex)
            {
                case TabPages.DeliveryPage:
                    this.pictureBoxDelivery.Image = null;
                    this.textBoxTracking.Text = "";
                    this.textBoxDeliveryAddress.Text = "";
                    break;

                case TabPages.PostalPage:
                    this.PostalBarCodeBox.Text = "";
                    this.PostalPictureBox.Image = null;
                    break;

                case TabPages.EmbeddedPage:
                    this.textBoxEmbeddedBarCode.Text = "";
                    this.pictureBoxEmbedded.Image = null;
                    // The labels go back to their bare prefixes, so values from an earlier
                    // embedded barcode are not shown, or saved by menuItemSaveBarCode, alongside a
                    // new result.
                    this.labelAspectRatio.Text = "A:";
                    this.labelBitsPerPixel.Text = "B:";
                    this.labelHeight.Text = "H:";
                    this.labelWidth.Text = "W:";
                    this.labelOffsetX.Text = "X:";
                    this.labelOffsetY.Text = "Y:";
                    break;

                case TabPages.UnformattedPage:
                    this.IqBarCodeBox.Text = "";
                    this.IqPictureBox.Image = null;
                    break;
            }
            // These three menus are disabled whichever tab is current. IqImageEvent enables them
            // again after a success, and a tab change re-evaluates them.
            this.menuItemSaveBarCode.Enabled = false;
            this.menuItemSaveImage.Enabled = false;
            this.menuItemSendImage.Enabled = false;
        }

        /// <summary>
        /// Splits the text at the first CR or LF: the text before it is the tracking number, and
        /// the rest, after skipping all following CR and LF characters, is the address.
        /// </summary>
        private void ParseDeliveryBarCode(string strBarCode)
        {
            // Worked example: for "ABC\r\nline two", the first loop stops at index 3 and sets the
            // tracking box to "ABC". The second loop then skips indices 3 and 4, and the address
            // box becomes "line two", taken from index 5.
            char[] chStr = strBarCode.ToCharArray();
            int nLen = 0;
            // If there is no line break, the loop ends without setting the tracking box, and the
            // address stays untouched.
            while (nLen < strBarCode.Length)
            {
                if ((chStr[nLen] != '\r') && (chStr[nLen] != '\n'))
                {
                    nLen++;
                    continue;
                }
                this.textBoxTracking.Text = new string(chStr, 0, nLen);
                break;
            }
            // The whole run of CR and LF characters is skipped, so any blank lines between the two
            // parts are dropped. Later line breaks inside the address are kept as they are.
            while ((nLen < strBarCode.Length) && ((chStr[nLen] == '\r') || (chStr[nLen] == '\n')))
            {
                nLen++;
            }
            // A message that ends in line breaks leaves the address box unchanged.
            if (nLen < strBarCode.Length)
            {
                this.textBoxDeliveryAddress.Text = new string(chStr, nLen, strBarCode.Length - nLen);
            }
        }

        /// <summary>
        /// Inserts a space after every four characters for readability; for example, "12345678"
        /// becomes "1234 5678".
        /// </summary>
        private void ParsePostalBarCode(string strBarCode)
        {
            // The buffer holds 1.5 times the input length plus the terminating '\0', which covers
            // one space per four characters.
            char[] chStr = new char[(strBarCode.Length * 3) / 2 + 1];
            int nLen = 0;
            // Worked example: for "1234567890" (10 characters), spaces go in before indices 4 and
            // 8. The result is "1234 5678 90" with nLen 12, which fits the 16-element buffer.
            for (int nIndex = 0; nIndex < strBarCode.Length; nIndex++)
            {
                // A space is added before each group of four except the first, so there is never a
                // leading space.
                if ((nIndex > 0) && ((nIndex & 3) == 0))
                {
                    chStr[nLen++] = ' ';
                }
                chStr[nLen++] = strBarCode[nIndex];
            }
            // Only nLen characters become the string, so the terminator never appears in the text
            // box.
            chStr[nLen] = '\0';
            // An empty barcode sets the box to null instead of a blank string.
            if (nLen > 0)
            {
                this.PostalBarCodeBox.Text = new string(chStr, 0, nLen);
            }
            else
            {
                this.PostalBarCodeBox.Text = null;
            }
        }

        /// <summary>
        /// Reads up to eight digits, plus '-' when allowed, starting at nPos, and leaves nPos on
        /// the first character it does not use.
        /// </summary>
        private int GetNextNumber(char[] chStr, int nLen, ref int nPos, bool bAllowNegative)
        {
            // The result comes from Convert.ToInt32 applied to the collected characters. The
            // caller's nPos is advanced through the ref parameter, which is how
            // ParseEmbeddedBarCode moves on to the next key.
            int nIndex = 0;
            // Nine slots hold at most eight characters plus the terminator. A longer run of digits
            // is cut after eight, and the ninth digit is then read by the caller as the next key,
            // which its switch treats as unknown.
            char[] chBuf = new char[9];
            // chStr[nPos] is read before the nPos < nLen test, so it relies on the terminating
            // '\0' that the caller writes after the data.
            for (nIndex = 0; (this.IsValidNumChar(chStr[nPos], bAllowNegative) && (nIndex < chBuf.Length - 1)) && (nPos < nLen); nIndex++)
            {
                // nPos advances only for characters that are copied. For example, with the
                // parameters "W100,H50" and nPos at 1, the digits "100" are read and nPos stops at
                // 4, on the comma.
                chBuf[nIndex] = chStr[nPos++];
            }
            chBuf[nIndex] = '\0';
            // Convert.ToInt32 throws if no digits were read, for example when a parameter letter
            // has no value after it.
            return Convert.ToInt32(new string(chBuf));
        }

        /// <summary>
        /// Digits 0 to 9 are always accepted. '-' is accepted only when bAllowNegative is true, and
        /// then at any position in the run, not only as the first character.
        /// </summary>
        private bool IsValidNumChar(char ch, bool bAllowNegative)
        {
            if ((ch < '0') || (ch > '9'))
            {
                if (!bAllowNegative || (ch != '-'))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Splits a barcode into plain text and '@'-delimited parameters, applies the parameters to
        /// m_embeddedImgDesc and the labels, and returns false when there are none or one is
        /// unknown.
        /// </summary>
        private bool ParseEmbeddedBarCode(string strBarCode)
        {
            // bValid becomes true only once at least one parameter character has been found. Any
            // unknown key sets it back to false, and the false value stays for the rest of the
            // parse.
            bool bValid = false;
            // Both buffers are sized the same way as in ParsePostalBarCode, although each one only
            // ever holds at most the input length plus its terminating '\0'.
            char[] chStr = new char[(strBarCode.Length * 3) / 2 + 1];
            int nLen = 0;
            char[] chParams = new char[(strBarCode.Length * 3) / 2 + 1];
            int nParamLen = 0;
            bool bInParams = false;
            for (int nIndex = 0; nIndex < strBarCode.Length; nIndex++)
            {
                // Each '@' switches between data and parameters, so "AB@W100,H50@CD" gives the
                // data "ABCD" and the parameters "W100,H50".
                if (strBarCode[nIndex] == '@')
                {
                    bInParams = !bInParams;
                }
                else if (!bInParams)
                {
                    chStr[nLen++] = strBarCode[nIndex];
                }
                else
                {
                    chParams[nParamLen++] = strBarCode[nIndex];
                }
            }
            chStr[nLen] = '\0';
            // The plain text is stored even when the barcode is rejected, but it reaches the
            // screen only from IqImageEvent after a successful image.
            this.m_strEmbeddedBarCode = new string(chStr, 0, nLen);
            chParams[nParamLen] = '\0';
            // A barcode with no '@' sections at all, or with only an empty "@@" pair, is rejected
            // with the "No IQ Parameters" message.
            if (nParamLen > 0)
            {
                // Resolution defaults to 2 unless an 'R' parameter overrides it.
                this.m_embeddedImgDesc.Resolution = 2;
                bValid = true;
                int nParamIndex = 0;
                // The parameter index is advanced in two places: the switch consumes the key
                // letter, and GetNextNumber consumes the digits. For example, "W100,H50" reads 'W'
                // then 100, skips ',', then reads 'H' then 50.
                while (nParamIndex < nParamLen)
                {
                    // Single-letter keys: A, R and B take unsigned values, and H, W, X and Y may
                    // be negative; commas only separate entries.
                    switch (chParams[nParamIndex++])
                    {
                        case 'A':
                            this.m_embeddedImgDesc.AspectRatio = this.GetNextNumber(chParams, nParamLen, ref nParamIndex, false);
                            this.labelAspectRatio.Text = string.Format("A: {0}", this.m_embeddedImgDesc.AspectRatio);
                            break;

                        case 'H':
                            this.m_embeddedImgDesc.Height = this.GetNextNumber(chParams, nParamLen, ref nParamIndex, true);
                            this.labelHeight.Text = string.Format("H: {0}", this.m_embeddedImgDesc.Height);
                            break;

                        case 'R':
                            // R changes only the descriptor. No label shows it, and
                            // ClearCurrentPage does not reset it, so a value from an earlier
                            // barcode lasts until another barcode sets R or omits it.
                            this.m_embeddedImgDesc.Resolution = this.GetNextNumber(chParams, nParamLen, ref nParamIndex, false);
                            break;

                        case 'B':
                            // Only B1 selects binary; any other value selects grayscale.
                            this.m_embeddedImgDesc.Format = (this.GetNextNumber(chParams, nParamLen, ref nParamIndex, false) == 1) ? IqImageFormats.Binary : IqImageFormats.Grayscale;
                            // The label shows "Bin" or "Gry", and the menu checks are updated to
                            // match, even though the image type menu is disabled on the Embed tab.
                            this.labelBitsPerPixel.Text = string.Format("B: {0}", (this.m_embeddedImgDesc.Format == IqImageFormats.Binary) ? "Bin" : "Gry");
                            this.menuItemGrayScale.Checked = this.m_embeddedImgDesc.Format == IqImageFormats.Grayscale;
                            this.menuItemBinary.Checked = this.m_embeddedImgDesc.Format == IqImageFormats.Binary;
                            break;

                        case 'W':
                            this.m_embeddedImgDesc.Width = this.GetNextNumber(chParams, nParamLen, ref nParamIndex, true);
                            this.labelWidth.Text = string.Format("W: {0}", this.m_embeddedImgDesc.Width);
                            break;

                        case 'X':
                            this.m_embeddedImgDesc.OffsetX = this.GetNextNumber(chParams, nParamLen, ref nParamIndex, true);
                            this.labelOffsetX.Text = string.Format("X: {0}", this.m_embeddedImgDesc.OffsetX);
                            break;

                        case 'Y':
                            this.m_embeddedImgDesc.OffsetY = this.GetNextNumber(chParams, nParamLen, ref nParamIndex, true);
                            this.labelOffsetY.Text = string.Format("Y: {0}", this.m_embeddedImgDesc.OffsetY);
                            break;

                        case ',':
                            break;

                        // An unknown letter marks the barcode invalid, but parsing carries on, so
                        // earlier values stay applied.
                        default:
                            bValid = false;
                            break;
                    }
                }
                if (!bValid)
                {
                    // Only one message is shown, however many unknown keys the parameters contain,
                    // because the check runs after the loop.
                    MessageBox.Show("Unknown Parameters", "IQ Embedded BarCode", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
            }
            else
            {
                MessageBox.Show("No IQ Parameters", "IQ Embedded BarCode", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
            // The LEDs are turned off for every rejection, including the no-parameters case,
            // before IqBarCodeEvent ends the trigger cycle.
            if (!bValid)
            {
                this.m_decodeAssembly.Device.SetLED(Device.LedColor.green, Device.LedState.off);
                this.m_decodeAssembly.Device.SetLED(Device.LedColor.red, Device.LedState.off);
            }
            return bValid;
        }

        /// <summary>
        /// Decode callback, used only by the Embed tab: on a valid embedded barcode it starts the
        /// image capture, and otherwise it ends the trigger cycle.
        /// </summary>
        private void IqBarCodeEvent(object sender, DecodeAssembly.DecodeEventArgs e)
        {
            // Results other than success are ignored by this handler, so a failed scan leaves the
            // flags and LEDs unchanged here.
            if (e.ResultCode == ResultCodes.s_Success)
            {
                // Parsing also updates the Embed labels and m_embeddedImgDesc, which the SRAM
                // capture below uses directly as its region.
                if (this.ParseEmbeddedBarCode(e.Message))
                {
                    // SRAM capture works on the image already read for the barcode, using the
                    // region the barcode described.
                    this.m_decodeAssembly.CaptureIqImage(IqImageTypes.SRAM, this.m_embeddedImgDesc);
                }
                else
                {
                    // Both flags are cleared, so the next KeyDown can start a fresh scan without
                    // waiting for the key to be released.
                    this.bKeyDown = false;
                    this.bCapturing = false;
                    this.m_decodeAssembly.Device.SetLED(Device.LedColor.green, Device.LedState.off);
                    this.m_decodeAssembly.Device.SetLED(Device.LedColor.red, Device.LedState.off);
                }
            }
        }

        /// <summary>
        /// Image callback for all tabs; handles success, the Embed retry until the deadline, and
        /// failure reporting.
        /// </summary>
        private void IqImageEvent(object sender, IqImageEventArgs e)
        {
            // Success needs both the result code and a non-null image; a success code without an
            // image falls through to the branches below.
            if ((e.ResultCode == ResultCodes.s_Success) && (e.IqImage != null))
            {
                // strMsg starts as the full decoded message. Only the Embed case replaces it, so
                // the other tabs send exactly what the decoder returned.
                string strMsg = e.Message;
                this.m_decodeAssembly.Device.SetLED(Device.LedColor.green, Device.LedState.off);
                // The red LED stays on after a success until the key is released or another
                // capture starts.
                this.m_decodeAssembly.Device.SetLED(Device.LedColor.red, Device.LedState.on);
                if (this.bPlaySounds)
                {
                    this.m_decodeAssembly.Sound.Play(Sound.SoundTypes.Success);
                }
                // The tab is read when the result arrives. Switching tabs is not blocked during a
                // capture, so the tab that is current at that moment receives the result.
                switch ((TabPages)this.IqTabControl.SelectedIndex)
                {
                    case TabPages.DeliveryPage:
                        this.ParseDeliveryBarCode(e.Message);
                        this.pictureBoxDelivery.Image = e.IqImage;
                        break;

                    case TabPages.PostalPage:
                        this.ParsePostalBarCode(e.Message);
                        this.PostalPictureBox.Image = e.IqImage;
                        break;

                    case TabPages.EmbeddedPage:
                        this.textBoxEmbeddedBarCode.Text = this.m_strEmbeddedBarCode;
                        // On the Embed tab the text sent to the host is the barcode without the
                        // '@' parameters.
                        strMsg = this.m_strEmbeddedBarCode;
                        this.pictureBoxEmbedded.Image = e.IqImage;
                        break;

                    case TabPages.UnformattedPage:
                        this.IqBarCodeBox.Text = e.Message;
                        // Kept separately so that returning to this tab restores the text.
                        this.m_strBarCode = e.Message;
                        this.IqPictureBox.Image = e.IqImage;
                        break;
                }
                // The image is still shown and can still be saved when the automatic send fails.
                if (this.bAutoSend && !this.SendDataToHost(strMsg, e.IqImage))
                {
                    // After a failed automatic send, bKeyDown is cleared and the LEDs go off.
                    // bCapturing is still cleared a few lines below, so the cycle ends either way.
                    this.bKeyDown = false;
                    this.m_decodeAssembly.Device.SetLED(Device.LedColor.green, Device.LedState.off);
                    this.m_decodeAssembly.Device.SetLED(Device.LedColor.red, Device.LedState.off);
                }
                this.menuItemSaveImage.Enabled = true;
                this.menuItemSaveBarCode.Enabled = true;
                this.menuItemSendImage.Enabled = true;
                this.bCapturing = false;
            }
            else if (((this.uStopTime >= GetTickCount()) && ((TabPages)this.IqTabControl.SelectedIndex == TabPages.EmbeddedPage)) && (e.ResultCode == ResultCodes.s_NO_DECODE))
            {
                // On the Embed tab a no-decode result starts again from the barcode scan while
                // GetTickCount has not passed uStopTime, and bCapturing stays set. For a press at
                // tick 10000, uStopTime is 40000: a no-decode at 39999 retries, but one at 40001
                // goes to the failure branch.
                this.CaptureIqImage();
            }
            else
            {
                // In-progress results are not errors, so no message box is shown for them.
                if (e.ResultCode != ResultCodes.s_IN_PROGRESS)
                {
                    // The enum member name is both shown in the message box and written into the
                    // current tab's text box.
                    string strCode = e.ResultCode.ToString();
                    MessageBox.Show(strCode);
                    switch ((TabPages)this.IqTabControl.SelectedIndex)
                    {
                        case TabPages.DeliveryPage:
                            this.pictureBoxDelivery.Image = null;
                            // When there is no CCD support, the box is left blank instead of
                            // showing the code.
                            this.textBoxTracking.Text = (e.ResultCode == ResultCodes.s_NO_CCD_SUPPORT) ? null : strCode;
                            this.textBoxDeliveryAddress.Text = "";
                            break;

                        case TabPages.PostalPage:
                            this.PostalBarCodeBox.Text = strCode;
                            this.PostalPictureBox.Image = null;
                            break;

                        case TabPages.EmbeddedPage:
                            this.textBoxEmbeddedBarCode.Text = strCode;
                            break;

                        case TabPages.UnformattedPage:
                            // m_strBarCode is updated too, so the error text comes back when the
                            // user returns to this tab; for no CCD support, both become null.
                            this.m_strBarCode = (e.ResultCode == ResultCodes.s_NO_CCD_SUPPORT) ? null : strCode;
                            this.IqBarCodeBox.Text = this.m_strBarCode;
                            this.IqPictureBox.Image = null;
                            break;
                    }
                }
                // The failure path disables save and send for every non-success result, including
                // in-progress ones.
                this.menuItemSaveBarCode.Enabled = false;
                this.menuItemSaveImage.Enabled = false;
                this.menuItemSendImage.Enabled = false;
                if (this.bPlaySounds)
                {
                    this.m_decodeAssembly.Sound.Play(Sound.SoundTypes.Failure);
                }
                // bCapturing is cleared here but bKeyDown is not, so a new capture after a failure
                // needs the key to be released first.
                this.bCapturing = false;
                this.m_decodeAssembly.Device.SetLED(Device.LedColor.green, Device.LedState.off);
                this.m_decodeAssembly.Device.SetLED(Device.LedColor.red, Device.LedState.off);
            }
        }

        /// <summary>
        /// Removes the text from the last '.' onward; a dot at index 0 is not treated as an
        /// extension, so ".txt" is kept whole.
        /// </summary>
        private string RemoveFileExtension(string strFilename)
        {
            // Worked example: "\Delivery.txt" gives "\Delivery", and "\Delivery" has no dot and is
            // returned unchanged. The search covers the whole path, so the last '.' anywhere,
            // including in a folder name, decides where the cut is made.
            char[] chStr = strFilename.ToCharArray();
            int nLen = -1;
            for (int nIndex = strFilename.Length - 1; nIndex > 0; nIndex--)
            {
                if (chStr[nIndex] == '.')
                {
                    nLen = nIndex;
                    break;
                }
            }
            if (nLen > 0)
            {
                return new string(chStr, 0, nLen);
            }
            return strFilename;
        }

        /// <summary>
        /// Replaces or appends an extension; the ext argument must not be empty, because ext[0] is
        /// read.
        /// </summary>
        private string ReplaceFileExtension(string strFilename, string ext)
        {
            // Uses the same last-dot search as RemoveFileExtension. For example, ("\Delivery.bmp",
            // ".jpg") gives "\Delivery.jpg", and ("\Delivery", "jpg") also gives "\Delivery.jpg".
            char[] chStr = strFilename.ToCharArray();
            int nLen = -1;
            int nIndex = strFilename.Length - 1;
            string strRet = null;
            while (nIndex > 0)
            {
                if (chStr[nIndex] == '.')
                {
                    nLen = nIndex;
                    break;
                }
                nIndex--;
            }
            if (nLen > 0)
            {
                strRet = new string(chStr, 0, nLen);
            }
            else
            {
                strRet = strFilename;
            }
            // A '.' is added when ext does not start with one, so "jpg" and ".jpg" give the same
            // result.
            if (ext[0] != '.')
            {
                strRet = strRet + '.';
            }
            strRet = strRet + ext;
            return strRet;
        }

        /// <summary>
        /// Moves focus back to the tab control so that trigger key events keep arriving after a
        /// picture is tapped.
        /// </summary>
        private void OnImageClick(object sender, EventArgs e)
        {
            // Only the three result picture boxes wired in InitializeComponent call this; the
            // Embed picture box has no Click handler.
            this.IqTabControl.Focus();
        }

        /// <summary>
        /// Turns the LEDs off, then asks whether to save only if HasDataChanged finds a change.
        /// </summary>
        private void IQImage_Closing(object sender, CancelEventArgs e)
        {
            // The LEDs are switched off first, so they are dark whichever answer is given to the
            // prompt.
            this.m_decodeAssembly.Device.SetLED(Device.LedColor.green, Device.LedState.off);
            this.m_decodeAssembly.Device.SetLED(Device.LedColor.red, Device.LedState.off);
            // The prompt appears only when HasDataChanged is true, because && stops evaluation
            // early otherwise. Answering No closes without writing anything.
            if (this.HasDataChanged() && (MessageBox.Show("Save Setting Changes?", "IQ Image Demo", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes))
            {
                this.WriteExmFiles();
            }
        }

        private void menuItemBinary_Click(object sender, EventArgs e)
        {
            // SetImageType changes the descriptor of the current tab, and SetImageTypeCheck keeps
            // the two menu checks mutually exclusive.
            this.SetImageType(true);
            this.SetImageTypeCheck(true);
        }

        private void menuItemGrayScale_Click(object sender, EventArgs e)
        {
            this.SetImageType(false);
            this.SetImageTypeCheck(false);
        }

        /// <summary>
        /// HideWarnings is shown in the dialog but is not read back, so only the address, port and
        /// enable flag change here.
        /// </summary>
        private void menuItemRFSettings_Click(object sender, EventArgs e)
        {
            // The dialog opens on the current values, not the stored ones, so earlier unsaved
            // edits are shown to the user.
            RFSetup frmSetup = new RFSetup();
            frmSetup.IpAddress = this.hostAddress;
            frmSetup.TCPPort = this.imagePort;
            frmSetup.RFEnable = this.bEnableSend;
            frmSetup.HideWarnings = this.bHideWarnings;
            // Cancel leaves all the values unchanged. Changes made on OK are saved only if the
            // user agrees when closing.
            if (frmSetup.ShowDialog() == DialogResult.OK)
            {
                this.hostAddress = frmSetup.IpAddress;
                this.imagePort = frmSetup.TCPPort;
                this.bEnableSend = frmSetup.RFEnable;
            }
            frmSetup.Dispose();
        }

        /// <summary>
        /// Sends what the current tab shows; nothing is sent when there is no image or sending is
        /// disabled.
        /// </summary>
        private void menuItemSendImage_Click(object sender, EventArgs e)
        {
            // When sending is disabled the menu does nothing at all, and no message is shown.
            if (this.bEnableSend)
            {
                Image iqImage = null;
                string strMsg = null;
                switch ((TabPages)this.IqTabControl.SelectedIndex)
                {
                    case TabPages.DeliveryPage:
                        // The Delivery tab sends only the address text, not the tracking number.
                        strMsg = this.textBoxDeliveryAddress.Text;
                        iqImage = this.pictureBoxDelivery.Image;
                        break;

                    case TabPages.PostalPage:
                        strMsg = this.PostalBarCodeBox.Text;
                        iqImage = this.PostalPictureBox.Image;
                        break;

                    case TabPages.EmbeddedPage:
                        strMsg = this.textBoxEmbeddedBarCode.Text;
                        iqImage = this.pictureBoxEmbedded.Image;
                        break;

                    case TabPages.UnformattedPage:
                        strMsg = this.IqBarCodeBox.Text;
                        iqImage = this.IqPictureBox.Image;
                        break;
                }
                // Without an image nothing is sent. The result of SendDataToHost is ignored here,
                // because that method already reports failures in its own message boxes.
                if (iqImage != null)
                {
                    this.SendDataToHost(strMsg, iqImage);
                }
            }
        }

        /// <summary>
        /// The menu checks only; descriptors are changed by SetImageType or by direct assignment.
        /// </summary>
        private void SetImageTypeCheck(bool bIsBinary)
        {
            this.menuItemBinary.Checked = bIsBinary;
            this.menuItemGrayScale.Checked = !bIsBinary;
        }

        /// <summary>
        /// Counts CR characters plus one, so "a\r\nb" counts as 2 lines and an empty string as 1.
        /// </summary>
        private int GetNumberOfLines(string msg)
        {
            // Only CR characters are counted. Text with only LF line breaks counts as one line;
            // for example, "a\nb" gives 1.
            int numberOfLines = 1;
            for (int i = 0; i < msg.Length; i++)
            {
                if (msg[i] == '\r')
                {
                    numberOfLines++;
                }
            }
            return numberOfLines;
        }

        /// <summary>
        /// Draws the message above the image, saves the result as a temporary JPEG, sends its bytes
        /// with up to nRetryCount retries, then deletes the file; returns false on any failure.
        /// </summary>
        private bool SendDataToHost(string msg, Image iqImage)
        {
            // ok starts as true, so the method reports success when sending is disabled and
            // nothing is attempted.
            bool ok = true;
            // A fixed temporary path in the root folder, overwritten by FileMode.Create on every
            // send.
            string imageFilename = @"\IqImgTmp.jpg";
            if (this.bEnableSend)
            {
                try
                {
                    // With HideWarnings set, no ping is made; otherwise a failed ping is tried a
                    // second time before the host is reported as not found.
                    if ((this.bHideWarnings || (this.socket.PingAddress(this.hostAddress) == 1)) || (this.socket.PingAddress(this.hostAddress) == 1))
                    {
                        // The text band height below is derived from this font's size of 8, so
                        // changing the size changes the band.
                        Font msgFont = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Bold);
                        // Each line is (8 + 0.5) * 1.5 = 12.75, truncated to 12 pixels, and one
                        // extra line is added; for a one-line message the band is 2 * 12 = 24
                        // pixels.
                        int txtHght = (this.GetNumberOfLines(msg) + 1) * (int)((msgFont.Size + 0.5) * 1.5);
                        // Worked example: for a 228 x 118 image and a one-line message, the new
                        // bitmap is 228 x 142, with the image drawn from y = 24.
                        Bitmap image = new Bitmap(iqImage.Width, iqImage.Height + txtHght);
                        Graphics gDest = Graphics.FromImage(image);
                        // The fill covers the whole bitmap, which gives the text band its white
                        // background before the image is drawn over the lower part.
                        Region region = new Region(new Rectangle(0, 0, image.Width, image.Height));
                        gDest.FillRegion(Brushes.White, region);
                        region.Dispose();
                        // The captured image is drawn below the text band; the band stays white
                        // from the fill above.
                        gDest.DrawImage(iqImage, 0, txtHght);
                        SizeF msgSize = gDest.MeasureString(msg, msgFont);
                        // Centres the text horizontally; a message wider than the image gets a
                        // negative X and is clipped.
                        Point msgPoint = new Point((image.Width - Convert.ToInt32(msgSize.Width)) / 2, (int)(msgFont.Size / 2.0));
                        // The text starts at y = (int)(8 / 2.0) = 4, inside the band above the
                        // image.
                        gDest.DrawString(msg, msgFont, Brushes.Black, msgPoint.X, msgPoint.Y);
                        // The composed bitmap is written to disk and read back, so the bytes sent
                        // are the encoded JPEG file rather than raw pixels.
                        FileStream strm = new FileStream(imageFilename, FileMode.Create);
                        image.Save(strm, ImageFormat.Jpeg);
                        strm.Close();
                        gDest.Dispose();
                        image.Dispose();
                        msgFont.Dispose();
                        FileInfo imgFileInfo = new FileInfo(imageFilename);
                        // The buffer is sized from the file length, and that same length is passed
                        // to the socket call.
                        byte[] imgDataBuf = new byte[imgFileInfo.Length];
                        strm = new FileStream(imageFilename, FileMode.Open);
                        strm.Read(imgDataBuf, 0, (int)imgFileInfo.Length);
                        strm.Close();
                        bool sendSuceded = false;
                        // One attempt is always made, so a retry count of 0 still sends once.
                        for (int retries = 0; (retries <= this.nRetryCount) && !sendSuceded; retries++)
                        {
                            // Any nonzero return counts as success. For example, with nRetryCount
                            // 2 there are up to three attempts, and the loop stops at the first
                            // success.
                            sendSuceded = 0 != this.socket.SendImgViaSocket(imgDataBuf, (int)imgFileInfo.Length, this.hostAddress, this.imagePort);
                        }
                        if (!sendSuceded)
                        {
                            MessageBox.Show("Send Image Data Failed");
                            ok = false;
                        }
                    }
                    else
                    {
                        MessageBox.Show("Host Not Found, Check RF Settings");
                        ok = false;
                    }
                }
                catch (SocketException ex)
                {
                    // SocketException is caught before Exception, which C# requires because the
                    // more specific type has to come first.
                    MessageBox.Show(string.Format("Transfer Exception: {0}", ex.Message));
                    ok = false;
                }
                catch (Exception err)
                {
                    MessageBox.Show(string.Format("General Exception: {0}", err.Message));
                    ok = false;
                }
                finally
                {
                    // The temporary file is deleted on every path, including failure.
                    File.Delete(imageFilename);
                }
            }
            return ok;
        }

        /// <summary>
        /// Loads the host address and port from the RF file, trying the IQImageDemo section first
        /// and then ImageDemo, then the general options, symbologies and IQ settings from the main
        /// file.
        /// </summary>
        private void ReadExmFiles()
        {
            // configMissing starts true and is cleared only when a section reads without throwing.
            bool configMissing = true;
            string section = iqImageDemoSection;
            ConfigurationManagerEXM exmConfig = null;
            // configMissing is cleared on success, so the break below stops after the first section
            // that reads without an exception.
            for (int i = 0; i < 2; i++)
            {
                try
                {
                    exmConfig = new ConfigurationManagerEXM(this.exmRfFileName);
                    NameValueCollection configData = exmConfig.ReadSection(section);
                    // NameValueCollection.Get returns null for a missing key, and Convert.ToInt32
                    // of null returns 0. A missing key therefore does not throw here: it gives a
                    // null address or port 0.
                    this.startingHostAddress = configData.Get("IPAddress");
                    this.hostAddress = this.startingHostAddress;
                    this.startingImagePort = Convert.ToInt32(configData.Get("TCPPort"));
                    this.imagePort = this.startingImagePort;
                    // A failure on the second pass leaves the field defaults in place.
                    configMissing = false;
                }
                catch (Exception)
                {
                    // The section switches to ImageDemo after the first failure, and a second
                    // failure keeps that section, so the loop ends after two passes.
                    section = ImageDemoSection;
                }
                if (!configMissing)
                {
                    break;
                }
            }
            if (exmConfig != null)
            {
                // Disposes the manager created last, before the main settings file is opened.
                exmConfig.Dispose();
            }
            // Any missing or malformed key stops the rest of this block silently, so later
            // settings keep their defaults.
            try
            {
                exmConfig = new ConfigurationManagerEXM(this.exmFileName);
                NameValueCollection configData = exmConfig.ReadSection(configSection);
                // Each flag is read as value != 0, so a missing key, which Convert turns into 0,
                // reads as off.
                this.startingAutoSend = 0 != Convert.ToInt32(configData.Get("AutoSend"));
                this.bAutoSend = this.startingAutoSend;
                this.menuItemAutoSend.Checked = this.bAutoSend;
                this.startingEnableSend = 0 != Convert.ToInt32(configData.Get("RFEnable"));
                this.bEnableSend = this.startingEnableSend;
                // RFWarnings is stored inverted: 0 in the file means warnings are hidden.
                this.startingHideWarnings = 0 == Convert.ToInt32(configData.Get("RFWarnings"));
                this.bHideWarnings = this.startingHideWarnings;
                // The same retry count sets both the starting value and the working value used by
                // SendDataToHost.
                this.startingRetryCount = Convert.ToInt32(configData.Get("RetryCount"));
                this.nRetryCount = this.startingRetryCount;
                this.startingPlaySounds = 0 != Convert.ToInt32(configData.Get("Sound"));
                this.bPlaySounds = this.startingPlaySounds;
                this.menuItemSounds.Checked = this.bPlaySounds;
                // A nonzero value means binary, which matches WriteExmFiles writing "1" for
                // anything other than grayscale.
                bool val = 0 != Convert.ToInt32(configData.Get("DeliveryImageFormat"));
                // SetImageType acts on the selected tab, which is the Delivery tab (index 0) at
                // startup, so this matches the line below.
                this.SetImageType(val);
                this.SetImageTypeCheck(val);
                this.m_deliveryImgDesc.Format = val ? IqImageFormats.Binary : IqImageFormats.Grayscale;
                // The starting formats are recorded so HasDataChanged can detect edits made
                // through the menu.
                this.m_StartingDeliveryFormat = this.m_deliveryImgDesc.Format;
                val = 0 != Convert.ToInt32(configData.Get("PostalImageFormat"));
                this.m_usPostalImgDesc.Format = val ? IqImageFormats.Binary : IqImageFormats.Grayscale;
                this.m_StartingPostalFormat = this.m_usPostalImgDesc.Format;
                // The open manager is passed to both readers, and each swallows its own errors, so
                // a failure in the symbology section does not stop the IQ settings from loading.
                this.ReadSymbologySettings(ref exmConfig);
                this.ReadIQImageSettings(ref exmConfig);
            }
            catch (Exception)
            {
            }
            if (exmConfig != null)
            {
                exmConfig.Dispose();
            }
        }

        /// <summary>
        /// Applies each saved enable flag to the decoder's permanent settings; a key that is
        /// missing or holds anything other than "false" counts as enabled.
        /// </summary>
        private void ReadSymbologySettings(ref ConfigurationManagerEXM exmConfig)
        {
            try
            {
                // Five configurators, one for each symbology that the constructor enables.
                SymbologyConfigurator aztecConfigurator = new SymbologyConfigurator(SymbologyConfigurator.Symbologies.AztecDecode);
                SymbologyConfigurator code128Configurator = new SymbologyConfigurator(SymbologyConfigurator.Symbologies.Code128);
                SymbologyConfigurator code39Configurator = new SymbologyConfigurator(SymbologyConfigurator.Symbologies.Code39);
                SymbologyConfigurator codabarConfigurator = new SymbologyConfigurator(SymbologyConfigurator.Symbologies.Codabar);
                SymbologyConfigurator pdf417configurator = new SymbologyConfigurator(SymbologyConfigurator.Symbologies.PDF417);
                string section = "ConfigDoc/Section[@name='Symbologies']";
                NameValueCollection configData = exmConfig.ReadSection(section);
                // Only the exact lowercase string "false" disables a symbology, so "False", "0" or
                // a missing key all leave it enabled.
                bool sym = configData.Get("AztecEnabled") != "false";
                // ReadConfig loads the current permanent settings, so that WriteConfig writes back
                // only the Enabled bit after the mask is narrowed. These writes come after the
                // constructor's EnableSymbology calls, because ReadExmFiles runs later in the
                // constructor.
                aztecConfigurator.ReadConfig(DecodeAssembly.SetupTypes.PermanentPowerRam);
                // The mask is narrowed to the status bit, so WriteConfig changes only enabled or
                // disabled and leaves the other options alone.
                aztecConfigurator.Mask &= SymbologyConfigurator.BitMasks.Status;
                if (sym)
                {
                    aztecConfigurator.Flags |= SymbologyConfigurator.SymbologyFlags.Enabled;
                }
                else
                {
                    aztecConfigurator.Flags &= ~SymbologyConfigurator.SymbologyFlags.Enabled;
                }
                aztecConfigurator.WriteConfig();
                // The same read, narrow, set and write sequence repeats for each symbology in
                // turn. An exception on one skips all the ones after it, since they share a single
                // try block.
                sym = configData.Get("CodaBarEnabled") != "false";
                codabarConfigurator.ReadConfig(DecodeAssembly.SetupTypes.PermanentPowerRam);
                codabarConfigurator.Mask &= SymbologyConfigurator.BitMasks.Status;
                if (sym)
                {
                    codabarConfigurator.Flags |= SymbologyConfigurator.SymbologyFlags.Enabled;
                }
                else
                {
                    codabarConfigurator.Flags &= ~SymbologyConfigurator.SymbologyFlags.Enabled;
                }
                codabarConfigurator.WriteConfig();
                sym = configData.Get("Code128Enabled") != "false";
                code128Configurator.ReadConfig(DecodeAssembly.SetupTypes.PermanentPowerRam);
                code128Configurator.Mask &= SymbologyConfigurator.BitMasks.Status;
                if (sym)
                {
                    code128Configurator.Flags |= SymbologyConfigurator.SymbologyFlags.Enabled;
                }
                else
                {
                    code128Configurator.Flags &= ~SymbologyConfigurator.SymbologyFlags.Enabled;
                }
                code128Configurator.WriteConfig();
                sym = configData.Get("Code39Enabled") != "false";
                code39Configurator.ReadConfig(DecodeAssembly.SetupTypes.PermanentPowerRam);
                code39Configurator.Mask &= SymbologyConfigurator.BitMasks.Status;
                if (sym)
                {
                    code39Configurator.Flags |= SymbologyConfigurator.SymbologyFlags.Enabled;
                }
                else
                {
                    code39Configurator.Flags &= ~SymbologyConfigurator.SymbologyFlags.Enabled;
                }
                code39Configurator.WriteConfig();
                sym = configData.Get("PDFEnabled") != "false";
                pdf417configurator.ReadConfig(DecodeAssembly.SetupTypes.PermanentPowerRam);
                pdf417configurator.Mask &= SymbologyConfigurator.BitMasks.Status;
                if (sym)
                {
                    pdf417configurator.Flags |= SymbologyConfigurator.SymbologyFlags.Enabled;
                }
                else
                {
                    pdf417configurator.Flags &= ~SymbologyConfigurator.SymbologyFlags.Enabled;
                }
                pdf417configurator.WriteConfig();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads the Noformat tab's descriptor and a copy of its values used as the baseline for
        /// change detection.
        /// </summary>
        private void ReadIQImageSettings(ref ConfigurationManagerEXM exmConfig)
        {
            try
            {
                // This section is selected by its id attribute, unlike the General section, which
                // is selected by name.
                string section = "ConfigDoc/Section[@id='IQSettings']";
                NameValueCollection configData = exmConfig.ReadSection(section);
                // A missing key becomes 0 through Convert. If AspectRatio comes out as 0, the
                // constructor treats the IQ settings as absent and gives the settings form its own
                // defaults.
                this.m_intelImgDesc.OffsetX = Convert.ToInt32(configData.Get("XOffset"));
                this.m_intelImgDesc.OffsetY = Convert.ToInt32(configData.Get("YOffset"));
                this.m_intelImgDesc.Width = Convert.ToInt32(configData.Get("Width"));
                this.m_intelImgDesc.Height = Convert.ToInt32(configData.Get("Height"));
                this.m_intelImgDesc.AspectRatio = Convert.ToInt32(configData.Get("AspectRatio"));
                this.m_intelImgDesc.Resolution = Convert.ToInt32(configData.Get("Resolution"));
                // Only 0 means grayscale; any other value means binary.
                this.m_intelImgDesc.Format = (Convert.ToInt32(configData.Get("ImageFormat")) == 0) ? IqImageFormats.Grayscale : IqImageFormats.Binary;
                // The baseline receives the seven values just read. If an exception stops the
                // block earlier, the baseline keeps its initial values, while the descriptor may
                // already hold some of the new ones.
                this.m_StartingIntelImgDesc.AspectRatio = this.m_intelImgDesc.AspectRatio;
                this.m_StartingIntelImgDesc.Format = this.m_intelImgDesc.Format;
                this.m_StartingIntelImgDesc.Height = this.m_intelImgDesc.Height;
                this.m_StartingIntelImgDesc.OffsetX = this.m_intelImgDesc.OffsetX;
                this.m_StartingIntelImgDesc.OffsetY = this.m_intelImgDesc.OffsetY;
                this.m_StartingIntelImgDesc.Resolution = this.m_intelImgDesc.Resolution;
                this.m_StartingIntelImgDesc.Width = this.m_intelImgDesc.Width;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the network, general, symbology and IQ settings; each group has its own try
        /// block, so one failure does not skip the others.
        /// </summary>
        private void WriteExmFiles()
        {
            string section = null;
            ConfigurationManagerEXM exmConfig = null;
            try
            {
                // The RF values are always written to the IQImageDemo section, even when
                // ReadExmFiles read them from ImageDemo.
                exmConfig = new ConfigurationManagerEXM(this.exmRfFileName);
                section = string.Format("{0}/Key[@id='{1}']", iqImageDemoSection, "IPAddress");
                exmConfig.WriteSetting(section, this.hostAddress);
                section = string.Format("{0}/Key[@id='{1}']", iqImageDemoSection, "TCPPort");
                exmConfig.WriteSetting(section, this.imagePort.ToString());
            }
            catch (Exception)
            {
            }
            if (exmConfig != null)
            {
                exmConfig.Dispose();
            }
            try
            {
                exmConfig = new ConfigurationManagerEXM(this.exmFileName);
                // Flags are written as "1" or "0", matching the value != 0 test used when reading.
                exmConfig.WriteSetting("ConfigDoc/Section[@name='General']/Key[@id='AutoSend']", this.bAutoSend ? "1" : "0");
                exmConfig.WriteSetting("ConfigDoc/Section[@name='General']/Key[@id='RFEnable']", this.bEnableSend ? "1" : "0");
                // Inverted on write to match ReadExmFiles: hidden warnings are stored as 0.
                exmConfig.WriteSetting("ConfigDoc/Section[@name='General']/Key[@id='RFWarnings']", this.bHideWarnings ? "0" : "1");
                exmConfig.WriteSetting("ConfigDoc/Section[@name='General']/Key[@id='RetryCount']", this.nRetryCount.ToString());
                exmConfig.WriteSetting("ConfigDoc/Section[@name='General']/Key[@id='Sound']", this.bPlaySounds ? "1" : "0");
                exmConfig.WriteSetting("ConfigDoc/Section[@name='General']/Key[@id='DeliveryImageFormat']", (this.m_deliveryImgDesc.Format == IqImageFormats.Grayscale) ? "0" : "1");
                exmConfig.WriteSetting("ConfigDoc/Section[@name='General']/Key[@id='PostalImageFormat']", (this.m_usPostalImgDesc.Format == IqImageFormats.Grayscale) ? "0" : "1");
            }
            catch (Exception)
            {
            }
            if (exmConfig != null)
            {
                exmConfig.Dispose();
            }
            try
            {
                SymbologyConfigurator aztecConfigurator = new SymbologyConfigurator(SymbologyConfigurator.Symbologies.AztecDecode);
                SymbologyConfigurator code128Configurator = new SymbologyConfigurator(SymbologyConfigurator.Symbologies.Code128);
                SymbologyConfigurator code39Configurator = new SymbologyConfigurator(SymbologyConfigurator.Symbologies.Code39);
                SymbologyConfigurator codabarConfigurator = new SymbologyConfigurator(SymbologyConfigurator.Symbologies.Codabar);
                SymbologyConfigurator pdf417configurator = new SymbologyConfigurator(SymbologyConfigurator.Symbologies.PDF417);
                // The symbology flags are written from the decoder's current permanent settings,
                // not from any field of this class.
                exmConfig = new ConfigurationManagerEXM(this.exmFileName);
                // The mask is set to All before reading so that the Enabled flag read back is the
                // decoder's current value.
                aztecConfigurator.Mask = SymbologyConfigurator.BitMasks.All;
                aztecConfigurator.ReadConfig(DecodeAssembly.SetupTypes.PermanentPowerRam);
                // The Enabled bit is tested against zero and written as "true" or "false", the
                // strings that ReadSymbologySettings compares with.
                bool sym = (aztecConfigurator.Flags & SymbologyConfigurator.SymbologyFlags.Enabled) > 0;
                exmConfig.WriteSetting("ConfigDoc/Section[@name='Symbologies']/Key[@id='AztecEnabled']", sym ? "true" : "false");
                codabarConfigurator.Mask = SymbologyConfigurator.BitMasks.All;
                codabarConfigurator.ReadConfig(DecodeAssembly.SetupTypes.PermanentPowerRam);
                sym = (codabarConfigurator.Flags & SymbologyConfigurator.SymbologyFlags.Enabled) > 0;
                exmConfig.WriteSetting("ConfigDoc/Section[@name='Symbologies']/Key[@id='CodaBarEnabled']", sym ? "true" : "false");
                code128Configurator.Mask = SymbologyConfigurator.BitMasks.All;
                code128Configurator.ReadConfig(DecodeAssembly.SetupTypes.PermanentPowerRam);
                sym = (code128Configurator.Flags & SymbologyConfigurator.SymbologyFlags.Enabled) > 0;
                exmConfig.WriteSetting("ConfigDoc/Section[@name='Symbologies']/Key[@id='Code128Enabled']", sym ? "true" : "false");
                code39Configurator.Mask = SymbologyConfigurator.BitMasks.All;
                code39Configurator.ReadConfig(DecodeAssembly.SetupTypes.PermanentPowerRam);
                sym = (code39Configurator.Flags & SymbologyConfigurator.SymbologyFlags.Enabled) > 0;
                exmConfig.WriteSetting("ConfigDoc/Section[@name='Symbologies']/Key[@id='Code39Enabled']", sym ? "true" : "false");
                pdf417configurator.Mask = SymbologyConfigurator.BitMasks.All;
                pdf417configurator.ReadConfig(DecodeAssembly.SetupTypes.PermanentPowerRam);
                sym = (pdf417configurator.Flags & SymbologyConfigurator.SymbologyFlags.Enabled) > 0;
                exmConfig.WriteSetting("ConfigDoc/Section[@name='Symbologies']/Key[@id='PDFEnabled']", sym ? "true" : "false");
            }
            catch (Exception)
            {
            }
            if (exmConfig != null)
            {
                exmConfig.Dispose();
            }
            try
            {
                exmConfig = new ConfigurationManagerEXM(this.exmFileName);
                // The Noformat region is written to the same IQSettings keys that
                // ReadIQImageSettings reads.
                section = string.Format("{0}/Key[@id='{1}']", "ConfigDoc/Section[@id='IQSettings']", "XOffset");
                exmConfig.WriteSetting(section, this.m_intelImgDesc.OffsetX.ToString());
                section = string.Format("{0}/Key[@id='{1}']", "ConfigDoc/Section[@id='IQSettings']", "YOffset");
                exmConfig.WriteSetting(section, this.m_intelImgDesc.OffsetY.ToString());
                section = string.Format("{0}/Key[@id='{1}']", "ConfigDoc/Section[@id='IQSettings']", "AspectRatio");
                exmConfig.WriteSetting(section, this.m_intelImgDesc.AspectRatio.ToString());
                section = string.Format("{0}/Key[@id='{1}']", "ConfigDoc/Section[@id='IQSettings']", "Height");
                exmConfig.WriteSetting(section, this.m_intelImgDesc.Height.ToString());
                section = string.Format("{0}/Key[@id='{1}']", "ConfigDoc/Section[@id='IQSettings']", "Width");
                exmConfig.WriteSetting(section, this.m_intelImgDesc.Width.ToString());
                section = string.Format("{0}/Key[@id='{1}']", "ConfigDoc/Section[@id='IQSettings']", "Resolution");
                exmConfig.WriteSetting(section, this.m_intelImgDesc.Resolution.ToString());
                // Grayscale is stored as 0 and any other format as 1, matching the reading rule in
                // ReadIQImageSettings.
                int iVal = (this.m_intelImgDesc.Format == IqImageFormats.Grayscale) ? 0 : 1;
                section = string.Format("{0}/Key[@id='{1}']", "ConfigDoc/Section[@id='IQSettings']", "ImageFormat");
                exmConfig.WriteSetting(section, iVal.ToString());
            }
            catch (Exception)
            {
            }
            if (exmConfig != null)
            {
                exmConfig.Dispose();
            }
        }

        /// <summary>
        /// Makes sure both settings files exist under \Honeywell, copying a .default file from the
        /// program folder when one is missing.
        /// </summary>
        private void VerifyExmFilesExist()
        {
            try
            {
                // The default files are looked up beside the running executable, using the
                // directory part of its location.
                string pathCodeBase = Assembly.GetExecutingAssembly().Location;
                string path = Path.GetDirectoryName(pathCodeBase);
                // The file name is the assembly name plus ".exe.config.exm".
                string file = Assembly.GetExecutingAssembly().GetName().Name + ".exe.config.exm";
                this.exmFileName = ipsmDirectory + @"\" + file;
                if (!File.Exists(this.exmFileName))
                {
                    // The copy uses the assembly name, so renaming the executable changes which
                    // config and default file are used.
                    File.Copy(path + @"\" + file + ".default", this.exmFileName, true);
                }
                // The RF file name is fixed, unlike the main file name, which follows the assembly
                // name.
                this.exmRfFileName = ipsmDirectory + @"\DemoRfSettings.exm";
                if (!File.Exists(this.exmRfFileName))
                {
                    File.Copy(path + @"\DemoRfSettings.exm.default", this.exmRfFileName, true);
                }
            }
            catch (Exception err)
            {
                // The error is only shown. The constructor still calls ReadExmFiles next, and that
                // method catches its own errors and keeps the defaults.
                MessageBox.Show(err.Message, Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Compares every persisted setting with its value at load, plus the shared DataDirty flag;
        /// true means the user should be asked to save.
        /// </summary>
        private bool HasDataChanged()
        {
            // Every check can only set the result to true and none resets it, so a single
            // difference is enough to trigger the save prompt.
            bool bSettingsChanged = false;
            try
            {
                if (this.hostAddress != this.startingHostAddress)
                {
                    bSettingsChanged = true;
                }
                if (this.imagePort != this.startingImagePort)
                {
                    bSettingsChanged = true;
                }
                if (this.bAutoSend != this.startingAutoSend)
                {
                    bSettingsChanged = true;
                }
                if (this.bEnableSend != this.startingEnableSend)
                {
                    bSettingsChanged = true;
                }
                if (this.bHideWarnings != this.startingHideWarnings)
                {
                    bSettingsChanged = true;
                }
                if (this.bPlaySounds != this.startingPlaySounds)
                {
                    bSettingsChanged = true;
                }
                // A flag shared through clsGlobals. It marks the data as changed even when none of
                // the fields compared here differ.
                if (clsGlobals.DataDirty)
                {
                    bSettingsChanged = true;
                }
                if (this.m_StartingDeliveryFormat != this.m_deliveryImgDesc.Format)
                {
                    bSettingsChanged = true;
                }
                if (this.m_StartingPostalFormat != this.m_usPostalImgDesc.Format)
                {
                    bSettingsChanged = true;
                }
                if (this.m_StartingIntelImgDesc.AspectRatio != this.m_intelImgDesc.AspectRatio)
                {
                    bSettingsChanged = true;
                }
                if (this.m_StartingIntelImgDesc.Format != this.m_intelImgDesc.Format)
                {
                    bSettingsChanged = true;
                }
                if (this.m_StartingIntelImgDesc.Height != this.m_intelImgDesc.Height)
                {
                    bSettingsChanged = true;
                }
                if (this.m_StartingIntelImgDesc.OffsetX != this.m_intelImgDesc.OffsetX)
                {
                    bSettingsChanged = true;
                }
                if (this.m_StartingIntelImgDesc.OffsetY != this.m_intelImgDesc.OffsetY)
                {
                    bSettingsChanged = true;
                }
                if (this.m_StartingIntelImgDesc.Resolution != this.m_intelImgDesc.Resolution)
                {
                    bSettingsChanged = true;
                }
                if (this.m_StartingIntelImgDesc.Width != this.m_intelImgDesc.Width)
                {
                    bSettingsChanged = true;
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
            return bSettingsChanged;
        }

        private void menuItemExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Saves the current tab's text as ASCII under the name the user picks; the chosen name is
        /// kept as the default for that tab next time.
        /// </summary>
        private void menuItemSaveBarCode_Click(object sender, EventArgs e)
        {
            // The selected index also indexes the remembered file names, which hold four entries,
            // one per tab.
            int nIndex = this.IqTabControl.SelectedIndex;
            string[] ext = new string[] { ".txt" };
            SaveFileDialog saveDialog = new SaveFileDialog();
            // The dialog opens on the remembered name without its extension. The first time, this
            // is the tab caption, for example "\Delivery".
            saveDialog.FileName = this.RemoveFileExtension(this.m_strTextFilename[nIndex]);
            saveDialog.Filter = "Text Files (*.txt)|*.txt";
            saveDialog.FilterIndex = 1;
            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                this.m_strTextFilename[nIndex] = saveDialog.FileName;
                // There is only one filter, so FilterIndex - 1 is 0.
                this.m_strTextFilename[nIndex] = this.ReplaceFileExtension(this.m_strTextFilename[nIndex], ext[saveDialog.FilterIndex - 1]);
                try
                {
                    // FileMode.Create replaces an existing file. Encoding.ASCII writes characters
                    // outside ASCII as '?'.
                    StreamWriter strmDataFile = new StreamWriter(new FileStream(this.m_strTextFilename[nIndex], FileMode.Create), Encoding.ASCII);
                    switch (((TabPages)nIndex))
                    {
                        case TabPages.DeliveryPage:
                            // The Delivery tab writes the tracking number and the address on
                            // separate lines, in the same order as they appear on screen.
                            strmDataFile.Write(this.textBoxTracking.Text + Environment.NewLine + this.textBoxDeliveryAddress.Text);
                            break;

                        case TabPages.PostalPage:
                            strmDataFile.Write(this.PostalBarCodeBox.Text);
                            break;

                        case TabPages.EmbeddedPage:
                            // The Embed tab writes the barcode text, then the six parameter
                            // labels, each on its own line indented by four spaces, for example "
                            // W: 100".
                            strmDataFile.Write(this.textBoxEmbeddedBarCode.Text + Environment.NewLine);
                            strmDataFile.Write(string.Format("    {0}{1}", this.labelAspectRatio.Text, Environment.NewLine));
                            strmDataFile.Write(string.Format("    {0}{1}", this.labelBitsPerPixel.Text, Environment.NewLine));
                            strmDataFile.Write(string.Format("    {0}{1}", this.labelOffsetX.Text, Environment.NewLine));
                            strmDataFile.Write(string.Format("    {0}{1}", this.labelOffsetY.Text, Environment.NewLine));
                            strmDataFile.Write(string.Format("    {0}{1}", this.labelWidth.Text, Environment.NewLine));
                            strmDataFile.Write(string.Format("    {0}", this.labelHeight.Text));
                            break;

                        case TabPages.UnformattedPage:
                            strmDataFile.Write(this.IqBarCodeBox.Text);
                            break;
                    }
                    strmDataFile.Close();
                }
                catch (Exception err)
                {
                    MessageBox.Show(err.Message, "Save IQ BarCode", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
            }
        }

        /// <summary>
        /// Saves the current tab's image in the format chosen by filter; the format and the file
        /// name are kept for next time.
        /// </summary>
        private void menuItemSaveImage_Click(object sender, EventArgs e)
        {
            int nIndex = this.IqTabControl.SelectedIndex;
            // These arrays run in parallel: filter i + 1 in the dialog matches imgFmt[i] and
            // ext[i].
            ImageFormat[] imgFmt = new ImageFormat[] { ImageFormat.Jpeg, ImageFormat.Bmp, ImageFormat.Gif, ImageFormat.Png };
            string[] ext = new string[] { ".jpg", ".bmp", ".gif", ".png" };
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.FileName = this.RemoveFileExtension(this.m_strImgFilename[nIndex]);
            saveDialog.Filter = "JPEG (*.jpg)|*.jpg|Windows Bitmap (*.bmp)|*.bmp|GIF (*.gif)|*.gif|PNG (*.png)|*.png";
            // Preselects the filter that matches the last format used.
            for (int i = 0; i < imgFmt.Length; i++)
            {
                if (this.m_imgFmt == imgFmt[i])
                {
                    saveDialog.FilterIndex = i + 1;
                }
            }
            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                this.m_strImgFilename[nIndex] = saveDialog.FileName;
                // FilterIndex is 1-based. For example, choosing the second filter gives Bmp and
                // ".bmp".
                this.m_imgFmt = imgFmt[saveDialog.FilterIndex - 1];
                this.m_strImgFilename[nIndex] = this.ReplaceFileExtension(this.m_strImgFilename[nIndex], ext[saveDialog.FilterIndex - 1]);
                try
                {
                    switch (((TabPages)nIndex))
                    {
                        case TabPages.DeliveryPage:
                            // The menu is enabled only after a success, or on a tab that already
                            // shows an image. Any exception from Save is caught and shown below.
                            this.pictureBoxDelivery.Image.Save(this.m_strImgFilename[nIndex], this.m_imgFmt);
                            break;

                        case TabPages.PostalPage:
                            this.PostalPictureBox.Image.Save(this.m_strImgFilename[nIndex], this.m_imgFmt);
                            break;

                        case TabPages.EmbeddedPage:
                            this.pictureBoxEmbedded.Image.Save(this.m_strImgFilename[nIndex], this.m_imgFmt);
                            break;

                        case TabPages.UnformattedPage:
                            this.IqPictureBox.Image.Save(this.m_strImgFilename[nIndex], this.m_imgFmt);
                            break;
                    }
                }
                catch (Exception err)
                {
                    MessageBox.Show(err.Message, "Save IQ Image", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
            }
        }

        private void menuItemAbout_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog is given the executing assembly.
                AboutBox dlgAboutBox = new AboutBox(Assembly.GetExecutingAssembly(), true);
                dlgAboutBox.ShowDialog();
                dlgAboutBox.Dispose();
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, "About IQ Image", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        private void menuItemSounds_Click(object sender, EventArgs e)
        {
            // The change is saved only if the user agrees when closing, because HasDataChanged
            // compares this value with startingPlaySounds.
            this.bPlaySounds = !this.bPlaySounds;
            this.menuItemSounds.Checked = this.bPlaySounds;
        }

        private void menuItemAutoSend_Click(object sender, EventArgs e)
        {
            // This controls whether IqImageEvent calls SendDataToHost after each successful image.
            this.bAutoSend = !this.bAutoSend;
            this.menuItemAutoSend.Checked = this.bAutoSend;
        }

        private void menuItemClear_Click(object sender, EventArgs e)
        {
            // CaptureIqImage also calls this before every capture.
            this.ClearCurrentPage();
        }

        /// <summary>
        /// Edits the Noformat tab's capture region in the settings form and takes back what the
        /// form returns.
        /// </summary>
        private void menuItemCapture_Click(object sender, EventArgs e)
        {
            // The descriptor is read back after ShowDialog returns, whatever the dialog result,
            // and the menu checks are then set to match its format.
            this.m_frmIQSettings.IntellImgDesc_Settings = this.m_intelImgDesc;
            this.m_frmIQSettings.ShowDialog();
            this.m_intelImgDesc = this.m_frmIQSettings.IntellImgDesc_Settings;
            this.SetImageTypeCheck(this.m_intelImgDesc.Format == IqImageFormats.Binary);
        }

        private void menuItemSymbologies_Click(object sender, EventArgs e)
        {
            // The form is shown modally. Any symbology changes it makes reach the file only
            // through WriteExmFiles, which reads them back from the decoder.
            SymEnables frm = new SymEnables();
            frm.ShowDialog();
        }

        /// <summary>
        /// Starts a capture on the trigger key if none is running; Escape closes the form.
        /// </summary>
        private void IQImage_KeyDown(object sender, KeyEventArgs e)
        {
            // bInTriggerDown is set for the length of this handler, so a key event that arrives
            // while it is still running is ignored.
            if (!this.bInTriggerDown)
            {
                this.bInTriggerDown = true;
                // Escape closes the form whatever the capture state is.
                if (e.KeyCode == Keys.Escape)
                {
                    this.Close();
                }
                else if (((e.KeyCode == (Keys.A | Keys.F17)) && !this.bCapturing) && !this.bKeyDown)
                {
                    // Both flags are set before the capture starts, so a repeated key event cannot
                    // start a second capture while this one runs.
                    this.bKeyDown = true;
                    this.bCapturing = true;
                    this.m_decodeAssembly.Device.SetLED(Device.LedColor.green, Device.LedState.on);
                    // The deadline is set once per trigger press, so that the retries in
                    // IqImageEvent all share one 30-second window.
                    this.uStopTime = GetTickCount() + (uint)this.m_decodeAssembly.ScanTimeout;
                    this.CaptureIqImage();
                }
                // The guard is released on every path, including when the key was neither Escape
                // nor the trigger.
                this.bInTriggerDown = false;
            }
        }

        /// <summary>
        /// Releasing the trigger cancels any capture still in progress and turns off both LEDs.
        /// </summary>
        private void IQImage_KeyUp(object sender, KeyEventArgs e)
        {
            // Only the key checked by IQImage_KeyDown is handled; other key releases are ignored.
            if (e.KeyCode == (Keys.A | Keys.F17))
            {
                if (this.bCapturing)
                {
                    // The cancel is requested only while a capture is running; the LEDs below are
                    // switched off in every case.
                    this.m_decodeAssembly.CancelCaptureIqImage();
                    this.bCapturing = false;
                }
                if (this.bKeyDown)
                {
                    this.bKeyDown = false;
                }
                this.m_decodeAssembly.Device.SetLED(Device.LedColor.green, Device.LedState.off);
                this.m_decodeAssembly.Device.SetLED(Device.LedColor.red, Device.LedState.off);
            }
        }

        /// <summary>
        /// Updates menu state for the new tab; skipped while capturing, so the menus reflect the
        /// capture already underway.
        /// </summary>
        private void IqTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The menu state is left as it is during a capture. The result handler sets it when
            // the capture ends, for whichever tab is current at that moment.
            if (!this.bCapturing)
            {
                switch ((TabPages)this.IqTabControl.SelectedIndex)
                {
                    case TabPages.DeliveryPage:
                        // Save and send are enabled only when the tab shows text or an image, and
                        // send follows the save image state.
                        this.menuItemSaveBarCode.Enabled = this.textBoxTracking.Text.Length != 0;
                        this.menuItemSaveImage.Enabled = this.pictureBoxDelivery.Image != null;
                        this.menuItemSendImage.Enabled = this.menuItemSaveImage.Enabled;
                        // The Capture menu edits only the Noformat region, so it is disabled here
                        // and enabled only on that tab.
                        this.menuItemCapture.Enabled = false;
                        this.menuItemImageType.Enabled = true;
                        this.SetImageTypeCheck(this.m_deliveryImgDesc.Format == IqImageFormats.Binary);
                        return;

                    case TabPages.PostalPage:
                        this.menuItemSaveBarCode.Enabled = this.PostalBarCodeBox.Text.Length != 0;
                        this.menuItemSaveImage.Enabled = this.PostalPictureBox.Image != null;
                        this.menuItemSendImage.Enabled = this.menuItemSaveImage.Enabled;
                        this.menuItemCapture.Enabled = false;
                        this.menuItemImageType.Enabled = true;
                        this.SetImageTypeCheck(this.m_usPostalImgDesc.Format == IqImageFormats.Binary);
                        return;

                    case TabPages.EmbeddedPage:
                        this.menuItemSaveBarCode.Enabled = this.textBoxEmbeddedBarCode.Text.Length != 0;
                        this.menuItemSaveImage.Enabled = this.pictureBoxEmbedded.Image != null;
                        this.menuItemSendImage.Enabled = this.menuItemSaveImage.Enabled;
                        // The Embed tab's image type comes from its barcode, so the type menu is
                        // disabled there.
                        this.menuItemCapture.Enabled = false;
                        this.menuItemImageType.Enabled = false;
                        return;

                    case TabPages.UnformattedPage:
                        // The Noformat text is restored from m_strBarCode, which keeps the last
                        // result even after the box is cleared.
                        this.IqBarCodeBox.Text = this.m_strBarCode;
                        this.menuItemSaveBarCode.Enabled = this.IqBarCodeBox.Text.Length != 0;
                        this.menuItemSaveImage.Enabled = this.IqPictureBox.Image != null;
                        this.menuItemSendImage.Enabled = this.menuItemSaveImage.Enabled;
                        this.menuItemCapture.Enabled = true;
                        this.menuItemImageType.Enabled = true;
                        this.SetImageTypeCheck(this.m_intelImgDesc.Format == IqImageFormats.Binary);
                        return;
                }
            }
        }

        /// <summary>
        /// Builds the menus and the four tab pages. The pages are added to IqTabControl in the
        /// order Delivery, Postal, Embed, Noformat, which is the order TabPages assumes. Every text
        /// box, the tab control and the form itself send KeyDown and KeyUp to the same two
        /// handlers, so the trigger key works whichever control has focus.
        /// </summary>
        private void InitializeComponent()
        {
            this.iqMainMenu = new MainMenu();
            this.menuItemFile = new MenuItem();
            this.menuItemSaveBarCode = new MenuItem();
            this.menuItemSaveImage = new MenuItem();
            this.menuItem10 = new MenuItem();
            this.menuItemAutoSend = new MenuItem();
            this.menuItemSendImage = new MenuItem();
            this.menuItem1 = new MenuItem();
            this.menuItemExit = new MenuItem();
            this.menuItemSettings = new MenuItem();
            this.menuItemSymbologies = new MenuItem();
            this.menuItemRFSettings = new MenuItem();
            this.menuItemCapture = new MenuItem();
            this.menuItem2 = new MenuItem();
            this.menuItemImageType = new MenuItem();
            this.menuItemBinary = new MenuItem();
            this.menuItemGrayScale = new MenuItem();
            this.menuItemSounds = new MenuItem();
            this.menuItemView = new MenuItem();
            this.menuItemClear = new MenuItem();
            this.menuItemHelp = new MenuItem();
            this.menuItemAbout = new MenuItem();
            this.unTabPage = new TabPage();
            this.labelBarCode = new Label();
            this.labelUnformatted = new Label();
            this.IqBarCodeBox = new TextBox();
            this.IqPicturePanel = new Panel();
            this.IqPictureBox = new PictureBox();
            this.PostalPage = new TabPage();
            this.labelPostalTracking = new Label();
            this.labelPostalImage = new Label();
            this.PostalBarCodeBox = new TextBox();
            this.PostalPanel = new Panel();
            this.PostalPictureBox = new PictureBox();
            this.deliveryTabPage = new TabPage();
            this.panelDelivery = new Panel();
            this.pictureBoxDelivery = new PictureBox();
            this.textBoxDeliveryAddress = new TextBox();
            this.textBoxTracking = new TextBox();
            this.labelImage = new Label();
            this.labelAddress = new Label();
            this.labelTrackingNumber = new Label();
            this.IqTabControl = new TabControl();
            this.EmbeddedPage = new TabPage();
            this.panelEmbeddedImage = new Panel();
            this.pictureBoxEmbedded = new PictureBox();
            this.panelSettings = new Panel();
            this.labelSettings = new Label();
            this.labelHeight = new Label();
            this.labelWidth = new Label();
            this.labelOffsetY = new Label();
            this.labelOffsetX = new Label();
            this.labelBitsPerPixel = new Label();
            this.labelAspectRatio = new Label();
            this.labelEmbeddedBarcode = new Label();
            this.textBoxEmbeddedBarCode = new TextBox();
            this.labelIqImage = new Label();
            this.unTabPage.SuspendLayout();
            this.IqPicturePanel.SuspendLayout();
            this.PostalPage.SuspendLayout();
            this.PostalPanel.SuspendLayout();
            this.deliveryTabPage.SuspendLayout();
            this.panelDelivery.SuspendLayout();
            this.IqTabControl.SuspendLayout();
            this.EmbeddedPage.SuspendLayout();
            this.panelEmbeddedImage.SuspendLayout();
            this.panelSettings.SuspendLayout();
            base.SuspendLayout();
            this.iqMainMenu.MenuItems.Add(this.menuItemFile);
            this.iqMainMenu.MenuItems.Add(this.menuItemSettings);
            this.iqMainMenu.MenuItems.Add(this.menuItemView);
            this.iqMainMenu.MenuItems.Add(this.menuItemHelp);
            this.menuItemFile.MenuItems.Add(this.menuItemSaveBarCode);
            this.menuItemFile.MenuItems.Add(this.menuItemSaveImage);
            this.menuItemFile.MenuItems.Add(this.menuItem10);
            this.menuItemFile.MenuItems.Add(this.menuItemAutoSend);
            this.menuItemFile.MenuItems.Add(this.menuItemSendImage);
            this.menuItemFile.MenuItems.Add(this.menuItem1);
            this.menuItemFile.MenuItems.Add(this.menuItemExit);
            this.menuItemFile.Text = "File";
            this.menuItemSaveBarCode.Enabled = false;
            this.menuItemSaveBarCode.Text = "Save BarCode";
            this.menuItemSaveBarCode.Click += new EventHandler(this.menuItemSaveBarCode_Click);
            this.menuItemSaveImage.Enabled = false;
            this.menuItemSaveImage.Text = "Save Image";
            this.menuItemSaveImage.Click += new EventHandler(this.menuItemSaveImage_Click);
            this.menuItem10.Text = "-";
            this.menuItemAutoSend.Text = "Auto Send";
            this.menuItemAutoSend.Click += new EventHandler(this.menuItemAutoSend_Click);
            this.menuItemSendImage.Enabled = false;
            this.menuItemSendImage.Text = "Send Current";
            this.menuItemSendImage.Click += new EventHandler(this.menuItemSendImage_Click);
            this.menuItem1.Text = "-";
            this.menuItemExit.Text = "Exit             (Esc)";
            this.menuItemExit.Click += new EventHandler(this.menuItemExit_Click);
            this.menuItemSettings.MenuItems.Add(this.menuItemSymbologies);
            this.menuItemSettings.MenuItems.Add(this.menuItemRFSettings);
            this.menuItemSettings.MenuItems.Add(this.menuItemCapture);
            this.menuItemSettings.MenuItems.Add(this.menuItem2);
            this.menuItemSettings.MenuItems.Add(this.menuItemImageType);
            this.menuItemSettings.MenuItems.Add(this.menuItemSounds);
            this.menuItemSettings.Text = "Settings";
            this.menuItemSymbologies.Text = "Symbology";
            this.menuItemSymbologies.Click += new EventHandler(this.menuItemSymbologies_Click);
            this.menuItemRFSettings.Text = "Port Config";
            this.menuItemRFSettings.Click += new EventHandler(this.menuItemRFSettings_Click);
            this.menuItemCapture.Enabled = false;
            this.menuItemCapture.Text = "Unformatted Tab";
            this.menuItemCapture.Click += new EventHandler(this.menuItemCapture_Click);
            this.menuItem2.Text = "-";
            this.menuItemImageType.MenuItems.Add(this.menuItemBinary);
            this.menuItemImageType.MenuItems.Add(this.menuItemGrayScale);
            this.menuItemImageType.Text = "Image Type";
            this.menuItemBinary.Checked = true;
            this.menuItemBinary.Text = "Binary";
            this.menuItemBinary.Click += new EventHandler(this.menuItemBinary_Click);
            this.menuItemGrayScale.Text = "Grayscale";
            this.menuItemGrayScale.Click += new EventHandler(this.menuItemGrayScale_Click);
            this.menuItemSounds.Text = "Sounds";
            this.menuItemSounds.Click += new EventHandler(this.menuItemSounds_Click);
            this.menuItemView.MenuItems.Add(this.menuItemClear);
            this.menuItemView.Text = "View";
            this.menuItemClear.Text = "Clear  View";
            this.menuItemClear.Click += new EventHandler(this.menuItemClear_Click);
            this.menuItemHelp.MenuItems.Add(this.menuItemAbout);
            this.menuItemHelp.Text = "Help";
            this.menuItemAbout.Text = "About";
            this.menuItemAbout.Click += new EventHandler(this.menuItemAbout_Click);
            this.unTabPage.Controls.Add(this.labelBarCode);
            this.unTabPage.Controls.Add(this.labelUnformatted);
            this.unTabPage.Controls.Add(this.IqBarCodeBox);
            this.unTabPage.Controls.Add(this.IqPicturePanel);
            this.unTabPage.Location = new Point(4, 25);
            this.unTabPage.Name = "unTabPage";
            this.unTabPage.Size = new Size(230, 234);
            this.unTabPage.Text = "Noformat";
            this.labelBarCode.Font = new Font("Tahoma", 10f, FontStyle.Bold);
            this.labelBarCode.Location = new Point(1, 141);
            this.labelBarCode.Name = "labelBarCode";
            this.labelBarCode.Size = new Size(229, 18);
            this.labelBarCode.Text = "IQ BarCode";
            this.labelUnformatted.Font = new Font("Tahoma", 10f, FontStyle.Bold);
            this.labelUnformatted.Location = new Point(2, 1);
            this.labelUnformatted.Name = "labelUnformatted";
            this.labelUnformatted.Size = new Size(229, 18);
            this.labelUnformatted.Text = "IQ Image";
            this.IqBarCodeBox.Location = new Point(2, 159);
            this.IqBarCodeBox.Multiline = true;
            this.IqBarCodeBox.Name = "IqBarCodeBox";
            this.IqBarCodeBox.ScrollBars = ScrollBars.Vertical;
            this.IqBarCodeBox.Size = new Size(230, 72);
            this.IqBarCodeBox.TabIndex = 1;
            this.IqBarCodeBox.KeyDown += new KeyEventHandler(this.IQImage_KeyDown);
            this.IqBarCodeBox.KeyUp += new KeyEventHandler(this.IQImage_KeyUp);
            this.IqPicturePanel.BackColor = Color.Black;
            this.IqPicturePanel.Controls.Add(this.IqPictureBox);
            this.IqPicturePanel.Location = new Point(1, 19);
            this.IqPicturePanel.Name = "IqPicturePanel";
            this.IqPicturePanel.Size = new Size(230, 120);
            this.IqPictureBox.BackColor = SystemColors.Window;
            this.IqPictureBox.Location = new Point(1, 1);
            this.IqPictureBox.Name = "IqPictureBox";
            this.IqPictureBox.Size = new Size(228, 118);
            this.IqPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            this.IqPictureBox.Click += new EventHandler(this.OnImageClick);
            this.PostalPage.Controls.Add(this.labelPostalTracking);
            this.PostalPage.Controls.Add(this.labelPostalImage);
            this.PostalPage.Controls.Add(this.PostalBarCodeBox);
            this.PostalPage.Controls.Add(this.PostalPanel);
            this.PostalPage.Location = new Point(4, 25);
            this.PostalPage.Name = "PostalPage";
            this.PostalPage.Size = new Size(230, 234);
            this.PostalPage.Text = "Postal";
            this.labelPostalTracking.Font = new Font("Tahoma", 10f, FontStyle.Bold);
            this.labelPostalTracking.Location = new Point(0, 180);
            this.labelPostalTracking.Name = "labelPostalTracking";
            this.labelPostalTracking.Size = new Size(230, 18);
            this.labelPostalTracking.Text = "Tracking Number";
            this.labelPostalImage.Font = new Font("Tahoma", 10f, FontStyle.Bold);
            this.labelPostalImage.Location = new Point(1, 3);
            this.labelPostalImage.Name = "labelPostalImage";
            this.labelPostalImage.Size = new Size(226, 18);
            this.labelPostalImage.Text = "Image (Name && Address)";
            this.PostalBarCodeBox.Location = new Point(0, 198);
            this.PostalBarCodeBox.Multiline = true;
            this.PostalBarCodeBox.Name = "PostalBarCodeBox";
            this.PostalBarCodeBox.Size = new Size(230, 20);
            this.PostalBarCodeBox.TabIndex = 2;
            this.PostalBarCodeBox.TextAlign = HorizontalAlignment.Center;
            this.PostalBarCodeBox.KeyDown += new KeyEventHandler(this.IQImage_KeyDown);
            this.PostalBarCodeBox.KeyUp += new KeyEventHandler(this.IQImage_KeyUp);
            this.PostalPanel.BackColor = Color.Black;
            this.PostalPanel.Controls.Add(this.PostalPictureBox);
            this.PostalPanel.Location = new Point(0, 21);
            this.PostalPanel.Name = "PostalPanel";
            this.PostalPanel.Size = new Size(230, 154);
            this.PostalPictureBox.BackColor = SystemColors.Window;
            this.PostalPictureBox.Location = new Point(1, 1);
            this.PostalPictureBox.Name = "PostalPictureBox";
            this.PostalPictureBox.Size = new Size(228, 152);
            this.PostalPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            this.PostalPictureBox.Click += new EventHandler(this.OnImageClick);
            this.deliveryTabPage.Controls.Add(this.panelDelivery);
            this.deliveryTabPage.Controls.Add(this.textBoxDeliveryAddress);
            this.deliveryTabPage.Controls.Add(this.textBoxTracking);
            this.deliveryTabPage.Controls.Add(this.labelImage);
            this.deliveryTabPage.Controls.Add(this.labelAddress);
            this.deliveryTabPage.Controls.Add(this.labelTrackingNumber);
            this.deliveryTabPage.Location = new Point(4, 25);
            this.deliveryTabPage.Name = "deliveryTabPage";
            this.deliveryTabPage.Size = new Size(230, 234);
            this.deliveryTabPage.Text = "Delivery";
            this.panelDelivery.BackColor = Color.Black;
            this.panelDelivery.Controls.Add(this.pictureBoxDelivery);
            this.panelDelivery.Location = new Point(4, 136);
            this.panelDelivery.Name = "panelDelivery";
            this.panelDelivery.Size = new Size(223, 96);
            this.pictureBoxDelivery.BackColor = SystemColors.Window;
            this.pictureBoxDelivery.Location = new Point(1, 1);
            this.pictureBoxDelivery.Name = "pictureBoxDelivery";
            this.pictureBoxDelivery.Size = new Size(221, 94);
            this.pictureBoxDelivery.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBoxDelivery.Click += new EventHandler(this.OnImageClick);
            this.textBoxDeliveryAddress.Location = new Point(4, 60);
            this.textBoxDeliveryAddress.Multiline = true;
            this.textBoxDeliveryAddress.Name = "textBoxDeliveryAddress";
            this.textBoxDeliveryAddress.Size = new Size(223, 56);
            this.textBoxDeliveryAddress.TabIndex = 3;
            this.textBoxDeliveryAddress.KeyDown += new KeyEventHandler(this.IQImage_KeyDown);
            this.textBoxDeliveryAddress.KeyUp += new KeyEventHandler(this.IQImage_KeyUp);
            this.textBoxTracking.Location = new Point(4, 18);
            this.textBoxTracking.Name = "textBoxTracking";
            this.textBoxTracking.Size = new Size(223, 23);
            this.textBoxTracking.TabIndex = 0;
            this.textBoxTracking.KeyDown += new KeyEventHandler(this.IQImage_KeyDown);
            this.textBoxTracking.KeyUp += new KeyEventHandler(this.IQImage_KeyUp);
            this.labelImage.Font = new Font("Tahoma", 10f, FontStyle.Bold);
            this.labelImage.Location = new Point(4, 117);
            this.labelImage.Name = "labelImage";
            this.labelImage.Size = new Size(223, 18);
            this.labelImage.Text = "Image:";
            this.labelAddress.Font = new Font("Tahoma", 10f, FontStyle.Bold);
            this.labelAddress.Location = new Point(4, 42);
            this.labelAddress.Name = "labelAddress";
            this.labelAddress.Size = new Size(223, 18);
            this.labelAddress.Text = "Address:";
            this.labelTrackingNumber.Font = new Font("Tahoma", 10f, FontStyle.Bold);
            this.labelTrackingNumber.Location = new Point(4, 0);
            this.labelTrackingNumber.Name = "labelTrackingNumber";
            this.labelTrackingNumber.Size = new Size(223, 18);
            this.labelTrackingNumber.Text = "Tracking Number:";
            this.IqTabControl.Controls.Add(this.deliveryTabPage);
            this.IqTabControl.Controls.Add(this.PostalPage);
            this.IqTabControl.Controls.Add(this.EmbeddedPage);
            this.IqTabControl.Controls.Add(this.unTabPage);
            this.IqTabControl.Location = new Point(0, 26);
            this.IqTabControl.Name = "IqTabControl";
            this.IqTabControl.SelectedIndex = 0;
            this.IqTabControl.Size = new Size(238, 263);
            this.IqTabControl.TabIndex = 0;
            this.IqTabControl.KeyUp += new KeyEventHandler(this.IQImage_KeyUp);
            this.IqTabControl.SelectedIndexChanged += new EventHandler(this.IqTabControl_SelectedIndexChanged);
            this.IqTabControl.KeyDown += new KeyEventHandler(this.IQImage_KeyDown);
            this.EmbeddedPage.Controls.Add(this.panelEmbeddedImage);
            this.EmbeddedPage.Controls.Add(this.panelSettings);
            this.EmbeddedPage.Controls.Add(this.labelEmbeddedBarcode);
            this.EmbeddedPage.Controls.Add(this.textBoxEmbeddedBarCode);
            this.EmbeddedPage.Controls.Add(this.labelIqImage);
            this.EmbeddedPage.Location = new Point(4, 25);
            this.EmbeddedPage.Name = "EmbeddedPage";
            this.EmbeddedPage.Size = new Size(230, 234);
            this.EmbeddedPage.Text = "Embed";
            this.panelEmbeddedImage.BackColor = SystemColors.WindowFrame;
            this.panelEmbeddedImage.Controls.Add(this.pictureBoxEmbedded);
            this.panelEmbeddedImage.Location = new Point(1, 20);
            this.panelEmbeddedImage.Name = "panelEmbeddedImage";
            this.panelEmbeddedImage.Size = new Size(226, 92);
            this.pictureBoxEmbedded.BackColor = Color.White;
            this.pictureBoxEmbedded.Location = new Point(1, 1);
            this.pictureBoxEmbedded.Name = "pictureBoxEmbedded";
            this.pictureBoxEmbedded.Size = new Size(224, 90);
            this.pictureBoxEmbedded.SizeMode = PictureBoxSizeMode.StretchImage;
            this.panelSettings.BackColor = Color.LemonChiffon;
            this.panelSettings.Controls.Add(this.labelSettings);
            this.panelSettings.Controls.Add(this.labelHeight);
            this.panelSettings.Controls.Add(this.labelWidth);
            this.panelSettings.Controls.Add(this.labelOffsetY);
            this.panelSettings.Controls.Add(this.labelOffsetX);
            this.panelSettings.Controls.Add(this.labelBitsPerPixel);
            this.panelSettings.Controls.Add(this.labelAspectRatio);
            this.panelSettings.Location = new Point(1, 177);
            this.panelSettings.Name = "panelSettings";
            this.panelSettings.Size = new Size(228, 54);
            this.labelSettings.Location = new Point(1, 1);
            this.labelSettings.Name = "labelSettings";
            this.labelSettings.Size = new Size(56, 52);
            this.labelSettings.Text = "Read IQ Image Values";
            this.labelSettings.TextAlign = ContentAlignment.TopCenter;
            this.labelHeight.BackColor = SystemColors.Window;
            this.labelHeight.Location = new Point(174, 28);
            this.labelHeight.Name = "labelHeight";
            this.labelHeight.Size = new Size(50, 20);
            this.labelHeight.Text = "H: ";
            this.labelWidth.BackColor = SystemColors.Window;
            this.labelWidth.Location = new Point(174, 5);
            this.labelWidth.Name = "labelWidth";
            this.labelWidth.Size = new Size(50, 20);
            this.labelWidth.Text = "W: ";
            this.labelOffsetY.BackColor = SystemColors.Window;
            this.labelOffsetY.Location = new Point(119, 28);
            this.labelOffsetY.Name = "labelOffsetY";
            this.labelOffsetY.Size = new Size(50, 20);
            this.labelOffsetY.Text = "Y: ";
            this.labelOffsetX.BackColor = SystemColors.Window;
            this.labelOffsetX.Location = new Point(119, 5);
            this.labelOffsetX.Name = "labelOffsetX";
            this.labelOffsetX.Size = new Size(50, 20);
            this.labelOffsetX.Text = "X: ";
            this.labelBitsPerPixel.BackColor = SystemColors.Window;
            this.labelBitsPerPixel.Location = new Point(65, 29);
            this.labelBitsPerPixel.Name = "labelBitsPerPixel";
            this.labelBitsPerPixel.Size = new Size(50, 20);
            this.labelBitsPerPixel.Text = "B: ";
            this.labelAspectRatio.BackColor = SystemColors.Window;
            this.labelAspectRatio.Location = new Point(65, 5);
            this.labelAspectRatio.Name = "labelAspectRatio";
            this.labelAspectRatio.Size = new Size(50, 20);
            this.labelAspectRatio.Text = "A: ";
            this.labelEmbeddedBarcode.Font = new Font("Tahoma", 10f, FontStyle.Bold);
            this.labelEmbeddedBarcode.Location = new Point(0, 115);
            this.labelEmbeddedBarcode.Name = "labelEmbeddedBarcode";
            this.labelEmbeddedBarcode.Size = new Size(230, 18);
            this.labelEmbeddedBarcode.Text = "BarCode Data (without settings)";
            this.textBoxEmbeddedBarCode.Location = new Point(1, 133);
            this.textBoxEmbeddedBarCode.Multiline = true;
            this.textBoxEmbeddedBarCode.Name = "textBoxEmbeddedBarCode";
            this.textBoxEmbeddedBarCode.ScrollBars = ScrollBars.Vertical;
            this.textBoxEmbeddedBarCode.Size = new Size(228, 39);
            this.textBoxEmbeddedBarCode.TabIndex = 6;
            this.textBoxEmbeddedBarCode.TextAlign = HorizontalAlignment.Center;
            this.textBoxEmbeddedBarCode.KeyDown += new KeyEventHandler(this.IQImage_KeyDown);
            this.textBoxEmbeddedBarCode.KeyUp += new KeyEventHandler(this.IQImage_KeyUp);
            this.labelIqImage.Font = new Font("Tahoma", 10f, FontStyle.Bold);
            this.labelIqImage.Location = new Point(1, 2);
            this.labelIqImage.Name = "labelIqImage";
            this.labelIqImage.Size = new Size(226, 18);
            this.labelIqImage.Text = "IQ Image";
            base.AutoScaleDimensions = new SizeF(96f, 96f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.AutoScroll = true;
            this.BackColor = Color.LightGoldenrodYellow;
            base.ClientSize = new Size(242, 295);
            base.Controls.Add(this.IqTabControl);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            base.Menu = this.iqMainMenu;
            this.MinimizeBox = false;
            base.Name = "IQImage";
            this.Text = "IQ Image Demo";
            base.Closing += new CancelEventHandler(this.IQImage_Closing);
            base.KeyUp += new KeyEventHandler(this.IQImage_KeyUp);
            base.KeyDown += new KeyEventHandler(this.IQImage_KeyDown);
            this.unTabPage.ResumeLayout(false);
            this.IqPicturePanel.ResumeLayout(false);
            this.PostalPage.ResumeLayout(false);
            this.PostalPanel.ResumeLayout(false);
            this.deliveryTabPage.ResumeLayout(false);
            this.panelDelivery.ResumeLayout(false);
            this.IqTabControl.ResumeLayout(false);
            this.EmbeddedPage.ResumeLayout(false);
            this.panelEmbeddedImage.ResumeLayout(false);
            this.panelSettings.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Disposes components when it exists, then lets the base Form dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Names tab indices in the order the tabs are added in InitializeComponent; the order must
        /// match.
        /// </summary>
        private enum TabPages
        {
            /// <summary>
            /// Values 0 to 3 are cast from SelectedIndex throughout, and they also index the four
            /// remembered file names.
            /// </summary>
            DeliveryPage,
            PostalPage,
            EmbeddedPage,
            UnformattedPage
        }
    }
}
