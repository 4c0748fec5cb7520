/*
 * Lets the user edit a host IP address and a four-digit TCP port. On saving it validates both, may
 * check the host with ICMP pings, and then stores them and sets DialogResult. Callers set
 * IpAddress, TCPPort, RFEnable and HideWarnings before showing the form and read the properties
 * back after it closes. The File and Close menu items both run the save path, while the Esc menu
 * item and the Escape key cancel.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using MiveRix.Embedded.Utility;

namespace MiveRix.SmartDevice
{
    public partial class RFSetup : Form
    {
        /// <summary>
        /// Defaults shown in the text boxes until a caller assigns the matching properties.
        /// </summary>
        private string hostAddress = @"192.168.1.102";
        private int iqImagePort = 6001;
        private bool bRFEnable = true;
        private bool bHideWarnings = false;

        /// <summary>
        /// Fills both text boxes from the fields, so setting IpAddress or TCPPort before showing
        /// the dialog changes what the user sees.
        /// </summary>
        public RFSetup()
        {
            InitializeComponent();
            this.txtIPAddress.Text = this.hostAddress;
            this.txtTCPImagePort.Text = iqImagePort.ToString();
        }

        #region Properties
        public string IpAddress
        {
            get
            {
                return hostAddress;
            }
            set
            {
                // The setter also writes the text box, while edits made in the text box reach the
                // field only when a save is accepted.
                hostAddress = value;
                this.txtIPAddress.Text = hostAddress;
            }
        }

        public int TCPPort
        {
            get
            {
                return iqImagePort;
            }
            set
            {
                iqImagePort = value;
                this.txtTCPImagePort.Text = iqImagePort.ToString();
            }
        }

        public bool RFEnable
        {
            get { return bRFEnable; }
            set { bRFEnable = value; }
        }

        /// <summary>
        /// Write-only; when set, the save path skips the ping check and its prompt.
        /// </summary>
        public bool HideWarnings
        {
            set { bHideWarnings = value; }
        }
        #endregion

        #region Events

        private void txtIPAddress_LostFocus(object sender, EventArgs e)
        {

        }

        private void txtIPAddress_GotFocus(object sender, EventArgs e)
        {

        }

        private void txtIPAddress_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void txtTCPImagePort_GotFocus(object sender, EventArgs e)
        {
        }

        private void txtTCPImagePort_LostFocus(object sender, EventArgs e)
        {

        }

        private void txtTCPImagePort_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void menuItemClose_Click(object sender, EventArgs e)
        {
            bool bAccept = true;

            // Answering No skips all validation and goes straight to Close without setting
            // DialogResult or changing the stored values.
            if (MessageBox.Show("Save Port Config?", "Signature Capture Demo", 
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, 
                                MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                string sIPAddress = this.txtIPAddress.Text.Trim();
                string sPattern = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
                Regex oRegex = new Regex(sPattern);

                if (oRegex.IsMatch(sIPAddress) == false)
                {
                    MessageBox.Show("Invalid IP Address", "Signature Capture Demo",
                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
                                    MessageBoxDefaultButton.Button1);

                    this.txtIPAddress.Focus();
                    this.txtIPAddress.SelectAll();

                    // Returning leaves the dialog open with the bad field selected so the user can
                    // retry.
                    return;
                }

                string sTCPPort = this.txtTCPImagePort.Text.Trim();
                // Exactly four digits, so 6001 passes while 80 and 65535 fail.
                sPattern = @"^[0-9]{4}$";
                oRegex = new Regex(sPattern);

                if (oRegex.IsMatch(sTCPPort) == false)
                {
                    MessageBox.Show("Invalid Port Number", "Signature Capture Demo",
                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
                                    MessageBoxDefaultButton.Button1);

                    this.txtTCPImagePort.Focus();
                    this.txtTCPImagePort.SelectAll();

                    return;
                }

                if (this.bRFEnable == false)
                {
                    DialogResult oResult = MessageBox.Show("RFSend Not Enabled, Enable It Now?", "RFSettings",
                                                            MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation,
                                                            MessageBoxDefaultButton.Button2);

                    // The prompt defaults to No; only Yes turns the flag on, and a caller reads it
                    // back through RFEnable even if the save is later cancelled.
                    if (oResult == DialogResult.Yes)
                        bRFEnable = true;                
                }

                if (bRFEnable == true && bHideWarnings == false)
                {
                    using (SocketCommunication oSocketCommunication = new SocketCommunication())
                    {
                        // The && short-circuits, so the second ping is sent only when the first
                        // gets no reply, and the host counts as missing only when both fail.
                        if ((oSocketCommunication.PingAddress(sIPAddress) == 0) &&
                            (oSocketCommunication.PingAddress(sIPAddress) == 0))
                        {
                            DialogResult oResult = MessageBox.Show("Host Not Found, Save Anyway?", "RFSettings",
                                                                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation,
                                                                    MessageBoxDefaultButton.Button2);

                            // Declining marks the dialog cancelled and keeps the previous address
                            // and port.
                            if (oResult == DialogResult.No)
                            {
                                DialogResult = DialogResult.Cancel;
                                bAccept = false;
                            }
                        }
                    }
                }

                if (bAccept)
                {
                    this.hostAddress = sIPAddress;
                    // The four-digit check above guarantees this conversion succeeds.
                    this.iqImagePort = Convert.ToInt32(this.txtTCPImagePort.Text);

                    DialogResult = DialogResult.OK;
                }
            }

            // Every path that did not return on a validation error closes the form here.
            Close();
        }

        private void menuItemEsc_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void RFSetup_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Wired to the form and to both text boxes, so Escape cancels from either field.
            if (e.KeyCode == Keys.Escape)
                menuItemEsc_Click(sender, new EventArgs());
        }
        #endregion
    }
}
