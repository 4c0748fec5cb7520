/*
 * Runs a signature capture form: the user draws on SigCtrl and can save the drawing as a JPEG, PNG
 * or BMP image, save or load it as a vector file, or send it as a JPEG over a socket to a
 * configured host. At construction, two EXM settings files are copied from ".default" files beside
 * the assembly if they are missing, then read into pairs of fields: a "starting" copy and a
 * current copy. The checkbox, pen width and port config handlers keep the current copies in step
 * with the control and dialog. On closing, any difference between the pairs prompts the user to
 * write the current values back. A one-second timer refreshes the overlay text with the date and
 * time.
 */
using System;
using System.Drawing;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using MiveRix.SmartDevice;
using MiveRix.SmartDevice.Component;
using MiveRix.Embedded.Utility;
using MiveRix.Embedded.SignatureUserControl;

namespace SignatureCapture
{
	/// <summary>
	/// Signature capture form.
	/// </summary>
	public class SignatureCapture : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu AppMenu;
		private System.Windows.Forms.MenuItem menuItemFile;
		private System.Windows.Forms.MenuItem menuItemSaveImage;
		private System.Windows.Forms.MenuItem menuItemLoadVector;
		private System.Windows.Forms.MenuItem menuItemSaveVector;
		private System.Windows.Forms.MenuItem menuItemVector;
		private System.Windows.Forms.Label labelPenWidth;
		private System.Windows.Forms.NumericUpDown PenWidthUpDown;
		private System.Windows.Forms.Button ClearButton;
		private System.Windows.Forms.CheckBox HideSignatureLineCheckBox;
		private System.Windows.Forms.CheckBox HideOverlayCheckBox;
		private System.Windows.Forms.CheckBox SignPromptAlwaysVisibleCheck;
		/// <summary>
		/// Drawing surface whose line, overlay, prompt and pen width settings are mirrored into the
		/// b… and n… fields by the constructor and the change handlers.
		/// </summary>
		private MiveRix.Embedded.SignatureUserControl.SignatureControl SigCtrl;
		private System.Windows.Forms.Timer TimeAndDateTimer;
		private System.Windows.Forms.MenuItem menuItemHelp;
		private System.Windows.Forms.MenuItem menuItemAbout;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItemRFSettings;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItemSendCurrent;

		/// <summary>
		/// Tick zero, so the first DisplayOverlayText call always sees a different date and writes
		/// the overlay.
		/// </summary>
		private System.DateTime lastDateTime = new DateTime(0);
		/// <summary>
		/// GetSaveFilename drops the last four characters to get the dialog's default name, so this
		/// must end in a dot and a three-letter extension, e.g. "\Signature.jpg" gives
		/// "\Signature".
		/// </summary>
		private string lastImageFilename = "\\Signature.jpg";
		/// <summary>
		/// Defaults to jpg (0), so the first image dialog opens on filter 1.
		/// </summary>
		private ImageTypes lastImageFilter;
		private string lastVectorFilename = "\\Signature.vec";

		// Directories, Paths and file names
		private const string ipsmDirectory = "\\Honeywell";
		private const string SignatureCaptureDemoSection = "ConfigDoc/Section[@name='SignatureCapture']";
		private const string ImageDemoSection = "ConfigDoc/Section[@name='ImageDemo']";
		private const string configSection = "ConfigDoc/Section[@name='General']";
		/// <summary>
		/// VerifyExmFilesExist replaces both file names before ReadExmFiles uses them.
		/// </summary>
		private string exmRfFileName = ipsmDirectory + @"\DemoRFSettings.exm";
		private string exmFileName = ipsmDirectory + @"\IqImageDemo.exe.config.exm";

		// Classes
		MiveRix.Embedded.Utility.SocketCommunication socket = new MiveRix.Embedded.Utility.SocketCommunication();

		// Private Settings Variables
		private const string defaultHostAddress = "192.168.0.1";
		/// <summary>
		/// Each setting has a starting value, as read from file, and a current value changed by the
		/// UI; OnClosing compares each pair to decide whether to offer a save.
		/// </summary>
		private string startingHostAddress = defaultHostAddress;
		private string hostAddress = defaultHostAddress;
		private const int defaultImagePort = 6001;
		private int startingImagePort = defaultImagePort;
		private int imagePort = defaultImagePort;
		private const bool defaultAutoSend = false;
		private bool startingAutoSend = defaultAutoSend;
		private bool bAutoSend = defaultAutoSend;
		private const bool defaultEnableSend = true;
		private bool startingEnableSend = defaultEnableSend;
		private bool bEnableSend = defaultEnableSend;
		private const bool defaultHideWarnings = false;
		private bool startingHideWarnings = defaultHideWarnings;
		private bool bHideWarnings = defaultHideWarnings;
		private const int defaultRetryCount = 0;
		private int startingRetryCount = defaultRetryCount;
		private int nRetryCount = defaultRetryCount;
		private const bool defaultPlaySounds = true;
		private bool startingPlaySounds = defaultPlaySounds;
		private bool bPlaySounds = defaultPlaySounds;
		private bool bStartingSigLineVisible = true;
		private bool bSigLineVisible = true;
		private bool bStartingShowOverlayText = true;
		private bool bShowOverlayText = true;
		private bool bStartingShowPromptAlways = true;
		private bool bShowPromptAlways = true;
		private int nStartingPenWidth = 2;
		private int nPenWidth = 2;

		/// <summary>
		/// Names double as file extensions in GetSaveFilename, and their order matches the image
		/// dialog filter list, so FilterIndex is the value plus one.
		/// </summary>
		enum ImageTypes { jpg, png, bmp };

		public SignatureCapture()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Seed the fields and controls from the control's designer values first, so settings
			// missing from the EXM files keep these.
			bSigLineVisible = SigCtrl.HorizLineVisible;
			HideSignatureLineCheckBox.Checked = !bSigLineVisible;
			bShowOverlayText = SigCtrl.ShowOverlayText;
			HideOverlayCheckBox.Checked = !bShowOverlayText;
			bShowPromptAlways = SigCtrl.PromptShowAlways;
			SignPromptAlwaysVisibleCheck.Checked = SigCtrl.PromptShowAlways;
			nPenWidth = SigCtrl.PenWidth;
			PenWidthUpDown.Value = nPenWidth;

			// The files must be checked and copied before they are read, since this call also sets
			// the paths ReadExmFiles opens.
			VerifyExmFilesExist();
			ReadExmFiles();

			// Load overlay text
			DisplayOverlayText();

			//start timer
			TimeAndDateTimer.Enabled = true;
		}


		//---------------------------------------------------------------------
		// Helper Methods.
		//---------------------------------------------------------------------
		private void LoadControlsFromMembers()
		{
			// Setting Checked or Value raises the control's change handler only when the value
			// differs, and those handlers push the value into SigCtrl; unchanged values already
			// match SigCtrl from the constructor's seeding.
			HideSignatureLineCheckBox.Checked = !bSigLineVisible;
			HideOverlayCheckBox.Checked = !bShowOverlayText;
			SignPromptAlwaysVisibleCheck.Checked = bShowPromptAlways;
			PenWidthUpDown.Value = nPenWidth;
		}

		// Method to display the overlay text
		private void DisplayOverlayText()
		{
			DateTime dt = DateTime.Now;
			int hour;
			string ap = "AM";

			// Rewrites the overlay only when the minute, hour or date has changed, so the
			// one-second timer does not reset the text every tick.
			if(dt.TimeOfDay.Minutes != lastDateTime.TimeOfDay.Minutes
				|| dt.TimeOfDay.Hours != lastDateTime.TimeOfDay.Hours
				|| dt.Date != lastDateTime.Date)
			{
				// Converts to 12-hour time: hour 0 shows as 12 AM, 12 as 12 PM, 13 as 1 PM;
				// minutes are padded, so 9:05 stays "05".
				hour = dt.TimeOfDay.Hours;
				if(hour >= 12)
				{
					if(hour > 12)
						hour = (hour-12);
					ap = "PM";
				}
				else if(hour == 0)
					hour = 12;

				SigCtrl.OverlayText = string.Format("Today is {0} {1}:{2} {3}", dt.Date.ToShortDateString(), hour, dt.TimeOfDay.Minutes.ToString("d2"), ap);
				lastDateTime = dt;
			}
		}

		/// <summary>
		/// Shows a save dialog and, on success, leaves the chosen path in lastVectorFilename or
		/// lastImageFilename; returns true only if the user confirmed a name and did not decline an
		/// overwrite.
		/// </summary>
		private bool GetSaveFilename(bool bSaveVector)
		{
			SaveFileDialog dlgSave = new SaveFileDialog();
			bool bRet = false;
			bool bValid = true;

			if(bSaveVector)
			{
				dlgSave.FileName = lastVectorFilename;
				dlgSave.Filter = "Vector (*.vec)|*.vec";
				dlgSave.FilterIndex = 1;
			}
			else
			{
				dlgSave.FileName = new string(lastImageFilename.ToCharArray(), 0, lastImageFilename.Length-4);
				dlgSave.Filter = "JPEG (*.jpg)|*.jpg|PNG (*.png)|*.png|Bitmap (*.bmp)|*.bmp";
				dlgSave.FilterIndex = (int) lastImageFilter + 1;
			}

			// Repeats the dialog after a "No" to the overwrite prompt; a dialog cancel or a
			// "Cancel" to the prompt ends the loop with false.
			do
			{
				if(dlgSave.ShowDialog() == DialogResult.OK)
				{
					char[] fn = dlgSave.FileName.ToCharArray();
					int i;
					string fileNoExt;

					// Scans back to the last '.' to drop the extension; a dot at index 0 or no dot
					// leaves the whole name.
					for(i = dlgSave.FileName.Length-1; (i > 0) && (fn[i] != '.'); i--)
						;

					if(i > 0)
						fileNoExt = new string(fn, 0, i);
					else
						fileNoExt = dlgSave.FileName;

					bRet = true;
					bValid = true;

					bool fileExists = false;
					if(bSaveVector)
					{
						// The extension is forced from the mode or filter, e.g. "\sig.png" saved
						// with the Bitmap filter becomes "\sig.bmp".
						lastVectorFilename = fileNoExt + ".vec";
						// The existence check runs only when the forced name differs from the name
						// the dialog returned.
						if(dlgSave.FileName != lastVectorFilename)
						{
							if(File.Exists(lastVectorFilename))
								fileExists = true;
						}
					}
					else
					{
						// FilterIndex is 1-based, so index 3 maps to bmp (2).
						lastImageFilter = (ImageTypes) (dlgSave.FilterIndex - 1);
						lastImageFilename = string.Format("{0}.{1}", fileNoExt, lastImageFilter.ToString());
						if(dlgSave.FileName != lastImageFilename)
						{
							if(File.Exists(lastImageFilename))
								fileExists = true;
						}
					}

					if(fileExists == true)
					{
						DialogResult ret = MessageBox.Show(
							"File Already Exists, Overwrite?",
							"Save File Warning",
							MessageBoxButtons.YesNoCancel,
							MessageBoxIcon.Exclamation,
							MessageBoxDefaultButton.Button2);
						// "No" marks the choice invalid and reopens the dialog; "Cancel" also
						// makes the method return false but exits immediately.
						if(ret != DialogResult.Yes)
						{
								bValid = false;
								bRet = false;
								if(ret == DialogResult.Cancel)
									break;
						}
					}
				}
				else
					break;
			} while(!bValid);

			return bRet;
		}

		/// <summary>
		/// Counts carriage returns plus one, so "" gives 1 and "a\r\nb" gives 2; a bare '\n' is not
		/// counted.
		/// </summary>
		private int GetNumberOfLines(string msg)
		{
			int numLines = 1;

			for(int i = 0; i < msg.Length; i++)
			{
				if(msg[i] == '\r')
					numLines++;
			}
			return numLines;
		}

		private void ReadExmFiles()
		{
			// Read the RF EXM File
			ConfigurationManagerEXM ePlugIn = null;
			NameValueCollection oSection = null;
			bool tryAgain = true;
			string section = SignatureCaptureDemoSection;

			// Tries the SignatureCapture section first and, if anything throws, the ImageDemo
			// section once; if both fail, host address and port keep their defaults.
			for(int i = 0; tryAgain && i < 2; i++)
			{
				try
				{
					ePlugIn = new ConfigurationManagerEXM(exmRfFileName);
					oSection = ePlugIn.ReadSection(section);

					startingHostAddress = oSection.Get("IPAddress");
					hostAddress = startingHostAddress;

					startingImagePort = Convert.ToInt32(oSection.Get("TCPPort"));
					imagePort = startingImagePort;

					tryAgain = false;
				}
				catch(Exception)
				{
					// look for it in Image Demo
					section = ImageDemoSection;
				}
				if(!tryAgain)
					break;
			}

			if(ePlugIn != null)
				ePlugIn.Dispose();

			try
			{
				ePlugIn = new ConfigurationManagerEXM(exmFileName);
				oSection = ePlugIn.ReadSection(configSection);

				// A missing key reads as null, which Convert.ToInt32 turns into 0, so it is read
				// as false or 0; a non-numeric value throws and the remaining settings are not
				// read.
				startingAutoSend = ((Convert.ToInt32(oSection.Get("AutoSend")) == 0)? false: true);
				bAutoSend = startingAutoSend;

				startingEnableSend = ((Convert.ToInt32(oSection.Get("RFEnable")) == 0)? false: true);
				bEnableSend = startingEnableSend;

				// RFWarnings is inverted: 0 in the file means warnings are hidden.
				startingHideWarnings = ((Convert.ToInt32(oSection.Get("RFWarnings")) == 0)? true: false);
				bHideWarnings = startingHideWarnings;

				startingRetryCount = Convert.ToInt32(oSection.Get("RetryCount"));
				nRetryCount = startingRetryCount;

				startingPlaySounds = ((Convert.ToInt32(oSection.Get("Sound")) == 0)? false: true);
				bPlaySounds = startingPlaySounds;

				bStartingSigLineVisible = ((Convert.ToInt32(oSection.Get("SignatureLine")) == 0)? false: true);
				bSigLineVisible = bStartingSigLineVisible;

				bStartingShowOverlayText = ((Convert.ToInt32(oSection.Get("OverlayText")) == 0)? false: true);
				bShowOverlayText = bStartingShowOverlayText;

				bStartingShowPromptAlways = ((Convert.ToInt32(oSection.Get("PromptAlways")) == 0)? false: true);
				bShowPromptAlways = bStartingShowPromptAlways;

				nStartingPenWidth = Convert.ToInt32(oSection.Get("PenWidth"));
				nPenWidth = nStartingPenWidth;

				// Pushes the loaded values into the checkboxes and pen width box, whose change
				// handlers apply them to SigCtrl; the box's range in InitializeComponent is 1 to
				// 20.
				LoadControlsFromMembers();
			}
			catch(Exception)
			{
			}
			if(ePlugIn != null)
				ePlugIn.Dispose();

			// refresh menu item state
			menuItemSendCurrent.Enabled = bEnableSend;
		}

		/// <summary>
		/// Writes the current values using the same encodings ReadExmFiles expects, including the
		/// inverted RFWarnings; each file is written in its own try, so a failure on the first
		/// still lets the second be attempted.
		/// </summary>
		private void WriteExmFiles()
		{
			// Write the RF EXM File
			ConfigurationManagerEXM ePlugIn = null;

			try
			{
				ePlugIn = new ConfigurationManagerEXM(exmRfFileName );

				ePlugIn.WriteSetting(string.Format("{0}/Key[@id='{1}']", SignatureCaptureDemoSection, "IPAddress"), hostAddress);
				ePlugIn.WriteSetting(string.Format("{0}/Key[@id='{1}']", SignatureCaptureDemoSection, "TCPPort"), imagePort.ToString());
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "Signature Capture Demo", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
			if(ePlugIn != null)
				ePlugIn.Dispose();

			// Write the settings EXM File
			try
			{
				ePlugIn = new ConfigurationManagerEXM(exmFileName);

				ePlugIn.WriteSetting(string.Format("{0}/Key[@id='{1}']", configSection, "AutoSend"), ((bAutoSend)? "1": "0") );
				ePlugIn.WriteSetting(string.Format("{0}/Key[@id='{1}']", configSection, "RFEnable"), ((bEnableSend)? "1": "0") );
				ePlugIn.WriteSetting(string.Format("{0}/Key[@id='{1}']", configSection, "RFWarnings"), ((bHideWarnings)? "0": "1") );
				ePlugIn.WriteSetting(string.Format("{0}/Key[@id='{1}']", configSection, "RetryCount"), nRetryCount.ToString() );
				ePlugIn.WriteSetting(string.Format("{0}/Key[@id='{1}']", configSection, "Sound"), ((bPlaySounds)? "1": "0") );
				ePlugIn.WriteSetting(string.Format("{0}/Key[@id='{1}']", configSection, "SignatureLine"), ((bSigLineVisible)? "1": "0") );
				ePlugIn.WriteSetting(string.Format("{0}/Key[@id='{1}']", configSection, "OverlayText"), ((bShowOverlayText)? "1": "0") );
				ePlugIn.WriteSetting(string.Format("{0}/Key[@id='{1}']", configSection, "PromptAlways"), ((bShowPromptAlways)? "1": "0") );
				ePlugIn.WriteSetting(string.Format("{0}/Key[@id='{1}']", configSection, "PenWidth"), nPenWidth.ToString() );
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "Signature Capture Demo", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
			if(ePlugIn != null)
				ePlugIn.Dispose();
		}

		private void VerifyExmFilesExist()
		{
			// Copy EXM files before ReadExmFiles()
			try
			{
				// Verify file is present in app dir
				string codePath = Assembly.GetExecutingAssembly().Location;
				string exmFilePath = Path.GetDirectoryName(codePath);

				string tmp = Assembly.GetExecutingAssembly().GetName().Name + ".exe.config.exm";
				// The settings file name is built from the assembly name, e.g.
				// "\Honeywell\SignatureCapture.exe.config.exm".
				exmFileName = ipsmDirectory + "\\" + tmp;

				if(!File.Exists(exmFileName))
				{
					// The default copy is looked for in the executable's own directory with
					// ".default" appended to the file name.
					File.Copy(exmFilePath + "\\" + tmp + ".default", exmFileName, true);
				}

				exmRfFileName = ipsmDirectory + "\\" + "DemoRfSettings.exm";
				if(!File.Exists(exmRfFileName))
				{
					File.Copy(exmFilePath + "\\" + "DemoRfSettings.exm" + ".default", exmRfFileName, true);
				}

			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
		}

		//---------------------------------------------------------------------
		// Form Event Processing Methods.
		//---------------------------------------------------------------------

		// Method called when Form is closing
		private void OnClosing(object sender, CancelEventArgs e)
		{
			// Offers a save only if at least one starting/current pair differs; the close is never
			// cancelled, and "No" discards the changes.
			if( startingAutoSend != bAutoSend
				|| startingEnableSend != bEnableSend
				|| startingHideWarnings != bHideWarnings
				|| startingRetryCount != nRetryCount
				|| startingPlaySounds != bPlaySounds
				|| bStartingSigLineVisible != bSigLineVisible
				|| bStartingShowOverlayText != bShowOverlayText
				|| nPenWidth != nStartingPenWidth
				|| bStartingShowPromptAlways != bShowPromptAlways
				|| startingHostAddress != hostAddress
				|| startingImagePort != imagePort )
			{
				DialogResult ret = MessageBox.Show("Save Setting Changes?", "Signature Capture Demo", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

				if(ret == DialogResult.Yes)
				{
					WriteExmFiles();
				}
			}
		}

		// Method called when menu selection is made
		private void OnExit(object sender, System.EventArgs e)
		{
			Close();
		}

		// Method called when a key is pressed
		private void SignatureCapture_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Wired to the form and to each child control in InitializeComponent, so Escape closes
			// the form whichever control has focus.
			if(e.KeyCode == System.Windows.Forms.Keys.Escape)
				Close();
		}

		// Method called when clear button is clicked
		private void OnClear(object sender, System.EventArgs e)
		{
			// Restart the Signature Capture
			SigCtrl.Clear();
		}

		// Method called when the hide signature line check box changes
		private void OnHideSignatureLine(object sender, System.EventArgs e)
		{
			// The checkbox means hide, so its state is inverted before being applied.
			SigCtrl.HorizLineVisible = !HideSignatureLineCheckBox.Checked;
			bSigLineVisible = SigCtrl.HorizLineVisible;
			Refresh();
		}

		// Method called when the hide overlay text check box changes
		private void OnHideOverlayText(object sender, System.EventArgs e)
		{
			SigCtrl.ShowOverlayText = !HideOverlayCheckBox.Checked;
			bShowOverlayText = SigCtrl.ShowOverlayText;
			Refresh();
		}

		// Method called when the Always Show Prompt check is changed
		private void OnSignPromptAlwaysVisible(object sender, System.EventArgs e)
		{
			SigCtrl.PromptShowAlways = SignPromptAlwaysVisibleCheck.Checked;
			bShowPromptAlways = SigCtrl.PromptShowAlways;
			Refresh();
		}

		// Method called when the pen width control changes
		private void OnPenWidth(object sender, System.EventArgs e)
		{
			SigCtrl.PenWidth = decimal.ToInt32(PenWidthUpDown.Value);
			nPenWidth = SigCtrl.PenWidth;
			Refresh();
		}

		// Method called when the tick timer occurs
		private void OnTimeAndDate(object sender, System.EventArgs e)
		{
			// Skipped while the overlay is hidden or empty.
			if(SigCtrl.ShowOverlayText == true && SigCtrl.OverlayText != "")
				DisplayOverlayText();
		}

		//========================================
		// File Menu
		//========================================

		// Method called when save image menu option is selected
		private void OnSaveImage(object sender, System.EventArgs e)
		{

			if(SigCtrl.IsValid)
			{
				if(GetSaveFilename(false))
				{
					// Saves at quality 80 using the filter chosen in GetSaveFilename; any non-zero
					// return is shown to the user as a failure code.
					int nRet = SigCtrl.SaveImage(lastImageFilename, (SignatureControl.ImgFormat)lastImageFilter, 80);

					if(nRet != 0)
					{
						MessageBox.Show(string.Format("Image Save Failed: {0}", nRet.ToString()), 
							"Save Image Error",
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning,
							MessageBoxDefaultButton.Button1);
					}
				}
			}
			else
			{
				MessageBox.Show("Signature is Invalid",
					"Save Image Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning,
					MessageBoxDefaultButton.Button1);
			}
		}
		//========================================
		// Vector Menu
		//========================================
		// Method called when save vector menu option is selected
		private void OnSaveVector(object sender, System.EventArgs e)
		{
			if(SigCtrl.IsValid)
			{
				if(GetSaveFilename(true))
				{
					// The path comes from GetSaveFilename and always ends in ".vec".
					try{SigCtrl.SaveVector(lastVectorFilename);}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message,
							"Save Vector Error",
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning,
							MessageBoxDefaultButton.Button1);
					}
				}
			}
			else
			{
				MessageBox.Show("Signature is Invalid",
					"Save Vector Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning,
					MessageBoxDefaultButton.Button1);
			}
		}

		// Method called when load vector menu option is selected
		private void OnLoadVector(object sender, System.EventArgs e)
		{
			OpenFileDialog dlgOpen = new OpenFileDialog();

			dlgOpen.FileName = lastVectorFilename;
			dlgOpen.Filter = "Vector (*.vec)|*.vec";
			dlgOpen.FilterIndex = 1;

			if(dlgOpen.ShowDialog() == DialogResult.OK)
			{
				char [] fn = dlgOpen.FileName.ToCharArray();
				int i;
				string fileNoExt;

				for(i = dlgOpen.FileName.Length-1; (i > 0) && (fn[i] != '.'); i--)
					;

				if(i > 0)
					fileNoExt = new string(fn, 0, i);
				else
					fileNoExt = dlgOpen.FileName;

				// The chosen file's extension is replaced, so picking "\sig.txt" loads "\sig.vec".
				lastVectorFilename = fileNoExt + ".vec";

				try
				{
					SigCtrl.LoadVector(lastVectorFilename);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message,
									"Load Vector Error",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning,
						MessageBoxDefaultButton.Button1);
				}

			}

		}

		//========================================
		// Help Menu
		//========================================
		// Method called when the about menu selection is made
		private void OnAbout(object sender, System.EventArgs e)
		{
			try 
			{
				// Create the About form from the executing assembly
				AboutBox dlgAbout = new AboutBox(Assembly.GetExecutingAssembly(), true );
				dlgAbout.ShowDialog();
				dlgAbout.Dispose();
			} 
			catch(Exception ex) 
			{
				// Display any exception error message
				MessageBox.Show(ex.Message, "About IQ Image", 
					MessageBoxButtons.OK, MessageBoxIcon.Warning,
					MessageBoxDefaultButton.Button1);
			}
		}

		// Method called when the file menu is selected
		private void OnFileMenu(object sender, System.EventArgs e)
		{
			// Popup handlers recompute item availability each time the menu opens, since signature
			// validity changes as the user draws or clears.
			menuItemSaveImage.Enabled = SigCtrl.IsValid;
			menuItemSendCurrent.Enabled = bEnableSend;
		}

		// Method called when the vector menu is selected
		private void OnVectorMenu(object sender, System.EventArgs e)
		{
			menuItemSaveVector.Enabled = SigCtrl.IsValid;
		}

		private void menuItemRFSettings_Click(object sender, System.EventArgs e)
		{
			RFSetup dlgSetup = new RFSetup();

			// The dialog starts from the current values; on OK, the address, port and send flag
			// are copied back and, if changed, are offered for saving on close.
			dlgSetup.IpAddress = hostAddress;
			dlgSetup.TCPPort = imagePort;
			dlgSetup.RFEnable = bEnableSend;
			dlgSetup.HideWarnings = bHideWarnings;

			if(dlgSetup.ShowDialog() == DialogResult.OK)
			{
				hostAddress = dlgSetup.IpAddress;
				imagePort = dlgSetup.TCPPort;
				bEnableSend = dlgSetup.RFEnable;
				menuItemSendCurrent.Enabled = bEnableSend;
			}
			dlgSetup.Dispose();
		}

		/// <summary>
		/// Sends the current signature: saves it as a quality-100 JPEG to a temporary file, reads
		/// its bytes, then sends them to hostAddress:imagePort.
		/// </summary>
		private void menuItemSendCurrent_Click(object sender, System.EventArgs e)
		{
			bool tempFileSaved = false;
			byte [] img;
			string tempImageFilename = "\\SigCtrlTmp.jpg";

			// Returns silently when sending is disabled, before any temporary file is created.
			if(!bEnableSend)
				return;

			try{

				FileInfo fileIn;
				FileStream fsIn;

				int ret = SigCtrl.SaveImage(tempImageFilename, SignatureControl.ImgFormat.Jpg, 100);
				if(ret == 0)
					tempFileSaved = true;

				// Unless warnings are hidden, the host must answer one of up to two pings; the
				// second is tried only if the first does not return 1.
				if(tempFileSaved)
				{
					// See if a ping is necessary
					bool doPing = ((bHideWarnings == true)? false: true);

					// See if we can make a connection
					if(doPing==false || socket.PingAddress(hostAddress) == 1 || socket.PingAddress(hostAddress) == 1)
					{
						fileIn = new FileInfo(tempImageFilename);
						img = new byte[fileIn.Length];
						fsIn = new FileStream(tempImageFilename, FileMode.Open);
						fsIn.Read(img, 0, ((int)fileIn.Length));

						// The bytes are already in memory, so the file is closed before the send.
						fsIn.Close(); // file is only needed during send

						bool sent = false;
						int retryCount = 0;

						// Makes nRetryCount + 1 attempts in all. For example, a retry count of 0
						// gives one attempt and 2 gives three. Sending stops at the first non-zero
						// return.
						while(retryCount++ <= nRetryCount && sent == false)
							sent = ((socket.SendImgViaSocket(img, ((int)fileIn.Length), hostAddress, imagePort) != 0 ) ? true : false);

						if(sent == false)
							MessageBox.Show("Send Signature Image Failed");

					}
					else if(tempFileSaved)
						MessageBox.Show("Host Not Found, Check RF Settings");
				}
			}
			catch(SocketException soException)
			{
				MessageBox.Show(string.Format("Transfer Exception: {0}", soException.Message));
			}
			catch(Exception generalEx)
			{
				MessageBox.Show(string.Format("General Exception: {0}", generalEx.Message));
			}

			finally
			{
				// The temporary file is deleted only when SaveImage reported success.
				if(tempFileSaved)
					File.Delete(tempImageFilename);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignatureCapture));
			this.AppMenu = new System.Windows.Forms.MainMenu();
			this.menuItemFile = new System.Windows.Forms.MenuItem();
			this.menuItemSaveImage = new System.Windows.Forms.MenuItem();
			this.menuItemVector = new System.Windows.Forms.MenuItem();
			this.menuItemLoadVector = new System.Windows.Forms.MenuItem();
			this.menuItemSaveVector = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItemSendCurrent = new System.Windows.Forms.MenuItem();
			this.menuItemRFSettings = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItemHelp = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.labelPenWidth = new System.Windows.Forms.Label();
			this.PenWidthUpDown = new System.Windows.Forms.NumericUpDown();
			this.ClearButton = new System.Windows.Forms.Button();
			this.HideSignatureLineCheckBox = new System.Windows.Forms.CheckBox();
			this.HideOverlayCheckBox = new System.Windows.Forms.CheckBox();
			this.SignPromptAlwaysVisibleCheck = new System.Windows.Forms.CheckBox();
			this.TimeAndDateTimer = new System.Windows.Forms.Timer();
			this.SigCtrl = new MiveRix.Embedded.SignatureUserControl.SignatureControl();
			this.SuspendLayout();
			// 
			// AppMenu
			// 
			this.AppMenu.MenuItems.Add(this.menuItemFile);
			this.AppMenu.MenuItems.Add(this.menuItemHelp);
			// 
			// menuItemFile
			// 
			this.menuItemFile.MenuItems.Add(this.menuItemSaveImage);
			this.menuItemFile.MenuItems.Add(this.menuItemVector);
			this.menuItemFile.MenuItems.Add(this.menuItem3);
			this.menuItemFile.MenuItems.Add(this.menuItemSendCurrent);
			this.menuItemFile.MenuItems.Add(this.menuItemRFSettings);
			this.menuItemFile.MenuItems.Add(this.menuItem2);
			this.menuItemFile.MenuItems.Add(this.menuItemExit);
			this.menuItemFile.Text = "&File";
			this.menuItemFile.Popup += new System.EventHandler(this.OnFileMenu);
			// 
			// menuItemSaveImage
			// 
			this.menuItemSaveImage.Text = "&Save Image";
			this.menuItemSaveImage.Click += new System.EventHandler(this.OnSaveImage);
			// 
			// menuItemVector
			// 
			this.menuItemVector.MenuItems.Add(this.menuItemLoadVector);
			this.menuItemVector.MenuItems.Add(this.menuItemSaveVector);
			this.menuItemVector.Text = "&Vector";
			this.menuItemVector.Popup += new System.EventHandler(this.OnVectorMenu);
			// 
			// menuItemLoadVector
			// 
			this.menuItemLoadVector.Text = "&Load";
			this.menuItemLoadVector.Click += new System.EventHandler(this.OnLoadVector);
			// 
			// menuItemSaveVector
			// 
			this.menuItemSaveVector.Text = "&Save";
			this.menuItemSaveVector.Click += new System.EventHandler(this.OnSaveVector);
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "-";
			// 
			// menuItemSendCurrent
			// 
			this.menuItemSendCurrent.Text = "Send";
			this.menuItemSendCurrent.Click += new System.EventHandler(this.menuItemSendCurrent_Click);
			// 
			// menuItemRFSettings
			// 
			this.menuItemRFSettings.Text = "Port Config";
			this.menuItemRFSettings.Click += new System.EventHandler(this.menuItemRFSettings_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "-";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Text = "&Exit";
			this.menuItemExit.Click += new System.EventHandler(this.OnExit);
			// 
			// menuItemHelp
			// 
			this.menuItemHelp.MenuItems.Add(this.menuItemAbout);
			this.menuItemHelp.Text = "&Help";
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Text = "&About";
			this.menuItemAbout.Click += new System.EventHandler(this.OnAbout);
			// 
			// labelPenWidth
			// 
			this.labelPenWidth.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
			this.labelPenWidth.Location = new System.Drawing.Point(1, 177);
			this.labelPenWidth.Name = "labelPenWidth";
			this.labelPenWidth.Size = new System.Drawing.Size(61, 20);
			this.labelPenWidth.Text = "Pen Width";
			// 
			// PenWidthUpDown
			// 
			this.PenWidthUpDown.Location = new System.Drawing.Point(67, 176);
			this.PenWidthUpDown.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
			this.PenWidthUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.PenWidthUpDown.Name = "PenWidthUpDown";
			this.PenWidthUpDown.Size = new System.Drawing.Size(48, 24);
			this.PenWidthUpDown.TabIndex = 2;
			this.PenWidthUpDown.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
			// 
			// PenWidthUpDown
			// 
			this.PenWidthUpDown.ValueChanged += new System.EventHandler(this.OnPenWidth);
			// 
			// PenWidthUpDown
			// 
			this.PenWidthUpDown.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SignatureCapture_KeyDown);
			// 
			// ClearButton
			// 
			this.ClearButton.Location = new System.Drawing.Point(126, 177);
			this.ClearButton.Name = "ClearButton";
			this.ClearButton.Size = new System.Drawing.Size(111, 20);
			this.ClearButton.TabIndex = 3;
			this.ClearButton.Text = "Clear Signature";
			this.ClearButton.Click += new System.EventHandler(this.OnClear);
			// 
			// ClearButton
			// 
			this.ClearButton.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SignatureCapture_KeyDown);
			// 
			// HideSignatureLineCheckBox
			// 
			this.HideSignatureLineCheckBox.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
			this.HideSignatureLineCheckBox.Location = new System.Drawing.Point(1, 204);
			this.HideSignatureLineCheckBox.Name = "HideSignatureLineCheckBox";
			this.HideSignatureLineCheckBox.Size = new System.Drawing.Size(179, 20);
			this.HideSignatureLineCheckBox.TabIndex = 4;
			this.HideSignatureLineCheckBox.Text = "Hide Signature Line";
			// 
			// HideSignatureLineCheckBox
			// 
			this.HideSignatureLineCheckBox.CheckedChanged += new System.EventHandler(this.OnHideSignatureLine);
			// 
			// HideSignatureLineCheckBox
			// 
			this.HideSignatureLineCheckBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SignatureCapture_KeyDown);
			// 
			// HideOverlayCheckBox
			// 
			this.HideOverlayCheckBox.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
			this.HideOverlayCheckBox.Location = new System.Drawing.Point(1, 222);
			this.HideOverlayCheckBox.Name = "HideOverlayCheckBox";
			this.HideOverlayCheckBox.Size = new System.Drawing.Size(179, 20);
			this.HideOverlayCheckBox.TabIndex = 5;
			this.HideOverlayCheckBox.Text = "Hide Overlay Text";
			// 
			// HideOverlayCheckBox
			// 
			this.HideOverlayCheckBox.CheckedChanged += new System.EventHandler(this.OnHideOverlayText);
			// 
			// HideOverlayCheckBox
			// 
			this.HideOverlayCheckBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SignatureCapture_KeyDown);
			// 
			// SignPromptAlwaysVisibleCheck
			// 
			this.SignPromptAlwaysVisibleCheck.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
			this.SignPromptAlwaysVisibleCheck.Location = new System.Drawing.Point(1, 239);
			this.SignPromptAlwaysVisibleCheck.Name = "SignPromptAlwaysVisibleCheck";
			this.SignPromptAlwaysVisibleCheck.Size = new System.Drawing.Size(179, 20);
			this.SignPromptAlwaysVisibleCheck.TabIndex = 6;
			this.SignPromptAlwaysVisibleCheck.Text = "Sign Prompt Always Visible";
			// 
			// SignPromptAlwaysVisibleCheck
			// 
			this.SignPromptAlwaysVisibleCheck.CheckedChanged += new System.EventHandler(this.OnSignPromptAlwaysVisible);
			// 
			// SignPromptAlwaysVisibleCheck
			// 
			this.SignPromptAlwaysVisibleCheck.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SignatureCapture_KeyDown);
			// 
			// TimeAndDateTimer
			// 
			this.TimeAndDateTimer.Interval = 1000;
			this.TimeAndDateTimer.Tick += new System.EventHandler(this.OnTimeAndDate);
			// 
			// SigCtrl
			// 
			this.SigCtrl.BackColor = System.Drawing.SystemColors.Info;
			this.SigCtrl.BorderColor = System.Drawing.Color.Black;
			this.SigCtrl.BorderWidth = 2;
			this.SigCtrl.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Italic);
			this.SigCtrl.HorizLineLocation = new System.Drawing.Point(-1, -1);
			this.SigCtrl.HorizLineSize = new System.Drawing.Size(-1, 2);
			this.SigCtrl.Location = new System.Drawing.Point(1, 28);
			this.SigCtrl.Name = "SigCtrl";
			this.SigCtrl.OverlayText = "Sign above the line";
			this.SigCtrl.PenColor = System.Drawing.Color.Black;
			this.SigCtrl.PromptFont = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.SigCtrl.PromptLocation = new System.Drawing.Point(-1, -1);
			this.SigCtrl.PromptShowAlways = true;
			this.SigCtrl.Size = new System.Drawing.Size(236, 142);
			this.SigCtrl.TabIndex = 0;
			// 
			// SigCtrl
			// 
			this.SigCtrl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SignatureCapture_KeyDown);
			// 
			// SignatureCapture
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(238, 267);
			this.Controls.Add(this.SignPromptAlwaysVisibleCheck);
			this.Controls.Add(this.HideOverlayCheckBox);
			this.Controls.Add(this.HideSignatureLineCheckBox);
			this.Controls.Add(this.ClearButton);
			this.Controls.Add(this.PenWidthUpDown);
			this.Controls.Add(this.labelPenWidth);
			this.Controls.Add(this.SigCtrl);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.AppMenu;
			this.MinimizeBox = false;
			this.Name = "SignatureCapture";
			this.Text = "Signature Capture";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
			// 
			// SignatureCapture
			// 
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SignatureCapture_KeyDown);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
