/*
 * Runs a handheld scanner demo form. It acquires the decoding engine, starts scans from the
 * trigger key or from a repeating timer, and shows each decode result in a full-width text box,
 * optionally with timing statistics. Settings live in an application exm file that is read and
 * written through Startup.Common. Most menu handlers flip a check mark, write the matching key
 * back to the file and, for decode properties, push the change into the engine. Manual mode scans
 * while the trigger is held, automatic mode chains oTimer ticks and decode events into a loop, and
 * continuous mode rescans after each success while the trigger stays down. Most handlers catch
 * their own exceptions and show them in a message box.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Net.Sockets;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Reflection;

using MiveRix.Embedded.Decoding;
using MiveRix.Embedded.Hardware;
using MiveRix.Embedded.Utility;

namespace MiveRix.SmartDevice
{
    /// <summary>
    /// Summary description for Decode.
    /// </summary>
    public class Decode : BaseForm
    {
        #region Member Attributes

        /// <summary>
        /// Designer container for components; Dispose releases it only when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components;

        // Main Menu Control References
        private MenuItem mnuitmScan;
        /// <summary>
        /// Its check state drives the scan mode. ReadGeneralSettings sets it from the AutoScan key,
        /// DecodeAssemblyInitialize turns it into ScanMode, and the ScanMode setter writes it back
        /// to AutoScan.
        /// </summary>
        private MenuItem mnuitmScanAutomatic;
        /// <summary>
        /// Checked means continuous scanning after each successful decode. The ScanMode setter
        /// disables the item in automatic mode and unchecks it there first.
        /// </summary>
        private MenuItem mnuitmScanContinuous;

        /// <summary>
        /// Parent of the setup items. SetAutoScanDelayControlState disables it while the delay
        /// panel is open.
        /// </summary>
        private MenuItem mnuitmSetup;
        private MenuItem mnuitmSetupDecodeMode;
        /// <summary>
        /// The three decode-mode items act as a radio group: ResetDecodeModeOptions unchecks them
        /// all before one is checked.
        /// </summary>
        private MenuItem mnuitmSetupDecodeModeFullOmni;
        private MenuItem mnuitmSetupDecodeModeQuickOmni;
        private MenuItem mnuitmSetupDecodeModeALD;
        private MenuItem mnuitmSeparator3;
        private MenuItem mnuitmSetupSymbology;

        private MenuItem mnuitmHelp;
        private MenuItem mnuitmHelpAbout;

        private MenuItem mnuitmSeparator1;
        private MenuItem mnuitmFileClear;

        // Corresponds to main form controls
        private TextBox txtBarcodeData;
        /// <summary>
        /// Toggles the centering window. It is disabled for laser engines in
        /// DecodeAssemblyInitialize.
        /// </summary>
        private MenuItem mnuitmSetupCentering;
        /// <summary>
        /// When checked, oDecodeAssembly_DecodeEvent appends symbology, length, count and timing
        /// figures to each decoded message.
        /// </summary>
        private MenuItem mnuitmSetupViewStatistics;
        private MenuItem mnuitmSetupAutoScanDelay;
        /// <summary>
        /// Read by Decode_KeyDown and Decode_KeyUp to decide whether a manual scan is preceded by
        /// an aimer period.
        /// </summary>
        private MenuItem mnuitmSetupEnableAimer;
        private MenuItem mnuitmSetupRF;

        /// <summary>
        /// Hidden panel holding the auto scan delay editor; mnuitmSetupAutoScanDelay_Click shows it
        /// and picAutoScanDelayCancel_Click hides it.
        /// </summary>
        private Panel pnlAutoScanDelayConfig;
        private Panel pnlAutoScanDelayHeader;
        private Panel pnlAutoScanDelayLine;
        private PictureBox picAutoScanDelaySave;
        private PictureBox picAutoScanDelayCancel;
        private Label lblAutoScanDelay;
        private Panel pnlAutoScanDelaySetting;
        /// <summary>
        /// Delay editor in whole seconds, capped at 120 by InitializeComponent. The value is
        /// multiplied by 1000 before it becomes oTimer.Interval.
        /// </summary>
        private NumericUpDown nupdnSeconds;
        private Label lblSeconds;

        private MenuItem mnuitmSeparator2;
        private MenuItem mnuitmFileRestoreDefaults;
        private MenuItem mnuitmFileSaveLastImage;
        private MenuItem mnuitmFileWriteConfigLog;

        private MenuItem mnuitmSoundOptions;
        private MenuItem mnuitmSetupSound;
        private MenuItem mnuitmSetupWaveFiles;
        private MenuItem menuItemGoodRead;
        private MenuItem menuItemNoDecode;
        private OpenFileDialog openWaveFileDlg;
        private MenuItem menuItem1;
        private MenuItem menuItemDefaultSounds;
        private MenuItem mnuitmSeparator4;
        /// <summary>
        /// Its check state mirrors m_RF_AutoSend and the AutoSend key.
        /// </summary>
        private MenuItem mnuitmFileAutoSend;
        private MenuItem mnuitmSetupOCR;
        private MenuItem mnuitmSetupOCR_Disabled;
        private MenuItem mnuitmSetupOCR_A;
        private MenuItem mnuitmSetupOCR_B;
        private MenuItem mnuitmSetupOCR_Money;

        /// <summary>
        /// Automatic-mode delay timer. Each tick starts one scan and disables the timer; the decode
        /// event handler enables it again, so scans repeat every Interval milliseconds.
        /// </summary>
        private Timer oTimer;
        /// <summary>
        /// One-shot timer that starts a manual scan after the aimer has been on for m_AimerDuration
        /// milliseconds.
        /// </summary>
        private Timer oAimerTimer;

        /// <summary>
        /// Scanner engine. DecodeAssemblyInitialize replaces it, and it must exist before ScanMode
        /// is set, because the setter calls into it.
        /// </summary>
        private DecodeAssembly oDecodeAssembly;
        /// <summary>
        /// Holds "4000" or "5000" and is spliced into the XPath of the centering Enable key. It
        /// stays unchanged when the engine id matches neither prefix.
        /// </summary>
        private string m_ImageEngineSeries;
        /// <summary>
        /// Decode mode kept as the enum member name, so it can be written to the exm file as is and
        /// turned back into a value by reflection.
        /// </summary>
        private string m_CurrentDecodeModeEnum;
        /// <summary>
        /// OCR format kept as an OcrFormats member name, which is the form written to the OcrFont
        /// key.
        /// </summary>
        private string m_CurrentOcrMode;
        /// <summary>
        /// Scan timeout from the Property section. The ScanMode setter applies it only in manual
        /// mode.
        /// </summary>
        private int m_ScanTimeout;
        /// <summary>
        /// Wave file paths; null means PlayDemoSound falls back to a system sound.
        /// </summary>
        private string m_strSuccessWave;
        private string m_strFailureWave;

        /// <summary>
        /// Environment.TickCount stamps in milliseconds. Their difference gives the decode time,
        /// and the stop stamp also gates the aimer delay in Decode_KeyDown.
        /// </summary>
        int m_DecodeStartTime;
        int m_DecodeStopTime;
        /// <summary>
        /// Running statistics. The minimum starts at Int32.MaxValue after ResetDecodeStatistics, so
        /// the first sample always replaces it.
        /// </summary>
        int m_DecodeCount;
        int m_DecodeTotalTime;
        int m_DecodeMinTime;
        int m_DecodeMaxTime;

        // Scanner Setup
        private int m_AimerDuration;
        /// <summary>
        /// Milliseconds that must pass after the last decode before the aimer is used again; zero
        /// and negative values never block it.
        /// </summary>
        private int m_AimerDelay;

        // RF configuration
        private string m_RF_IP_Address;
        /// <summary>
        /// TCP port kept as text and converted on every send in TransmitRFData.
        /// </summary>
        private string m_RF_TCP_Port;
        /// <summary>
        /// When true, every successful decode is passed to TransmitRFData.
        /// </summary>
        private bool m_RF_AutoSend;

        #endregion

        #region Member Declarations

        /// <summary>
        /// Scan modes applied through the ScanMode property.
        /// </summary>
        public enum ScanModeType
        {
            Automatic,
            Manual
        }

        /// <summary>
        /// Backing field for ScanMode; set only through the property setter, which also applies the
        /// mode.
        /// </summary>
        private ScanModeType m_ScanMode;

        #endregion

        #region Windows Form Designer Generated Code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Decode));
            this.mnuitmSeparator1 = new System.Windows.Forms.MenuItem();
            this.mnuitmFileClear = new System.Windows.Forms.MenuItem();
            this.mnuitmScan = new System.Windows.Forms.MenuItem();
            this.mnuitmScanAutomatic = new System.Windows.Forms.MenuItem();
            this.mnuitmScanContinuous = new System.Windows.Forms.MenuItem();
            this.mnuitmSetup = new System.Windows.Forms.MenuItem();
            this.mnuitmSetupAutoScanDelay = new System.Windows.Forms.MenuItem();
            this.mnuitmSetupCentering = new System.Windows.Forms.MenuItem();
            this.mnuitmSetupDecodeMode = new System.Windows.Forms.MenuItem();
            this.mnuitmSetupDecodeModeALD = new System.Windows.Forms.MenuItem();
            this.mnuitmSetupDecodeModeFullOmni = new System.Windows.Forms.MenuItem();
            this.mnuitmSetupDecodeModeQuickOmni = new System.Windows.Forms.MenuItem();
            this.mnuitmSetupEnableAimer = new System.Windows.Forms.MenuItem();
            this.mnuitmSoundOptions = new System.Windows.Forms.MenuItem();
            this.mnuitmSetupSound = new System.Windows.Forms.MenuItem();
            this.mnuitmSetupWaveFiles = new System.Windows.Forms.MenuItem();
            this.menuItemGoodRead = new System.Windows.Forms.MenuItem();
            this.menuItemNoDecode = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItemDefaultSounds = new System.Windows.Forms.MenuItem();
            this.mnuitmSetupViewStatistics = new System.Windows.Forms.MenuItem();
            this.mnuitmSeparator3 = new System.Windows.Forms.MenuItem();
            this.mnuitmSetupRF = new System.Windows.Forms.MenuItem();
            this.mnuitmSetupSymbology = new System.Windows.Forms.MenuItem();
            this.mnuitmSetupOCR = new System.Windows.Forms.MenuItem();
            this.mnuitmSetupOCR_Disabled = new System.Windows.Forms.MenuItem();
            this.mnuitmSetupOCR_A = new System.Windows.Forms.MenuItem();
            this.mnuitmSetupOCR_B = new System.Windows.Forms.MenuItem();
            this.mnuitmSetupOCR_Money = new System.Windows.Forms.MenuItem();
            this.mnuitmHelp = new System.Windows.Forms.MenuItem();
            this.mnuitmHelpAbout = new System.Windows.Forms.MenuItem();
            this.txtBarcodeData = new System.Windows.Forms.TextBox();
            this.pnlAutoScanDelayConfig = new System.Windows.Forms.Panel();
            this.pnlAutoScanDelayHeader = new System.Windows.Forms.Panel();
            this.pnlAutoScanDelayLine = new System.Windows.Forms.Panel();
            this.picAutoScanDelaySave = new System.Windows.Forms.PictureBox();
            this.picAutoScanDelayCancel = new System.Windows.Forms.PictureBox();
            this.lblAutoScanDelay = new System.Windows.Forms.Label();
            this.pnlAutoScanDelaySetting = new System.Windows.Forms.Panel();
            this.nupdnSeconds = new System.Windows.Forms.NumericUpDown();
            this.lblSeconds = new System.Windows.Forms.Label();
            this.mnuitmSeparator2 = new System.Windows.Forms.MenuItem();
            this.mnuitmFileRestoreDefaults = new System.Windows.Forms.MenuItem();
            this.mnuitmFileSaveLastImage = new System.Windows.Forms.MenuItem();
            this.mnuitmFileWriteConfigLog = new System.Windows.Forms.MenuItem();
            this.openWaveFileDlg = new System.Windows.Forms.OpenFileDialog();
            this.mnuitmSeparator4 = new System.Windows.Forms.MenuItem();
            this.mnuitmFileAutoSend = new System.Windows.Forms.MenuItem();
            this.pnlAutoScanDelayConfig.SuspendLayout();
            this.pnlAutoScanDelayHeader.SuspendLayout();
            this.pnlAutoScanDelaySetting.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnuBase
            // 
            this.mnuBase.MenuItems.Add(this.mnuitmScan);
            this.mnuBase.MenuItems.Add(this.mnuitmSetup);
            this.mnuBase.MenuItems.Add(this.mnuitmHelp);
            // 
            // mnuitmFile
            // 
            this.mnuitmFile.MenuItems.Add(this.mnuitmSeparator1);
            this.mnuitmFile.MenuItems.Add(this.mnuitmFileClear);
            this.mnuitmFile.MenuItems.Add(this.mnuitmSeparator2);
            this.mnuitmFile.MenuItems.Add(this.mnuitmFileRestoreDefaults);
            this.mnuitmFile.MenuItems.Add(this.mnuitmFileSaveLastImage);
            this.mnuitmFile.MenuItems.Add(this.mnuitmFileWriteConfigLog);
            this.mnuitmFile.MenuItems.Add(this.mnuitmSeparator4);
            this.mnuitmFile.MenuItems.Add(this.mnuitmFileAutoSend);
            // 
            // mnuitmSeparator1
            // 
            this.mnuitmSeparator1.Text = "-";
            // 
            // mnuitmFileClear
            // 
            this.mnuitmFileClear.Text = "mnuitmFileClear";
            this.mnuitmFileClear.Click += new System.EventHandler(this.mnuitmFileClear_Click);
            // 
            // mnuitmScan
            // 
            this.mnuitmScan.MenuItems.Add(this.mnuitmScanAutomatic);
            this.mnuitmScan.MenuItems.Add(this.mnuitmScanContinuous);
            this.mnuitmScan.Text = "mnuitmScan";
            // 
            // mnuitmScanAutomatic
            // 
            this.mnuitmScanAutomatic.Text = "mnuitmScanAutomatic";
            this.mnuitmScanAutomatic.Click += new System.EventHandler(this.mnuitmScanAutomatic_Click);
            // 
            // mnuitmScanContinuous
            // 
            this.mnuitmScanContinuous.Text = "mnuitmScanContinuous";
            this.mnuitmScanContinuous.Click += new System.EventHandler(this.mnuitmScanContinuous_Click);
            // 
            // mnuitmSetup
            // 
            this.mnuitmSetup.MenuItems.Add(this.mnuitmSetupAutoScanDelay);
            this.mnuitmSetup.MenuItems.Add(this.mnuitmSetupCentering);
            this.mnuitmSetup.MenuItems.Add(this.mnuitmSetupDecodeMode);
            this.mnuitmSetup.MenuItems.Add(this.mnuitmSetupEnableAimer);
            this.mnuitmSetup.MenuItems.Add(this.mnuitmSoundOptions);
            this.mnuitmSetup.MenuItems.Add(this.mnuitmSetupViewStatistics);
            this.mnuitmSetup.MenuItems.Add(this.mnuitmSeparator3);
            this.mnuitmSetup.MenuItems.Add(this.mnuitmSetupRF);
            this.mnuitmSetup.MenuItems.Add(this.mnuitmSetupSymbology);
            this.mnuitmSetup.MenuItems.Add(this.mnuitmSetupOCR);
            this.mnuitmSetup.Text = "mnuitmSetup";
            // 
            // mnuitmSetupAutoScanDelay
            // 
            this.mnuitmSetupAutoScanDelay.Text = "mnuitmSetupAutoScanDelay";
            this.mnuitmSetupAutoScanDelay.Click += new System.EventHandler(this.mnuitmSetupAutoScanDelay_Click);
            // 
            // mnuitmSetupCentering
            // 
            this.mnuitmSetupCentering.Text = "mnuitmSetupCentering";
            this.mnuitmSetupCentering.Click += new System.EventHandler(this.mnuitmSetupCentering_Click);
            // 
            // mnuitmSetupDecodeMode
            // 
            this.mnuitmSetupDecodeMode.MenuItems.Add(this.mnuitmSetupDecodeModeALD);
            this.mnuitmSetupDecodeMode.MenuItems.Add(this.mnuitmSetupDecodeModeFullOmni);
            this.mnuitmSetupDecodeMode.MenuItems.Add(this.mnuitmSetupDecodeModeQuickOmni);
            this.mnuitmSetupDecodeMode.Text = "mnuitmSetupDecodeMode";
            // 
            // mnuitmSetupDecodeModeALD
            // 
            this.mnuitmSetupDecodeModeALD.Text = "mnuitmSetupDecodeModeALD";
            this.mnuitmSetupDecodeModeALD.Click += new System.EventHandler(this.mnuitmSetupDecodeModeOption_Click);
            // 
            // mnuitmSetupDecodeModeFullOmni
            // 
            this.mnuitmSetupDecodeModeFullOmni.Text = "mnuitmSetupDecodeModeFullOmni";
            this.mnuitmSetupDecodeModeFullOmni.Click += new System.EventHandler(this.mnuitmSetupDecodeModeOption_Click);
            // 
            // mnuitmSetupDecodeModeQuickOmni
            // 
            this.mnuitmSetupDecodeModeQuickOmni.Text = "mnuitmSetupDecodeModeQuickOmni";
            this.mnuitmSetupDecodeModeQuickOmni.Click += new System.EventHandler(this.mnuitmSetupDecodeModeOption_Click);
            // 
            // mnuitmSetupEnableAimer
            // 
            this.mnuitmSetupEnableAimer.Text = "mnuitmSetupEnableAimer";
            this.mnuitmSetupEnableAimer.Click += new System.EventHandler(this.mnuitmSetupEnableAimer_Click);
            // 
            // mnuitmSoundOptions
            // 
            this.mnuitmSoundOptions.MenuItems.Add(this.mnuitmSetupSound);
            this.mnuitmSoundOptions.MenuItems.Add(this.mnuitmSetupWaveFiles);
            this.mnuitmSoundOptions.Text = "mnuitmSoundOptions";
            // 
            // mnuitmSetupSound
            // 
            this.mnuitmSetupSound.Text = "mnuitmSetupSound";
            this.mnuitmSetupSound.Click += new System.EventHandler(this.mnuitmSetupSound_Click);
            // 
            // mnuitmSetupWaveFiles
            // 
            this.mnuitmSetupWaveFiles.MenuItems.Add(this.menuItemGoodRead);
            this.mnuitmSetupWaveFiles.MenuItems.Add(this.menuItemNoDecode);
            this.mnuitmSetupWaveFiles.MenuItems.Add(this.menuItem1);
            this.mnuitmSetupWaveFiles.MenuItems.Add(this.menuItemDefaultSounds);
            this.mnuitmSetupWaveFiles.Text = "mnuitmSetupWaveFiles";
            // 
            // menuItemGoodRead
            // 
            this.menuItemGoodRead.Text = "menuItemGoodRead";
            this.menuItemGoodRead.Click += new System.EventHandler(this.menuItemGoodRead_Click);
            // 
            // menuItemNoDecode
            // 
            this.menuItemNoDecode.Text = "menuItemNoDecode";
            this.menuItemNoDecode.Click += new System.EventHandler(this.menuItemNoDecode_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "-";
            // 
            // menuItemDefaultSounds
            // 
            this.menuItemDefaultSounds.Text = "menuItemDefaultSounds";
            this.menuItemDefaultSounds.Click += new System.EventHandler(this.menuItemDefaultSounds_Click);
            // 
            // mnuitmSetupViewStatistics
            // 
            this.mnuitmSetupViewStatistics.Text = "mnuitmSetupViewStatistics";
            this.mnuitmSetupViewStatistics.Click += new System.EventHandler(this.mnuitmSetupViewStatistics_Click);
            // 
            // mnuitmSeparator3
            // 
            this.mnuitmSeparator3.Text = "-";
            // 
            // mnuitmSetupRF
            // 
            this.mnuitmSetupRF.Text = "mnuitmSetupRF";
            this.mnuitmSetupRF.Click += new System.EventHandler(this.mnuitmSetupRF_Click);
            // 
            // mnuitmSetupSymbology
            // 
            this.mnuitmSetupSymbology.Text = "mnuitmSetupSymbology";
            this.mnuitmSetupSymbology.Click += new System.EventHandler(this.mnuitmSetupSymbology_Click);
            // 
            // mnuitmSetupOCR
            // 
            this.mnuitmSetupOCR.MenuItems.Add(this.mnuitmSetupOCR_Disabled);
            this.mnuitmSetupOCR.MenuItems.Add(this.mnuitmSetupOCR_A);
            this.mnuitmSetupOCR.MenuItems.Add(this.mnuitmSetupOCR_B);
            this.mnuitmSetupOCR.MenuItems.Add(this.mnuitmSetupOCR_Money);
            this.mnuitmSetupOCR.Text = "mnuitmSetupOCR";
            // 
            // mnuitmSetupOCR_Disabled
            // 
            this.mnuitmSetupOCR_Disabled.Text = "mnuitmSetupOCR_Disabled";
            this.mnuitmSetupOCR_Disabled.Click += new System.EventHandler(this.mnuitmSetupOCROption_Click);
            // 
            // mnuitmSetupOCR_A
            // 
            this.mnuitmSetupOCR_A.Text = "mnuitmSetupOCR_A";
            this.mnuitmSetupOCR_A.Click += new System.EventHandler(this.mnuitmSetupOCROption_Click);
            // 
            // mnuitmSetupOCR_B
            // 
            this.mnuitmSetupOCR_B.Text = "mnuitmSetupOCR_B";
            this.mnuitmSetupOCR_B.Click += new System.EventHandler(this.mnuitmSetupOCROption_Click);
            // 
            // mnuitmSetupOCR_Money
            // 
            this.mnuitmSetupOCR_Money.Text = "mnuitmSetupOCR_Money";
            this.mnuitmSetupOCR_Money.Click += new System.EventHandler(this.mnuitmSetupOCROption_Click);
            // 
            // mnuitmHelp
            // 
            this.mnuitmHelp.MenuItems.Add(this.mnuitmHelpAbout);
            this.mnuitmHelp.Text = "mnuitmHelp";
            // 
            // mnuitmHelpAbout
            // 
            this.mnuitmHelpAbout.Text = "mnuitmHelpAbout";
            this.mnuitmHelpAbout.Click += new System.EventHandler(this.mnuitmHelpAbout_Click);
            // 
            // txtBarcodeData
            // 
            this.txtBarcodeData.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.txtBarcodeData.ForeColor = System.Drawing.SystemColors.ControlText;
            this.txtBarcodeData.Location = new System.Drawing.Point(0, 25);
            this.txtBarcodeData.Multiline = true;
            this.txtBarcodeData.Name = "txtBarcodeData";
            this.txtBarcodeData.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtBarcodeData.Size = new System.Drawing.Size(76, 51);
            this.txtBarcodeData.TabIndex = 2;
            this.txtBarcodeData.TabStop = false;
            this.txtBarcodeData.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtBarcodeData_KeyPress);

            // 
            // pnlAutoScanDelayConfig
            // 
            this.pnlAutoScanDelayConfig.BackColor = System.Drawing.Color.OrangeRed;
            this.pnlAutoScanDelayConfig.Controls.Add(this.pnlAutoScanDelayHeader);
            this.pnlAutoScanDelayConfig.Controls.Add(this.pnlAutoScanDelaySetting);
            this.pnlAutoScanDelayConfig.Location = new System.Drawing.Point(20, 77);
            this.pnlAutoScanDelayConfig.Name = "pnlAutoScanDelayConfig";
            this.pnlAutoScanDelayConfig.Size = new System.Drawing.Size(190, 73);
            this.pnlAutoScanDelayConfig.Visible = false;
            // 
            // pnlAutoScanDelayHeader
            // 
            this.pnlAutoScanDelayHeader.Controls.Add(this.pnlAutoScanDelayLine);
            this.pnlAutoScanDelayHeader.Controls.Add(this.picAutoScanDelaySave);
            this.pnlAutoScanDelayHeader.Controls.Add(this.picAutoScanDelayCancel);
            this.pnlAutoScanDelayHeader.Controls.Add(this.lblAutoScanDelay);
            this.pnlAutoScanDelayHeader.Location = new System.Drawing.Point(5, 5);
            this.pnlAutoScanDelayHeader.Name = "pnlAutoScanDelayHeader";
            this.pnlAutoScanDelayHeader.Size = new System.Drawing.Size(180, 20);
            // 
            // pnlAutoScanDelayLine
            // 
            this.pnlAutoScanDelayLine.BackColor = System.Drawing.Color.Black;
            this.pnlAutoScanDelayLine.Location = new System.Drawing.Point(0, 18);
            this.pnlAutoScanDelayLine.Name = "pnlAutoScanDelayLine";
            this.pnlAutoScanDelayLine.Size = new System.Drawing.Size(180, 2);
            // 
            // picAutoScanDelaySave
            // 
            this.picAutoScanDelaySave.Image = ((System.Drawing.Image)(resources.GetObject("picAutoScanDelaySave.Image")));
            this.picAutoScanDelaySave.Location = new System.Drawing.Point(0, -1);
            this.picAutoScanDelaySave.Name = "picAutoScanDelaySave";
            this.picAutoScanDelaySave.Size = new System.Drawing.Size(20, 20);
            this.picAutoScanDelaySave.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picAutoScanDelaySave.Click += new System.EventHandler(this.picAutoScanDelaySave_Click);
            // 
            // picAutoScanDelayCancel
            // 
            this.picAutoScanDelayCancel.Image = ((System.Drawing.Image)(resources.GetObject("picAutoScanDelayCancel.Image")));
            this.picAutoScanDelayCancel.Location = new System.Drawing.Point(19, -1);
            this.picAutoScanDelayCancel.Name = "picAutoScanDelayCancel";
            this.picAutoScanDelayCancel.Size = new System.Drawing.Size(20, 20);
            this.picAutoScanDelayCancel.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picAutoScanDelayCancel.Click += new System.EventHandler(this.picAutoScanDelayCancel_Click);
            // 
            // lblAutoScanDelay
            // 
            this.lblAutoScanDelay.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblAutoScanDelay.ForeColor = System.Drawing.Color.MediumBlue;
            this.lblAutoScanDelay.Location = new System.Drawing.Point(42, 2);
            this.lblAutoScanDelay.Name = "lblAutoScanDelay";
            this.lblAutoScanDelay.Size = new System.Drawing.Size(138, 15);
            this.lblAutoScanDelay.Text = "Auto Scan Delay";
            // 
            // pnlAutoScanDelaySetting
            // 
            this.pnlAutoScanDelaySetting.AutoScroll = true;
            this.pnlAutoScanDelaySetting.BackColor = System.Drawing.Color.Linen;
            this.pnlAutoScanDelaySetting.Controls.Add(this.nupdnSeconds);
            this.pnlAutoScanDelaySetting.Controls.Add(this.lblSeconds);
            this.pnlAutoScanDelaySetting.Location = new System.Drawing.Point(5, 25);
            this.pnlAutoScanDelaySetting.Name = "pnlAutoScanDelaySetting";
            this.pnlAutoScanDelaySetting.Size = new System.Drawing.Size(180, 43);
            // 
            // nupdnSeconds
            // 
            this.nupdnSeconds.Location = new System.Drawing.Point(16, 9);
            this.nupdnSeconds.Maximum = new decimal(new int[] {
                120,
                0,
                0,
                0});
            this.nupdnSeconds.Name = "nupdnSeconds";
            this.nupdnSeconds.Size = new System.Drawing.Size(55, 24);
            this.nupdnSeconds.TabIndex = 1;
            // 
            // lblSeconds
            // 
            this.lblSeconds.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblSeconds.Location = new System.Drawing.Point(73, 12);
            this.lblSeconds.Name = "lblSeconds";
            this.lblSeconds.Size = new System.Drawing.Size(106, 20);
            this.lblSeconds.Text = "Second(s)";
            // 
            // mnuitmSeparator2
            // 
            this.mnuitmSeparator2.Text = "-";
            // 
            // mnuitmFileRestoreDefaults
            // 
            this.mnuitmFileRestoreDefaults.Text = "mnuitmFileRestoreDefaults";
            this.mnuitmFileRestoreDefaults.Click += new System.EventHandler(this.mnuitmFileRestoreDefaults_Click);
            // 
            // mnuitmFileSaveLastImage
            // 
            this.mnuitmFileSaveLastImage.Text = "mnuitmFileSaveLastImage";
            this.mnuitmFileSaveLastImage.Click += new System.EventHandler(this.mnuitmFileSaveLastImage_Click);
            // 
            // mnuitmFileWriteConfigLog
            // 
            this.mnuitmFileWriteConfigLog.Text = "mnuitmFileWriteConfigLog";
            this.mnuitmFileWriteConfigLog.Click += new System.EventHandler(this.mnuitmFileWriteConfigLog_Click);
            // 
            // openWaveFileDlg
            // 
            this.openWaveFileDlg.Filter = "Wave Files|*.wav";
            // 
            // mnuitmSeparator4
            // 
            this.mnuitmSeparator4.Text = "-";
            // 
            // mnuitmFileAutoSend
            // 
            this.mnuitmFileAutoSend.Text = "mnuitmFileAutoSend";
            this.mnuitmFileAutoSend.Click += new System.EventHandler(this.mnuitmFileAutoSend_Click);
            // 
            // Decode
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.Controls.Add(this.pnlAutoScanDelayConfig);
            this.Controls.Add(this.txtBarcodeData);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.Name = "Decode";
            this.Load += new System.EventHandler(this.Decode_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Decode_KeyUp);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Decode_KeyDown);
            this.pnlAutoScanDelayConfig.ResumeLayout(false);
            this.pnlAutoScanDelayHeader.ResumeLayout(false);
            this.pnlAutoScanDelaySetting.ResumeLayout(false);
            this.ResumeLayout(false);
        }


        #endregion

        #region Properties

        /// <summary>
        /// Exposes the host address read from the RfSettings exm file. TransmitRFData reads the
        /// field directly.
        /// </summary>
        public string RF_IP_Address
        {
            get { return m_RF_IP_Address; }
            set { m_RF_IP_Address = value; }
        }

        /// <summary>
        /// Exposes the port text. A value that Convert.ToInt32 cannot parse fails only when a send
        /// is attempted, and the failure is reported through the yes/no prompt there.
        /// </summary>
        public string RF_TCP_Port
        {
            get { return m_RF_TCP_Port; }
            set { m_RF_TCP_Port = value; }
        }

        /// <summary>
        /// Exposes the auto-send flag, which TransmitRFData also clears when the user chooses to
        /// stop sending.
        /// </summary>
        public bool RF_AutoSend
        {
            get { return m_RF_AutoSend; }
            set { m_RF_AutoSend = value; }
        }

        /// <summary>
        /// Get decode ScanMode property.
        /// 
        /// Set decode ScanMode property and apply it.
        /// </summary>
        public ScanModeType ScanMode
        {
            get
            {
                return m_ScanMode;
            }
            // Applies a mode: it cancels any running scan, sets the engine timeout and the timer,
            // updates the menus and stores AutoScan. Any exception, including a null engine, ends
            // in a message box.
            set
            {
                try
                {
                    m_ScanMode = value;

                    // Turn automatic scanning off
                    if (oDecodeAssembly.ScanInProgress)
                    {
                        // Cancels first so that a scan started under the old mode cannot finish
                        // under the new one.
                        oDecodeAssembly.CancelScanBarcode();
                    }

                    if (ScanModeType.Manual == value)
                    {
                        // Stops the automatic loop; a tick already queued would otherwise start
                        // one more scan.
                        oTimer.Enabled = false;

                        // Set the Scan Timeout
                        oDecodeAssembly.ScanTimeout = m_ScanTimeout;

                        // Unchecking here keeps the menu in step when the setter is called
                        // directly, for example from mnuitmFileRestoreDefaults_Click.
                        mnuitmScanAutomatic.Checked = false;
                        mnuitmScanContinuous.Enabled = true;

                        // Re-attaches the trigger handler, which Decode_KeyDown detaches while the
                        // trigger is held; it is removed first so that it is never attached twice.
                        this.KeyDown -= new KeyEventHandler(Decode_KeyDown);
                        this.KeyDown += new KeyEventHandler(Decode_KeyDown);
                    }
                    else
                    {
                        // disable Continuous Scan Mode
                        if (mnuitmScanContinuous.Checked)
                        {
                            // Calling the click handler flips the continuous check off and writes
                            // ContinuousScan=false, so continuous and automatic scanning are never
                            // both active.
                            mnuitmScanContinuous_Click(null, EventArgs.Empty);
                        }

                        // Remove the Scan Timeout when place in automatic mode
                        oDecodeAssembly.ScanTimeout = Int32.MaxValue;

                        // Continuous scanning stays unavailable until manual mode enables it
                        // again.
                        mnuitmScanContinuous.Enabled = false;
                        mnuitmScanAutomatic.Checked = true;

                        // Starts the loop. The first scan begins one Interval after this, not at
                        // once.
                        oTimer.Enabled = true;
                    }

                    // Check and Set AutoScan flag in exm.  This states the back up that the user 
                    // either set Automatic or Manual scanning.
                    Startup.Common.WriteSetting(Common.ExmFileTypes.Application,
                        "ConfigDoc/Section[@name='General']/Key[@id='AutoScan']",
                        mnuitmScanAutomatic.Checked.ToString().ToLower());
                }
                catch (Exception ex)
                {
                    // The AutoScan key is written after the menus are updated, so it stores the
                    // final check state.
                    MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
            }
        }

        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// Builds the designer controls and timers and, on the supported platforms, loads settings.
        /// The engine itself is acquired later in Decode_Load.
        /// </summary>
        public Decode()
        {
            try
            {
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();

                // The timers must exist before ReadGeneralSettings runs, because SetAutoScanDelay
                // writes oTimer.Interval.
                oTimer = new Timer();
                oTimer.Tick += new EventHandler(oTimer_Tick);
                oAimerTimer = new Timer();
                oAimerTimer.Tick += new EventHandler(oAimer_Tick);

                // Settings are read only on WinCE and on Unix, where the program runs under Mono.
                // Elsewhere the fields keep their defaults of zero and null.
                if (Environment.OSVersion.Platform == PlatformID.WinCE || Environment.OSVersion.Platform == PlatformID.Unix)// PlatformID.WinCE new in 2.0
                {
                    // Remove the Restore Defaults menu if no default files exist
                    if (!File.Exists(Startup.Common.ExeDirectory + @"\" + Startup.Common.AppConfigExmName + ".default"))
                    {
                        // Without a .default copy there is nothing for
                        // mnuitmFileRestoreDefaults_Click to copy, so the item is greyed out.
                        this.mnuitmFileRestoreDefaults.Enabled = false;
                    }

                    // Read general section of ScanDemo.exm file
                    this.ReadGeneralSettings();

                    // Read property section of ScanDemo.exm file
                    this.ReadPropertySettings();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// Release the system scanner.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Dispose turns the LEDs off, then ReleaseResources stops the timers and frees the
            // engine, then the designer components go. Errors are shown, not rethrown.
            try
            {
                if (null != this.oDecodeAssembly)
                {
                    // The LEDs are switched off while the engine is still alive; ReleaseResources
                    // disposes it right after.
                    this.oDecodeAssembly.Device.SetLED(Device.LedColor.Green, Device.LedState.Off);
                    this.oDecodeAssembly.Device.SetLED(Device.LedColor.Red, Device.LedState.Off);
                }

                // Dispose of objects here
                this.ReleaseResources();

                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }

                base.Dispose(disposing);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }


        #endregion

        #region Event Handlers

        /// <summary>
        /// Called by system when Decode has loaded.
        /// </summary>
        private void Decode_Load(object sender, EventArgs e)
        {
            // Sizes the output box to the screen, loads localized text, acquires the engine and
            // backs up the exm file to a .tmp copy.
            try
            {
                // Max and center the main form's decode output textbox
                this.txtBarcodeData.Left = 0;
                // Full working-area width. The left edge is set to zero just before so the box
                // spans the screen.
                this.txtBarcodeData.Width = Screen.PrimaryScreen.WorkingArea.Width;
                
                // Compensate for moved title bar on WM6 and above devices
                if (Common.OS_Platform.PocketPC == Startup.Common.Platform)
                {
                    // PocketPC layout. For example, a working area 320 pixels high gives a box 294
                    // pixels high at the top edge.
                    this.txtBarcodeData.Top = 0;
                    this.txtBarcodeData.Height = Screen.PrimaryScreen.WorkingArea.Height - 26;
                }
                else
                {
                    // Other platforms leave 28 pixels at the top. With a 320-pixel working area
                    // the box is 268 pixels high.
                    this.txtBarcodeData.Top = 28;
                    this.txtBarcodeData.Height = Screen.PrimaryScreen.WorkingArea.Height - 52;
                }

                // Menu texts are localized before the engine is acquired, because
                // DecodeAssemblyInitialize may end the application on failure.
                this.GetResourceFileStrings();

                // Acquires and configures the engine and applies the initial ScanMode. Failure to
                // acquire exits the application.
                this.DecodeAssemblyInitialize();

                // Backup the original config file
                File.Copy(Startup.Common.AppConfigExm, Startup.Common.AppConfigExm + ".tmp", true);

                // Set initial cursor position
                Cursor.Current = Cursors.Default;
            }
            catch (Exception ex)
            {
                // A failure here, including the exm backup copy, is reported without closing the
                // form.
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Decode keys trigger scanning events depending on scan mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Decode_KeyDown(object sender, KeyEventArgs e)
        {
            // Handles the trigger key. In manual mode it starts a scan, either directly or after
            // an aimer period. In automatic mode the trigger switches back to manual.
            try
            {
                // The trigger is recognised as the key code formed by combining the Keys.A and
                // Keys.F17 flags; other keys pass through untouched.
                if (e.KeyCode == (Keys.A | Keys.F17))
                {
                    // Detaching on the first press means repeated KeyDown events while the trigger
                    // is held start nothing. Decode_KeyUp or the ScanMode setter attaches the
                    // handler again.
                    this.KeyDown -= new KeyEventHandler(Decode_KeyDown);

                    if (ScanMode == ScanModeType.Manual)
                    {
                        // The aimer is used only when it is enabled, has a positive duration and
                        // the delay has passed. For example, with m_AimerDelay 500 and a decode
                        // stopped 300 ms ago, 300 > 500 fails and the scan starts at once.
                        if (this.mnuitmSetupEnableAimer.Checked
                            && (Environment.TickCount - m_DecodeStopTime) > m_AimerDelay
                            && 0 < m_AimerDuration)
                        {
                            // start timer
                            this.oDecodeAssembly.Device.AimerOn(true);
                            // oAimer_Tick starts the scan when this interval ends, unless
                            // Decode_KeyUp disables the timer first.
                            this.oAimerTimer.Interval = m_AimerDuration;
                            this.oAimerTimer.Enabled = true;
                        }
                        else
                        {
                            // Clears the previous result and stamps the start time before
                            // scanning, so the decode event can measure this attempt.
                            this.mnuitmFileClear_Click(null, EventArgs.Empty);
                            m_DecodeStartTime = Environment.TickCount;
                            oDecodeAssembly.ScanBarcode();
                            oDecodeAssembly.Device.SetLED(Device.LedColor.Red, Device.LedState.Off);
                            oDecodeAssembly.Device.SetLED(Device.LedColor.Green, Device.LedState.Flash);
                        }
                    }
                    else
                    {
                        // In automatic mode the trigger toggles the mode, which always lands on
                        // Manual here.
                        mnuitmScanAutomatic_Click(null, EventArgs.Empty);
                    }

                    // Marks the key as consumed so it is not handled further.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Decode keys trigger scanning cancel depending on scan mode
        /// </summary>
        private void Decode_KeyUp(object sender, KeyEventArgs e)
        {
            // On trigger release it cancels a pending aimer period and any running scan, turns the
            // LEDs off and reattaches the KeyDown handler.
            try
            {
                if (e.KeyCode == (Keys.A | Keys.F17))
                {
                    // If AimerDuration is set, wait until it expires
                    // otherwise, lights go off with both keys up
                    if (this.mnuitmSetupEnableAimer.Checked
                        && 0 < m_AimerDuration
                        && this.oAimerTimer.Enabled)
                    {
                        // Releasing during the aimer period stops the timer, so the delayed scan
                        // never starts.
                        this.oAimerTimer.Enabled = false;
                        this.oDecodeAssembly.Device.AimerOn(false);
                    }

                    // Cancels a scan still in progress when the trigger is released, which is what
                    // makes manual scans last only while the key is held.
                    if (oDecodeAssembly.ScanInProgress)
                    {
                        oDecodeAssembly.CancelScanBarcode();
                    }

                    // Both LEDs are cleared whatever state the decode event left them in.
                    this.oDecodeAssembly.Device.SetLED(Device.LedColor.Green, Device.LedState.Off);
                    this.oDecodeAssembly.Device.SetLED(Device.LedColor.Red, Device.LedState.Off);

                    // Restores the KeyDown handler that was detached when the trigger was pressed,
                    // once only, even if switching to manual mode has attached it already.
                    this.KeyDown -= new KeyEventHandler(Decode_KeyDown);
                    this.KeyDown += new KeyEventHandler(Decode_KeyDown);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Called by system when File|Clear is selected.
        /// Empty barcodeData textbox.
        /// </summary>
        private void mnuitmFileClear_Click(object sender, EventArgs e)
        {
            try
            {
                // Shared by the menu item and by code that needs an empty result area before a
                // scan or a statistics change.
                txtBarcodeData.Text = string.Empty;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }


        /// <summary>
        /// Called by system when File|RestoreDefaults is selected.
        /// Restore original settings found during initial load.
        /// </summary>
        private void mnuitmFileRestoreDefaults_Click(object sender, EventArgs e)
        {
            // After confirmation it drops to manual mode, copies the .default file over the exm
            // file, makes it writable, rereads the settings and rebuilds the engine.
            try
            {
                if (Startup.Common.ConfirmAction(Common.Action.RestoreDefaults))
                {
                    // Leaving automatic mode first stops oTimer and cancels any scan, so nothing
                    // uses the engine while it is replaced below.
                    if (this.mnuitmScanAutomatic.Checked)
                    {
                        this.ScanMode = ScanModeType.Manual;
                    }

                    // Copy default file over Application exm file
                    File.Copy(Startup.Common.ExeDirectory + @"\" + Startup.Common.AppConfigExmName + ".default", Startup.Common.AppConfigExm, true);

                    // Ensure write access to read-only file
                    FileInfo fileInfo = new FileInfo(Startup.Common.AppConfigExm);

                    // Clears the read-only flag only when it is set. XOR toggles the bit, so
                    // applying it unconditionally would set the flag on a writable file.
                    if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        fileInfo.Attributes = fileInfo.Attributes ^ FileAttributes.ReadOnly;
                    }

                    // Read General, Property, Symbology, and OCR sections of the Application exm file
                    this.ReadGeneralSettings();
                    // Rereads the Property section and refreshes the decode-mode, aimer and OCR
                    // menu checks from the restored file.
                    this.ReadPropertySettings();

                    // Release the old resources, reset and configureed them
                    this.oDecodeAssembly.Dispose();
                    // A new engine is created and configured from the restored file, and ScanMode
                    // is applied again from the reread AutoScan check.
                    this.DecodeAssemblyInitialize();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Called by system when File|SaveLastImage is selected.
        /// Save last decoded image
        /// </summary>
        private void mnuitmFileSaveLastImage_Click(object sender, EventArgs e)
        {
            try
            {
                // Saves the most recent captured image, letting the engine choose the format. The
                // confirmation appears only if the save does not throw.
                this.oDecodeAssembly.SaveLastImage(DecodeAssembly.IqImageFileFormats.Auto);
                MessageBox.Show(Startup.Locale.GetResourceFileString("SaveLastImage"), Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Called by system when File|WriteConfigLog is selected.
        /// Copy Application exm file into a local text file.
        /// </summary>
        private void mnuitmFileWriteConfigLog_Click(object sender, EventArgs e)
        {
            try
            {
                // Appends to a fixed file in the root folder, creating it on first use. The using
                // block closes the writer even when a step throws.
                using (StreamWriter log = (!File.Exists("\\ScanDemo.Config.txt")) ? File.CreateText("\\ScanDemo.Config.txt") : File.AppendText("\\ScanDemo.Config.txt"))
                {
                    // Supplies version strings for the decode layers; disposed near the end of
                    // this method.
                    DecodeVersionInfo oDecodeVersion = new DecodeVersionInfo();
                    string LogDate, SettingId, SettingValue, sCheckChar, sGroupG, sGroupH, sTemplate;
                    // Placeholder window that GetDecodeCenteringWindow fills in for imagers.
                    DecodeAssembly.CenteringWindow oDecodeCentering = new DecodeAssembly.CenteringWindow(0, 0, 0, 0);
                    bool bDesired;

                    // Receives the current OCR font from GetOcr.
                    SymbologyConfigurator.OCRFonts OCRMode;

                    // Get timestamp to print for each entry
                    LogDate = System.DateTime.Now.ToString("MM-dd-yyyy hh:mm:ss tt -> ");

                    // Write out log header
                    log.WriteLine("================================================================================");
                    // Header lines separate consecutive entries, since the file grows with each
                    // run.
                    log.WriteLine("=== Begin Scan Demo Config                                                   ===");
                    log.WriteLine("================================================================================");
                    log.WriteLine();

                    // Write out application and component versions
                    log.WriteLine("<--- Software Version Information --->");
                    // Application name and version come from the executing assembly's metadata.
                    log.WriteLine(LogDate + "   Application: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + " v" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
                    log.WriteLine(LogDate + " Decode Engine: v" + oDecodeVersion.GetDecodeVersion(DecodeVersionInfo.DecodeLayer.DecodeEngine));
                    log.WriteLine(LogDate + "Scan Interface: v" + oDecodeVersion.GetDecodeVersion(DecodeVersionInfo.DecodeLayer.ScanInterface));
                    // The scan driver layer is reported only for imager engines.
                    if (this.oDecodeAssembly.Device.Imager.EngineType == Imager.EngineTypes.Imager)
                    {
                        log.WriteLine(LogDate + "   Scan Driver: v" + oDecodeVersion.GetDecodeVersion(DecodeVersionInfo.DecodeLayer.ScanDriver));
                    }
                    log.WriteLine();

                    // Write out device information
                    log.WriteLine("<--- Device Information --->");
                    // Device facts come from the platform's utility and notification helpers, one
                    // line each, all prefixed with the same timestamp.
                    log.WriteLine(LogDate + "     AC Line Status: " + SystemNotification.GetACLineStatus().ToString());
                    log.WriteLine(LogDate + "       Battery Life: " + SystemNotification.GetBatteryLife().ToString());
                    log.WriteLine(LogDate + "   Boot Loader Date: " + UtilMethods.GetBootLoaderDate());
                    log.WriteLine(LogDate + "   Boot Loader Time: " + UtilMethods.GetBootLoaderTime());
                    log.WriteLine(LogDate + "Boot Loader Version: " + UtilMethods.GetBootLoaderVersion());
                    log.WriteLine(LogDate + "Caps Lock Key State: " + SystemNotification.GetCapslockKeyState().ToString());
                    log.WriteLine(LogDate + "       CPLD Version: " + UtilMethods.GetCPLDVersion());
                    log.WriteLine(LogDate + "  Hardware Revision: " + UtilMethods.GetHardwareRev());
                    log.WriteLine(LogDate + "        Kernel Date: " + UtilMethods.GetKernelDate());
                    log.WriteLine(LogDate + "        Kernel Time: " + UtilMethods.GetKernelTime());
                    log.WriteLine(LogDate + "     Kernel Version: " + UtilMethods.GetKernelVersion());
                    log.WriteLine(LogDate + "      Keyboard Type: " + UtilMethods.GetKeyboardType().ToString());
                    log.WriteLine(LogDate + "   Keyboard Version: " + UtilMethods.GetKeyboardVersion());
                    log.WriteLine(LogDate + "   Manufacture Date: " + UtilMethods.GetManufacturingDate());
                    log.WriteLine(LogDate + "       Model Number: " + UtilMethods.GetModelNumber());
                    log.WriteLine(LogDate + " Num Lock Key State: " + SystemNotification.GetNumlockKeyState().ToString());
                    log.WriteLine(LogDate + "        Part Number: " + UtilMethods.GetPartNumber());
                    log.WriteLine(LogDate + "       Scanner Type: " + UtilMethods.GetScannerType().ToString());
                    log.WriteLine(LogDate + "      Serial Number: " + UtilMethods.GetSerialNumber());
                    log.WriteLine(LogDate + "      Config Number: " + UtilMethods.GetConfigurationNumber());
                    log.WriteLine(LogDate + "        Touch Panel: " + UtilMethods.IsTouchPanel().ToString());
                    log.WriteLine();

                    // Symbology section in Application exm file
                    log.WriteLine("<--- Symbology Settings (Flags & Range) --->");

                    // Open up exm file
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // The reader closes the file itself and skips comments and whitespace, so only
                    // elements and text reach the loop below.
                    settings.CloseInput = true;
                    settings.ConformanceLevel = ConformanceLevel.Document;
                    settings.IgnoreComments = true;
                    settings.IgnoreWhitespace = true;

                    // The exm file is read from disk, so the log shows the stored settings, not
                    // only the engine's current values.
                    using (XmlReader xmlRdr = XmlReader.Create(Startup.Common.AppConfigExm, settings))
                    {

                        // Each outer pass jumps to the next Section element and acts only when its
                        // name attribute is Symbology.
                        while (xmlRdr.Read())
                        {
                            xmlRdr.ReadToFollowing("Section");

                            // GetAttribute returns null for a Section without a name, and null
                            // never equals Symbology.
                            if (xmlRdr.GetAttribute("name") == "Symbology")
                            {
                                // ReadToFollowing searches forward through the rest of the
                                // document, so each later Section element gets its id written as a
                                // heading.
                                while (xmlRdr.ReadToFollowing("Section"))
                                {
                                    SettingId = xmlRdr.GetAttribute("id");
                                    log.WriteLine(LogDate + SettingId);
                                    // Inside a heading, each key's id and text are written until a
                                    // node with no text is read. ReadString returns an empty
                                    // string for such nodes, which ends that group.
                                    while (xmlRdr.Read())
                                    {
                                        SettingId = xmlRdr.GetAttribute("id");
                                        SettingValue = xmlRdr.ReadString();
                                        if (SettingValue.Length == 0)
                                        {
                                            break;
                                        }
                                        log.WriteLine(LogDate + "    " + SettingId + " : " + SettingValue);
                                    }
                                }
                            }
                        }
                    }

                    log.WriteLine();

                    // OCR
                    if (this.oDecodeAssembly.Device.Imager.EngineType == Imager.EngineTypes.Imager)
                    {
                        // OCR settings are read back from the engine, not from the file, and only
                        // imagers report them.
                        log.WriteLine("<--- SYM_OCR Settings --->");

                        OCRMode = SymbologyConfigurator.OCRFonts.Disable;
                        sTemplate = string.Empty;
                        sCheckChar = string.Empty;
                        sGroupH = string.Empty;
                        sGroupG = string.Empty;

                        // The locals start empty so the log shows empty fields if GetOcr leaves
                        // any unchanged.
                        this.oDecodeAssembly.GetOcr(ref OCRMode, ref sTemplate, ref sGroupG, ref sGroupH, ref sCheckChar);

                        log.WriteLine(LogDate + "      Mode: " + OCRMode.ToString());
                        log.WriteLine(LogDate + "  Template: " + sTemplate);
                        log.WriteLine(LogDate + "    GroupG: " + sGroupG);
                        log.WriteLine(LogDate + "    GroupH: " + sGroupH);
                        log.WriteLine(LogDate + "Check Char: " + sCheckChar);
                        log.WriteLine();
                    }

                    // Settings common to both engine types come first; imager-only settings
                    // follow.
                    log.WriteLine("<--- Decode Settings --->");
                    log.WriteLine(LogDate + "        API Revision: " + oDecodeAssembly.ApiRevision);
                    log.WriteLine(LogDate + "Decode Attempt Limit: " + oDecodeAssembly.DecodeAttemptLimit.ToString());
                    log.WriteLine(LogDate + "   Max Message Chars: " + oDecodeAssembly.MaxMessageChars.ToString());
                    log.WriteLine(LogDate + "        Scan Timeout: " + oDecodeAssembly.ScanTimeout.ToString());
                    if (this.oDecodeAssembly.Device.Imager.EngineType == Imager.EngineTypes.Imager)
                    {
                        log.WriteLine(LogDate + "Scan Driver Revision: " + oDecodeAssembly.ScanDriverRevision.ToString());
                        log.WriteLine(LogDate + "         Decode Mode: " + oDecodeAssembly.DecodeMode.ToString());
                        log.WriteLine(LogDate + "       Exposure Mode: " + oDecodeAssembly.ExposureMode.ToString());
                        log.WriteLine(LogDate + "        Linear Range: " + oDecodeAssembly.LinearRange.ToString());
                        log.WriteLine(LogDate + "        Print Weight: " + oDecodeAssembly.PrintWeight.ToString());
                        log.WriteLine(LogDate + "   Search Time Limit: " + oDecodeAssembly.SearchTimeLimit.ToString());
                        log.WriteLine(LogDate + "       Video Reverse: " + oDecodeAssembly.VideoReverse.ToString());
                    }
                    log.WriteLine();

                    if (this.oDecodeAssembly.Device.Imager.EngineType == Imager.EngineTypes.Imager)
                    {
                        // Centering
                        bDesired = false;
                        // A fresh window object is created so the ref call fills clean values.
                        oDecodeCentering = new DecodeAssembly.CenteringWindow(0, 0, 0, 0);

                        // Requests the configured centering window; bDesired reports whether
                        // centering is enabled.
                        this.oDecodeAssembly.GetDecodeCenteringWindow(DecodeAssembly.SetupTypes.Configured, ref bDesired, oDecodeCentering);
                        log.WriteLine("<--- Decode Centering Window --->");
                        if (bDesired)
                        {
                            log.WriteLine(LogDate + "       Centering Enabled");
                        }
                        else
                        {
                            log.WriteLine(LogDate + "      Centering Disabled");
                        }
                        log.WriteLine(LogDate + "                Left: " + oDecodeCentering.Left.ToString());
                        log.WriteLine(LogDate + "                 Top: " + oDecodeCentering.Top.ToString());
                        log.WriteLine(LogDate + "               Right: " + oDecodeCentering.Right.ToString());
                        log.WriteLine(LogDate + "              Bottom: " + oDecodeCentering.Bottom.ToString());
                        log.WriteLine();
                    }

                    // Write out log footer
                    log.WriteLine("================================================================================");
                    // The footer and three blank lines mark the end of this entry in the appended
                    // file.
                    log.WriteLine("=== End Scan Demo Config                                                     ===");
                    log.WriteLine("================================================================================");
                    log.WriteLine();
                    log.WriteLine();
                    log.WriteLine();

                    // Free resources
                    oDecodeVersion.Dispose();

                    // The success message appears only after the whole log has been written
                    // without an exception.
                    string msgFeedback = Startup.Locale.GetResourceFileString("Decode_WriteConfig");

                    // Display success message
                    MessageBox.Show(msgFeedback, Startup.Common.ApplicationTitle, MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }



        /// <summary>
        /// Called by system when File | Auto-Send is selected.
        /// </summary>
        private void mnuitmFileAutoSend_Click(object sender, EventArgs e)
        {
            // Flips auto-send and stores the lowercase flag. This handler has no try/catch, so a
            // write failure propagates.
            this.mnuitmFileAutoSend.Checked = !this.mnuitmFileAutoSend.Checked;
            // oDecodeAssembly_DecodeEvent checks this field, not the menu, when deciding to
            // transmit.
            this.m_RF_AutoSend = this.mnuitmFileAutoSend.Checked;
            Startup.Common.WriteSetting(Common.ExmFileTypes.Application,
                "ConfigDoc/Section[@name='General']/Key[@id='AutoSend']",
                this.mnuitmFileAutoSend.Checked.ToString().ToLower());
        }



        /// <summary>
        /// Called by system when Scan|Automatic is selected.
        /// Toggle between automatic/manual decode scanning modes.
        /// </summary>
        private void mnuitmScanAutomatic_Click(object sender, EventArgs e)
        {
            try
            {
                // Toggling goes through the ScanMode property, so the timer, timeout, menus and
                // AutoScan key are all updated.
                ScanMode = (ScanModeType.Manual == ScanMode) ? ScanModeType.Automatic : ScanModeType.Manual;

                if (ScanModeType.Manual == ScanMode)
                {
                    // Leaving automatic mode turns off the flashing green LED left by the last
                    // timer scan.
                    this.oDecodeAssembly.Device.SetLED(Device.LedColor.Green, Device.LedState.Off);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }


        /// <summary>
        /// Called by system when Scan|Continuous is selected.
        /// Toggle between continuous/single decode scanning.
        /// </summary>
        private void mnuitmScanContinuous_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the menu check and the ContinuousScan key change;
                // oDecodeAssembly_DecodeEvent reads the check after each success.
                mnuitmScanContinuous.Checked = !mnuitmScanContinuous.Checked;

                // Update AutoScan flag in exm
                Startup.Common.WriteSetting(Common.ExmFileTypes.Application,
                    "ConfigDoc/Section[@name='General']/Key[@id='ContinuousScan']",
                    mnuitmScanContinuous.Checked.ToString().ToLower());
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }



        /// <summary>
        /// This event is fired when the user changes the amount of Auto-Scan delay in the auto scan delay control panel.
        /// </summary>
        private void mnuitmSetupAutoScanDelay_Click(object sender, EventArgs e)
        {
            // Opens the delay editor modally: menus, the text box and the trigger handlers are
            // disabled until Save or Cancel.
            try
            {
                // disable working on other windows
                this.SetAutoScanDelayControlState(false);
                // The editor shows whole seconds. Integer division drops fractions, for example an
                // Interval of 2500 shows 2.
                this.nupdnSeconds.Value = (oTimer.Interval / 1000);
                this.pnlAutoScanDelayConfig.Visible = true;            
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// This event is fired when the user centering the decode target in the scanner.
        /// </summary>
        private void mnuitmSetupCentering_Click(object sender, EventArgs e)
        {
            try
            {
                // Toggle centering checkbox status
                mnuitmSetupCentering.Checked = !mnuitmSetupCentering.Checked;

                // Check and Set centering enable flag in exm.
                StringBuilder sbXmlAccessor = new StringBuilder();
                // The XPath includes the engine series, for example "Centering (Series 4000 Image
                // Engine)", so each series keeps its own Enable key.
                sbXmlAccessor.Append("ConfigDoc/Section[@name='Property']/Section[@name='Decode']/Section[@name='Centering (Series ");
                sbXmlAccessor.Append(this.m_ImageEngineSeries);
                sbXmlAccessor.Append(" Image Engine)']/Key[@id='Enable']");

                // The key is written before ApplyPropertySettings, because that call reconfigures
                // the engine from the file, not from the menu.
                Startup.Common.WriteSetting(Common.ExmFileTypes.Application,
                    sbXmlAccessor.ToString(),
                    mnuitmSetupCentering.Checked.ToString().ToLower());

                // Set remaining Property section of exm file to current assembly
                this.ApplyPropertySettings();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Handles all three decode-mode items. It checks the clicked one, stores its enum name in
        /// the exm file and applies it to the engine.
        /// </summary>
        private void mnuitmSetupDecodeModeOption_Click(object sender, EventArgs e)
        {
            try
            {
                // Unchecks every sibling so only the clicked mode shows as selected.
                this.ResetDecodeModeOptions();

                // The sender must be one of the three decode-mode items; a null sender would fail
                // on the Checked line below.
                MenuItem item = (MenuItem)sender;
                if (item == mnuitmSetupDecodeModeFullOmni)
                {
                    this.m_CurrentDecodeModeEnum = MiveRix.Embedded.Decoding.DecodeAssembly.DecodeModes.FullOmni.ToString();
                }
                else if (item == mnuitmSetupDecodeModeQuickOmni)
                {
                    this.m_CurrentDecodeModeEnum = MiveRix.Embedded.Decoding.DecodeAssembly.DecodeModes.QuickOmni.ToString();
                }
                else if (item == mnuitmSetupDecodeModeALD)
                {
                    this.m_CurrentDecodeModeEnum = MiveRix.Embedded.Decoding.DecodeAssembly.DecodeModes.ALD.ToString();
                }

                // The clicked item is checked even if it matched none of the branches, in which
                // case the previous mode name is written again.
                item.Checked = true;

                // Check and Set DecodeMode flag in exm file.
                Startup.Common.WriteSetting(Common.ExmFileTypes.Application,
                    "ConfigDoc/Section[@name='Property']/Section[@name='Decode']/Key[@id='DecodeMode']",
                    this.m_CurrentDecodeModeEnum);

                // Applies the stored name to the engine by reflection.
                this.SetDecodeMode();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// This event is fired when the user wants to turn the decode aimer off/ON for the laser
        /// or, for imagers, when the user wants to set scanning lights to None or AimerOnly.
        /// </summary>
        private void mnuitmSetupEnableAimer_Click(object sender, EventArgs e)
        {
            // Flips the aimer check. For imagers the check also sets ScanningLightsMode and stores
            // it; for lasers only the check changes, and Decode_KeyDown reads it.
            try
            {
                mnuitmSetupEnableAimer.Checked = !mnuitmSetupEnableAimer.Checked;

                // Set the scanning lights mode for imagers using setup configurator property.
                if (this.oDecodeAssembly.Device.Imager.EngineType == Imager.EngineTypes.Imager)
                {
                    // Checked maps to AimerOnly and unchecked to None. ReadPropertySettings also
                    // counts AimerAndIllumination as checked when loading.
                    oDecodeAssembly.ScanningLightsMode = (mnuitmSetupEnableAimer.Checked) ? DecodeAssembly.ScanningLightsModes.AimerOnly : DecodeAssembly.ScanningLightsModes.None;
                    Startup.Common.WriteSetting(Common.ExmFileTypes.Application,
                        "ConfigDoc/Section[@name='Property']/Section[@name='Decode']/Key[@id='ScanningLightsMode']",
                        oDecodeAssembly.ScanningLightsMode.ToString());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// This event is fired when the user turns the decode sounds off/on.
        /// </summary>
        private void mnuitmSetupSound_Click(object sender, EventArgs e)
        {
            try
            {
                // Controls whether PlayDemoSound runs after decodes; stored as a lowercase flag so
                // the "true" comparison in ReadGeneralSettings matches.
                mnuitmSetupSound.Checked = !mnuitmSetupSound.Checked;

                // Check and Set Sound flag in exm.  This states the back up that the user 
                // either set Sounds off or on.
                Startup.Common.WriteSetting(Common.ExmFileTypes.Application,
                    "ConfigDoc/Section[@name='General']/Key[@id='Sound']",
                    mnuitmSetupSound.Checked.ToString().ToLower());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Let user select alternative good read wave file and save path to ConfigDoc.exm.
        /// </summary>
        private void menuItemGoodRead_Click(object sender, System.EventArgs e)
        {
            // Picks and stores the good-read wave file.
            this.SelectWaveFile(true);
        }

        /// <summary>
        /// Let user select alternative no decode wave file and save path to ConfigDoc.exm.
        /// </summary>

        private void menuItemNoDecode_Click(object sender, System.EventArgs e)
        {
            // Picks and stores the no-decode wave file.
            this.SelectWaveFile(false);
        }

        /// <summary>

        /// Set wave file name to null so default system sounds are played when we play our alert.
        /// </summary>
        private void menuItemDefaultSounds_Click(object sender, System.EventArgs e)
        {
            // Only the in-memory paths are cleared; the GoodWav and BadWav keys keep the last
            // chosen files, so the next ReadGeneralSettings loads them again.
            this.m_strSuccessWave = null;
            this.m_strFailureWave = null;

        }

        /// <summary>
        /// This event is fired when the user turns the view statistics on/off
        /// </summary>
        private void mnuitmSetupViewStatistics_Click(object sender, EventArgs e)
        {
            // Flips statistics display, clears the output, restarts the counters when turning on,
            // and stores the flag only for real menu clicks.
            try
            {
                mnuitmSetupViewStatistics.Checked = !mnuitmSetupViewStatistics.Checked;

                // Clearing prevents a result shown in one format from staying on screen under the
                // other.
                this.mnuitmFileClear_Click(null, EventArgs.Empty);
                if (mnuitmSetupViewStatistics.Checked)
                {
                    // Counters restart each time statistics are switched on, so averages cover
                    // only the current session.
                    this.ResetDecodeStatistics();
                }

                // A null sender marks the startup call from ReadGeneralSettings, which must not
                // rewrite the value it has just read.
                if (sender != null)
                {
                    // Check and Set ViewStatistics flag in exm.  This states the back up that the user 
                    // either view statistics ON or OFF.
                    Startup.Common.WriteSetting(Common.ExmFileTypes.Application,
                        "ConfigDoc/Section[@name='General']/Key[@id='ViewStatistics']",
                        mnuitmSetupViewStatistics.Checked.ToString().ToLower());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Called by system when Setup|Enable is selected.
        /// </summary>
        private void mnuitmSetupRF_Click(object sender, EventArgs e)
        {
            try
            {
                // Shows the RF setup form through Startup.Common.
                Startup.Common.DisplayForm(Common.ApplicationForm.RFSetup);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }


        /// <summary>
        /// Called by system when Setup|Symbology is selected.
        /// </summary>
        private void mnuitmSetupSymbology_Click(object sender, EventArgs e)
        {
            try
            {
                // Pauses the automatic loop and cancels any scan while symbology settings are
                // edited; ApplySymbologySettings restarts the timer.
                if (mnuitmScanAutomatic.Checked)
                {
                    oTimer.Enabled = false;
                    oDecodeAssembly.CancelScanBarcode();
                }

                // Shows the symbology form through Startup.Common.
                Startup.Common.DisplayForm(Common.ApplicationForm.Symbology);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Called by system when Help|About is selected.
        /// </summary>
        private void mnuitmHelpAbout_Click(object sender, EventArgs e)
        {
            try
            {
                // The About box is shown modally and disposed as soon as it closes.
                AboutBox o = new AboutBox(System.Reflection.Assembly.GetExecutingAssembly(), true);
                o.ShowDialog();
                o.Dispose();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Called by system when one of the ocr format is selected on the menu
        /// </summary>
        private void mnuitmSetupOCROption_Click(object sender, EventArgs e)
        {
            // Maps the clicked OCR item to both the stored name and the engine font. It then
            // changes only the font in the engine, keeping the rest of the OCR setup.
            try
            {
                // Defaults to Disable, so an unmatched sender sets OCR off in the engine.
                SymbologyConfigurator.OCRFonts format = SymbologyConfigurator.OCRFonts.Disable;

                // Unchecks all OCR items so the menu behaves as a single choice.
                this.ResetOCRFormatOption();

                // The sender must be a MenuItem from the OCR submenu.
                MenuItem item = (MenuItem)sender;
                if (item == this.mnuitmSetupOCR_Disabled)
                {
                    this.m_CurrentOcrMode = DecodeAssembly.OcrFormats.Disable.ToString();
                    format = SymbologyConfigurator.OCRFonts.Disable;
                }
                else if (item == this.mnuitmSetupOCR_A)
                {
                    this.m_CurrentOcrMode = DecodeAssembly.OcrFormats.A.ToString();
                    format = SymbologyConfigurator.OCRFonts.A;
                }
                else if (item == this.mnuitmSetupOCR_B)
                {
                    this.m_CurrentOcrMode = DecodeAssembly.OcrFormats.B.ToString();
                    format = SymbologyConfigurator.OCRFonts.B;
                }
                else if (item == this.mnuitmSetupOCR_Money)
                {
                    this.m_CurrentOcrMode = DecodeAssembly.OcrFormats.Money.ToString();
                    format = SymbologyConfigurator.OCRFonts.Money;
                }
                // The clicked item is checked even when no branch matched.
                item.Checked = true;

                // Check and Set OCR flag in exm file.
                Startup.Common.WriteSetting(Common.ExmFileTypes.Application,
                    "ConfigDoc/Section[@name='Property']/Section[@name='Decode']/Section[@name='OCR']/Key[@id='OcrFont']",
                    this.m_CurrentOcrMode);

                SymbologyConfigurator.OCRFonts ocrFont = SymbologyConfigurator.OCRFonts.Disable;
                string sTemplate = string.Empty;
                string sGroupH = string.Empty;
                string sCheckChar = string.Empty;
                string sGroupG = string.Empty;

                // Reads the current template, groups and check character so that SetOcr below can
                // write them back unchanged.
                this.oDecodeAssembly.GetOcr(ref ocrFont, ref sTemplate, ref sGroupG, ref sGroupH, ref sCheckChar);
                // Only the font is replaced. For example, choosing OCR-B keeps the existing
                // template and check character and changes the font alone.
                ocrFont = format;

                oDecodeAssembly.SetOcr(ocrFont, sTemplate, sGroupG, sGroupH, sCheckChar);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }

        }




        /// <summary>
        /// Called by txt box when the user presses the up key which adds a '\n' character.
        /// </summary>
        private void txtBarcodeData_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // Swallows every typed character, so the text box only shows decode output and
                // never takes user input.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }


        /// <summary>
        /// This event is fired when the user selects save in the auto scan delay control panel.
        /// </summary>
        private void picAutoScanDelaySave_Click(object sender, EventArgs e)
        {
            // Stores the delay in seconds, applies it to oTimer in milliseconds and closes the
            // editor.
            try
            {
                // The number editor has no decimal places set, so this gives whole seconds such as
                // "5".
                string sAutoScanDelay = this.nupdnSeconds.Value.ToString();

                // Store the auto scan delay in exm.
                Startup.Common.WriteSetting(Common.ExmFileTypes.Application,
                    "ConfigDoc/Section[@name='General']/Key[@id='AutoScanDelay']",
                    sAutoScanDelay);

                // The new interval takes effect on the next timer start; a tick already pending
                // keeps the old one.
                this.SetAutoScanDelay(sAutoScanDelay);
                // Reuses the cancel handler to re-enable the menus and key handlers and hide the
                // panel.
                this.picAutoScanDelayCancel_Click(null, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }


        /// <summary>
        /// This event is fired when the user selects cancel in the auto scan delay control panel.
        /// </summary>
        private void picAutoScanDelayCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Re-enables the menus and reattaches the trigger handlers detached when the
                // editor opened.
                this.SetAutoScanDelayControlState(true);
                this.pnlAutoScanDelayConfig.Visible = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }



        /// <summary>
        /// Interval of timer has elapsed.
        /// </summary>
        private void oTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Disabling first makes each tick a single shot; oDecodeAssembly_DecodeEvent
                // enables the timer again after the result.
                oTimer.Enabled = false;
                // Stamps the start before the scan, so the decode event measures the time from
                // here.
                m_DecodeStartTime = Environment.TickCount;
                oDecodeAssembly.Device.SetLED(Device.LedColor.Red, Device.LedState.Off);
                oDecodeAssembly.Device.SetLED(Device.LedColor.Green, Device.LedState.Flash);
                oDecodeAssembly.ScanBarcode();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Aimer timer has ended.
        /// </summary>
        private void oAimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // One-shot: the aimer period ends here and the delayed manual scan begins.
                oAimerTimer.Enabled = false;
                // Timing starts after the aimer period, so aimer time is not counted in the decode
                // statistics.
                m_DecodeStartTime = Environment.TickCount;
                oDecodeAssembly.Device.SetLED(Device.LedColor.Red, Device.LedState.Off);
                oDecodeAssembly.Device.SetLED(Device.LedColor.Green, Device.LedState.Flash);
                oDecodeAssembly.ScanBarcode();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        ///  Called by system when Decode Event is recived.
        /// </summary>
        private void oDecodeAssembly_DecodeEvent(object sender, DecodeAssembly.DecodeEventArgs e)
        {
            // Handles every scan result. It shows data or errors, updates statistics, drives
            // continuous scanning and auto-send, and restarts the automatic loop.
            try
            {
                // The stop stamp is kept in a field so Decode_KeyDown can measure the aimer delay
                // since this decode.
                m_DecodeStopTime = Environment.TickCount;
                // Elapsed milliseconds since the matching ScanBarcode call. For example, a start
                // at 10000 and a stop at 10150 gives 150.
                int timeDiff = m_DecodeStopTime - m_DecodeStartTime;

                // handle statistics overflow
                if (int.MaxValue == m_DecodeCount)
                {
                    // At int.MaxValue the counters restart, so incrementing the count below cannot
                    // wrap to a negative value.
                    this.ResetDecodeStatistics();
                }

                // Success shows data; a DecodeException is handled by result code; anything else
                // shows the plain exception message.
                if (DecodeAssembly.ResultCodes.Success == e.ResultCode)
                {
                    // PlayDemoSound uses the chosen wave file or a system sound.
                    if (mnuitmSetupSound.Checked)
                    {
                        this.PlayDemoSound(true);
                    }

                    // In manual mode a good read switches the LED from flashing green to flashing
                    // red; automatic mode leaves it flashing green.
                    if (!mnuitmScanAutomatic.Checked)
                    {
                        oDecodeAssembly.Device.SetLED(Device.LedColor.Green, Device.LedState.Off);
                        oDecodeAssembly.Device.SetLED(Device.LedColor.Red, Device.LedState.Flash);
                    }

                    // The same builder is later passed to TransmitRFData, so the sent text
                    // includes the statistics block whenever it is shown.
                    StringBuilder sb = new StringBuilder();
                    if (!mnuitmSetupViewStatistics.Checked)
                    {
                        sb.Append(e.Message);
                        txtBarcodeData.Text = sb.ToString();
                    }
                    else
                    {
                        // Statistics are updated only while they are displayed; decodes in plain
                        // mode do not count.
                        m_DecodeCount++;
                        m_DecodeTotalTime += timeDiff;
                        // Keeps the extremes. For example, with times 120 and 80 the minimum
                        // becomes 80 and the maximum 120.
                        m_DecodeMinTime = (timeDiff < m_DecodeMinTime) ? timeDiff : m_DecodeMinTime;
                        m_DecodeMaxTime = (timeDiff > m_DecodeMaxTime) ? timeDiff : m_DecodeMaxTime;

                        {
                            sb.Append(e.Message);
                            sb.Append("\r\n=======================\r\n");
                            sb.Append(Startup.Locale.GetResourceFileString("DecodeData_Symbology"));
                            sb.Append(" :: ");

                            // fetch localized symbology name+ID
                            string codeId = e.CodeId;
                            // The symbology name is looked up by a resource key built from the
                            // decimal values of the code id's UTF-16 bytes.
                            string keySuffix = string.Empty;
                            UnicodeEncoding ue = new UnicodeEncoding();
                            // UnicodeEncoding gives little-endian UTF-16, two bytes per character.
                            // For example, "j" becomes the bytes 106 and 0.
                            byte[] ba = ue.GetBytes(codeId);

                            // Each byte is appended as decimal text, so "j" yields the key suffix
                            // "1060".
                            foreach (byte b in ba)
                            {
                                keySuffix += b.ToString();
                            }
                            // For "j" this looks up the resource string "SymbologyCode_1060".
                            sb.Append(Startup.Locale.GetResourceFileString("SymbologyCode_" + keySuffix));
                            sb.Append(" (" + codeId + "/" + e.AimId + ")");
                            sb.Append("\r\n");
                            sb.Append(Startup.Locale.GetResourceFileString("DecodeData_Length"));
                            sb.Append(" :: ");
                            sb.Append(e.Length);
                            sb.Append("\r\n");
                            sb.Append(Startup.Locale.GetResourceFileString("DecodeData_Count"));
                            sb.Append(" :: ");
                            sb.Append(m_DecodeCount.ToString());
                            sb.Append("\r\n=======================\r\n");
                            sb.Append(Startup.Locale.GetResourceFileString("DecodeData_Time"));
                            sb.Append(" :: ");
                            sb.Append(timeDiff.ToString());
                            sb.Append(Startup.Locale.GetResourceFileString("DecodeData_Millisecond"));
                            sb.Append("\r\n");
                            sb.Append(Startup.Locale.GetResourceFileString("DecodeData_AvgTime"));
                            sb.Append(" :: ");
                            // Integer average. For example, times 120 and 80 give 200 / 2 = 100
                            // ms. The count is at least 1 here because it was just incremented.
                            sb.Append(Convert.ToString(m_DecodeTotalTime / m_DecodeCount));
                            sb.Append(Startup.Locale.GetResourceFileString("DecodeData_Millisecond"));
                            sb.Append("\r\n");
                            sb.Append(Startup.Locale.GetResourceFileString("DecodeData_MinTime"));
                            sb.Append(" :: ");
                            sb.Append(m_DecodeMinTime.ToString());
                            sb.Append(Startup.Locale.GetResourceFileString("DecodeData_Millisecond"));
                            sb.Append("\r\n");
                            sb.Append(Startup.Locale.GetResourceFileString("DecodeData_MaxTime"));
                            sb.Append(" :: ");
                            sb.Append(m_DecodeMaxTime.ToString());
                            sb.Append(Startup.Locale.GetResourceFileString("DecodeData_Millisecond"));
                            txtBarcodeData.Text = sb.ToString();
                            // Refresh forces an immediate repaint so the statistics show before
                            // the next scan starts.
                            txtBarcodeData.Refresh();
                        }
                    }

                    // Continuous scan mode overwrites non-automatic mode
                    if (mnuitmScanContinuous.Checked)
                    {
                        // Start timing decode process
                        this.m_DecodeStartTime = System.Environment.TickCount;

                        // Check whether the scan trigger is still held
                        short sStatus = WinAPI.sysGetAsyncKeyState(193);

                        // A zero key state means the trigger is no longer held, so scanning stops.
                        // Otherwise a new scan starts right away with a fresh start time.
                        if (0 == sStatus)
                        {
                            this.oDecodeAssembly.CancelScanBarcode();
                        }
                        else
                        {
                            this.oDecodeAssembly.ScanBarcode();
                        }
                    }

                    // check if auto send is enabled

                    if (this.m_RF_AutoSend)
                    {
                        // Sends the text built above; TransmitRFData can clear m_RF_AutoSend if
                        // the user stops sending.
                        this.TransmitRFData(sb);
                    }
                }
                else if (null != e.DecodeException)
                {
                    // Decode failures are told apart by the result code carried on the exception.
                    switch (e.DecodeException.ResultCode)
                    {

                        // A timeout only plays the failure sound and leaves the last result on
                        // screen.
                        case DecodeAssembly.ResultCodes.TimeOutDecodeFailed:
                            if (mnuitmSetupSound.Checked)
                            {
                                this.PlayDemoSound(false);
                            }
                            break;
                        // Busy cancels any pending aimer scan and returns before the automatic
                        // restart at the end, so oTimer is not enabled again for this event.
                        case DecodeAssembly.ResultCodes.SystemBusy:
                            this.oAimerTimer.Enabled = false;
                            return;
                        default:
                            // Other codes show the code name and the message in the output box.
                            txtBarcodeData.Text = e.DecodeException.ResultCode.ToString() + "\r\n\r\n" + e.DecodeException.Message;
                            break;
                    }
                }
                else
                {
                    // Reached when no DecodeException is attached.
                    txtBarcodeData.Text = e.Exception.Message;
                }

                //resume scanning if automatic mode is set
                if (ScanModeType.Automatic == ScanMode)
                {
                    // Closes the automatic loop: the next oTimer tick starts the following scan.
                    oTimer.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        #endregion

        #region Public and Internal Methods

        /// <summary>
        /// Loads every menu and label caption from the locale resources. A missing resource stops
        /// the remaining captions and shows a message.
        /// </summary>
        private void GetResourceFileStrings()
        {
            try
            {

                // The form title comes from Startup.Common, not from the resources.
                this.Text = Startup.Common.ApplicationTitle;

                #region Menu Strings

                // File Menu
                this.mnuitmFileClear.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmFileClear");

                // Scan Menu
                this.mnuitmScan.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmScan");
                this.mnuitmScanAutomatic.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmScanAutomatic");
                this.mnuitmScanContinuous.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmScanContinuous");

                // Setup Menu
                this.mnuitmSetup.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSetup");
                this.mnuitmSetupAutoScanDelay.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSetupAutoScanDelay");
                this.mnuitmSetupCentering.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSetupCentering");
                this.mnuitmSetupDecodeMode.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSetupDecodeMode");
                this.mnuitmSetupDecodeModeFullOmni.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSetupDecodeModeFullOmni");
                this.mnuitmSetupDecodeModeQuickOmni.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSetupDecodeModeQuickOmni");
                this.mnuitmSetupDecodeModeALD.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSetupDecodeModeALD");
                this.mnuitmSetupEnableAimer.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSetupEnableAimer");
                this.mnuitmSetupSound.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSetupSound");
                this.mnuitmSoundOptions.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSoundOptions");
                this.mnuitmSetupWaveFiles.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSetupWaveFiles");
                this.mnuitmSetupViewStatistics.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSetupViewStatistics");
                this.mnuitmSetupRF.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSetupRF");
                this.mnuitmSetupSymbology.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSetupSymbology");
                this.menuItemGoodRead.Text = Startup.Locale.GetResourceFileString("Decode_menuItemGoodRead");
                this.menuItemNoDecode.Text = Startup.Locale.GetResourceFileString("Decode_menuItemNoDecode");
                this.menuItemDefaultSounds.Text = Startup.Locale.GetResourceFileString("Decode_menuItemDefaultSounds");
                this.mnuitmFileAutoSend.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmFileAutoSend");
                this.mnuitmSetupOCR.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSetupOCR");
                this.mnuitmSetupOCR_A.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSetupOCR_A");
                this.mnuitmSetupOCR_B.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSetupOCR_B");
                this.mnuitmSetupOCR_Money.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSetupOCR_Money");
                this.mnuitmSetupOCR_Disabled.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmSetupOCR_Disabled");

                // Help Menu
                this.mnuitmHelp.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmHelp");
                this.mnuitmHelpAbout.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmHelpAbout");
                
                // File Settings Menu
                this.mnuitmFileRestoreDefaults.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmFileRestoreDefaults");
                this.mnuitmFileSaveLastImage.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmFileSaveLastImage");
                this.mnuitmFileWriteConfigLog.Text = Startup.Locale.GetResourceFileString("Decode_mnuitmFileWriteConfigLog");
                #endregion

                #region Delay Settings Control

                this.lblAutoScanDelay.Text = Startup.Locale.GetResourceFileString("Decode_lblAutoScanDelay");
                this.lblSeconds.Text = Startup.Locale.GetResourceFileString("Decode_lblSeconds");

                #endregion
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }



        /// <summary>
        /// Read and apply General section of Application exm file.
        /// </summary>
        private void ReadGeneralSettings()
        {
            // Loads the General section and the RF section. Convert.ToInt32 of a missing key gives
            // 0, which turns the aimer off, while a missing GoodWav or BadWav key makes the Length
            // check throw and skips the remaining settings.
            try
            {
                // Open General section in exm file
                NameValueCollection oGeneral = Startup.Common.ReadSection(Common.ExmFileTypes.Application, "ConfigDoc/Section[@name='General']");

                // Read the AimerDuration value (0 indicates don't use one)
                m_AimerDuration = Convert.ToInt32(oGeneral.Get("AimerDuration"));

                // Read the AimerDelay value (0 indicates don't use one)
                m_AimerDelay = Convert.ToInt32(oGeneral.Get("AimerDelay"));

                // Set Auto-Send property flag
                this.mnuitmFileAutoSend.Checked = "true" == oGeneral.Get("AutoSend") ? true : false;
                // The flag comparisons are case-sensitive and match only lowercase "true", which
                // is the form every handler writes back.
                this.m_RF_AutoSend = this.mnuitmFileAutoSend.Checked;

                // Set ScanMode property flag
                mnuitmScanAutomatic.Checked = ("true" == oGeneral.Get("AutoScan")) ? true : false;

                // Set AutoScanDelay property
                this.SetAutoScanDelay(oGeneral.Get("AutoScanDelay"));

                // Set ScanMode property flag
                mnuitmScanContinuous.Checked = ("true" == oGeneral.Get("ContinuousScan")) ? true : false;

                // Set Sound property flag for good reads
                mnuitmSetupSound.Checked = ("true" == oGeneral.Get("Sound")) ? true : false;
                // An empty wave path is turned into null below, so PlayDemoSound picks the system
                // sound.
                this.m_strSuccessWave = oGeneral.Get("GoodWav");
                this.m_strFailureWave = oGeneral.Get("BadWav");

                if (this.m_strFailureWave.Length == 0)
                {
                    this.m_strFailureWave = null;
                }

                if (this.m_strSuccessWave.Length == 0)
                {
                    this.m_strSuccessWave = null;
                }

                // Set ViewStatistics property flag
                mnuitmSetupViewStatistics.Checked = ("true" == oGeneral.Get("ViewStatistics")) ? false : true;
                // The check is stored inverted because the click handler flips it back. For
                // example, a stored "true" sets Checked to false, the call turns it on and resets
                // the statistics, and a null sender skips the write.
                mnuitmSetupViewStatistics_Click(null, EventArgs.Empty);

                // open RFSettings Section in RfSettings.exm file
                oGeneral = Startup.Common.ReadSection(Common.ExmFileTypes.RfSettings, "ConfigDoc/Section[@name='ScanDemo']");

                // RF settings come from a separate exm file and section, not from the application
                // file.
                this.m_RF_IP_Address = oGeneral.Get("IPAddress");
                this.m_RF_TCP_Port = oGeneral.Get("TCPPort");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }



        /// <summary>
        /// Read Property section of Application exm file.
        /// </summary>
        private void ReadPropertySettings()
        {
            // Reads the decode mode, scan timeout, aimer state and OCR font from the Property
            // section and sets the matching menu checks. It does not configure the engine.
            try
            {
                // Open Property section of Decoder in exm file

                NameValueCollection oProperty = Startup.Common.ReadSection(Common.ExmFileTypes.Application, "ConfigDoc/Section[@name='Property']/Section[@name='Decode']");

                // Set DecodeMode property
                this.ResetDecodeModeOptions();
                // The stored value must be a DecodeModes member name. GetField returns null for
                // any other name, the cast then throws, and the remaining reads are skipped.
                this.m_CurrentDecodeModeEnum = oProperty.Get("DecodeMode");
                FieldInfo fieldInfo = typeof(DecodeAssembly.DecodeModes).GetField(this.m_CurrentDecodeModeEnum);
                // GetValue(null) reads the static enum field, giving the enum value for the
                // switch.
                switch ((DecodeAssembly.DecodeModes)fieldInfo.GetValue(null))
                {
                    case DecodeAssembly.DecodeModes.ALD:
                        this.mnuitmSetupDecodeModeALD.Checked = true;
                        break;
                    case DecodeAssembly.DecodeModes.QuickOmni:
                        this.mnuitmSetupDecodeModeQuickOmni.Checked = true;
                        break;
                    case DecodeAssembly.DecodeModes.FullOmni:
                        this.mnuitmSetupDecodeModeFullOmni.Checked = true;
                        break;

                }

                // Set ScanTimeout property
                this.m_ScanTimeout = Convert.ToInt32(oProperty.Get("ScanTimeout"));

                // Enable/Disable the Aimer/Illumination or the Aimer Only state
                mnuitmSetupEnableAimer.Checked = ("AimerAndIllumination" == oProperty.Get("ScanningLightsMode")
                    || "AimerOnly" == oProperty.Get("ScanningLightsMode")) ? true : false;

                // Clears the collection before it is replaced with the OCR section.
                oProperty.Clear();

                // Set OCR property

                oProperty = Startup.Common.ReadSection(Common.ExmFileTypes.Application, "ConfigDoc/Section[@name='Property']/Section[@name='Decode']/Section[@name='OCR']");

                this.ResetOCRFormatOption();
                this.m_CurrentOcrMode = oProperty.Get("OcrFont");
                // OcrFont must also be an OcrFormats member name, or the same null-field failure
                // applies.
                fieldInfo = typeof(DecodeAssembly.OcrFormats).GetField(this.m_CurrentOcrMode);
                switch ((DecodeAssembly.OcrFormats)fieldInfo.GetValue(null))
                {
                    case DecodeAssembly.OcrFormats.A:
                        this.mnuitmSetupOCR_A.Checked = true;
                        break;
                    case DecodeAssembly.OcrFormats.B:
                        this.mnuitmSetupOCR_B.Checked = true;
                        break;
                    case DecodeAssembly.OcrFormats.Money:
                        this.mnuitmSetupOCR_Money.Checked = true;
                        break;
                    // Any other format value, including Disable, checks the Disabled item.
                    default:
                        this.mnuitmSetupOCR_Disabled.Checked = true;
                        break;
                }

                oProperty.Clear();

                // Open Property section of Device in exm file
                oProperty = Startup.Common.ReadSection(Common.ExmFileTypes.Application, "ConfigDoc/Section[@name='Property']/Section[@name='Device']");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }



        /// <summary>
        /// Read and re-apply Property section of Application exm file.
        /// </summary>
        private void ApplyPropertySettings()
        {
            try
            {
                // Reconfigures the engine from the Property section of the exm file, so handlers
                // must write their key first.
                this.oDecodeAssembly.ConfigureFromExm(ref this.oDecodeAssembly, Startup.Common.AppConfigExm,
                                                        ExmDecodeSection.Property);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Read and re-apply Symbology section of Application exm file.
        /// </summary>
        internal void ApplySymbologySettings()
        {
            try
            {
                // Reloads the Symbology section into the engine.
                this.oDecodeAssembly.ConfigureFromExm(ref this.oDecodeAssembly, Startup.Common.AppConfigExm,
                                                        ExmDecodeSection.Symbology);

                // Restarts the automatic loop that mnuitmSetupSymbology_Click stopped.
                if (mnuitmScanAutomatic.Checked)
                {
                    oTimer.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }


        #endregion

        #region Private Methods


        /// <summary>
        /// Initialize the system scanner.
        /// </summary>
        private void DecodeAssemblyInitialize()
        {
            // Acquires a new engine, adapts the menus to laser or imager, configures it from the
            // exm file, hooks the decode event and applies ScanMode. Any failure other than a
            // configuration error exits the application.
            try
            {
                // Attempt acquire of scanner
                this.oDecodeAssembly = new DecodeAssembly();
                // The engine type is compared as its enum name string.
                string imgEngType = this.oDecodeAssembly.Device.Imager.EngineType.ToString();

                // Laser specific settings
                if (imgEngType == "Laser")
                {
                    // Lasers have no image-based features, so centering, decode mode, image saving
                    // and OCR are greyed out.
                    this.mnuitmSetupCentering.Enabled = false;
                    this.mnuitmSetupDecodeMode.Enabled = false;
                    this.mnuitmFileSaveLastImage.Enabled = false;
                    this.mnuitmSetupOCR.Enabled = false;
                }
                else
                {
                    // Get the series number from engineId.  Upper case to distinguish IT4600 series and later series e.g. IT5x00, IT5Xxx
                    string imgEngId = this.oDecodeAssembly.Device.Imager.EngineId.ToString().ToUpper();
                    // The id is compared in upper case. For example, an id starting with
                    // "ImagerIT5" becomes "IMAGERIT5" and selects series 5000.
                    if (imgEngId.StartsWith("IMAGER4") || imgEngId.StartsWith("IMAGERIT4"))
                    {
                        this.m_ImageEngineSeries = "4000";
                    }
                    else if (imgEngId.StartsWith("IMAGERIT5"))
                    {
                        this.m_ImageEngineSeries = "5000";
                    }

                    // Builds the same centering Enable path that mnuitmSetupCentering_Click
                    // writes, so the check reflects the stored value.
                    StringBuilder sbXmlAccessor = new StringBuilder();
                    sbXmlAccessor.Append("ConfigDoc/Section[@name='Property']/Section[@name='Decode']/Section[@name='Centering (Series ");
                    sbXmlAccessor.Append(this.m_ImageEngineSeries);
                    sbXmlAccessor.Append(" Image Engine)']/Key[@id='Enable']");

                    // Only lowercase "true" checks the item.
                    this.mnuitmSetupCentering.Checked = ("true" == Startup.Common.ReadSetting(Common.ExmFileTypes.Application, sbXmlAccessor.ToString()) ? true : false);
                }

                // Set decode configuration items from the symbology and property sections
                try
                {
                    // laser only reads symbology config
                    if (imgEngType == "Laser")
                    {
                        // Lasers load only the Symbology section; the scan timeout is read from
                        // the Property section by hand below.
                        this.oDecodeAssembly.ConfigureFromExm(ref this.oDecodeAssembly, Startup.Common.AppConfigExm, ExmDecodeSection.Symbology);

                        // Set the Scan Timeout
                        StringBuilder sbXmlAccessor = new StringBuilder();
                        sbXmlAccessor.Append("ConfigDoc/Section[@name='Property']/Section[@name='Decode']/Key[@id='ScanTimeout']");
                        // A missing or empty ScanTimeout gives 0 through Convert.ToInt32.
                        Int32 nScanTimeout = Convert.ToInt32(Startup.Common.ReadSetting(Common.ExmFileTypes.Application, sbXmlAccessor.ToString()));

                        this.oDecodeAssembly.ScanTimeout = nScanTimeout;
                    }
                    else // imagers read both sections
                    {
                        // Imagers take both the Symbology and Property sections in one call.
                        this.oDecodeAssembly.ConfigureFromExm(ref this.oDecodeAssembly, Startup.Common.AppConfigExm, ExmDecodeSection.Default);
                    }
                }
                catch (DecodeException err)
                {
                    // A configuration error is shown twice, first the engine's message and then a
                    // localized hint. Initialization then continues with whatever was applied.
                    string msgError = err.Message;

                    MessageBox.Show(msgError, Startup.Common.ApplicationTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

                    msgError = Startup.Locale.GetResourceFileString("Decode_ExmError");

                    MessageBox.Show(msgError, Startup.Common.ApplicationTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                }

                // Attach event handlers
                oDecodeAssembly.DecodeEvent += new DecodeAssembly.DecodeEventHandler(oDecodeAssembly_DecodeEvent);

                // Set intial scan modes and lighting state after assembly has been configured.
                ScanMode = mnuitmScanAutomatic.Checked ? ScanModeType.Automatic : ScanModeType.Manual;
                // The event is hooked and ScanMode applied just above; the LEDs start from a known
                // off state.
                this.oDecodeAssembly.Device.SetLED(Device.LedColor.Green, Device.LedState.Off);
                this.oDecodeAssembly.Device.SetLED(Device.LedColor.Red, Device.LedState.Off);
                this.oDecodeAssembly.Device.SetLED(Device.LedColor.Yellow, Device.LedState.Off);

            }
            catch (Exception)
            {
                // Any other failure, including failing to create the engine, is treated as the
                // engine being busy, and the application is asked to exit.
                MessageBox.Show("Decoder engine is in use by other application.", Startup.Common.ApplicationTitle, MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                Application.Exit();
            }
        }


        /// <summary>
        /// Release the system scanner.
        /// </summary>
        private void DecodeAssemblyRelease()
        {
            // Unhooks the decode handler before disposing, so no event reaches the form from a
            // freed engine.
            try
            {
                // get rid of handler
                oDecodeAssembly.DecodeEvent -= new DecodeAssembly.DecodeEventHandler(oDecodeAssembly_DecodeEvent);
                oDecodeAssembly.Dispose();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Clear statistics.
        /// Initial values.
        /// </summary>
        private void ResetDecodeStatistics()
        {
            try
            {

                // Counters return to their start values; the minimum is set to Int32.MaxValue so
                // the next time is always lower.
                m_DecodeCount = 0;
                m_DecodeTotalTime = 0;
                m_DecodeMinTime = Int32.MaxValue;
                m_DecodeMaxTime = 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }


        /// <summary>
        /// Set the auto scan delay in seconds.
        /// </summary>
        private void SetAutoScanDelay(string l_AutoScanDelay)
        {
            // Converts seconds to milliseconds. For example, "5" gives an Interval of 5000. Bad
            // text is reported and the old interval kept.
            try
            {
                // Set the auto scan delay (in milliseconds) by converting the seconds in the exm file to milliseconds.
                this.oTimer.Interval = (Convert.ToInt32(l_AutoScanDelay) * 1000);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }


        /// <summary>
        /// Set the control state of the Auto-Scan Delay setup panel.
        /// </summary>
        private void SetAutoScanDelayControlState(bool l_State)
        {
            // Enables or disables the menus and text box and attaches or detaches both trigger
            // handlers to match. Exceptions go back to the caller.
            try
            {
                this.mnuitmFile.Enabled = l_State;
                this.mnuitmScan.Enabled = l_State;
                this.mnuitmSetup.Enabled = l_State;
                this.mnuitmHelp.Enabled = l_State;
                this.txtBarcodeData.Enabled = l_State;

                // Hook up ourselves if control state is enabled
                if (l_State == true)
                {
                    // Attaching here restores the handlers detached when the delay editor opened.
                    this.KeyDown += new KeyEventHandler(Decode_KeyDown);
                    this.KeyUp += new KeyEventHandler(Decode_KeyUp);
                }
                else // Unhook the previously hook event handlers
                {
                    this.KeyDown -= new KeyEventHandler(Decode_KeyDown);
                    this.KeyUp -= new KeyEventHandler(Decode_KeyUp);
                }
            }
            catch (Exception ex)
            {
                // The caller's catch shows the message.
                throw ex;
            }
        }


        /// <summary>
        /// Turn off all Decode Mode check options
        /// </summary>
        private void ResetDecodeModeOptions()
        {
            try
            {
                // Unchecks every item in the decode-mode submenu.
                foreach (MenuItem item in this.mnuitmSetupDecodeMode.MenuItems)
                {
                    item.Checked = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Apply the setting from the resource file to the current decode assembly.
        /// NOTE: This method only applies the settings it does not store the configured setting in 
        ///         the master ScanDemo.exm file for restoration during exit.
        /// </summary>
        private void SetDecodeMode()
        {
            try
            {
                // Turns the stored name into the enum value and sets the engine's DecodeMode
                // property by reflection; an unknown name fails here and is shown in a message
                // box.
                FieldInfo fieldInfo = typeof(DecodeAssembly.DecodeModes).GetField(this.m_CurrentDecodeModeEnum);
                PropertyInfo propertyInfo = typeof(DecodeAssembly).GetProperty("DecodeMode");
                propertyInfo.SetValue(this.oDecodeAssembly, (DecodeAssembly.DecodeModes)fieldInfo.GetValue(null), null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Transmit Data
        /// </summary>
        /// <param name="l_Data"></param>
        private void TransmitRFData(StringBuilder l_Data)
        {
            // Sends the text with a trailing null character to the configured host and port. On
            // failure it asks whether to stop auto-sending.
            try
            {
                SocketCommunication oSocket = new SocketCommunication();

                // Empty means success; any error text set below triggers the prompt.
                string msgError = string.Empty;

                // append a null terminator
                l_Data.Append(Convert.ToChar(0));

                // A SocketException, such as a refused connection, gets a localized message. Other
                // failures, including a bad port string, show their own message.
                try
                {
                    oSocket.SendMsgViaSocket(l_Data.ToString(), m_RF_IP_Address, Convert.ToInt32(m_RF_TCP_Port));
                }
                catch (SocketException)
                {
                    // connection refused
                    msgError = Startup.Locale.GetResourceFileString("Decode_RFSocketRefused");
                }
                catch (Exception ex)
                {
                    msgError = ex.Message;
                }

                // The prompt defaults to No, so dismissing it keeps auto-send on.
                if (msgError != string.Empty)
                {
                    // stop automatic sending
                    DialogResult dlgResult;

                    dlgResult = MessageBox.Show(msgError, Startup.Common.ApplicationTitle,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                    // Yes stops sending for this session only; the menu check and the AutoSend key
                    // keep their values.
                    if (dlgResult == DialogResult.Yes)
                    {
                        // do not attempt transmission
                        m_RF_AutoSend = false;
                    }
                }

                // The socket helper is disposed after the prompt, whether or not the send
                // succeeded.
                oSocket.Dispose();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }


        /// <summary>
        /// Release any resources need by this object here.
        /// </summary>
        private void ReleaseResources()
        {
            // Stops and disposes both timers, then releases the engine if one was created.
            try
            {
                // Stop timers
                oTimer.Enabled = false;
                oAimerTimer.Enabled = false;
                // The timers are disposed before the scanner is released, so no tick can start a
                // scan on a disposed assembly.
                oTimer.Dispose();
                oAimerTimer.Dispose();

                // Release Scanner
                if (null != oDecodeAssembly)
                {
                    DecodeAssemblyRelease();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Displays a dialog to select a WAVE fils and set the new filename to the exm config.
        /// </summary>
        private bool SelectWaveFile(bool bGoodRead)
        {
            // Returns true only when a file was chosen and stored; a cancelled dialog changes
            // nothing.
            bool bResult = false;

            // The dialog filter shows only .wav files.
            if (this.openWaveFileDlg.ShowDialog() == DialogResult.OK)
            {
                if (bGoodRead)
                {
                    this.m_strSuccessWave = openWaveFileDlg.FileName;
                    Startup.Common.WriteSetting(Common.ExmFileTypes.Application,
                    "ConfigDoc/Section[@name='General']/Key[@id='GoodWav']",
                    this.m_strSuccessWave);
                }
                else
                {
                    this.m_strFailureWave = openWaveFileDlg.FileName;
                    Startup.Common.WriteSetting(Common.ExmFileTypes.Application,
                        "ConfigDoc/Section[@name='General']/Key[@id='BadWav']",
                        this.m_strFailureWave);
                }
                // Reached only after the chosen path has been stored in memory and in the exm
                // file.
                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// This method is called to play a not found or found wave file.
        /// </summary>
        /// <param name="bSuccess">Sound - Success or Failure - Default Windows Sounds or Assigned WAVE file</param>
        private void PlayDemoSound(bool bSuccess)
        {
            // Plays the chosen wave file, or a system sound when the path is null.
            if (bSuccess)
            {
                if (null == m_strSuccessWave)
                {
                    // With no chosen file, a good read plays the default system sound.
                    this.oDecodeAssembly.Sound.Play(MiveRix.Embedded.Hardware.Sound.SoundTypes.DefaultSound);
                }
                else
                {
                    this.oDecodeAssembly.Sound.Play(this.m_strSuccessWave);
                }
            }
            else
            {
                if (null == this.m_strFailureWave)
                {
                    // With no chosen file, a failed decode plays the asterisk system sound.
                    this.oDecodeAssembly.Sound.Play(MiveRix.Embedded.Hardware.Sound.SoundTypes.AsteriskSound);
                }
                else
                {
                    this.oDecodeAssembly.Sound.Play(this.m_strFailureWave);
                }
            }
        }

        /// <summary>
        /// Turn off all OCR format check option
        /// </summary>
        private void ResetOCRFormatOption()
        {
            try
            {
                // Unchecks every item in the OCR submenu.
                foreach (MenuItem item in this.mnuitmSetupOCR.MenuItems)
                {
                    item.Checked = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }
        #endregion
    }
}
