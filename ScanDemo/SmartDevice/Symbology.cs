/*
 * Two Windows Forms screens for a scanning demo, both built on a shared BaseForm. One screen hosts
 * a symbology configuration control, and the other edits the IP address and TCP port used for RF
 * settings. Both fill their captions from localized resources on Load, add a Close item to the
 * inherited mnuBase menu, and on Close hand control back to the decode form through
 * Startup.Common.DisplayForm. The RF screen reads its starting values from Startup.frmDecode,
 * checks them on Close, pings the address, and writes accepted values both to frmDecode and to the
 * RF settings file. Most methods wrap their work in a try block that shows any exception's message
 * in a warning box instead of rethrowing it.
 */
using System;
using MiveRix.Embedded.Decoding;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MiveRix.SmartDevice
{
    /// <summary>
    /// Summary description for Symbology.
    /// </summary>
    public class Symbology : BaseForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuItem mnuitmClose;
 
        /// <summary>
        /// The hosted control does the actual symbology editing and persisting; this form only
        /// places it, sets its file path and triggers the save on Close.
        /// </summary>
        private SymbologyConfiguratorUserControl ctlSymbologyConfigurator;

        /// <summary>
        /// If InitializeComponent throws, the message is shown and construction still completes, so
        /// the form can exist with controls partly built.
        /// </summary>
        public Symbology()
        {
            try
            {
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();
                // The configuration file path is set only on Windows CE and on Unix (Mono);
                // elsewhere it stays empty as the designer left it.
                if (Environment.OSVersion.Platform == PlatformID.WinCE || Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    //
                    // Initialize Windows CE mode settings
                    //
                    ctlSymbologyConfigurator.ExmFilePathName = Startup.Common.AppConfigExm;
                }
            }
            catch (Exception exp)
            {
                // Errors are reported with the application title and a warning icon; the exception
                // is not rethrown, so callers never see it.
                MessageBox.Show(exp.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // components being null skips both its disposal and ReleaseResources, while
                    // base.Dispose below still runs.
                    if (components != null)
                    {
                        components.Dispose();

                        // Runs only when the designer container exists; the designer code shown
                        // never assigns components.
                        ReleaseResources();
                    }
                }
                base.Dispose(disposing);
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Runs each time the form loads, so the captions are refreshed from the locale then rather
        /// than in the constructor.
        /// </summary>
        private void Symbology_Load(object sender, System.EventArgs e)
        {
            try
            {
                GetResourceFileStrings();

            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// If persisting or applying throws, the catch shows the message and DisplayForm is not
        /// reached, so this form stays on screen.
        /// </summary>
        private void mnuitmClose_Click(object sender, System.EventArgs e)
        {
            try
            {
                //
                //  Save settings
                //
                ctlSymbologyConfigurator.PersistSymbologySettings();  
                //
                //  Apply settings
                //
                Startup.frmDecode.ApplySymbologySettings();

                // Navigation back to the decode form happens only after the save and the apply
                // have both returned.
                Startup.Common.DisplayForm(Common.ApplicationForm.Decode);
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        private void GetResourceFileStrings()
        {
            try
            {
                // The title comes from the localized resources loaded at startup, replacing the
                // designer text.
                this.Text = Startup.Common.ApplicationTitle;

                // The Close caption replaces the designer's "Close" text with the localized string
                // under this key.
                mnuitmClose.Text = Startup.Locale.GetResourceFileString("Symbology_mnuitmClose");

            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Has no body; Dispose calls it only when components is non-null.
        /// </summary>
        private void ReleaseResources()
        {
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Adds the Close item to the menu inherited from BaseForm, places the configurator at (10,
        /// 35), and wires the Load handler. SetChildIndex with index 0 moves the configurator to
        /// the front of the z-order, above any controls BaseForm added.
        /// </summary>
        void InitializeComponent()
        {
            this.mnuitmClose = new System.Windows.Forms.MenuItem();
            this.ctlSymbologyConfigurator = new MiveRix.Embedded.Decoding.SymbologyConfiguratorUserControl();
            this.SuspendLayout();
            // 
            // mnuBase
            // 
            this.mnuBase.MenuItems.Add(this.mnuitmClose);
            // 
            // mnuitmClose
            // 
            this.mnuitmClose.Text = "Close";
            this.mnuitmClose.Click += new System.EventHandler(this.mnuitmClose_Click);
            // 
            // ctlSymbologyConfigurator
            // 
            this.ctlSymbologyConfigurator.ExmFilePathName = "";
            this.ctlSymbologyConfigurator.Location = new System.Drawing.Point(10, 35);
            this.ctlSymbologyConfigurator.Name = "ctlSymbologyConfigurator";
            this.ctlSymbologyConfigurator.Size = new System.Drawing.Size(220, 224);
            this.ctlSymbologyConfigurator.TabIndex = 2;
            // 
            // Symbology
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.ControlBox = false;
            this.Controls.Add(this.ctlSymbologyConfigurator);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.Name = "Symbology";
            this.Load += new System.EventHandler(this.Symbology_Load);
            this.Controls.SetChildIndex(this.ctlSymbologyConfigurator, 0);
            this.ResumeLayout(false);

        }
        #endregion
    }

    /// <summary>
    /// Edits the RF target address and port. Values are loaded from the decode form, filtered per
    /// keystroke, then validated, pinged and saved when Close is chosen.
    /// </summary>
    public class RFSetup : BaseForm
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Flags passed to SipShowIM: 1 shows the input panel, 0 hides it.
        /// </summary>
        private const uint SIPF_ON = 0x00000001;
        private const uint SIPF_OFF = 0x00000000;

        private System.Windows.Forms.Label lblIPAddress;
        private System.Windows.Forms.Label lblTCPPort;
        private System.Windows.Forms.TextBox txtIPAddress;
        private System.Windows.Forms.TextBox txtTCPPort;
        private System.Windows.Forms.MenuItem RFSetup_mnuitmRFClose;

        /// <summary>
        /// Set only by the Close handler after comparing the fields with the decode form's values;
        /// nothing clears it.
        /// </summary>
        private bool m_bDirtyData = false;

        /// <summary>
        /// Native call into coredll.dll, the Windows CE core library, to show or hide the software
        /// input panel. The returned int is ignored by every caller.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "SipShowIM", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int SipShowIM(uint dwFlag);

        /// <summary>
        /// Both text boxes get the same three handlers: GotFocus raises the input panel, LostFocus
        /// hides it, and KeyPress filters characters. The form scales by DPI against a 96-DPI
        /// design base.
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
            this.lblIPAddress.Location = new System.Drawing.Point(0, 42);
            this.lblIPAddress.Name = "lblIPAddress";
            this.lblIPAddress.Size = new System.Drawing.Size(240, 16);
            this.lblIPAddress.Text = "IP Address:";
            this.lblIPAddress.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblTCPPort
            // 
            this.lblTCPPort.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblTCPPort.Location = new System.Drawing.Point(0, 98);
            this.lblTCPPort.Name = "lblTCPPort";
            this.lblTCPPort.Size = new System.Drawing.Size(240, 17);
            this.lblTCPPort.Text = "TCP Port:";
            this.lblTCPPort.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtIPAddress
            // 
            this.txtIPAddress.Location = new System.Drawing.Point(50, 62);
            this.txtIPAddress.Name = "txtIPAddress";
            this.txtIPAddress.Size = new System.Drawing.Size(140, 23);
            this.txtIPAddress.TabIndex = 5;
            this.txtIPAddress.WordWrap = false;
            this.txtIPAddress.GotFocus += new System.EventHandler(this.txtIPAddress_GotFocus);
            this.txtIPAddress.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtIPAddress_KeyPress);
            this.txtIPAddress.LostFocus += new System.EventHandler(this.txtIPAddress_LostFocus);
            // 
            // txtTCPPort
            // 
            this.txtTCPPort.Location = new System.Drawing.Point(50, 118);
            this.txtTCPPort.Name = "txtTCPPort";
            this.txtTCPPort.Size = new System.Drawing.Size(140, 23);
            this.txtTCPPort.TabIndex = 8;
            this.txtTCPPort.WordWrap = false;
            this.txtTCPPort.GotFocus += new System.EventHandler(this.txtTCPPort_GotFocus);
            this.txtTCPPort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtTCPPort_KeyPress);
            this.txtTCPPort.LostFocus += new System.EventHandler(this.txtTCPPort_LostFocus);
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
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Unlike Symbology, no platform check is made here; the starting values are filled in on
        /// Load.
        /// </summary>
        public RFSetup()
        {
            try
            {
        
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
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

                    // Called whenever disposing is true, whether or not components was set, so the
                    // input panel is hidden on every disposal.
                    ReleaseResources();
                }
                base.Dispose(disposing);
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }


        /// <summary>
        /// Captions are loaded before the values, so a failure in the resource lookup is caught
        /// inside GetResourceFileStrings and does not stop the fields being filled.
        /// </summary>
        private void RFSetup_Load(object sender, System.EventArgs e)
        {
            try
            {
                GetResourceFileStrings();

                // Fills the fields from the values currently held by the decode form, which are
                // also the baseline for the dirty check on Close.
                txtIPAddress.Text = Startup.frmDecode.RF_IP_Address;
                txtTCPPort.Text = Startup.frmDecode.RF_TCP_Port;
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }


        /// <summary>
        /// Flow on Close: dirty check, confirm, IP format check, port format check, ping, then save
        /// or ask. A failed format check returns early and leaves the form open.
        /// </summary>
        private void mnuitmRFClose_Click(object sender, System.EventArgs e)
        {
            // The edit is treated as dirty when either field differs from the value loaded into
            // the form, even if the only difference is surrounding spaces.
            if ((txtIPAddress.Text != Startup.frmDecode.RF_IP_Address) ||
                (txtTCPPort.Text != Startup.frmDecode.RF_TCP_Port))
            {
                m_bDirtyData = true;
            }

            try
            {
                // Once set, the flag stays true for the life of the form, so a later Close asks to
                // save again even after the fields are put back.
                if (m_bDirtyData == true)
                {
                    // A No answer here skips validation entirely and returns to the decode form
                    // without saving.
                    if (Startup.Common.ConfirmAction(Common.Action.SaveSettings) == true)
                    {

                        string sIPAddress = txtIPAddress.Text.Trim();
                        string sPattern = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
                        System.Text.RegularExpressions.Regex objRegEx = new System.Text.RegularExpressions.Regex(sPattern);

                        // On a bad address the message is shown, the field is selected for
                        // retyping, and the form stays open.
                        if (objRegEx.IsMatch(sIPAddress) == false)
                        {
                            MessageBox.Show(Startup.Locale.GetResourceFileString("RFSetup_MissingRFIP"));
                            txtIPAddress.Focus();
                            txtIPAddress.SelectAll();
                            return;
                        }


                        string sTCPPort = txtTCPPort.Text.Trim();
                        // Any TCP port from 1 to 65535, written without leading zeros.
                        sPattern = @"^([1-9][0-9]{0,3}|[1-5][0-9]{4}|6[0-4][0-9]{3}|65[0-4][0-9]{2}|655[0-2][0-9]|6553[0-5])$";
                        // "8080" matches the first alternative. "65536" fails every branch: it is
                        // too long for the first, and 655 followed by 3 fails both [0-2] and the
                        // 6553 branch.
                        objRegEx = new System.Text.RegularExpressions.Regex(sPattern);

                        if (objRegEx.IsMatch(sTCPPort) == false)
                        {
                            // Same recovery as for the address: message, refocus, select all, and
                            // stay on this form.
                            MessageBox.Show(Startup.Locale.GetResourceFileString("RFSetup_MissingRFPort"));
                            txtTCPPort.Focus();
                            txtTCPPort.SelectAll();
                            return;
                        }


                        // PingAddress returns an int, and this code treats only 1 as a reply from
                        // the address.
                        MiveRix.Embedded.Utility.SocketCommunication objPing = new MiveRix.Embedded.Utility.SocketCommunication();

                        // Only a result of 1 saves silently; any other result asks the user, with
                        // No as the default button, whether to save an address that did not
                        // answer.
                        if (objPing.PingAddress(sIPAddress) == 1)
                        {
                            SaveSettings(sIPAddress, sTCPPort);
                        }
                        else
                        {
                            string strMessage = Startup.Locale.GetResourceFileString("RFSetup_RFConfigError");
                            // The prompt text comes from the locale; the buttons and default are
                            // fixed here.
                            DialogResult Result = MessageBox.Show(strMessage, Startup.Common.ApplicationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                            if (Result == DialogResult.Yes)
                            {
                                SaveSettings(sIPAddress, sTCPPort);
                            }
                            else
                            {
                                // Choosing No keeps the form open with the address field focused,
                                // so the values can be corrected and Close chosen again.
                                txtIPAddress.Focus();
                            }
                        }
                        // This is reached whichever branch the ping took, but it is skipped if
                        // PingAddress or SaveSettings throws.
                        objPing.Dispose();
                    }
                    else
                    {
                        // Declining the save leaves the text boxes holding the unsaved values when
                        // the form is shown again.
                        Startup.Common.DisplayForm(Common.ApplicationForm.Decode);
                    }
                }
                else
                {
                    // Nothing changed, so the form returns to the decode screen with no prompt or
                    // check.
                    Startup.Common.DisplayForm(Common.ApplicationForm.Decode);
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }


        /// <summary>
        /// Both text boxes share this pattern; the matching LostFocus handler hides the panel
        /// again.
        /// </summary>
        private void txtIPAddress_GotFocus(object sender, System.EventArgs e)
        {
            try
            {
                // Raises the on-screen keyboard while a field has focus, since the device may have
                // no hardware keys for digits.
                SipShowIM(SIPF_ON);
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Hides the input panel as the address box loses focus.
        /// </summary>
        private void txtIPAddress_LostFocus(object sender, System.EventArgs e)
        {
            try
            {
                SipShowIM(SIPF_OFF);
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Setting Handled drops the key before the text box inserts it. Pasted text does not go
        /// through this filter.
        /// </summary>
        private void txtIPAddress_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            try
            {
                // Only digits, the dot and backspace (8) reach the text box; the full format check
                // waits until Close.
                if ("0123456789.".IndexOf(e.KeyChar) == -1 && e.KeyChar != 8)
                {
                    e.Handled = true;
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Same behaviour as the address box's GotFocus handler.
        /// </summary>
        private void txtTCPPort_GotFocus(object sender, System.EventArgs e)
        {
            try
            {
                SipShowIM(SIPF_ON);
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Same behaviour as the address box's LostFocus handler.
        /// </summary>
        private void txtTCPPort_LostFocus(object sender, System.EventArgs e)
        {
            try
            {
                SipShowIM(SIPF_OFF);
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }


        /// <summary>
        /// The dot is excluded here, unlike the address box, so "80.1" cannot be typed.
        /// </summary>
        private void txtTCPPort_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            try
            {
                // Digits and backspace only; the port value is checked on Close.
                if ("0123456789".IndexOf(e.KeyChar) == -1 && e.KeyChar != 8)
                {
                    e.Handled = true;
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }



        /// <summary>
        /// Overwrites the designer texts "RF Setup", "Close", "IP Address:" and "TCP Port:" with
        /// the title and localized strings.
        /// </summary>
        private void GetResourceFileStrings()
        {
            try
            {
                this.Text = Startup.Common.ApplicationTitle;

                // Each key is looked up separately; a throw on any of them skips the remaining
                // assignments.
                RFSetup_mnuitmRFClose.Text = Startup.Locale.GetResourceFileString("RFSetup_mnuitmRFClose");
                lblIPAddress.Text = Startup.Locale.GetResourceFileString("RFSetup_lblIPAddress");
                lblTCPPort.Text = Startup.Locale.GetResourceFileString("RFSetup_lblTCPPort");
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// The in-memory values on the decode form are updated before the file is written, so a
        /// failing write leaves them changed but not saved.
        /// </summary>
        private void SaveSettings(string l_IPAddress, string l_TCPPort)
        {
            try
            {
                // These become the new baseline for the next Close's dirty comparison.
                Startup.frmDecode.RF_IP_Address = l_IPAddress;
                Startup.frmDecode.RF_TCP_Port = l_TCPPort;
            
                // Both keys go to the same section of the RF settings file; the path must match
                // the one read at startup.
                Startup.Common.WriteSetting(Common.ExmFileTypes.RfSettings, "ConfigDoc/Section[@name='ScanDemo']/Key[@id='IPAddress']", l_IPAddress);
                // Both writes use the same file type and section, and the keys differ only by id.
                Startup.Common.WriteSetting(Common.ExmFileTypes.RfSettings, "ConfigDoc/Section[@name='ScanDemo']/Key[@id='TCPPort']", l_TCPPort);
                // Reached only if both writes succeed; otherwise the message is shown and this
                // form stays open.
                Startup.Common.DisplayForm(Common.ApplicationForm.Decode);
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Called from Dispose so that a form torn down with the keyboard up does not leave it on
        /// screen.
        /// </summary>
        private void ReleaseResources()
        {
            try
            {
                // Hides the on-screen keyboard in case the form is disposed while a text box still
                // has it up.
                SipShowIM(SIPF_OFF);
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, Startup.Common.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

 
    }
}
