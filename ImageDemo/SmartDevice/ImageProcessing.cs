/*
 * Runs an image-capture screen on a Windows CE device. It loads stored settings into the menus and
 * the imaging control, reacts to the scan, zoom and arrow keys, and opens, saves or sends images.
 * The constructor reads the General and Property settings sections and takes a snapshot of them,
 * and the Load handler sizes the control from the imager's row and column counts. ReleaseResources
 * compares the live settings with that snapshot, offers to save them, and exits. Images go out as
 * JPEG bytes over a socket by a manual Send, when capture stops, on a 1.5 second timer during auto
 * capture, or as previews gated by a flag that a 500 ms timer raises. Menu handlers keep the menu
 * check marks, the imaging control's properties and the shared Startup.gbl_Settings values in
 * step.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using MiveRix.Embedded.Utility;
using MiveRix.Embedded.Hardware;
using MiveRix.Embedded.Imaging;
using MiveRix.Embedded.Imaging.ImageAssembly;
using MiveRix.SmartDevice.Classes;

namespace MiveRix.SmartDevice
{
    /// <summary>
    /// Form used to demonstrate how to perform simple image processing techniques.
    /// This form shows captured or loaded images. It handles capture keys, zoom and scroll,
    /// saving, and sending to a server. It tracks settings so the user is asked to save them on
    /// exit if they changed.
    /// </summary>
    public class ImageProcessing : BaseForm
    {
        #region Class Objects/Members
        
        /// <summary>
        /// Designer container; Dispose releases it only when it is non-null.
        /// </summary>
        private IContainer components;
        private MenuItem mnuitmSetupAimer;
        private MenuItem mnuHelp;
        private MenuItem mnuitmHelpAbout;        
        private MenuItem mnuSetup;
        private MenuItem mnuitmSetupIllumination;
        private MenuItem mnuitmFileSave;
        private SaveFileDialog dialogFileSave;
        private MenuItem mnuitmFileOpen;
        private OpenFileDialog dialogFileOpen;
        private MenuItem mnuitmSeparator1;
        private MenuItem mnuImage;
        private MenuItem mnuitmImageSizeModeAuto;
        private MenuItem mnuitmImageSizeModeNormal;
        private MenuItem mnuitmImageSizeModeCenter;
        private MenuItem mnuitmImageSizeModeStretch;
        private MenuItem mnuitmImageSizeModeZoom;
        private MenuItem mnuitmImageZoom;        
        private MenuItem mnuitmHelpShortcutKeys;
        internal MenuItem mnuitmSetupSound;
        private MenuItem mnuitmSetupRF;
        private MenuItem mnuitmSeparator4;
        private MenuItem mnuitmSeparator14;
        private MenuItem mnuitmSeparator2;
        private MenuItem mnuitmImagerProfile;
        private MenuItem mnuitmFileSaveAs;
        private MenuItem mnuitmFileRestoreDefaults;
        private MenuItem mnuitmSeparator6;
        private MenuItem mnuitmImageImageProperties;
        private MenuItem mnuitmFileSeperator3;
        private MenuItem mnuitmFileSend;
        private MenuItem mnuitmFileAutoSend;
        private MenuItem mnuitmImageAutoCapture;
        /// <summary>
        /// Fires every 500 ms while enabled and only raises shipPreviewImage. The actual preview
        /// send happens in oImage_PreviewEvent, so this timer sets the pace of preview sends, not
        /// the capture rate.
        /// </summary>
        private System.Windows.Forms.Timer movieTimer;
        /// <summary>
        /// Fires once 1500 ms after being enabled. Its tick handler switches it off first, so each
        /// start yields one full-image send unless the tick re-arms it during auto capture.
        /// </summary>
        private System.Windows.Forms.Timer AutoSendFullTimer;
        /// <summary>
        /// The imaging control that captures, shows, zooms, scrolls, loads and saves the image;
        /// almost every handler in this form works through it.
        /// </summary>
        private ImagingUserControl oImage;
        /// <summary>
        /// Socket shared by the preview path and the auto-send timer path, and disposed in
        /// ReleaseResources. TransmitRFData does not use it and creates a socket of its own for
        /// each send.
        /// </summary>
        private SocketCommunication oSocket = new SocketCommunication();        
        // Hardware assembly object reference
        DeviceHardwareAssembly m_oHardware = new DeviceHardwareAssembly();
        // image capture start time
        private int m_ScanKeyStart;
        
        /// <summary>
        /// Snapshot of Startup.gbl_Settings taken by RecordStartingValues. ReleaseResources
        /// compares the live values against it field by field to decide whether to offer saving.
        /// </summary>
        clsStickyAppSettings m_StartingSettings = new clsStickyAppSettings();

        /// <summary>
        /// Static, so the folder last chosen in Save As carries over between calls and between form
        /// instances. It seeds the InitialDirectory of both file dialogs.
        /// </summary>
        private static string selectedDirPath = @"\";
        /// <summary>
        /// Set true by movieTimer_Tick and cleared in the finally block of oImage_PreviewEvent. At
        /// most one preview frame is therefore sent per timer tick, whether that send succeeds or
        /// fails.
        /// </summary>
        private bool shipPreviewImage = false;
        /// <summary>
        /// Both RF values are kept as the strings read from the RF settings file. The port is
        /// converted with Convert.ToInt32 only at send time, so a missing value converts to 0. A
        /// non-numeric value throws FormatException inside the send's try block and is shown as the
        /// error text.
        /// </summary>
        private string m_RF_IP_Address;
        private string m_RF_TCP_Port;
        #endregion
        #region Windows Generated Code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mnuitmSeparator1 = new MenuItem();
            this.mnuitmFileOpen = new MenuItem();
            this.mnuitmFileSave = new MenuItem();
            this.mnuImage = new MenuItem();
            this.mnuitmImagerProfile = new MenuItem();
            this.mnuitmSeparator6 = new MenuItem();
            this.mnuitmImageZoom = new MenuItem();
            this.mnuitmSeparator4 = new MenuItem();
            this.mnuitmImageImageProperties = new MenuItem();
            this.mnuitmImageAutoCapture = new MenuItem();
            this.mnuitmImageSizeModeNormal = new MenuItem();
            this.mnuitmImageSizeModeAuto = new MenuItem();
            this.mnuitmImageSizeModeCenter = new MenuItem();
            this.mnuitmImageSizeModeStretch = new MenuItem();
            this.mnuitmImageSizeModeZoom = new MenuItem();
            this.mnuitmSeparator2 = new MenuItem();
            this.mnuSetup = new MenuItem();
            this.mnuitmSetupAimer = new MenuItem();
            this.mnuitmSetupIllumination = new MenuItem();
            this.mnuitmSetupRF = new MenuItem();
            this.mnuitmSetupSound = new MenuItem();
            this.mnuHelp = new MenuItem();
            this.mnuitmHelpAbout = new MenuItem();
            this.mnuitmSeparator14 = new MenuItem();
            this.mnuitmHelpShortcutKeys = new MenuItem();
            this.dialogFileSave = new SaveFileDialog();
            this.dialogFileOpen = new OpenFileDialog();
            this.mnuitmFileSaveAs = new MenuItem();
            this.mnuitmFileRestoreDefaults = new MenuItem();
            this.mnuitmFileSeperator3 = new MenuItem();
            this.mnuitmFileSend = new MenuItem();
            this.mnuitmFileAutoSend = new MenuItem();
            this.movieTimer = new System.Windows.Forms.Timer();
            this.AutoSendFullTimer = new System.Windows.Forms.Timer();
            this.oImage = new ImagingUserControl();           
            this.SuspendLayout();
            //                  
            // mnuBase
            //             
            this.mnuBase.MenuItems.Add(this.mnuImage);                                    
            this.mnuBase.MenuItems.Add(this.mnuSetup);
            this.mnuBase.MenuItems.Add(this.mnuHelp);
            //
            // mnuitmFile
            //
            this.mnuitmFile.MenuItems.Add(this.mnuitmSeparator1);
            this.mnuitmFile.MenuItems.Add(this.mnuitmFileRestoreDefaults);
            this.mnuitmFile.MenuItems.Add(this.mnuitmSeparator2);
            this.mnuitmFile.MenuItems.Add(this.mnuitmFileOpen);
            this.mnuitmFile.MenuItems.Add(this.mnuitmFileSave);
            this.mnuitmFile.MenuItems.Add(this.mnuitmFileSaveAs);
            this.mnuitmFile.MenuItems.Add(this.mnuitmFileSeperator3);
            this.mnuitmFile.MenuItems.Add(this.mnuitmFileSend);
            this.mnuitmFile.MenuItems.Add(this.mnuitmFileAutoSend);            
            // 
            // mnuitmSeparator1
            //             
            this.mnuitmSeparator1.Text = "-";
            // 
            // mnuitmFileOpen
            //             
            this.mnuitmFileOpen.Text = "mnuitmFileOpen";
            this.mnuitmFileOpen.Click += new EventHandler(this.mnuitmFileOpen_Click);
            // 
            // mnuitmFileSave
            //             
            this.mnuitmFileSave.Text = "mnuitmFileSave";
            this.mnuitmFileSave.Click += new EventHandler(this.mnuitmFileSave_Click);                            
            #region Image Menu
            // 
            // mnuImage
            //             
            this.mnuImage.MenuItems.Add(this.mnuitmImagerProfile);
            this.mnuImage.MenuItems.Add(this.mnuitmSeparator6);                        
            this.mnuImage.MenuItems.Add(this.mnuitmImageZoom);
            this.mnuImage.MenuItems.Add(this.mnuitmSeparator4);
            this.mnuImage.MenuItems.Add(this.mnuitmImageImageProperties);            
            this.mnuImage.MenuItems.Add(this.mnuitmImageAutoCapture);
            this.mnuImage.Text = "mnuImage";
            // 
            // mnuitmImagerProfile
            // 
            this.mnuitmImagerProfile.Text = "mnuitmImagerProfile";            
            // 
            // mnuitmSeparator6
            //             
            this.mnuitmSeparator6.Text = "-";
            // 
            // mnuitmImageZoom
            //             
            this.mnuitmImageZoom.Text = "mnuitmImageZoom";
            this.mnuitmImageZoom.Click += new EventHandler(this.mnuitmImageZoom_Click);            
            // 
            // mnuitmSeparator4
            //             
            this.mnuitmSeparator4.Text = "-";
            // 
            // mnuitmImageImageProperties
            //             
            this.mnuitmImageImageProperties.Text = "mnuitmImageImageProperties";
            this.mnuitmImageImageProperties.Click += new EventHandler(this.mnuitmImageImageProperties_Click);                                                
            // 
            // mnuitmImageAutoCapture
            //             
            this.mnuitmImageAutoCapture.Text = "mnuitmImageAutoCapture";
            this.mnuitmImageAutoCapture.Click += new EventHandler(this.mnuitmImageAutoCapture_Click);
            #endregion
            #region Not In Use Menu Items
            // 
            // mnuitmImageSizeModeNormal
            //             
            this.mnuitmImageSizeModeNormal.Text = "";
            // 
            // mnuitmImageSizeModeAuto
            //             
            this.mnuitmImageSizeModeAuto.Text = "";
            // 
            // mnuitmImageSizeModeCenter
            //             
            this.mnuitmImageSizeModeCenter.Text = "";
            // 
            // mnuitmImageSizeModeStretch
            //             
            this.mnuitmImageSizeModeStretch.Text = "";
            // 
            // mnuitmImageSizeModeZoom
            //             
            this.mnuitmImageSizeModeZoom.Text = "";            
            // 
            // mnuitmSeparator2
            //             
            this.mnuitmSeparator2.Text = "-";
            #endregion
            #region Setup Menu
            // 
            // mnuSetup
            //             
            this.mnuSetup.MenuItems.Add(this.mnuitmSetupAimer);
            this.mnuSetup.MenuItems.Add(this.mnuitmSetupIllumination);            
            this.mnuSetup.MenuItems.Add(this.mnuitmSetupRF);
            this.mnuSetup.MenuItems.Add(this.mnuitmSetupSound);            
            this.mnuSetup.Text = "Setup";
            // 
            // mnuitmSetupAimer
            // 
            this.mnuitmSetupAimer.Text = "mnuitmSetupAimer";
            this.mnuitmSetupAimer.Click += new EventHandler(this.mnuitmSetupAimer_Click);
            // 
            // mnuitmSetupIllumination
            // 
            this.mnuitmSetupIllumination.Text = "mnuitmSetupIllumination";
            this.mnuitmSetupIllumination.Click += new EventHandler(this.mnuitmSetupIllumination_Click);            
            // 
            // mnuitmSetupRF
            // 
            this.mnuitmSetupRF.Text = "mnuitmSetupRF";
            this.mnuitmSetupRF.Click += new EventHandler(this.mnuitmSetupRF_Click);
            // 
            // mnuitmSetupSound
            //             
            this.mnuitmSetupSound.Text = "mnuitmSetupSound";
            this.mnuitmSetupSound.Click += new EventHandler(this.mnuitmSetupSound_Click);
            #endregion
            #region Help Menu
            // 
            // mnuHelp
            //             
            this.mnuHelp.MenuItems.Add(this.mnuitmHelpAbout);
            this.mnuHelp.MenuItems.Add(this.mnuitmSeparator14);
            this.mnuHelp.MenuItems.Add(this.mnuitmHelpShortcutKeys);
            this.mnuHelp.Text = "Help";            
            // 
            // mnuitmHelpAbout
            // 
            this.mnuitmHelpAbout.Text = "mnuitmHelpAbout";
            this.mnuitmHelpAbout.Click += new EventHandler(this.mnuitmHelpAbout_Click);
            // 
            // mnuitmSeparator14
            // 
            this.mnuitmSeparator14.Text = "-";
            // 
            // mnuitmHelpShortcutKeys
            // 
            this.mnuitmHelpShortcutKeys.Text = "mnuitmHelpShortcutKeys";
            this.mnuitmHelpShortcutKeys.Click += new EventHandler(this.mnuitmHelpShortcutKeys_Click);
            #endregion            
            // 
            // dialogFileSave
            // 
            this.dialogFileSave.Filter = "Bitmap (*.bmp)|*.bmp|JPEG (*.jpg)|*.jpg|PNG (*.png)|*.png";
            // 
            // dialogFileOpen
            // 
            this.dialogFileOpen.Filter = "All Files (*.*)|*.*|Bitmap (*.bmp)|*.bmp|JPEG (*.jpg)|*.jpg|PNG (*.png)|*.png";
            // 
            // mnuitmFileSaveAs
            //             
            this.mnuitmFileSaveAs.Text = "mnuitmFileSaveAs";
            this.mnuitmFileSaveAs.Click += new EventHandler(this.mnuitmFileSaveAs_Click);            
            // 
            // mnuitmFileRestoreDefaults 
            // 
            this.mnuitmFileRestoreDefaults.Text = "mnuitmFileRestoreDefaults";
            this.mnuitmFileRestoreDefaults.Click += new EventHandler(this.mnuitmFileRestoreDefaults_Click);
            //             
            // mnuitmFileSeperator3
            //             
            this.mnuitmFileSeperator3.Text = "-";
            //
            // mnuitmFileSend
            //             
            this.mnuitmFileSend.Text = "mnuitmFileSend";
            this.mnuitmFileSend.Click += new EventHandler(this.mnuitmFileSend_Click);
            // 
            // mnuitmFileAutoSend
            //             
            this.mnuitmFileAutoSend.Text = "mnuitmFileAutoSend";            
            this.mnuitmFileAutoSend.Click += new EventHandler(this.mnuitmFileAutoSend_Click);            
            // 
            // movieTimer
            // 
            this.movieTimer.Interval = 500;
            this.movieTimer.Tick += new EventHandler(this.movieTimer_Tick);
            // 
            // AutoSendFullTimer
            // 
            this.AutoSendFullTimer.Interval = 1500;
            this.AutoSendFullTimer.Tick += new EventHandler(this.AutoSendFullTimer_Tick);           
            // 
            // oImage
            // 
            this.oImage.Aimer = false;
            this.oImage.AspectRatio = false;
            this.oImage.AutoCapture = false;
            this.oImage.ConfigFilePath = @"/Honeywell/ImagingProfiles.exm";
            this.oImage.Enable752x480 = false;
            this.oImage.EnableScrollbars = false;
            this.oImage.EnableZoom = false;
            this.oImage.Illumination = false;
            this.oImage.Location = new System.Drawing.Point(0, 26);
            this.oImage.Name = "oImage";
            this.oImage.Profile = "Normal";
            this.oImage.Size = new System.Drawing.Size(200, 200);
            this.oImage.TabIndex = 0;
            this.oImage.Text = "imagingUserControl1";
            this.oImage.TriggerKey = MiveRix.Embedded.Imaging.ImagingUserControl.TriggerKeys.TRIGGER_KEY_ALT;
            // 
            // ImageProcessing
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(253, 295);
            this.Controls.Add(this.oImage);
            this.Name = "ImageProcessing";
            this.Load += new EventHandler(this.ImageProcessing_Load);            
            this.KeyUp += new KeyEventHandler(this.ImageProcessing_KeyUp);
            this.KeyDown += new KeyEventHandler(this.ImageProcessing_KeyDown);
            this.ResumeLayout(false);
        }

        #endregion

        #region Properties
        /// <summary>
        /// The remote server IP address for Radio Configuration.
        /// </summary>
        public string RF_IP_Address
        {
            // Plain wrapper over m_RF_IP_Address, which ReadGeneralSettings fills from the
            // ImageDemo section of the RF settings file. Every send reads the address through this
            // property, so a new value takes effect on the next transmission.
            get
            {
                return m_RF_IP_Address;
            }
            set
            {
                m_RF_IP_Address = value;
            }
        }

        /// <summary>
        /// The remote server TCP port for Radio Configuration.
        /// </summary>
        public string RF_TCP_Port
        {
            // Wrapper over m_RF_TCP_Port. The string is parsed on every send, not when it is set,
            // so assigning an invalid port succeeds here and fails only at the next transmission.
            get
            {
                return m_RF_TCP_Port;
            }
            set
            {
                m_RF_TCP_Port = value;
            }
        }

        #endregion
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ImageProcessing()
        {
            // The preview handler is attached before any settings are read. RecordStartingValues
            // runs after both Read methods, so the snapshot holds the values just loaded from the
            // files rather than class defaults.
            try
            {
                // Required method for Designer support - do not remove
                InitializeComponent();
                // Listens for preview events
                oImage.PreviewEvent += new ImagingUserControl.PreviewEventHandler(this.oImage_PreviewEvent);
                // Settings and menu state are only loaded on Windows CE and on the Unix host that
                // stands in for the device. On other platforms the designer defaults remain.
                if (Environment.OSVersion.Platform == PlatformID.WinCE || Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    // Enable Restore Defaults menuitem only if there is a .default file                                       
                    if (File.Exists(Startup.Common.ExeDirectory + @"\" + Startup.Common.AppConfigExmName + ".default") == false)
                    {
                        // Restore Defaults copies that .default file over the live configuration,
                        // so the item is greyed out when there is no file to copy.
                        mnuitmFileRestoreDefaults.Enabled = false;
                    }                    
                    // Read General Settings section of ExM files
                    ReadGeneralSettings();
                    // Read Properties Settings section of the ExM file archive
                    ReadPropertySettings();
                    // save values to determine if Save Settings prompt is needed
                    RecordStartingValues();                    
                }
            }
            catch (ImageException exc)
            {
                // Exceptions are reported in a warning box instead of propagating, so construction
                // completes even when one of the steps above throws.
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        #region Dispose Method
        /// <summary>
        /// Only the designer container is disposed here; oImage, movieTimer and oSocket are
        /// released in ReleaseResources instead.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                base.Dispose(disposing);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }
        #endregion

        #region Control Events
        /// <summary>
        /// Handles preview event from imager control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void oImage_PreviewEvent(object sender, ImageEventArgs e)
        {            
            // Runs for each preview frame raised by oImage. Nothing is sent unless preview sending
            // is on and movieTimer has raised shipPreviewImage since the last send. Example: with
            // frames arriving every 100 ms and a 500 ms tick, roughly one frame in five is encoded
            // and sent; the others pass straight through.
            try
            {                
                if (Startup.gbl_Settings.AutoSendPreview)
                {
                    string sRet = string.Empty;                   
                    if (shipPreviewImage == true)
                    {
                        try
                        {                            
                            System.Drawing.Image oImg = e.Image;
                            byte[] oImgAsByteArray;
                            // The frame is encoded as JPEG into memory and the bytes are copied
                            // out before the stream is disposed, so the array and its length
                            // passed below match exactly what is sent.
                            using (MemoryStream oMS = new MemoryStream())
                            {
                                oImg.Save(oMS, System.Drawing.Imaging.ImageFormat.Jpeg);
                                oImgAsByteArray = oMS.ToArray();
                            }
                            // Address and port are read through the RF properties on each send, so
                            // a change made while previewing applies from the next frame.
                            oSocket.SendImgViaSocket(oImgAsByteArray, oImgAsByteArray.Length, RF_IP_Address, System.Convert.ToInt32(RF_TCP_Port));                                                        
                        }
                        catch (System.Net.Sockets.SocketException)
                        {
                            // A socket failure gets a localized message. Any other failure,
                            // including a port string that does not parse, is caught below and its
                            // own message is used instead.
                            sRet = Startup.Locale.GetResourceFileString("ImageProcessing_RFSocketRefused");
                        }
                        catch (Exception exc)
                        {
                            sRet = exc.Message;
                        }
                        finally
                        {
                            // reset bool until next preview event
                            shipPreviewImage = false;
                        }
                    }
                    // sRet stays empty after a successful send or when no send was due, so the
                    // prompt appears only after a failed attempt.
                    if (sRet != string.Empty)
                    {
                        // No (Button2) is the default answer. Yes switches preview sending off in
                        // the shared settings, so later frames skip the send entirely. No keeps
                        // trying on the next tick.
                        DialogResult drReply = MessageBox.Show(sRet, Startup.Common.ApplicationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                        if (drReply == DialogResult.Yes)
                        {
                            Startup.gbl_Settings.AutoSendPreview = false;
                            mnuitmFileAutoSend.Checked = false;                            
                        }                        
                    }
                }
            }
            catch (ImageException exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }        
        #endregion

        #region Form Events               

        #region Form Load Method
        /// <summary>
        /// Handles the Form Load call to the control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImageProcessing_Load(object sender, EventArgs e)
        {                                                                
            try
            {                                
                // Sizing and localization happen only on the same platforms the constructor reads
                // settings for. Elsewhere the designer size of 200 x 200 at (0, 26) stays and the
                // menus keep their placeholder texts.
                if (Environment.OSVersion.Platform == PlatformID.WinCE || Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    // Set the size of the window for the device
                    oImage.Left = 0;                                                                               
                    oImage.Width = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;                    
                    // Set height of control based on aspect ratio of the image
                    DeviceHardwareAssembly oHardware = new DeviceHardwareAssembly();
                    // The height is the imager's rows scaled to the control width, then multiplied
                    // by 1.2. Example: a 640 x 480 imager on a 240-pixel-wide screen gives 480 *
                    // 240 / 640 = 180, and 180 * 1.2 = 216 pixels. The hardware object is created
                    // only for this query and disposed straight after.
                    oImage.Height = (int) ((((oHardware.Device.Imager.Rows) * oImage.Width) / (oHardware.Device.Imager.Columns)) * 1.2);
                    oHardware.Dispose();
                    // The control is centred vertically in the working area, with a further 26
                    // pixels taken out first on the Windows platform. Example: a working area
                    // height of 294 and a control height of 216 give (294 - 216 - 26) / 2 = 26 on
                    // Windows and (294 - 216) / 2 = 39 otherwise.
                    if (Startup.Common.Platform == Common.OS_Platform.Windows)
                    {
                        oImage.Top = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - oImage.Height - 26) / 2;
                    }
                    else
                    {
                        oImage.Top = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - oImage.Height) / 2;
                    }
                    // Load all the resource strings.
                    GetResourceFileStrings();                    
                    // Show vertical/horizontal scroll bars if image size exceeds control
                    oImage.EnableScrollbars = true;                    
                    // Hide the cursor when loading is complete.
                    Cursor.Current = Cursors.Default;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }
        #endregion

        #region Form KeyDown Method
        /// <summary>
        /// Handles the Form KeyDown event for the scan, zoom and scroll keys.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImageProcessing_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Handled is set up front, so every key matched below is consumed, even a scan key
                // that does nothing because capture is off. The default branch clears it so that
                // unmatched keys go on to other handlers.
                e.Handled = true;
                switch (e.KeyCode)
                {
                    // scan key
                    case System.Windows.Forms.Keys.Return:
                    case System.Windows.Forms.Keys.A | System.Windows.Forms.Keys.F17:
                        {
                            // The scan key acts only while oImage is already in auto capture. It
                            // then starts preview pacing if needed, turns the LED green and locks
                            // the menus until KeyUp calls EnableMenuItems.
                            if (oImage.AutoCapture == true)
                            {
                                // start previewing if it is selected
                                if (Startup.gbl_Settings.AutoSendPreview == true && movieTimer.Enabled == false)
                                {
                                    // The Enabled == false guard means a held key that raises
                                    // repeated KeyDown events leaves an already running timer
                                    // alone.
                                    movieTimer.Enabled = true;
                                }
                                // Signal the capture with the LEDs
                                m_oHardware.Device.SetLED(Device.LedColor.RED, Device.LedState.OFF);
                                m_oHardware.Device.SetLED(Device.LedColor.GREEN, Device.LedState.ON);
                                // Passing true disables the whole Image menu as well.
                                // ImageCaptureStart passes false, which leaves Auto Capture
                                // usable.
                                DisableMenuItems(true);
                                break;
                            }                           
                            break;
                        }
                    // zoom out
                    case System.Windows.Forms.Keys.D4:
                        {                            
                            // Zoom keys are ignored while the Auto Capture item is checked. Key 4
                            // applies FILL magnification and key 6 applies ACTUAL.
                            if (mnuitmImageAutoCapture.Checked == false)
                            {
                                oImage.Zoom(ImagingUserControl.Magnification.FILL);
                                break;
                            }
                            else
                            {
                                break;
                            }                            
                        }
                    // zoom in
                    case System.Windows.Forms.Keys.D6:
                        {
                            if (mnuitmImageAutoCapture.Checked == false)
                            {                                
                                oImage.Zoom(ImagingUserControl.Magnification.ACTUAL);
                                break;
                            }
                            else
                            {
                                break;
                            }                            
                        }
                    // LEFT
                    case System.Windows.Forms.Keys.Left:
                        {
                            // Shift selects the LARGE scroll step, otherwise the SMALL one; the
                            // Up, Right and Down cases below follow the same pattern.
                            if (e.Shift == true)
                            {
                                oImage.Scroll(ImagingUserControl.ScrollDirection.LEFT, ImagingUserControl.ScrollChange.LARGE);
                            }
                            else
                            {
                                oImage.Scroll(ImagingUserControl.ScrollDirection.LEFT, ImagingUserControl.ScrollChange.SMALL);
                            }                            
                            break;
                        }
                    // UP
                    case System.Windows.Forms.Keys.Up:
                        {
                            if (e.Shift == true)
                            {
                                oImage.Scroll(ImagingUserControl.ScrollDirection.UP, ImagingUserControl.ScrollChange.LARGE);
                            }
                            else
                            {
                                oImage.Scroll(ImagingUserControl.ScrollDirection.UP, ImagingUserControl.ScrollChange.SMALL);
                            }                            
                            break;
                        }
                    // RIGHT
                    case System.Windows.Forms.Keys.Right:
                        {
                            if (e.Shift == true)
                            {
                                oImage.Scroll(ImagingUserControl.ScrollDirection.RIGHT, ImagingUserControl.ScrollChange.LARGE);
                            }
                            else
                            {
                                oImage.Scroll(ImagingUserControl.ScrollDirection.RIGHT, ImagingUserControl.ScrollChange.SMALL);
                            }                            
                            break;
                        }
                    // DOWN
                    case System.Windows.Forms.Keys.Down:
                        {
                            if (e.Shift == true)
                            {
                                oImage.Scroll(ImagingUserControl.ScrollDirection.DOWN, ImagingUserControl.ScrollChange.LARGE);
                            }
                            else
                            {
                                oImage.Scroll(ImagingUserControl.ScrollDirection.DOWN, ImagingUserControl.ScrollChange.SMALL);
                            }
                            break;
                        }
                    default:
                        {
                            e.Handled = false;
                            break;
                        }
                }
            }
            catch (ImageException exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }
        #endregion

        #region Form KeyUp Method
        /// <summary>
        /// Handles the Form KeyUp event by stopping image capture when the scan key is released.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImageProcessing_KeyUp(object sender, KeyEventArgs e)
        {            
            try
            {
                // Releasing a scan key always takes this path, whether or not capture was running
                // when the key went down.
                e.Handled = true;
                switch (e.KeyCode)
                {
                    case System.Windows.Forms.Keys.Return:
                    case System.Windows.Forms.Keys.A | System.Windows.Forms.Keys.F17:
                        {                           
                            // ImageCaptureStop does nothing within 500 ms of the last capture
                            // start, so a quick release leaves capture running. The LED and sound
                            // feedback below runs either way.
                            ImageCaptureStop();
                            m_oHardware.Device.SetLED(Device.LedColor.GREEN, Device.LedState.OFF);
                            // Red is shown for 100 ms using Thread.Sleep on the UI thread, so the
                            // form neither repaints nor takes input during that pause.
                            m_oHardware.Device.SetLED(Device.LedColor.RED, Device.LedState.ON);
                            Startup.Common.PlaySoundFile(Common.SoundFile.Click);
                            Thread.Sleep(100);
                            m_oHardware.Device.SetLED(Device.LedColor.RED, Device.LedState.OFF);
                            // Re-enables every menu that KeyDown disabled through
                            // DisableMenuItems(true).
                            EnableMenuItems();                                
                            break;
                        }                    
                    default:
                        {
                            e.Handled = false;
                            break;
                        }
                }
            }
            catch (ImageException exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        #endregion                
        
        #endregion               

        #region File Event Handlers
        private void mnuitmFileOpen_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens in the folder last chosen in Save As; a file picked here does not change
                // selectedDirPath.
                dialogFileOpen.InitialDirectory = selectedDirPath;
                DialogResult diaRet = dialogFileOpen.ShowDialog();
                #region Show Dialog - Open
                // The name is upper-cased so the extension switch below matches .jpg, .Jpg and
                // .JPG alike. The upper-cased path is also what gets loaded. Only OK loads: a
                // cancelled dialog keeps the last name, so nothing is loaded then.
                string fileLoad = dialogFileOpen.FileName.Trim().ToUpper();
                if (diaRet == DialogResult.OK && fileLoad.Length != 0)
                {
                    // Path.GetExtension returns the dot and extension of the upper-cased name,
                    // e.g. \TEMP\SHOT.JPG gives .JPG. A file with any other extension, which the
                    // All Files filter allows, gets the unsupported-format message and nothing is
                    // loaded.
                    switch (Path.GetExtension(fileLoad))
                    {
                        case ".JPG":
                            oImage.LoadFile(fileLoad, ImageFormats.Jpeg);
                            break;
                        case ".BMP":
                            oImage.LoadFile(fileLoad, ImageFormats.Bmp);
                            break;
                        case ".PNG":
                            oImage.LoadFile(fileLoad, ImageFormats.Png);
                            break;
                        default:
                            MessageBox.Show("Unsupported file format", "Error");
                            break;
                    }
                }                
                #endregion
            }
            catch (ImageException exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        private void mnuitmFileSave_Click(object sender, EventArgs e)
        {
            try
            {
                string fileSave = @"\My Documents\ImageDemo.bmp";
                // On the Windows platform the four characters of ".bmp" are cut off before ".BMP"
                // is appended, giving \My Documents\ImageDemo.BMP.
                if (Startup.Common.Platform == Common.OS_Platform.Windows)
                    fileSave = fileSave.Remove((fileSave.Length - 4), 4);
                // Always saves as BMP to a fixed name, with no dialog and no overwrite prompt,
                // unlike Save As.
                oImage.SaveFile(fileSave + ".BMP", ImageFormats.Bmp, 0);                
            }
            catch (ImageException exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        private void mnuitmFileSaveAs_Click(object sender, EventArgs e)
        {
            try
            {
                bool flgValidSelection = true;
                DialogResult diaRet;                
                bool res = true;
                bool flgFileExists = false;
                // The loop repeats only while res is false, which happens only when a matching
                // file exists and the user does not answer Yes. Cancel or a name that is too short
                // ends the loop with nothing saved.
                do
                {                    
                    dialogFileSave.InitialDirectory = selectedDirPath;
                    diaRet = dialogFileSave.ShowDialog();
                    // On OK the remembered folder is reset to the root and rebuilt below from the
                    // chosen path.
                    if (diaRet != DialogResult.OK)
                        flgValidSelection = false;
                    else
                        selectedDirPath = @"\";

                    res = true;
                    flgFileExists = false;
                    #region show dialog "Save As"
                    string fileSave = dialogFileSave.FileName.Trim();
                    string[] strParts;
                    int i;
                    DialogResult drReply;

                    if (flgValidSelection == true)
                    {
                        // Example: \My Documents\Pics\shot.jpg splits into "", "My Documents",
                        // "Pics" and "shot.jpg". The loop skips the leading empty part and the
                        // file name, building \My Documents\Pics\, and the Substring drops the
                        // final backslash to leave \My Documents\Pics.
                        strParts = fileSave.Split('\\');
                        for (i = 1; i < (strParts.Length - 1); i++)
                        {
                            selectedDirPath = selectedDirPath + strParts[i] + "\\";
                        }
                        selectedDirPath = selectedDirPath.Substring(0, (selectedDirPath.Length - 1));
                    }

                    // The minimum name length depends on the platform: 2 characters on Windows CE
                    // and 4 elsewhere. A shorter name skips saving, and because res stays true,
                    // the loop ends.
                    if (Startup.Common.Platform == Common.OS_Platform.WindowsCE)
                    {
                        if (fileSave.Length < 2)
                            flgValidSelection = false;
                    }
                    else
                    {
                        if (fileSave.Length < 4)
                            flgValidSelection = false;
                    }

                    if (flgValidSelection == true)
                    {
                        // On the Windows platform the last four characters are removed so the
                        // format suffix added below takes their place, e.g. C:\a\shot.jpg becomes
                        // C:\a\shot.
                        if (Startup.Common.Platform == Common.OS_Platform.Windows)
                            fileSave = fileSave.Remove((fileSave.Length - 4), 4);

                        // An existing file with any of the three extensions triggers the prompt,
                        // even when it is not the format being saved. Example: saving shot as PNG
                        // asks for confirmation when only shot.BMP exists.
                        if (File.Exists(fileSave + ".BMP")) flgFileExists = true;
                        if (File.Exists(fileSave + ".JPG")) flgFileExists = true;
                        if (File.Exists(fileSave + ".PNG")) flgFileExists = true;
                        if (flgFileExists == true)
                        {
                            // No and Cancel both set res to false and reopen the dialog; only Yes
                            // goes on to save.
                            drReply = MessageBox.Show("File Already Exists, Overwrite?", "Save File Warning", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                            if (drReply != DialogResult.Yes)
                                res = false;
                        }

                        if (res == true)
                        {
                            // FilterIndex is 1-based and follows the order of the dialogFileSave
                            // filter: Bitmap, JPEG, PNG. JPEG is saved with 100 as the third
                            // argument, the other two formats with 0.
                            switch (dialogFileSave.FilterIndex)
                            {
                                case 1:
                                    oImage.SaveFile(fileSave + ".BMP", ImageFormats.Bmp, 0);
                                    break;
                                case 2:
                                    oImage.SaveFile(fileSave + ".JPG", ImageFormats.Jpeg, 100);
                                    break;
                                case 3:
                                    oImage.SaveFile(fileSave + ".PNG", ImageFormats.Png, 0);
                                    break;
                            }
                        }
                    }
                    #endregion
                }
                while (res == false);
            }
            catch (ImageException exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        private void mnuitmFileRestoreDefaults_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing is copied or reread unless the user confirms the restore.
                if (Startup.Common.ConfirmAction(Common.Action.RestoreDefaults))
                {
                    // The third argument allows the copy to overwrite the existing configuration
                    // file.
                    File.Copy(Startup.Common.ExeDirectory + @"\" + Startup.Common.AppConfigExmName + ".default", Startup.Common.AppConfigExm, true);
                    // Make default file non read-only
                    FileInfo f = new FileInfo(Startup.Common.AppConfigExm);
                    // XOR toggles the flag, so it is applied only when ReadOnly is set; run
                    // unconditionally, it would make a writable file read-only.
                    if ((f.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        f.Attributes = f.Attributes ^ FileAttributes.ReadOnly;
                    }
                    // Turn off Auto Capture
                    mnuitmImageAutoCapture.Checked = false;
                    // Reread General and Property settings
                    ReadGeneralSettings();
                    // The restored file is read back into the menus, the imaging control and the
                    // shared settings. RecordStartingValues then takes a new snapshot, so exit
                    // prompts only for changes made after the restore.
                    ReadPropertySettings();
                    RecordStartingValues();
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        private void mnuitmFileSend_Click(object sender, EventArgs e)
        {
            // Sends the current image once, through the same method ImageCaptureStop uses when
            // AutoSend is on.
            TransmitRFData();
        }

        private void mnuitmFileAutoSend_Click(object sender, EventArgs e)
        {
            // The check is toggled and mirrored into the shared settings; ImageCaptureStop and
            // AutoSendFullTimer_Tick read AutoSend to decide whether to transmit.
            mnuitmFileAutoSend.Checked = !mnuitmFileAutoSend.Checked;
            Startup.gbl_Settings.AutoSend = mnuitmFileAutoSend.Checked;            
        }        

        internal override void mnuitmFileExit_Click(object sender, EventArgs e)
        {
            // Defers entirely to the base form's exit handling.
            base.mnuitmFileExit_Click(sender, e);
        }
        #endregion      

        #region Image Event Handlers                
        private void mnuitmImagerProfile_Click(object sender, EventArgs e)
        {
            try
            {
                // A running auto capture is stopped before the profile changes, subject to the 500
                // ms guard in ImageCaptureStop.
                if (mnuitmImageAutoCapture.Checked)
                    ImageCaptureStop();
                // Profile items act as a radio group: every item is unchecked, then the clicked
                // one is checked and its text becomes oImage.Profile.
                foreach (MenuItem mnuItem in mnuitmImagerProfile.MenuItems)
                {
                    mnuItem.Checked = false;
                }
                MenuItem mnuitmParent = (MenuItem)sender;
                mnuitmParent.Checked = true;
                oImage.Profile = mnuitmParent.Text;
                // Illumination and Aimer are read back from oImage after the profile is set, so
                // the two menu checks show the control's current state.
                mnuitmSetupIllumination.Checked = oImage.Illumination;
                mnuitmSetupAimer.Checked = oImage.Aimer;                
                Startup.gbl_Settings.Profile = oImage.Profile;
            }
            catch (ImageException exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        private void mnuitmImageZoom_Click(object sender, EventArgs e)
        {
            try
            {
                // Turning zoom off also calls ZoomReset, returning the image to its unzoomed view;
                // turning it on only enables zooming. The shared setting follows the menu check.
                mnuitmImageZoom.Checked = !mnuitmImageZoom.Checked;
                if (mnuitmImageZoom.Checked)
                {
                    oImage.EnableZoom = true;
                }
                else
                {
                    oImage.EnableZoom = false;
                    oImage.ZoomReset();
                }
                Startup.gbl_Settings.Zoom = mnuitmImageZoom.Checked;
            }
            catch (ImageException exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        private void mnuitmImageAutoCapture_Click(object sender, EventArgs e)
        {
            try
            {
                // The new check state decides between starting and stopping capture below. The
                // preview timer is started in either case when preview sending is on.
                mnuitmImageAutoCapture.Checked = !mnuitmImageAutoCapture.Checked;
                // to get updated image from video
                if (Startup.gbl_Settings.AutoSendPreview == true && movieTimer.Enabled == false)
                {
                    movieTimer.Enabled = true;
                }
                // While capture runs, Auto Send cannot be switched on: an unchecked Auto Send item
                // is greyed out. A checked one stays usable and arms AutoSendFullTimer, so a full
                // image is sent 1.5 s after capture starts and then repeatedly.
                if (mnuitmImageAutoCapture.Checked == true)
                {
                    // turn off AutoSend and treat AutoCapture with precedence
                    if (mnuitmFileAutoSend.Checked == false)
                    {
                        mnuitmFileAutoSend.Enabled = false;
                    }
                    if (mnuitmFileAutoSend.Checked == true)
                    {
                        // need to give it a moment to capture and display video
                        AutoSendFullTimer.Enabled = true;
                    }
                    // ImageCaptureStart disables File, Setup, Help and the profile, zoom and
                    // properties items, but leaves Auto Capture clickable so capture can be
                    // switched off again.
                    ImageCaptureStart();                    
                }
                else
                {
                    // After the stop request, the Auto Send item greyed out above becomes usable
                    // again.
                    ImageCaptureStop();
                    if (mnuitmFileAutoSend.Enabled == false)
                    {
                        mnuitmFileAutoSend.Enabled = true;
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }        

        private void mnuitmImageImageProperties_Click(object sender, EventArgs e)
        {
            // Builds a size line of columns x rows and a depth line from BitsPerPixel. Example:
            // 640 columns, 480 rows and 8 bits give "640 x 480" and "256 (8 bit)" after the
            // resource-file labels. A value of 3, or any value other than 1, 4 or 8, adds nothing
            // after the depth label's colon.
            String sTitle = Startup.Locale.GetResourceFileString("ImagerPoperties_Title");
            String sSize = Startup.Locale.GetResourceFileString("ImagerProperties_Size");
            String sDepth = Startup.Locale.GetResourceFileString("ImagerProperties_Depth");
            // A separate hardware object is created for this query and disposed only after the
            // message box closes.
            DeviceHardwareAssembly oHardware = new DeviceHardwareAssembly();
            string sBoxMessage = sSize + ": " + oHardware.Device.Imager.Columns.ToString() + " x " + oHardware.Device.Imager.Rows.ToString();
            sBoxMessage += "\r\n" + sDepth + ": ";
            switch (oHardware.Device.Imager.BitsPerPixel)
            {
                case 1:
                    sBoxMessage += "2 (1 bit)";
                    break;
                case 4:
                    sBoxMessage += "16 (4 bit)";
                    break;
                case 8:
                    sBoxMessage += "256 (8 bit)";
                    break;
                case 3:
                    break;
                default:
                    break;
            }
            MessageBox.Show(sBoxMessage, "Image Properties");
            oHardware.Dispose();
        }
        #endregion

        #region Setup Event Handlers
        private void mnuitmSetupAimer_Click(object sender, EventArgs e)
        {
            try
            {
                // The check is toggled and applied to oImage. Success plays when the aimer is
                // switched on and Failure when it is switched off. The control's value, not the
                // menu's, is then stored in the shared settings.
                mnuitmSetupAimer.Checked = !mnuitmSetupAimer.Checked;
                oImage.Aimer = mnuitmSetupAimer.Checked;
                if (mnuitmSetupAimer.Checked)
                {
                    Startup.Common.PlaySoundFile(Common.SoundFile.Success);
                }
                else
                {
                    Startup.Common.PlaySoundFile(Common.SoundFile.Failure);
                } 
                Startup.gbl_Settings.Aimer = oImage.Aimer;
            }
            catch (ImageException exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        private void mnuitmSetupIllumination_Click(object sender, EventArgs e)
        {
            try
            {
                // Same pattern as the Aimer handler, applied to Illumination.
                mnuitmSetupIllumination.Checked = !mnuitmSetupIllumination.Checked;
                oImage.Illumination = mnuitmSetupIllumination.Checked;
                if (mnuitmSetupIllumination.Checked)
                {
                    Startup.Common.PlaySoundFile(Common.SoundFile.Success);
                }
                else
                {
                    Startup.Common.PlaySoundFile(Common.SoundFile.Failure);
                }                    
                Startup.gbl_Settings.Illumination = oImage.Illumination;
            }
            catch (ImageException exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Only opens the RF setup form. This form reads its address and port from the RF settings
        /// file in ReadGeneralSettings.
        /// </summary>
        private void mnuitmSetupRF_Click(object sender, EventArgs e)
        {
            try
            {
                // Display the wlan setup form
                Startup.Common.DisplayForm(Common.ApplicationForm.RFSetup);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        private void mnuitmSetupSound_Click(object sender, EventArgs e)
        {
            try
            {                
                // menuChecked holds the new state. The item is held checked while the feedback
                // sound plays and is set to menuChecked only afterwards, so switching sound off
                // plays the Failure sound with the item still checked.
                bool menuChecked = !mnuitmSetupSound.Checked;
                mnuitmSetupSound.Checked = true;
                if (menuChecked)
                {
                    Startup.Common.PlaySoundFile(Common.SoundFile.Success);
                }
                else
                {
                    Startup.Common.PlaySoundFile(Common.SoundFile.Failure);
                }                
                mnuitmSetupSound.Checked = menuChecked;
                Startup.gbl_Settings.Sound = menuChecked;
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }
        #endregion

        #region Help Event Handlers

        private void mnuitmHelpAbout_Click(object sender, EventArgs e)
        {
            try
            {
                // The using block disposes the About box once its modal dialog closes.
                using (AboutBox aboutBox = new AboutBox(System.Reflection.Assembly.GetExecutingAssembly(), true))
                {
                    aboutBox.ShowDialog();
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        private void mnuitmHelpShortcutKeys_Click(object sender, EventArgs e)
        {
            try
            {
                // Lines are joined with \r\n into one message; the final line has no trailing
                // break.
                StringBuilder sw = new StringBuilder();
                sw.Append(Startup.Locale.GetResourceFileString("Help_ShortcutKeys_Title1") + "\r\n");
                sw.Append(Startup.Locale.GetResourceFileString("Help_ShortcutKeys_ESC") + "\r\n");                
                if (Startup.Common.DeviceKeyboardType == UtilMethods.KeyboardType.Key56 || Startup.Common.DeviceKeyboardType == UtilMethods.KeyboardType.Key25)
                {
                    sw.Append(Startup.Locale.GetResourceFileString("Help_ShortcutKeys_I") + "\r\n");
                    sw.Append(Startup.Locale.GetResourceFileString("Help_ShortcutKeys_O") + "\r\n");
                }
                else
                {
                    sw.Append(Startup.Locale.GetResourceFileString("Help_ShortcutKeys_4") + "\r\n");
                    sw.Append(Startup.Locale.GetResourceFileString("Help_ShortcutKeys_6") + "\r\n");
                }                
                sw.Append(Startup.Locale.GetResourceFileString("Help_ShortcutKeys_SCAN") + "\r\n");
                sw.Append("\r\n");
                sw.Append(Startup.Locale.GetResourceFileString("Help_ShortcutKeys_Title2") + "\r\n");
                sw.Append(Startup.Locale.GetResourceFileString("Help_ShortcutKeys_UP") + "\r\n");
                sw.Append(Startup.Locale.GetResourceFileString("Help_ShortcutKeys_DOWN") + "\r\n");
                sw.Append(Startup.Locale.GetResourceFileString("Help_ShortcutKeys_LEFT") + "\r\n");
                sw.Append(Startup.Locale.GetResourceFileString("Help_ShortcutKeys_RIGHT") + "\r\n");
                sw.Append("\r\n");
                sw.Append(Startup.Locale.GetResourceFileString("Help_ShortcutKeys_Title3") + "\r\n");
                sw.Append(Startup.Locale.GetResourceFileString("Help_ShortcutKeys_SFTUP") + "\r\n");
                sw.Append(Startup.Locale.GetResourceFileString("Help_ShortcutKeys_SFTDOWN") + "\r\n");
                sw.Append(Startup.Locale.GetResourceFileString("Help_ShortcutKeys_SFTLEFT") + "\r\n");
                sw.Append(Startup.Locale.GetResourceFileString("Help_ShortcutKeys_SFTRIGHT"));
                MessageBox.Show(sw.ToString(), Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }        

        #endregion

        #region Timer Event Handlers
        private void movieTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Only raises the flag. The next preview frame does the sending and clears the
                // flag again.
                shipPreviewImage = true;
            }
            catch (Exception)
            {
                throw;
            }            
        }

        private void AutoSendFullTimer_Tick(object sender, EventArgs e)
        {
            // Only used when AutoCapture and AutoSend is enabled
            AutoSendFullTimer.Enabled = false;
            try
            {
                // The image is fetched before AutoSend is checked, so it is read even when
                // AutoSend has been turned off and nothing is sent.
                System.Drawing.Image oImg = oImage.GetImage();
                if (Startup.gbl_Settings.AutoSend == true)
                {
                    string sRet = string.Empty;                    
                    try
                    {
                        byte[] oImgAsByteArray;
                        using (MemoryStream oMS = new MemoryStream())
                        {
                            oImg.Save(oMS, System.Drawing.Imaging.ImageFormat.Jpeg);
                            oImgAsByteArray = oMS.ToArray();
                        }
                        // After a successful send the timer is re-armed while Auto Capture stays
                        // checked, giving one full-image send every 1.5 s for as long as capture
                        // runs.
                        oSocket.SendImgViaSocket(oImgAsByteArray, oImgAsByteArray.Length, RF_IP_Address, System.Convert.ToInt32(RF_TCP_Port));                        
                        // only display warning once - reset it if we are in Auto Capture mode
                        if (mnuitmImageAutoCapture.Checked == true)
                        {
                            AutoSendFullTimer.Enabled = true;
                        }
                    }
                    catch (System.Net.Sockets.SocketException)
                    {
                        // Neither catch re-arms the timer, so the repeating sends stop after the
                        // first failure until Auto Capture is started again with Auto Send
                        // checked.
                        sRet = Startup.Locale.GetResourceFileString("ImageProcessing_RFSocketRefused");
                    }
                    catch (Exception exc)
                    {
                       sRet = exc.Message;
                    }
                    if (sRet != string.Empty)
                    {
                        DialogResult drReply = MessageBox.Show(sRet, Startup.Common.ApplicationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                        // Yes turns AutoSend off in both the menu and the shared settings. No
                        // leaves AutoSend on, but the timer stays off.
                        if (drReply == DialogResult.Yes)
                        {
                            mnuitmFileAutoSend.Checked = false;
                            Startup.gbl_Settings.AutoSend = false;
                        }                        
                    }                    
                }                
            }
            catch (ImageException exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }
        #endregion

        #region Private methods              
        /// <summary>
        /// Sets the Form Text and the menu texts from the resource file.
        /// </summary>
        private void GetResourceFileStrings()
        {
            // Called from the Load handler, so the menus show their designer placeholder texts
            // until the form has loaded.
            try
            {
                this.Text = Startup.Common.ApplicationTitle;                
                mnuitmFileOpen.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuitmFileOpen");
                mnuitmFileSave.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuitmFileSave");
                mnuitmFileSaveAs.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuitmFileSaveAs");
                mnuitmFileSend.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuitmFileSend");
                mnuitmFileAutoSend.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuitmFileAutoSend");                
                mnuImage.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuImage");
                mnuitmImagerProfile.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuitmImagerProfile");                
                mnuitmImageZoom.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuitmImageZoom");
                mnuitmImageAutoCapture.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuitmImageAutoCapture");
                mnuitmImageImageProperties.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuitmImageImageProperties");                
                mnuSetup.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuSetup");                
                mnuitmSetupAimer.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuitmSetupAimer");
                mnuitmSetupIllumination.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuitmSetupIllumination");
                mnuitmSetupRF.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuitmSetupRF");
                mnuitmSetupSound.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuitmSetupSound");                
                mnuHelp.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuHelp");                
                mnuitmHelpAbout.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuitmHelpAbout");
                mnuitmFileRestoreDefaults.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuitmHelpRestoreDefaults");
                mnuitmHelpShortcutKeys.Text = Startup.Locale.GetResourceFileString("ImageProcessing_mnuitmHelpShortcutKeys");                
            }

            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }       
        
        /// <summary>
        /// Read General section settings.
        /// </summary>
        private void ReadGeneralSettings()
        {
            // Called from the constructor and again after Restore Defaults, so it must overwrite
            // every value it owns rather than merge into existing ones.
            try
            {
                // Only the exact lowercase string "true" counts as on. "True", any other text, or
                // a missing key (Get returns null) all read as false. SaveGeneralSettings writes
                // lowercase values, so a save-then-read cycle keeps each setting.
                NameValueCollection oSettings = Startup.Common.ReadSection(Common.ExmFileTypes.Application, "ConfigDoc/Section[@name='General']");
                Startup.gbl_Settings.AutoSend = ((oSettings.Get("AutoSend") == "true") ? true : false);
                mnuitmFileAutoSend.Checked = Startup.gbl_Settings.AutoSend;
                Startup.gbl_Settings.AutoSendPreview = ((oSettings.Get("AutoSendPreview") == "true") ? true : false);
                Startup.gbl_Settings.Sound = ((oSettings.Get("Sound") == "true") ? true : false);
                mnuitmSetupSound.Checked = Startup.gbl_Settings.Sound;
                // Read in RF setup values
                oSettings = Startup.Common.ReadSection(Common.ExmFileTypes.RfSettings, "ConfigDoc/Section[@name='ImageDemo']");
                // Address and port come from the ImageDemo section of a separate RF settings file,
                // and are null when those keys are absent.
                m_RF_IP_Address = oSettings.Get("IPAddress");
                m_RF_TCP_Port = oSettings.Get("TCPPort");                
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "ImageProcessing ReadingGeneralSettings()", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Read Imager Property settings.
        /// </summary>
        private void ReadPropertySettings()
        {
            try
            {
                // Order matters here. The config path is assigned before ProfileList is
                // enumerated. Profile is set before Aimer and Illumination, so the saved Aimer and
                // Illumination values are the ones the control ends up with.
                NameValueCollection oSettings = Startup.Common.ReadSection(Common.ExmFileTypes.Application, "ConfigDoc/Section[@name='Property']");
                string sConfigPath = oSettings.Get("ImageProfileExm");
                // Set configuration file name
                oImage.ConfigFilePath = sConfigPath;
                // Load in the profile menu items from the device, remove any prior values
                mnuitmImagerProfile.MenuItems.Clear();
                // The profile menu was cleared just above, so rereading after Restore Defaults
                // rebuilds the list instead of adding duplicates. NUL characters are stripped from
                // each name so the item text can equal the saved profile string compared below.
                foreach (String sProfile in oImage.ProfileList)
                {
                    MenuItem oMenuItem = new MenuItem();
                    oMenuItem.Text = sProfile.Replace("\0", "");
                    oMenuItem.Click += new EventHandler(this.mnuitmImagerProfile_Click);
                    mnuitmImagerProfile.MenuItems.Add(oMenuItem);
                }
                string sProf = oSettings.Get("Profile");
                // Only an item whose text exactly equals the saved Profile is checked. If none
                // matches, no item is checked, but oImage.Profile is still set to the saved
                // string.
                foreach (MenuItem mnuItem in mnuitmImagerProfile.MenuItems)
                {
                    mnuItem.Checked = (mnuItem.Text == sProf);
                }
                oImage.Profile = sProf;
                Startup.gbl_Settings.Profile = sProf;
                // The displayed image is cleared to black whenever the Property settings are read,
                // including after Restore Defaults.
                oImage.ClearImage(System.Drawing.Color.Black);                
                mnuitmSetupAimer.Checked = (oSettings.Get("Aimer") == "true");
                oImage.Aimer = mnuitmSetupAimer.Checked;
                Startup.gbl_Settings.Aimer = mnuitmSetupAimer.Checked;
                mnuitmSetupIllumination.Checked = (oSettings.Get("Illumination") == "true");
                oImage.Illumination = mnuitmSetupIllumination.Checked;
                Startup.gbl_Settings.Illumination = oImage.Illumination;
                mnuitmImageZoom.Checked = (oSettings.Get("Zoom") == "true");
                oImage.EnableZoom = mnuitmImageZoom.Checked;
                Startup.gbl_Settings.Zoom = oImage.EnableZoom;
                SetZoomMenu();
            }
            catch (ImageException exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }        
        
        /// <summary>
        /// Un-checks all Zoom menu items
        /// </summary>
        private void SetZoomMenu()
        {
            try
            { 
                // Only the child items of the zoom menu are unchecked; the check on
                // mnuitmImageZoom itself, set just before this call, is left as it is.
                foreach (MenuItem oMenuItem in mnuitmImageZoom.MenuItems)
                {
                    oMenuItem.Checked = false;
                }
            }
            catch (ImageException exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Method to disable parent menu items
        /// </summary>
        private void DisableMenuItems(bool All)
        {
            // Setup, File and Help are always disabled. With All true (scan key held) the whole
            // Image menu is disabled too. With false (auto capture) only Properties, Profile and
            // Zoom are disabled, so Auto Capture remains clickable to stop capture.
            mnuSetup.Enabled = false;            
            mnuitmFile.Enabled = false;
            mnuHelp.Enabled = false;
            // disable everthing under Image
            if (All == true)
            {
                mnuImage.Enabled = false;
            }
            else
            {
                // disable menu items that cannot be selected during AutoCapture
                mnuitmImageImageProperties.Enabled = false;
                mnuitmImagerProfile.Enabled = false;
                mnuitmImageZoom.Enabled = false;
            }                                 
        }

        /// <summary>
        /// Method to enable parent menu items
        /// </summary>
        private void EnableMenuItems()
        {
            // Undoes either form of DisableMenuItems. It also enables Auto Capture, which
            // DisableMenuItems never disables.
            mnuSetup.Enabled = true;            
            mnuitmFile.Enabled = true;
            mnuHelp.Enabled = true;            
            mnuImage.Enabled = true;
            mnuitmImageImageProperties.Enabled = true;
            mnuitmImagerProfile.Enabled = true;
            mnuitmImageZoom.Enabled = true;
            mnuitmImageAutoCapture.Enabled = true;
        }

        private void ImageAdjustZoom(Boolean l_ZoomIn)
        {

        }

        /// <summary>
        /// Starts image capture
        /// </summary>
        private void ImageCaptureStart()
        {
            try
            {
                // Guarded so that a second start during capture neither resets the recorded start
                // time nor disables the menus again.
                if (oImage.AutoCapture == false)
                {
                    DisableMenuItems(false);                    
                    // The tick count recorded next is the point from which ImageCaptureStop
                    // measures its 500 ms guard.
                    oImage.AutoCapture = true;
                    // get time of Auto Capture activation
                    m_ScanKeyStart = System.Environment.TickCount;
                }
            }
            catch (ImageException exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Stops image capture.
        /// </summary>
        private void ImageCaptureStop()
        {
            try
            {
                // calculate time difference between activation of Auto Capture and its deactivation
                if (System.Environment.TickCount - m_ScanKeyStart > 500)
                {
                    // Reached only when more than 500 ms have passed since the last capture start.
                    // Example: a start at tick 10000 and a stop request at 10300 give 300, so the
                    // call does nothing and capture continues. At 10600 the difference is 600 and
                    // capture stops.
                    oImage.AutoCapture = false;
                    EnableMenuItems();
                    // Unchecks Auto Capture so the menu matches the stopped control, whether the
                    // stop came from the menu, a profile change or the scan key.
                    if (mnuitmImageAutoCapture.Checked == true)
                    {
                        mnuitmImageAutoCapture.Checked = false;
                    }
                    // Stop the image preview timer if it was activated
                    if (Startup.gbl_Settings.AutoSendPreview == true)
                    {
                        // Stopped under the same condition that KeyDown and the Auto Capture
                        // handler use to start it.
                        movieTimer.Enabled = false;                        
                    }
                    if (Startup.gbl_Settings.AutoSend)
                    {
                        // With AutoSend on, the final captured image is sent once each time
                        // capture stops.
                        TransmitRFData();
                    }
                }
            }
            catch (ImageException exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Transmits the current full image to the remote server.
        /// </summary>
        private void TransmitRFData()
        {
            try
            {                                
                // A new socket is created for this call and disposed at the end, separate from the
                // shared oSocket field.
                SocketCommunication oSocket = new SocketCommunication();
                string sRet = string.Empty;
                // A failure in fetching, encoding or sending becomes a message in sRet instead of
                // propagating. The user is then asked, with No as the default, whether to turn
                // AutoSend off.
                try
                {
                    System.Drawing.Image oImg = oImage.GetImage();
                    byte[] oImgAsByteArray;
                    using (MemoryStream oMS = new MemoryStream())
                    {
                        oImg.Save(oMS, System.Drawing.Imaging.ImageFormat.Jpeg);
                        oImgAsByteArray = oMS.ToArray();
                    }
                    oSocket.SendImgViaSocket(oImgAsByteArray, oImgAsByteArray.Length, RF_IP_Address, System.Convert.ToInt32(RF_TCP_Port));
                }
                catch (System.Net.Sockets.SocketException)
                {
                    sRet = Startup.Locale.GetResourceFileString("ImageProcessing_RFSocketRefused");
                }
                catch(Exception exc)
                {
                    sRet = exc.Message;
                }
                if (sRet != string.Empty)
                {
                    DialogResult drReply = MessageBox.Show(sRet, Startup.Common.ApplicationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                    if (drReply == DialogResult.Yes)
                    {
                        mnuitmFileAutoSend.Checked = false;
                        Startup.gbl_Settings.AutoSend = false;
                    }
                }
                oSocket.Dispose();
            }
            catch (ImageException exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }                

        internal void ReleaseResources()
        {
            try
            {
                // determine if Save Settings prompt is needed
                bool bSaveSettings = false;
                // Each of the nine settings snapshotted by RecordStartingValues is compared, and a
                // single difference is enough to prompt. Example: switching Zoom on and back off
                // leaves Zoom equal to its snapshot, so that alone causes no prompt.
                if (Startup.gbl_Settings.Aimer != m_StartingSettings.Aimer)
                {
                    bSaveSettings = true;
                }
                if (Startup.gbl_Settings.AutoSend != m_StartingSettings.AutoSend)
                {
                    bSaveSettings = true;
                }
                if (Startup.gbl_Settings.AutoSendPreview != m_StartingSettings.AutoSendPreview)
                {
                    bSaveSettings = true;
                }
                if (Startup.gbl_Settings.BorderWidth != m_StartingSettings.BorderWidth)
                {
                    bSaveSettings = true;
                }
                if (Startup.gbl_Settings.Illumination != m_StartingSettings.Illumination)
                {
                    bSaveSettings = true;
                }
                if (Startup.gbl_Settings.Profile != m_StartingSettings.Profile)
                {
                    bSaveSettings = true;
                }
                if (Startup.gbl_Settings.ScrollBars != m_StartingSettings.ScrollBars)
                {
                    bSaveSettings = true;
                }
                if (Startup.gbl_Settings.Sound != m_StartingSettings.Sound)
                {
                    bSaveSettings = true;
                }
                if (Startup.gbl_Settings.Zoom != m_StartingSettings.Zoom)
                {
                    bSaveSettings = true;
                }
                // The && short-circuits, so the confirm dialog appears only when something
                // changed; on Yes both settings sections are written.
                if (bSaveSettings && Startup.Common.ConfirmAction(Common.Action.SaveSettings))
                {
                    SaveGeneralSettings();
                    SavePropertySettings();                    
                }
                // Resources are disposed only after any save, and Application.Exit comes last.
                if (oImage != null)
                    oImage.Dispose();
                if (movieTimer != null)
                    movieTimer.Dispose();
                if (oSocket != null)
                    oSocket.Dispose();                                
                Application.Exit();
            }
            catch (ImageException exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Writes only the three General keys that ReadGeneralSettings reads back from the
        /// application file.
        /// </summary>
        private void SaveGeneralSettings()
        {
            try
            { 
                // bool.ToString gives "True" or "False", so ToLower yields "true" or "false", the
                // exact form ReadGeneralSettings tests for.
                Startup.Common.WriteSetting(Common.ExmFileTypes.Application, "ConfigDoc/Section[@name='General']/Key[@id='AutoSend']",
                    Startup.gbl_Settings.AutoSend.ToString().ToLower());
                Startup.Common.WriteSetting(Common.ExmFileTypes.Application, "ConfigDoc/Section[@name='General']/Key[@id='AutoSendPreview']",
                    Startup.gbl_Settings.AutoSendPreview.ToString().ToLower());
                Startup.Common.WriteSetting(Common.ExmFileTypes.Application, "ConfigDoc/Section[@name='General']/Key[@id='Sound']",
                    Startup.gbl_Settings.Sound.ToString().ToLower());
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            }

        /// <summary>
        /// Writes the Property keys that ReadPropertySettings reads back, plus BorderWidth and
        /// ScrollBars.
        /// </summary>
        private void SavePropertySettings()
        {
            try
            { 
                // Aimer, BorderWidth, Illumination, ScrollBars and Zoom are lower-cased as in
                // SaveGeneralSettings. Profile is written unchanged so it can still match a
                // profile menu item's text on the next read.
                Startup.Common.WriteSetting(Common.ExmFileTypes.Application, "ConfigDoc/Section[@name='Property']/Key[@id='Aimer']",
                    Startup.gbl_Settings.Aimer.ToString().ToLower());
                Startup.Common.WriteSetting(Common.ExmFileTypes.Application, "ConfigDoc/Section[@name='Property']/Key[@id='BorderWidth']",
                    Startup.gbl_Settings.BorderWidth.ToString().ToLower());
                Startup.Common.WriteSetting(Common.ExmFileTypes.Application, "ConfigDoc/Section[@name='Property']/Key[@id='Illumination']",
                    Startup.gbl_Settings.Illumination.ToString().ToLower());
                Startup.Common.WriteSetting(Common.ExmFileTypes.Application, "ConfigDoc/Section[@name='Property']/Key[@id='Profile']",
                    Startup.gbl_Settings.Profile);
                Startup.Common.WriteSetting(Common.ExmFileTypes.Application, "ConfigDoc/Section[@name='Property']/Key[@id='ScrollBars']",
                    Startup.gbl_Settings.ScrollBars.ToString().ToLower());
                Startup.Common.WriteSetting(Common.ExmFileTypes.Application, "ConfigDoc/Section[@name='Property']/Key[@id='Zoom']",
                    Startup.gbl_Settings.Zoom.ToString().ToLower());                
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }        
        }

        /// <summary>
        /// Records the starting values of settings to be used in displaying a Save Settings prompt, if needed.
        /// </summary>
        private void RecordStartingValues()
        {
            // Record this here but don't enable the Save Settings prompt yet
            m_StartingSettings.Aimer = Startup.gbl_Settings.Aimer;            
            // Copies every value that ReleaseResources later compares. It must run after the
            // settings have been read, as in the constructor and Restore Defaults, so that the
            // comparison starts from the loaded values.
            m_StartingSettings.AutoSend = Startup.gbl_Settings.AutoSend;
            m_StartingSettings.AutoSendPreview = Startup.gbl_Settings.AutoSendPreview;
            m_StartingSettings.BorderWidth = Startup.gbl_Settings.BorderWidth;
            m_StartingSettings.Illumination = Startup.gbl_Settings.Illumination;
            m_StartingSettings.Profile = Startup.gbl_Settings.Profile;
            m_StartingSettings.ScrollBars = Startup.gbl_Settings.ScrollBars;
            m_StartingSettings.Sound = Startup.gbl_Settings.Sound;            
            m_StartingSettings.Zoom = Startup.gbl_Settings.Zoom;
        }
        #endregion
    }
}
