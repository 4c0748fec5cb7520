/*
 * Lets the user view and change the RF host IP address and TCP port. On load, under Windows CE or
 * Unix, the form fills its captions from resources and its text boxes from the values held on
 * Startup.frmImageProcessing. The Close menu item compares the boxes with those values. If they
 * differ, it asks whether to save, checks both entries with regular expressions, and pings the
 * address. SaveSettings then copies the values back to frmImageProcessing, writes them to the RF
 * settings file and switches to the image processing form. While either box has focus, the soft
 * input panel is shown through SipShowIM, and key presses are filtered to digits, plus dots for
 * the address.
 */
namespace MiveRix.SmartDevice
{
	#region Namespaces

    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using MiveRix.Embedded.Utility;
    using System.Text.RegularExpressions;

    #endregion
    
    /// <summary>
    /// Public class containing methods for configuring the RF operation.
    /// </summary>
    public class RFSetup: BaseForm
	{
		#region Constants

        /// <summary>
        /// Flag values for SipShowIM: SIPF_ON shows the soft input panel and SIPF_OFF hides it.
        /// </summary>
        private const uint SIPF_ON = 0x00000001;
        private const uint SIPF_OFF = 0x00000000;

		#endregion
               
        #region Designer Fields.
        
        private System.Windows.Forms.Label lblIPAddress;
		private System.Windows.Forms.Label lblTCPPort;
        private System.Windows.Forms.TextBox txtIPAddress;
        private System.Windows.Forms.TextBox txtTCPPort;
        private System.Windows.Forms.MenuItem RFSetup_mnuitmRFClose;
        #endregion

        #region Private Fields.

        /// <summary>
        /// Set only in mnuitmRFClose_Click and never cleared there, so after one Close with edited
        /// fields, later Close clicks take the save path even if the text was put back.
        /// </summary>
        bool m_bDirtyData = false;
        private System.ComponentModel.IContainer components;

        #endregion
        
        #region Methods
		
		/// <summary>
		/// Public constructor for class
        /// </summary>
        public RFSetup()
		{
			try
			{
				#region Required for Windows Form Designer support

				// An exception here is shown in a message box and the constructor still returns,
				// so the form can exist with some controls never created.
				InitializeComponent();
				#endregion
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle, 
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, 
                    MessageBoxDefaultButton.Button1);
			}
		}
		
        /// <summary>
        /// Releases the resources used by the form.
        /// </summary>
        /// <param name="disposing">Disposing settings.</param>
        protected override void Dispose(bool disposing)
        {
            try
            { 
                //Clean up any resources being used.
                if (disposing)
                {
                    // The InitializeComponent shown here never assigns components, so this null
                    // check is what keeps Dispose from throwing.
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
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);
            }
        }
		
		#region Events

        private void RFSetup_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Fields are filled only when running on Windows CE or the Unix host that stands
                // in for it. Elsewhere the designer defaults stay in place.
                if (Environment.OSVersion.Platform == PlatformID.WinCE || Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    //Get Resource File Strings
                    this.GetResourceFileStrings();

                    //Set IP Address and TCP Port
                    txtIPAddress.Text = Startup.frmImageProcessing.RF_IP_Address;
                    // These strings become the baseline that the Close handler compares against to
                    // decide whether anything was edited.
                    txtTCPPort.Text = Startup.frmImageProcessing.RF_TCP_Port;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);
            }
        }

		private void mnuitmRFClose_Click(object sender, System.EventArgs e)
		{
            // A plain string comparison, so adding a space or a leading zero counts as an edit
            // even when the trimmed value is the same.
            if (txtIPAddress.Text != Startup.frmImageProcessing.RF_IP_Address || 
                txtTCPPort.Text != Startup.frmImageProcessing.RF_TCP_Port)
            {
                m_bDirtyData = true;
            }
			
            try
            {
                if (m_bDirtyData)
                {
                    // If the user declines to save, the edits are dropped and the form switches
                    // away, leaving frmImageProcessing's values and the settings file unchanged.
                    if (Startup.Common.ConfirmAction(Common.Action.SaveSettings))
                    {
                        //String Validation                        
                        string strIP = txtIPAddress.Text.Trim();
                        string pattern = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
                        Regex regEntry = new Regex(pattern);
                        if (!(regEntry.IsMatch(strIP)))
                        {
                            MessageBox.Show(Startup.Locale.GetResourceFileString("RFSetup_MissingRFIP")); 
                            txtIPAddress.Focus();
                            txtIPAddress.SelectAll();
                            // Returning here leaves the form open with the bad text selected, and
                            // nothing has been saved yet.
                            return;
                        }

                        string strTCP = txtTCPPort.Text.Trim();
                        
                        // A TCP port, 1 to 65535, written without leading zeros.
                        pattern = @"^([1-9][0-9]{0,3}|[1-5][0-9]{4}|6[0-4][0-9]{3}|65[0-4][0-9]{2}|655[0-2][0-9]|6553[0-5])$";
                        regEntry = new Regex(pattern);
                        if (!(regEntry.IsMatch(strTCP)))
                        {
                            MessageBox.Show(Startup.Locale.GetResourceFileString("RFSetup_MissingRFPort"));
                            txtTCPPort.Focus();
                            txtTCPPort.SelectAll();
                            return;
                        }

                        //Confirm RF Settings and save
                        SocketCommunication oPing = new SocketCommunication();
                        // Only a result of 1 counts as reachable; any other value leads to the
                        // Yes/No question below.
                        if (oPing.PingAddress(strIP) == 1)
                        {
                            this.SaveSettings(strIP, strTCP);
                        }
                        else
                        {
                            string strMsg = Startup.Locale.GetResourceFileString("RFSetup_RFConfigError");
                            // Button2 makes No the default answer, so pressing Enter does not save
                            // an address that failed the ping.
                            DialogResult drReply = MessageBox.Show(strMsg, Startup.Common.ApplicationTitle, 
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, 
                                MessageBoxDefaultButton.Button2);
                            if (drReply == DialogResult.Yes)
                            {
                                // Yes saves the settings even though the ping failed.
                                this.SaveSettings(strIP, strTCP);
                            }
                            else
                            {
                                // No keeps the form open with nothing saved, so the user can
                                // change the address and press Close again.
                                txtIPAddress.Focus();
                            }
                        }
                        // Both ping outcomes reach this call; the validation returns above exit
                        // before oPing is created.
                        oPing.Dispose();
                    }
                    else
                    {
                        Startup.Common.DisplayForm(Common.ApplicationForm.ImageProcessing);
                    }
                }
                else
                {
                    Startup.Common.DisplayForm(Common.ApplicationForm.ImageProcessing);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);
            }
		}
        
        private void txtIPAddress_GotFocus(object sender, System.EventArgs e)
        {
            try
            {
                // The panel stays up until the matching LostFocus handler hides it. The int that
                // SipShowIM returns is ignored.
                SipShowIM(SIPF_ON);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);
            }
        }

        private void txtIPAddress_LostFocus(object sender, System.EventArgs e)
        {
            try
            {
                SipShowIM(SIPF_OFF);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);
            }
        }
        
        private void txtIPAddress_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            try
            {
                // Filter out characters using a whitelist approach (0-9, ".", backspace (Ascii 8).
                // After filtering these out, if they exist, handle them.
                if (("0123456789.").IndexOf(e.KeyChar) == -1 && e.KeyChar != (char)8)
                {
                    // Marking the key handled drops the character. Because dots are accepted
                    // anywhere, text such as "1..2" can still be typed, and only the regex at
                    // Close rejects it.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);
            }
        }
        
        private void txtTCPPort_GotFocus(object sender, System.EventArgs e)
        {
            try
            {
                SipShowIM(SIPF_ON);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);
            }
        }

        private void txtTCPPort_LostFocus(object sender, System.EventArgs e)
        {
            try
            {
                SipShowIM(SIPF_OFF);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);
            }
        }
        
        private void txtTCPPort_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            try
            {
                // Only digits and backspace (char 8) get through. Leading zeros can still be
                // typed, and the Close handler's pattern rejects entries such as "080".
                if (("0123456789").IndexOf(e.KeyChar) == -1 && e.KeyChar != (char)8)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);
            }
        }

        #endregion

        #endregion

        #region Helper methods

        /// <summary>
        /// Method obtains strings from the resource file, all hard-coded values will be obtained from the file.
        /// </summary>
        private void GetResourceFileStrings()
        {
            try
            {
                //Set Control Properties
                this.Text = Startup.Common.ApplicationTitle;

                //Main Menu
                RFSetup_mnuitmRFClose.Text = Startup.Locale.GetResourceFileString("RFSetup_mnuitmRFClose");

                //Labels
                lblIPAddress.Text = Startup.Locale.GetResourceFileString("RFSetup_lblIPAddress");
                // Designer captions are replaced only when this method runs, which happens on the
                // platforms checked in RFSetup_Load.
                lblTCPPort.Text = Startup.Locale.GetResourceFileString("RFSetup_lblTCPPort");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);
            }
        }
      
        /// <summary>
        /// The in-memory values are updated before the file writes. If a write throws,
        /// frmImageProcessing already holds the new values, DisplayForm is skipped, and the form
        /// stays open behind the error box.
        /// </summary>
        private void SaveSettings(string l_IPAddress, string l_TCPPort)
        {
            try
            {
                Startup.frmImageProcessing.RF_IP_Address = l_IPAddress;
                Startup.frmImageProcessing.RF_TCP_Port = l_TCPPort;
                // The XPath selects the Key element with the given id under the ImageDemo section
                // of the RF settings document. The port is stored as the validated string, not as
                // a number.
                Startup.Common.WriteSetting(Common.ExmFileTypes.RfSettings, "ConfigDoc/Section[@name='ImageDemo']/Key[@id='IPAddress']", l_IPAddress);
                Startup.Common.WriteSetting(Common.ExmFileTypes.RfSettings, "ConfigDoc/Section[@name='ImageDemo']/Key[@id='TCPPort']", l_TCPPort);
                Startup.Common.DisplayForm(Common.ApplicationForm.ImageProcessing);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);
            }
        }
		
        /// <summary>
        /// Method performs resource clean-up for this object
        /// </summary>
        internal void ReleaseResources()
        {
            try
            {
                //Hide SIP
                SipShowIM(SIPF_OFF);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Startup.Common.ApplicationTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);
            }
        }

	    #endregion
		
		#region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblIPAddress = new System.Windows.Forms.Label();
            this.lblTCPPort = new System.Windows.Forms.Label();
            this.txtIPAddress = new System.Windows.Forms.TextBox();
            this.txtTCPPort = new System.Windows.Forms.TextBox();
            this.RFSetup_mnuitmRFClose = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mnuBase
            // 
            this.mnuBase.MenuItems.Add(this.RFSetup_mnuitmRFClose);
            // 
            // lblIPAddress
            // 
            this.lblIPAddress.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblIPAddress.Location = new System.Drawing.Point(0, 50);
            this.lblIPAddress.Name = "lblIPAddress";
            this.lblIPAddress.Size = new System.Drawing.Size(240, 16);
            this.lblIPAddress.Text = "IP Address:";
            this.lblIPAddress.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblTCPPort
            // 
            this.lblTCPPort.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblTCPPort.Location = new System.Drawing.Point(0, 106);
            this.lblTCPPort.Name = "lblTCPPort";
            this.lblTCPPort.Size = new System.Drawing.Size(240, 17);
            this.lblTCPPort.Text = "TCP Port:";
            this.lblTCPPort.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtIPAddress
            // 
            this.txtIPAddress.Location = new System.Drawing.Point(50, 70);
            this.txtIPAddress.Name = "txtIPAddress";
            this.txtIPAddress.Size = new System.Drawing.Size(140, 23);
            this.txtIPAddress.TabIndex = 5;
            this.txtIPAddress.WordWrap = false;
            this.txtIPAddress.LostFocus += new System.EventHandler(this.txtIPAddress_LostFocus);
            this.txtIPAddress.GotFocus += new System.EventHandler(this.txtIPAddress_GotFocus);
            this.txtIPAddress.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtIPAddress_KeyPress);
            // 
            // txtTCPPort
            // 
            this.txtTCPPort.Location = new System.Drawing.Point(50, 126);
            this.txtTCPPort.Name = "txtTCPPort";
            this.txtTCPPort.Size = new System.Drawing.Size(140, 23);
            this.txtTCPPort.TabIndex = 8;
            this.txtTCPPort.WordWrap = false;
            this.txtTCPPort.LostFocus += new System.EventHandler(this.txtTCPPort_LostFocus);
            this.txtTCPPort.GotFocus += new System.EventHandler(this.txtTCPPort_GotFocus);
            this.txtTCPPort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtTCPPort_KeyPress);
            // 
            // RFSetup_mnuitmRFClose
            // 
            this.RFSetup_mnuitmRFClose.Text = "Close";
            this.RFSetup_mnuitmRFClose.Click += new System.EventHandler(this.mnuitmRFClose_Click);
            // 
            // RFSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.ControlBox = false;
            this.Controls.Add(this.txtTCPPort);
            this.Controls.Add(this.txtIPAddress);
            this.Controls.Add(this.lblTCPPort);
            this.Controls.Add(this.lblIPAddress);
            this.Name = "RFSetup";
            this.Text = "RF Setup";
            this.Load += new System.EventHandler(this.RFSetup_Load);
            this.Controls.SetChildIndex(this.lblIPAddress, 0);
            this.Controls.SetChildIndex(this.lblTCPPort, 0);
            this.Controls.SetChildIndex(this.txtIPAddress, 0);
            this.Controls.SetChildIndex(this.txtTCPPort, 0);
            this.ResumeLayout(false);

        }
		#endregion

        #region Interop

        /// <summary>
        /// Windows CE soft input panel call from coredll; every caller in this form passes one of
        /// the SIPF constants and ignores the returned int.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "SipShowIM", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int SipShowIM([In] uint dwFlag);

	    #endregion
}
}
