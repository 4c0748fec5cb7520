/*
 * A GPS dashboard form for a device whose native calls come from coredll.dll. It opens a Gps
 * object and handles its position and device-state events by storing the newest values in shared
 * fields. It then queues a display refresh on the UI thread with BeginInvoke, and that refresh
 * updates the clock bar, status bar, satellite tab and heading tab from the one stored position. A
 * Logger built on the same Gps object is started and stopped through one menu item whose text
 * doubles as the command. Both exit paths stop the logger before closing the GPS, and a one-minute
 * timer keeps the device from idling into suspend.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using FenriZa;
using SatelliteData;

namespace GPSdemo
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{

		private System.ComponentModel.IContainer components;


		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabHeading;
		private System.Windows.Forms.TabPage tabSatellites;


		/// <summary>
		/// oDeviceState and oPosition are written by the GPS event handlers and read later by the
		/// queued UI updates. Only the latest snapshot is kept, so a queued update shows whatever
		/// value arrived most recently, not necessarily the one that queued it.
		/// </summary>
		SatelliteData.Gps oGPS;
		SatelliteData.GpsDeviceState oDeviceState;
		SatelliteData.GpsPosition oPosition;


		/// <summary>
		/// Created once in Form1_Load and reused for every BeginInvoke, so no new delegate is
		/// allocated per GPS event.
		/// </summary>
		private EventHandler UpdateLocationDataHandler;
		private EventHandler UpdateStateDataHandler;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Label lblClock;

		// for User System Clock setting
		[DllImport("coredll.dll")]
		private static extern UInt32 SetSystemTime(ref SYSTEMTIME lpSystemTime);
		[DllImport("coredll.dll")]
		private static extern void GetSystemTime(ref SYSTEMTIME lpSystemTime);
		/// <summary>
		/// Sequential layout keeps the eight 16-bit fields in the same order and size as the native
		/// SYSTEMTIME, which the ref parameters of the imported functions rely on.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct SYSTEMTIME 
		{
			public ushort wYear;
			public ushort wMonth;
			public ushort wDayOfWeek;
			public ushort wDay;
			public ushort wHour;
			public ushort wMinute;
			public ushort wSecond;
			public ushort wMilliseconds;
		}

		/// <summary>
		/// Resets the device idle timer; timerNoSuspend_Tick calls it every minute.
		/// </summary>
		[DllImport("coredll.dll")]
		private static extern void SystemIdleTimerReset();

		private Logger oLogger;
		private SatelliteMap.SatelliteMap satelliteMap1;
		private SignalStrength.SignalStrength signalStrength1;
		private System.Windows.Forms.Label lblSignalStrength;
		private System.Windows.Forms.TabPage tabRawData;
		private Heading.Heading heading1;
		private System.Windows.Forms.Label lblAltitude;
		private System.Windows.Forms.Label lblLongitude;
		private System.Windows.Forms.Label lblLatitude;
		private System.Windows.Forms.Label lblAltitudeCaption;
		private System.Windows.Forms.Label lblLongitudeCaption;
		private System.Windows.Forms.Label lblLatitudeCaption;
		private System.Windows.Forms.TabPage tabLogger;
		private System.Windows.Forms.Timer timerNoSuspend;
		// logger controls
		private System.Windows.Forms.TextBox textBoxLoggerInterval;
		private System.Windows.Forms.TextBox textBoxTrackDescription;
		private System.Windows.Forms.Label lblTrackDescription;
		private System.Windows.Forms.Label lblTrackColor;
		private System.Windows.Forms.TextBox textBoxTrackName;
		private System.Windows.Forms.Label lblTrackName;
		private System.Windows.Forms.Label lblInterval;
		private System.Windows.Forms.Button buttonBrowse;
		private System.Windows.Forms.TextBox textBoxFilename;
		private System.Windows.Forms.Label lblFileName;
		private System.Windows.Forms.MenuItem mnuMenu;
		private System.Windows.Forms.MenuItem mnuMenuAbout;
		private RawData.RawData rawData1;
		private System.Windows.Forms.MenuItem mnuMenuSep1;
		private System.Windows.Forms.MenuItem mnuMenuExit;
		/// <summary>
		/// Its Text is both the visible label and the command that mnuAction_Click switches on, so
		/// it starts empty and does nothing until a tab sets it.
		/// </summary>
		private System.Windows.Forms.MenuItem mnuAction;
		private System.Windows.Forms.ComboBox cboTrackColor;


		
				
		
		/// <summary>
		/// Only builds the controls; the GPS and logger are not created until the Load event.
		/// </summary>
		public Form1()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Fixed pixel layout for a 240 by 268 client area. The tab order added here (Heading,
		/// Satellites, Logger, Raw Data) defines the indexes 0 to 3 that
		/// tabControl1_SelectedIndexChanged switches on.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mnuAction = new System.Windows.Forms.MenuItem();
			this.mnuMenu = new System.Windows.Forms.MenuItem();
			this.mnuMenuExit = new System.Windows.Forms.MenuItem();
			this.mnuMenuSep1 = new System.Windows.Forms.MenuItem();
			this.mnuMenuAbout = new System.Windows.Forms.MenuItem();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabHeading = new System.Windows.Forms.TabPage();
			this.lblAltitude = new System.Windows.Forms.Label();
			this.lblLongitude = new System.Windows.Forms.Label();
			this.lblLatitude = new System.Windows.Forms.Label();
			this.lblAltitudeCaption = new System.Windows.Forms.Label();
			this.lblLongitudeCaption = new System.Windows.Forms.Label();
			this.lblLatitudeCaption = new System.Windows.Forms.Label();
			this.heading1 = new Heading.Heading();
			this.tabSatellites = new System.Windows.Forms.TabPage();
			this.lblSignalStrength = new System.Windows.Forms.Label();
			this.signalStrength1 = new SignalStrength.SignalStrength();
			this.satelliteMap1 = new SatelliteMap.SatelliteMap();
			this.tabLogger = new System.Windows.Forms.TabPage();
			this.cboTrackColor = new System.Windows.Forms.ComboBox();
			this.textBoxLoggerInterval = new System.Windows.Forms.TextBox();
			this.textBoxTrackDescription = new System.Windows.Forms.TextBox();
			this.lblTrackDescription = new System.Windows.Forms.Label();
			this.lblTrackColor = new System.Windows.Forms.Label();
			this.textBoxTrackName = new System.Windows.Forms.TextBox();
			this.lblTrackName = new System.Windows.Forms.Label();
			this.lblInterval = new System.Windows.Forms.Label();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.textBoxFilename = new System.Windows.Forms.TextBox();
			this.lblFileName = new System.Windows.Forms.Label();
			this.tabRawData = new System.Windows.Forms.TabPage();
			this.rawData1 = new RawData.RawData();
			this.lblStatus = new System.Windows.Forms.Label();
			this.lblClock = new System.Windows.Forms.Label();
			this.timerNoSuspend = new System.Windows.Forms.Timer();
			this.tabControl1.SuspendLayout();
			this.tabHeading.SuspendLayout();
			this.tabSatellites.SuspendLayout();
			this.tabLogger.SuspendLayout();
			this.tabRawData.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.mnuAction);
			this.mainMenu1.MenuItems.Add(this.mnuMenu);
			// 
			// mnuAction
			// 
			this.mnuAction.Text = "";
			this.mnuAction.Click += new System.EventHandler(this.mnuAction_Click);
			// 
			// mnuMenu
			// 
			this.mnuMenu.MenuItems.Add(this.mnuMenuExit);
			this.mnuMenu.MenuItems.Add(this.mnuMenuSep1);
			this.mnuMenu.MenuItems.Add(this.mnuMenuAbout);
			this.mnuMenu.Text = "Menu";
			// 
			// mnuMenuExit
			// 
			this.mnuMenuExit.Text = "Exit";
			this.mnuMenuExit.Click += new System.EventHandler(this.mnuMenuExit_Click);
			// 
			// mnuMenuSep1
			// 
			this.mnuMenuSep1.Text = "-";
			// 
			// mnuMenuAbout
			// 
			this.mnuMenuAbout.Text = "About";
			this.mnuMenuAbout.Click += new System.EventHandler(this.mnuMenuAbout_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabHeading);
			this.tabControl1.Controls.Add(this.tabSatellites);
			this.tabControl1.Controls.Add(this.tabLogger);
			this.tabControl1.Controls.Add(this.tabRawData);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 18);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(240, 232);
			this.tabControl1.TabIndex = 0;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabHeading
			// 
			this.tabHeading.BackColor = System.Drawing.Color.Black;
			this.tabHeading.Controls.Add(this.lblAltitude);
			this.tabHeading.Controls.Add(this.lblLongitude);
			this.tabHeading.Controls.Add(this.lblLatitude);
			this.tabHeading.Controls.Add(this.lblAltitudeCaption);
			this.tabHeading.Controls.Add(this.lblLongitudeCaption);
			this.tabHeading.Controls.Add(this.lblLatitudeCaption);
			this.tabHeading.Controls.Add(this.heading1);
			this.tabHeading.Location = new System.Drawing.Point(0, 0);
			this.tabHeading.Name = "tabHeading";
			this.tabHeading.Size = new System.Drawing.Size(240, 205);
			this.tabHeading.Text = "Heading";
			// 
			// lblAltitude
			// 
			this.lblAltitude.BackColor = System.Drawing.Color.Black;
			this.lblAltitude.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblAltitude.ForeColor = System.Drawing.Color.Chartreuse;
			this.lblAltitude.Location = new System.Drawing.Point(73, 192);
			this.lblAltitude.Name = "lblAltitude";
			this.lblAltitude.Size = new System.Drawing.Size(167, 17);
			this.lblAltitude.Text = "---------";
			this.lblAltitude.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblLongitude
			// 
			this.lblLongitude.BackColor = System.Drawing.Color.Black;
			this.lblLongitude.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblLongitude.ForeColor = System.Drawing.Color.Chartreuse;
			this.lblLongitude.Location = new System.Drawing.Point(73, 175);
			this.lblLongitude.Name = "lblLongitude";
			this.lblLongitude.Size = new System.Drawing.Size(167, 17);
			this.lblLongitude.Text = "---------";
			this.lblLongitude.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblLatitude
			// 
			this.lblLatitude.BackColor = System.Drawing.Color.Black;
			this.lblLatitude.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblLatitude.ForeColor = System.Drawing.Color.Chartreuse;
			this.lblLatitude.Location = new System.Drawing.Point(73, 158);
			this.lblLatitude.Name = "lblLatitude";
			this.lblLatitude.Size = new System.Drawing.Size(167, 17);
			this.lblLatitude.Text = "---------";
			this.lblLatitude.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblAltitudeCaption
			// 
			this.lblAltitudeCaption.BackColor = System.Drawing.Color.Black;
			this.lblAltitudeCaption.ForeColor = System.Drawing.Color.DeepSkyBlue;
			this.lblAltitudeCaption.Location = new System.Drawing.Point(2, 193);
			this.lblAltitudeCaption.Name = "lblAltitudeCaption";
			this.lblAltitudeCaption.Size = new System.Drawing.Size(65, 17);
			this.lblAltitudeCaption.Text = "Altitude:";
			// 
			// lblLongitudeCaption
			// 
			this.lblLongitudeCaption.BackColor = System.Drawing.Color.Black;
			this.lblLongitudeCaption.ForeColor = System.Drawing.Color.DeepSkyBlue;
			this.lblLongitudeCaption.Location = new System.Drawing.Point(2, 175);
			this.lblLongitudeCaption.Name = "lblLongitudeCaption";
			this.lblLongitudeCaption.Size = new System.Drawing.Size(81, 17);
			this.lblLongitudeCaption.Text = "Longitude:";
			// 
			// lblLatitudeCaption
			// 
			this.lblLatitudeCaption.BackColor = System.Drawing.Color.Black;
			this.lblLatitudeCaption.ForeColor = System.Drawing.Color.DeepSkyBlue;
			this.lblLatitudeCaption.Location = new System.Drawing.Point(2, 157);
			this.lblLatitudeCaption.Name = "lblLatitudeCaption";
			this.lblLatitudeCaption.Size = new System.Drawing.Size(81, 21);
			this.lblLatitudeCaption.Text = "Latitude:";
			// 
			// heading1
			// 
			this.heading1.Bearing = 0;
			this.heading1.DisplaySpeedIn = Heading.Heading.SpeedUnits.MPH;
			this.heading1.ForeColor = System.Drawing.Color.Lime;
			this.heading1.Location = new System.Drawing.Point(50, 8);
			this.heading1.Name = "heading1";
			this.heading1.Size = new System.Drawing.Size(143, 143);
			this.heading1.SpeedInKnots = 0;
			this.heading1.SpeedInKPH = 0;
			this.heading1.SpeedInMPH = 0;
			this.heading1.TabIndex = 0;
			// 
			// tabSatellites
			// 
			this.tabSatellites.BackColor = System.Drawing.Color.Black;
			this.tabSatellites.Controls.Add(this.lblSignalStrength);
			this.tabSatellites.Controls.Add(this.signalStrength1);
			this.tabSatellites.Controls.Add(this.satelliteMap1);
			this.tabSatellites.Location = new System.Drawing.Point(0, 0);
			this.tabSatellites.Name = "tabSatellites";
			this.tabSatellites.Size = new System.Drawing.Size(240, 205);
			this.tabSatellites.Text = "Satellites";
			// 
			// lblSignalStrength
			// 
			this.lblSignalStrength.BackColor = System.Drawing.Color.Black;
			this.lblSignalStrength.ForeColor = System.Drawing.Color.Moccasin;
			this.lblSignalStrength.Location = new System.Drawing.Point(7, 170);
			this.lblSignalStrength.Name = "lblSignalStrength";
			this.lblSignalStrength.Size = new System.Drawing.Size(139, 20);
			this.lblSignalStrength.Text = "Total Signal Strength:";
			// 
			// signalStrength1
			// 
			this.signalStrength1.BackColor = System.Drawing.Color.Black;
			this.signalStrength1.Location = new System.Drawing.Point(7, 190);
			this.signalStrength1.Name = "signalStrength1";
			this.signalStrength1.Size = new System.Drawing.Size(229, 10);
			this.signalStrength1.TabIndex = 25;
			// 
			// satelliteMap1
			// 
			this.satelliteMap1.BackColor = System.Drawing.Color.Black;
			this.satelliteMap1.Location = new System.Drawing.Point(38, 0);
			this.satelliteMap1.Name = "satelliteMap1";
			this.satelliteMap1.Size = new System.Drawing.Size(175, 175);
			this.satelliteMap1.TabIndex = 24;
			// 
			// tabLogger
			// 
			this.tabLogger.BackColor = System.Drawing.Color.Black;
			this.tabLogger.Controls.Add(this.cboTrackColor);
			this.tabLogger.Controls.Add(this.textBoxLoggerInterval);
			this.tabLogger.Controls.Add(this.textBoxTrackDescription);
			this.tabLogger.Controls.Add(this.lblTrackDescription);
			this.tabLogger.Controls.Add(this.lblTrackColor);
			this.tabLogger.Controls.Add(this.textBoxTrackName);
			this.tabLogger.Controls.Add(this.lblTrackName);
			this.tabLogger.Controls.Add(this.lblInterval);
			this.tabLogger.Controls.Add(this.buttonBrowse);
			this.tabLogger.Controls.Add(this.textBoxFilename);
			this.tabLogger.Controls.Add(this.lblFileName);
			this.tabLogger.Location = new System.Drawing.Point(0, 0);
			this.tabLogger.Name = "tabLogger";
			this.tabLogger.Size = new System.Drawing.Size(240, 205);
			this.tabLogger.Text = "Logger";
			// 
			// cboTrackColor
			// 
			this.cboTrackColor.BackColor = System.Drawing.Color.Azure;
			this.cboTrackColor.Items.Add("Red");
			this.cboTrackColor.Items.Add("Orange");
			this.cboTrackColor.Items.Add("Yellow");
			this.cboTrackColor.Items.Add("Green");
			this.cboTrackColor.Items.Add("Cyan");
			this.cboTrackColor.Items.Add("Blue");
			this.cboTrackColor.Items.Add("Violet");
			this.cboTrackColor.Items.Add("Magenta");
			this.cboTrackColor.Location = new System.Drawing.Point(116, 183);
			this.cboTrackColor.Name = "cboTrackColor";
			this.cboTrackColor.Size = new System.Drawing.Size(111, 26);
			this.cboTrackColor.TabIndex = 55;
			// 
			// textBoxLoggerInterval
			// 
			this.textBoxLoggerInterval.BackColor = System.Drawing.Color.Azure;
			this.textBoxLoggerInterval.ForeColor = System.Drawing.Color.Black;
			this.textBoxLoggerInterval.Location = new System.Drawing.Point(7, 182);
			this.textBoxLoggerInterval.Name = "textBoxLoggerInterval";
			this.textBoxLoggerInterval.Size = new System.Drawing.Size(93, 25);
			this.textBoxLoggerInterval.TabIndex = 49;
			this.textBoxLoggerInterval.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxLoggerInterval_KeyPress);
			this.textBoxLoggerInterval.LostFocus += new System.EventHandler(this.textBoxLoggerInterval_LostFocus);
			// 
			// textBoxTrackDescription
			// 
			this.textBoxTrackDescription.BackColor = System.Drawing.Color.Azure;
			this.textBoxTrackDescription.ForeColor = System.Drawing.Color.Black;
			this.textBoxTrackDescription.Location = new System.Drawing.Point(7, 119);
			this.textBoxTrackDescription.Multiline = true;
			this.textBoxTrackDescription.Name = "textBoxTrackDescription";
			this.textBoxTrackDescription.Size = new System.Drawing.Size(220, 38);
			this.textBoxTrackDescription.TabIndex = 46;
			// 
			// lblTrackDescription
			// 
			this.lblTrackDescription.BackColor = System.Drawing.Color.Black;
			this.lblTrackDescription.ForeColor = System.Drawing.Color.DeepSkyBlue;
			this.lblTrackDescription.Location = new System.Drawing.Point(7, 106);
			this.lblTrackDescription.Name = "lblTrackDescription";
			this.lblTrackDescription.Size = new System.Drawing.Size(110, 17);
			this.lblTrackDescription.Text = "Track Description:";
			// 
			// lblTrackColor
			// 
			this.lblTrackColor.BackColor = System.Drawing.Color.Black;
			this.lblTrackColor.ForeColor = System.Drawing.Color.DeepSkyBlue;
			this.lblTrackColor.Location = new System.Drawing.Point(136, 169);
			this.lblTrackColor.Name = "lblTrackColor";
			this.lblTrackColor.Size = new System.Drawing.Size(77, 20);
			this.lblTrackColor.Text = "Track Color:";
			// 
			// textBoxTrackName
			// 
			this.textBoxTrackName.BackColor = System.Drawing.Color.Azure;
			this.textBoxTrackName.ForeColor = System.Drawing.Color.Black;
			this.textBoxTrackName.Location = new System.Drawing.Point(7, 72);
			this.textBoxTrackName.Name = "textBoxTrackName";
			this.textBoxTrackName.Size = new System.Drawing.Size(220, 25);
			this.textBoxTrackName.TabIndex = 45;
			// 
			// lblTrackName
			// 
			this.lblTrackName.BackColor = System.Drawing.Color.Black;
			this.lblTrackName.ForeColor = System.Drawing.Color.DeepSkyBlue;
			this.lblTrackName.Location = new System.Drawing.Point(7, 59);
			this.lblTrackName.Name = "lblTrackName";
			this.lblTrackName.Size = new System.Drawing.Size(84, 20);
			this.lblTrackName.Text = "Track Name:";
			// 
			// lblInterval
			// 
			this.lblInterval.BackColor = System.Drawing.Color.Black;
			this.lblInterval.ForeColor = System.Drawing.Color.DeepSkyBlue;
			this.lblInterval.Location = new System.Drawing.Point(7, 169);
			this.lblInterval.Name = "lblInterval";
			this.lblInterval.Size = new System.Drawing.Size(97, 17);
			this.lblInterval.Text = "Interval (secs):";
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.BackColor = System.Drawing.Color.DeepSkyBlue;
			this.buttonBrowse.ForeColor = System.Drawing.Color.Black;
			this.buttonBrowse.Location = new System.Drawing.Point(195, 26);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.Size = new System.Drawing.Size(32, 21);
			this.buttonBrowse.TabIndex = 44;
			this.buttonBrowse.Text = "...";
			this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// textBoxFilename
			// 
			this.textBoxFilename.BackColor = System.Drawing.Color.Azure;
			this.textBoxFilename.ForeColor = System.Drawing.Color.Black;
			this.textBoxFilename.Location = new System.Drawing.Point(7, 26);
			this.textBoxFilename.Name = "textBoxFilename";
			this.textBoxFilename.Size = new System.Drawing.Size(190, 25);
			this.textBoxFilename.TabIndex = 43;
			// 
			// lblFileName
			// 
			this.lblFileName.BackColor = System.Drawing.Color.Black;
			this.lblFileName.ForeColor = System.Drawing.Color.DeepSkyBlue;
			this.lblFileName.Location = new System.Drawing.Point(7, 13);
			this.lblFileName.Name = "lblFileName";
			this.lblFileName.Size = new System.Drawing.Size(61, 20);
			this.lblFileName.Text = "Filename:";
			// 
			// tabRawData
			// 
			this.tabRawData.BackColor = System.Drawing.Color.Black;
			this.tabRawData.Controls.Add(this.rawData1);
			this.tabRawData.Location = new System.Drawing.Point(0, 0);
			this.tabRawData.Name = "tabRawData";
			this.tabRawData.Size = new System.Drawing.Size(240, 205);
			this.tabRawData.Text = "Raw Data";
			// 
			// rawData1
			// 
			this.rawData1.BackColor = System.Drawing.Color.Black;
			this.rawData1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rawData1.ForeColor = System.Drawing.Color.Wheat;
			this.rawData1.Location = new System.Drawing.Point(0, 0);
			this.rawData1.Name = "rawData1";
			this.rawData1.Size = new System.Drawing.Size(240, 205);
			this.rawData1.TabIndex = 0;
			// 
			// lblStatus
			// 
			this.lblStatus.BackColor = System.Drawing.Color.Gold;
			this.lblStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lblStatus.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.lblStatus.ForeColor = System.Drawing.Color.Black;
			this.lblStatus.Location = new System.Drawing.Point(0, 250);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(240, 18);
			this.lblStatus.Text = "Status";
			this.lblStatus.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblClock
			// 
			this.lblClock.BackColor = System.Drawing.Color.Gold;
			this.lblClock.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblClock.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.lblClock.Location = new System.Drawing.Point(0, 0);
			this.lblClock.Name = "lblClock";
			this.lblClock.Size = new System.Drawing.Size(240, 18);
			this.lblClock.Text = "Clock:";
			this.lblClock.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// timerNoSuspend
			// 
			this.timerNoSuspend.Enabled = true;
			this.timerNoSuspend.Interval = 60000;
			this.timerNoSuspend.Tick += new System.EventHandler(this.timerNoSuspend_Tick);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.lblClock);
			this.KeyPreview = true;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "Form1";
			this.Text = "GPS Demo";
			this.Deactivate += new System.EventHandler(this.Form1_Deactivate);
			this.Load += new System.EventHandler(this.Form1_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Form1_Paint);
			this.Closed += new System.EventHandler(this.Form1_Closed);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
			this.tabControl1.ResumeLayout(false);
			this.tabHeading.ResumeLayout(false);
			this.tabSatellites.ResumeLayout(false);
			this.tabLogger.ResumeLayout(false);
			this.tabRawData.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Runs once when the form loads. Delegates and event subscriptions are set up before Open
		/// so that events raised during or right after opening already have handlers.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			myDebug.DebugFileName = "GPSdemo_Debug.txt";
			myDebug.DebugFilePath = @"\Honeywell";

			// Set up the Data update Events
			UpdateLocationDataHandler = new System.EventHandler(UpdateLocationData);
			UpdateStateDataHandler = new System.EventHandler(UpdateStateData);

			// Now open the GPS interface
			oGPS = new Gps();

			oGPS.DeviceStateChanged += new DeviceStateChangedEventHandler(oGPS_DeviceStateChanged);
			oGPS.LocationChanged += new LocationChangedEventHandler(oGPS_LocationChanged);
						


            // A failed Open only shows a message and the form keeps running; UpdateLocationData
            // checks oGPS.Opened before touching the display.
            try
			{
				// Open connection to GPS device and watch for data
                oGPS.Open();
                lblStatus.Text = "Searching for Satellites...";
			}
			catch(Exception ex)
			{
                MessageBox.Show("Error attempting to Open():" + ex.Message);
			}

			
					
			// The logger is built on the same oGPS even if Open failed; its events report errors
			// and stops back to this form.
			try
			{
				// Start the logger
				oLogger = new Logger(oGPS); 

				oLogger.ErrorMessageEvent += new ErrorEventHandler(oLogger_ErrorMessageEvent);
				oLogger.LoggerStoppedEvent += new LoggerStoppedHandler(oLogger_LoggerStoppedEvent);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "Error");
			}

			// Center the satellite map horizontally. 
			satelliteMap1.Left = (this.Size.Width - satelliteMap1.Width)/2;

		}
 		#region Form Events
 		
		private void Form1_Deactivate(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Same shutdown steps as mnuMenuExit_Click. The Refresh calls repaint the labels at once,
		/// because the wait loop below blocks the UI thread and no normal repaint can happen until
		/// it ends.
		/// </summary>
		private void Form1_Closed(object sender, System.EventArgs e)
		{
			// Before we close the program, stop the GPS and free the resources
			try
			{
				lblStatus.Text = "Please wait while app shuts down...";
				lblStatus.Refresh();
				lblClock.Text = "Please wait while app shuts down...";
				lblClock.Refresh();

				// Wait for logger to shut down
				if(oLogger.Enable)
					oLogger.Stop();
				// Polls every 100 ms until the logger reports it is no longer enabled, so the GPS
				// is not closed under a running logger.
				while(oLogger.Enable)
					System.Threading.Thread.Sleep(100);

				if(oGPS.Opened)
					oGPS.Close();

				lblStatus.Text = "Communications Closed";
			}
			catch(Exception ex)
			{
				MessageBox.Show("Error attempting to Close():" + ex.Message);
			}

			Close();
		}

		/// <summary>
		/// Every form repaint also invalidates the tab control, so the visible tab page is redrawn
		/// with it.
		/// </summary>
		private void Form1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Always refresh the Screen view
			tabControl1.Invalidate();
		}

        /// <summary>
        /// Escape takes the same path as the Exit menu item; KeyPreview is set in
        /// InitializeComponent so the form sees the key before the focused control.
        /// </summary>
        private void Form1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.mnuMenuExit_Click(null, EventArgs.Empty);
            }

        }
		
		#endregion

		#region Location and Device State Events

		/// <summary>
		/// Stores the position and returns without waiting; BeginInvoke queues UpdateLocationData
		/// to run later on the UI thread.
		/// </summary>
		private void oGPS_LocationChanged(object sender, LocationChangedEventArgs args)
        {
            // Save our Data
			oPosition = args.Position;
			
			// Tell the UI to update
			this.BeginInvoke(UpdateLocationDataHandler);

        }

		/// <summary>
		/// Runs on the UI thread and reuses TempString for the clock text and then the status text.
		/// Any exception is shown in the status bar instead of escaping the handler.
		/// </summary>
		private void UpdateLocationData(object sender, EventArgs args)
		{
			string TempString = "";


			try
			{
                // fill in the dash data elements
                if (oGPS.Opened)
                {
                    // "Searching...." stays in the clock bar until the position carries a valid
                    // time.
                    TempString += "Searching....";

                    if (oPosition.TimeValid)
                    {
                        DateTime TimeInUtc = oPosition.Time;
                        DateTime TimeInLocalTime = TimeInUtc.ToLocalTime();


                        // Month, day and year are not zero-padded, while hour, minute and second
                        // are; for example 3 h 7 min 5 s local gives "03:07:05" after the date.
                        TempString = TimeInLocalTime.Month.ToString();
                        TempString += "/" + TimeInLocalTime.Day.ToString();
                        TempString += "/" + TimeInLocalTime.Year.ToString();


                        TempString += " " + String.Format("{0,2:00}", TimeInLocalTime.Hour);
                        TempString += ":" + String.Format("{0,2:00}", TimeInLocalTime.Minute);
                        TempString += ":" + String.Format("{0,2:00}", TimeInLocalTime.Second);					        
                    }
                    lblClock.Text = TempString;

                    // The status bar changes only when the in-view count is valid; otherwise it
                    // keeps its previous text. Example: 9 in view and 6 in the solution gives "Of
                    // 9 Satellites Visible, 6 are Useful.".
                    if (oPosition.SatellitesInViewCountValid)
                    {
                        TempString = "Of " + oPosition.SatellitesInViewCount.ToString();
                        TempString += " Satellites Visible, ";
                        
                        if (oPosition.SatelliteCountValid)
                        {
                            if (oPosition.SatellitesInViewCount > 0)
                                TempString += oPosition.SatelliteCount.ToString() + " are Useful.";
                            else
                                TempString += "0 are Useful.";
                        }
                        else
                            TempString += "0 are Useful.";						        				            
                        lblStatus.Text = TempString;
                    }

                    // Both tabs are refreshed on every position event, whichever tab is currently
                    // shown.
                    UpdateSatelliteTab();
                    UpdateHeadingTab();
                }	
			}
			catch(Exception ex)
			{
                TempString = "Location Update Event Error:" + ex.Message;
                lblStatus.Text = TempString;
			}
		}
        private void oGPS_DeviceStateChanged(object sender, DeviceStateChangedEventArgs args)
        {
            // Save our Data
            oDeviceState =  args.DeviceState;

            // Tell the UI to update
            this.BeginInvoke(UpdateStateDataHandler);


        }

        /// <summary>
        /// Runs on the UI thread after oGPS_DeviceStateChanged. An Off state overrides the "Device
        /// State:" text, and if the GPS is not open the text stays "State Event".
        /// </summary>
        private void UpdateStateData(object sender, EventArgs args)
        {
            string TempString = "State Event";

            // fill in the dash data elements
            if (oGPS.Opened)
                TempString = "Device State: " + oDeviceState.DeviceState.ToString();

            // If the Device state changes to Off, then let the user know that we
            // are searching.
            if (oDeviceState.DeviceState == GpsServiceState.Off)
                TempString = "Trying to locate satellites.....";

            // Display the GPS State to the user
            lblStatus.Text = TempString;

        }

		
		/// <summary>
		/// Linear scan over every element that returns true if any satellite Id equals ID; an empty
		/// array gives false.
		/// </summary>
		bool IsInSolution(int ID, ref SatelliteData.Satellite[] Sats)
		{
			bool TempBool = false;

			for(int i = 0; i < Sats.Length; i++)
			{
				if(Sats[i].Id == ID)
					TempBool = true;
			}

			return TempBool;
		}
		
		#endregion

		#region Tab and Menu Control
		

		/// <summary>
		/// Raw data capture is switched on only while the Raw Data tab is shown, and the action
		/// menu text is set to the command that fits the tab.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Change which Menu item is displayed based on which Tab Page is shown.
			switch(tabControl1.SelectedIndex)
			{
				case 0: // Heading
					// Do not allow raw data to capture
					rawData1.ActivateDataCapture = false;
					mnuAction.Text = "";
					break;
				case 1: // Satellites
					// Do not allow raw data to capture
					rawData1.ActivateDataCapture = false;
					mnuAction.Text = "";
					break;
				case 2: // Logger
					// Do not allow raw data to capture
					rawData1.ActivateDataCapture = false;
					// Reloads the boxes from the logger's current settings, so edits made on this
					// tab are replaced by the logger's values each time the tab is entered.
					UpdateLoggerTab();

					if(oLogger.Enable == false)
						mnuAction.Text = "Start Logger";
					else
						mnuAction.Text = "Stop Logger";
					break;			
				case 3: // Raw Data
					// Allow raw data to display
					rawData1.ActivateDataCapture = true;
					// The label follows the control's current pause state, so the right command
					// shows when returning to this tab.
					if(rawData1.Paused)
						mnuAction.Text = "Resume Data";
					else
						mnuAction.Text = "Pause Data";
					
					break;			
				default:
					// Do not allow raw data to capture
					rawData1.ActivateDataCapture = false;
					mnuAction.Text = "";
					break;							

			} // end switch
		}

		/// <summary>
		/// Speed is passed as -1 when the position has no valid speed. The bearing is set without a
		/// validity check, while the latitude, longitude and altitude labels keep their last text
		/// when their value is invalid. Any exception is swallowed.
		/// </summary>
		private void UpdateHeadingTab()
		{
			try
			{

				// Update the Speed then the bearing..
				double NewSpeed = -1;

				// If we have a speed, then save it..
				if(oPosition.SpeedValid)
					NewSpeed = oPosition.Speed;

				heading1.SpeedInKnots = NewSpeed;					
				heading1.Bearing = oPosition.Heading;


                if (oPosition.LatitudeValid)
                {
                    DegreesMinutesSeconds latitude = oPosition.LatitudeInDegreesMinutesSeconds;
                    // Example: 47 degrees, 36 minutes, 12.345 seconds, positive gives "47° 36min
                    // 12.35sec N".
                    lblLatitude.Text = string.Format("{0}° {1}min {2:f2}sec {3}",
                        latitude.Degrees, latitude.Minutes, latitude.Seconds, latitude.IsPositive ? "N" : "S");
                }
                if (oPosition.LongitudeValid)
                {
                    DegreesMinutesSeconds longitude = oPosition.LongitudeInDegreesMinutesSeconds;
                    lblLongitude.Text = string.Format("{0}° {1}min {2:f2}sec {3}",
                        longitude.Degrees, longitude.Minutes, longitude.Seconds, longitude.IsPositive ? "E" : "W");
                }
                if (oPosition.SeaLevelAltitudeValid)
                {
                    // Metres to feet; 100 m gives 328.1, shown as "328.1 Feet" with the width-5,
                    // one-decimal format.
                    double altitudeInFeet = oPosition.SeaLevelAltitude * 3.28083989501312; 
                    lblAltitude.Text = string.Format("{0,5:0.0} Feet", altitudeInFeet);
                }
							
			}
			catch {}
		}

		/// <summary>
		/// Both controls receive the same in-view and in-solution arrays. There is no local try, so
		/// an exception here is caught and shown by UpdateLocationData.
		/// </summary>
		private void UpdateSatelliteTab()
		{
            SatelliteData.Satellite[] satellitesinview = oPosition.GetSatellitesInView();
            SatelliteData.Satellite[] satellitesinsolution = oPosition.GetSatellitesInSolution(); 

			signalStrength1.SetSignalStrengths(ref satellitesinview, ref satellitesinsolution);
			satelliteMap1.SetSatellites(ref satellitesinview, ref satellitesinsolution);

		}


        private void UpdateLoggerTab()
		{
			textBoxFilename.Text = oLogger.Filename;
			textBoxTrackName.Text = oLogger.TrackName;
			cboTrackColor.Text = oLogger.TrackColor;
			textBoxTrackDescription.Text = oLogger.TrackDescription;

			// Interval is kept in milliseconds and shown in whole seconds; integer division turns
			// 5500 into "5".
			int TempInt = oLogger.Interval/1000;
			textBoxLoggerInterval.Text = TempInt.ToString();
		}

		// Menu Operations
		private void mnuMenuExit_Click(object sender, System.EventArgs e)
		{
    		// Exit path shared with the Escape key. The labels are refreshed first because the
    		// logger wait loop blocks repainting, and the logger is stopped before the GPS is
    		// closed.
    		try
			{
				lblStatus.Text = "Please hold while I am shutting down...";
				lblStatus.Refresh();
				lblClock.Text = "Please hold while I am shutting down...";
				lblClock.Refresh();

				// Wait for logger to shut down
				if(oLogger.Enable)
					oLogger.Stop();
				while(oLogger.Enable)
					System.Threading.Thread.Sleep(100);

				if(oGPS.Opened)
					oGPS.Close();

				lblStatus.Text = "Communications Closed";
			}
			catch(Exception ex)
			{
				MessageBox.Show("Error attempting to Close():" + ex.Message);
			}

			Close();
		}

		/// <summary>
		/// Shows a modal about box built from this assembly and disposes it afterwards; any failure
		/// is shown as a warning.
		/// </summary>
		private void mnuMenuAbout_Click(object sender, System.EventArgs e)
		{
            try
            {
                // Open the embedded resource file
                MiveRix.Embedded.Utility.AboutBox box = new MiveRix.Embedded.Utility.AboutBox(System.Reflection.Assembly.GetExecutingAssembly(),true);

                // Show the dialog
                box.ShowDialog();

                // Toss it away
                box.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "GPS Demo", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

		private void mnuAction_Click(object sender, System.EventArgs e)
		{

			// This dispatches on the label text. The strings must match exactly those set in
			// tabControl1_SelectedIndexChanged, StartLogger and StopLogger. An empty label does nothing.
			switch(mnuAction.Text)
			{
				case "Start Logger":
					StartLogger();
					break;

				case "Stop Logger":
					StopLogger();
					break;

				// Pausing flips the label to the opposite command;
				// tabControl1_SelectedIndexChanged later reads rawData1.Paused to choose the
				// label.
				case "Pause Data":
					rawData1.PauseDataCapture = true;
					mnuAction.Text = "Resume Data";
					break;

				case "Resume Data":
					rawData1.PauseDataCapture = false;
					mnuAction.Text = "Pause Data";
					break;


			}

		}
		
		/// <summary>
		/// Accepts only backspace (char 8) and the digits 0 to 9. The length test runs on the text
		/// before the key is inserted, so once the box holds 4 characters every key but backspace
		/// is rejected, for example "1234" plus '5'. This limits the interval to 9999 seconds.
		/// </summary>
		private void textBoxLoggerInterval_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			switch(e.KeyChar)
			{
				case (char)8:
					break;
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
					break;
				default:
					e.Handled = true;
					break;
			}

			if(textBoxLoggerInterval.Text.Length > 3 && e.KeyChar != 8)
				e.Handled = true;

		
		}

		/// <summary>
		/// An empty interval is replaced with "5" and focus is returned to the box, so StartLogger
		/// normally gets a number to convert. "0" still passes.
		/// </summary>
		private void textBoxLoggerInterval_LostFocus(object sender, System.EventArgs e)
		{
			if(textBoxLoggerInterval.Text.Length == 0)
			{
				MessageBox.Show("An interval value must be specified. Since no value was given a default value will be used.", "Interval Error");
					textBoxLoggerInterval.Text = "5";
					textBoxLoggerInterval.Focus();						
			}
		}

		/// <summary>
		/// The dialog opens with the current filename filled in, and only an OK result writes the
		/// chosen name back to the box.
		/// </summary>
		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			try
			{
				SaveFileDialog saveFileDialog1 = new SaveFileDialog();

				saveFileDialog1.FileName = textBoxFilename.Text;
				saveFileDialog1.Filter = "log files (*.log)|*.log";
				saveFileDialog1.FilterIndex = 1;

				DialogResult result = saveFileDialog1.ShowDialog();

				// "The dialog returns Cancel if the user clicks the Cancel button or closes the dialog box 
				// with the system menu 'Close' command."
				if(result != DialogResult.Cancel)
				{
					// "The dialog returns OK when the user clicks the OK button of a Win32 file dialog box."
					if(result == DialogResult.OK)
					{
						// Display file name specified in dialog.

						textBoxFilename.Text = saveFileDialog1.FileName;
					}
					else
					{
						MessageBox.Show("Unxpected Save Result");
					}
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "Error");
			}
		}

		/// <summary>
		/// Fires every 60000 ms while the form runs, resetting the idle timer before the device can
		/// suspend.
		/// </summary>
		private void timerNoSuspend_Tick(object sender, System.EventArgs e)
		{
		    SystemIdleTimerReset();
		}

		private void oLogger_ErrorMessageEvent(object sender, MessageEventArgs e)
		{
			MessageBox.Show(e.Message);
		}


		/// <summary>
		/// If raised off the UI thread, it calls itself again through Invoke on the UI thread and
		/// returns. The second call passes the check, shows the message and resets the logger
		/// controls through StopLogger.
		/// </summary>
		private void oLogger_LoggerStoppedEvent(object sender, MessageEventArgs e)
		{


			if(lblStatus.InvokeRequired)
			{
				this.Invoke(new LoggerStoppedHandler(oLogger_LoggerStoppedEvent), new object[] { sender, e });

				return;
			}

			MessageBox.Show(e.Message);
			StopLogger();		
		}

        /// <summary>
        /// The GPS time is converted to local time to compare with DateTime.Now, and it is treated
        /// as different when the year, hour or minute differ. Month, day and seconds are not
        /// compared, so 10:15:40 against a GPS 10:15:02 leaves the clock alone.
        /// </summary>
        private void SetSystemTime()
        {
            if (oPosition.TimeValid)
            {

                DateTime gpsLocalTime = oPosition.Time.ToLocalTime();

                DateTime currentSystemTime = DateTime.Now;

                // is the time different?
                bool timeIsDifferent = false;

                if (gpsLocalTime.Year != currentSystemTime.Year)
                    timeIsDifferent = true;

                if (gpsLocalTime.Hour != currentSystemTime.Hour)
                    timeIsDifferent = true;

                if (gpsLocalTime.Minute != currentSystemTime.Minute)
                    timeIsDifferent = true;

                if (timeIsDifferent)
                {
                    // fill in the system time
                    // SetSystemTime takes the time in UTC.
                    DateTime gpsUtcTime = gpsLocalTime.ToUniversalTime();
                    SYSTEMTIME stime = new SYSTEMTIME();
                    stime.wYear = (ushort)gpsUtcTime.Year;
                    stime.wMonth = (ushort)gpsUtcTime.Month;
                    // The SYSTEMTIME.wDayOfWeek structure member is ignored by SetSystemTime, and is only set by GetSystemTime.
                    stime.wDayOfWeek = (ushort)gpsUtcTime.DayOfWeek;
                    stime.wDay = (ushort)gpsUtcTime.Day;
                    stime.wHour = (ushort)gpsUtcTime.Hour;
                    stime.wMinute = (ushort)gpsUtcTime.Minute;
                    stime.wSecond = (ushort)gpsUtcTime.Second;
                    stime.wMilliseconds = (ushort)gpsUtcTime.Millisecond;

                    // set the system time
                    SetSystemTime(ref stime);
                }


            }
        }

		/// <summary>
		/// Enables or disables every logger input. The enabled colours match the initial colours
		/// from InitializeComponent, so passing true restores the original look.
		/// </summary>
		private void LoggerInputState(bool BoxState)
		{
			textBoxFilename.Enabled = BoxState;
			textBoxTrackName.Enabled = BoxState;
			textBoxTrackDescription.Enabled = BoxState;
			textBoxLoggerInterval.Enabled = BoxState;
			cboTrackColor.Enabled = BoxState;
			buttonBrowse.Enabled = BoxState;

			Color NewColor;

			if(BoxState)
				NewColor = Color.Azure;
			else
				NewColor = Color.DimGray;

			textBoxFilename.BackColor = NewColor;
			textBoxTrackName.BackColor = NewColor;
			textBoxTrackDescription.BackColor = NewColor;
			textBoxLoggerInterval.BackColor = NewColor;
			cboTrackColor.BackColor = NewColor;

			if(BoxState)
				NewColor = Color.DeepSkyBlue;
			else
				NewColor = Color.DimGray;

			buttonBrowse.BackColor = NewColor;


		}

		/// <summary>
		/// Copies the tab's settings into the logger and converts the interval from seconds to
		/// milliseconds, so "5" becomes 5000. Any failure, such as a non-numeric interval, is
		/// swallowed, the menu stays "Start Logger" and the method still returns true.
		/// </summary>
		private bool StartLogger()
		{


			try
			{
				oLogger.Filename = textBoxFilename.Text;
				oLogger.TrackName = textBoxTrackName.Text;
				oLogger.TrackColor = cboTrackColor.Text;
				oLogger.TrackDescription = textBoxTrackDescription.Text;
				oLogger.Interval = (Convert.ToInt32(textBoxLoggerInterval.Text) * 1000);

				// Check if the file exists
				bool FileExist = File.Exists(oLogger.Filename);
				bool StartLogger = true;

				// When the file exists, Cancel in the overwrite prompt leaves the logger stopped
				// and the inputs enabled.
				if(FileExist)
					StartLogger = MessageBox.Show("File exist, overwrite?", "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK;

				if(StartLogger)
				{
					oLogger.Start();
					mnuAction.Text = "Stop Logger";
					LoggerInputState(false);
				}


			}
			catch{} // do nothing							
			return true;
		}

		/// <summary>
		/// Used both by the menu item and by the logger-stopped event. It calls Stop, resets the
		/// menu command, re-enables the inputs and tells the user where to view the log.
		/// </summary>
		private bool StopLogger()
		{
			try
			{
				oLogger.Stop();
				mnuAction.Text = "Start Logger";
				LoggerInputState(true);
				MessageBox.Show("Use log created at:\nwww.gpsvisualizer.com/map?form=google", "Log File");
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "Stop Logger Error");
			}
			return true;
		}
        #endregion
    }
}
