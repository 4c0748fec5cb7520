/*
 * Edits one wireless network profile in a dialog and writes it out as a series of text commands
 * through main.comm. The constructor fills the controls from a NetworkProfile. Choosing an
 * authentication type and an EAP method then shows or hides the panels that apply, and which
 * panels are visible later decides both what validate checks and what saveProfile sends. Saving
 * runs from the Closing handler: the OK paths validate, set DialogResult.OK and close, and Closing
 * validates again and calls saveProfile once, guarded by the processed flag. Secrets loaded for an
 * existing profile are masked, and a secret field left as only '*' characters is treated as
 * unchanged and not sent.
 */
namespace PELLELIX
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using Microsoft.WindowsCE.Forms;

    /// <summary>
    /// The dialog keeps its state in the controls themselves. The few fields below record which
    /// auth type and EAP method the masked secrets belong to, and whether the profile has already
    /// been written.
    /// </summary>
    public class NetworkForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private Label label1;
        private TextBox ssidTextBox;
        private Label label2;
        private Label label3;
        private Label label4;
        /// <summary>
        /// Owner form. Its multiNetworkListBox supplies the selected row and the names for the
        /// duplicate check, and its comm object carries every command that saveProfile sends.
        /// </summary>
        public MainForm main;
        private TextBox pskTextBox;
        private ComboBox authenticationComboBox;
        private ComboBox encryptionComboBox;
        private Panel ssidPanel;
        private Panel encryptionPanel;
        private Panel pskPanel;
        private Panel eapMethodPanel;
        private Label label13;
        private ComboBox eapMethodComboBox;
        private Panel identityPanel;
        private TextBox identityTextBox;
        private Label label5;
        private Panel passwordPanel;
        private TextBox passwordTextBox;
        private Label label14;
        private Panel caCertPanel;
        private Button cacertBrowseButton;
        private TextBox caCertTextBox;
        private Label label15;
        private Panel clientCertPanel;
        private Button clicertBrowseButton;
        private TextBox clientCertTextBox;
        private Label label16;
        private Panel privateKeyPanel;
        private Button privKeyBrowseButton;
        private TextBox privateKeyTextBox;
        private Label label17;
        private Panel privKeyPswdPanel;
        private TextBox privKeyPswdTextBox;
        private Label label6;
        private Panel wepPanel;
        private TextBox wepKey1TextBox;
        private TextBox wepKey4TextBox;
        private TextBox wepKey3TextBox;
        private TextBox wepKey2TextBox;
        private OpenFileDialog openFileDialog1;

        /// <summary>
        /// Placeholder character. A secret field whose text is only this character, or is empty,
        /// counts as unchanged and is skipped when saving. On first focus such a field is cleared
        /// so a new value can be typed.
        /// </summary>
        private const char HIDDEN_KEY = '*';
        private Panel buttonPanel;
        private Button cancelButton;
        private Button okButton;
        private Label label11;
        private Label label12;
        private RadioButton keyHexRadioButton;
        private RadioButton keyAsciiRadioButton;
        private RadioButton key128RadioButton;
        private RadioButton key64RadioButton;
        private Panel panel2;
        private Panel panel1;
        private MainMenu mainMenu1;
        private Panel fastPanel;
        private Label label7;
        private ComboBox provisionComboBox;
        private Label label8;
        private TextBox tunnelPacTextBox;
        private Button tunnelPacBrowseButton;
        private Label label9;
        private TextBox machinePacTextBox;
        private Button machinePacBrowseButton;
        private Label label10;
        private TextBox anonyIdentityTextBox;
        private Panel anonyIdPanel;
        private CheckBox promptPasswd;
        private Label label18;
        private Label networkId;
        private Label label19;
        private RadioButton key4RadioButton;
        private RadioButton key3RadioButton;
        private RadioButton key2RadioButton;
        private RadioButton key1RadioButton;
        private TextBox nameTextBox;
        private Label label21;
        private InputPanel inputPanel1;
        private Panel NetworkProfilePanel;
        /// <summary>
        /// The index in this list is cast straight to AuthType and back when loading and saving, so
        /// the order of the entries must match AuthType.
        /// </summary>
        private String[] authString = { "none", 
                                        "WEP", 
                                        "IEEE 802.1X (WEP)",
                                        "WPA-Personal (PSK)",
                                        "WPA-Enterprise (EAP)",
                                        "WPA2-Personal (PSK)",
                                        "WPA2-Enterprise (EAP)",
                                        "Ad-Hoc",
                                        "Ad-Hoc (WEP)",
                                        "CCKM" };

        /// <summary>
        /// saveProfile casts the selected index to EncrType and maps it to a pairwise cipher, so
        /// this order must line up with ENCR_TKIP, ENCR_CCMP and ENCR_TKIP_CCMP.
        /// </summary>
        private String[] encrStringWPA = { "TKIP", "AES-CCMP", "TKIP + CCMP" };
        /// <summary>
        /// The selected index in this list also goes through the EncrType cast. saveProfile picks
        /// auth_alg OPEN when the cast equals ENCR_OPEN and SHARED otherwise.
        /// </summary>
        private String[] encrStringWEP = { "OPEN", "SHARED" };
        /// <summary>
        /// The order must match EapType. The LEAP and TLS entries are sent verbatim as the eap
        /// value.
        /// </summary>
        private String[] eapString = { 
                 "FAST-MSCHAPV2", "FAST-GTC", "FAST-TLS",
                 "LEAP",
                 "PEAPv0-MSCHAPV2", "PEAPv1-MSCHAPV2", "PEAPv1-GTC", "PEAPv1-TLS", 
                 "TLS",
                 "TTLS-MD5", "TTLS-MSCHAPV2", "TTLS-GTC"
        };
        /// <summary>
        /// Profile being edited. Its values seed the controls. Its networkid (negative for a new
        /// entry) and its original auth and eap decide between ADD_NETWORK, RESET_NETWORK and a
        /// plain update.
        /// </summary>
        private NetworkProfile prof;

        /// <summary>
        /// Authentication type the masked secrets were loaded under. authenticationChanged compares
        /// each new selection with it and clears placeholder-only fields when they differ.
        /// </summary>
        private AuthType currentAuth;
        /// <summary>
        /// EAP method the password field belongs to. When eapMethodChanged sees a different method,
        /// it records that method and empties the password.
        /// </summary>
        private EapType currentEap;
        private Label label20;
        private Panel panelCertLoc;
        private RadioButton radioBtnStore1;
        private RadioButton radioBtnStore2;
        private ComboBox cmbBand;
        /// <summary>
        /// Set once saveProfile has run. saveProfile closes the form itself, and the second Closing
        /// event that follows must not validate and save again.
        /// </summary>
        private bool processed;
        private MenuItem mnuOk;
        private MenuItem mnuCancel;
        private Label label22;
        private CheckBox chkOKC;
        /// <summary>
        /// True when the row being edited ends in '*'. saveProfile then sends DISCONNECT before
        /// rewriting the profile.
        /// </summary>
        private bool g_bModifyActiveProf = false;

        /// <summary>
        /// The order of steps matters here. currentAuth and currentEap are set before the combo
        /// boxes get their indices, so the change handlers fired during loading see no change and
        /// keep the masked secrets. prof.encr is applied after the auth index because the auth
        /// handler rebuilds the encryption list.
        /// </summary>
        public NetworkForm(MainForm mf, NetworkProfile pf, bool modify)
        {
            InitializeComponent();

            // Band starts at Auto and stays disabled unless the registry checks below enable it.
            cmbBand.SelectedIndex = 0;
            cmbBand.Enabled = false;

            string gspi8688;
            // Registry.GetValue returns null when the key itself is missing, and the given default
            // when only the value is missing. So gspi8688 is non-null exactly when this key
            // exists.
            gspi8688 = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\Comm\\GSPI8688", "ImagePath", "");

            string TIWLAN_WLAN;
            TIWLAN_WLAN = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\Comm\\TIWLNAPI", "ImagePath", "");
            string TIWLAN_WLAN_ExtParm = null;
            // The TIWLNAPI key must exist before its Parms setting is read. With the key present,
            // the band combo is enabled only when Single_Dual_Band_Solution reads "1"; a missing
            // value falls back to "0".
            if (TIWLAN_WLAN != null)
            {
                 TIWLAN_WLAN_ExtParm = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\Comm\\TIWLNAPI1\\Parms", "Single_Dual_Band_Solution", "0");
            }
            cmbBand.Enabled = ((gspi8688 != null) || (TIWLAN_WLAN_ExtParm == "1"));
            
            OperatingSystem osVersion = System.Environment.OSVersion;
            // On OS version 5.0 the form runs maximised with the on-form OK and Cancel buttons,
            // and the menu is discarded. On other versions those buttons are hidden and mnuOk and
            // mnuCancel do the same job.
            if (osVersion.Version.Major == 5 && osVersion.Version.Minor == 0)
            {
                 WindowState = FormWindowState.Maximized;
                 FormBorderStyle = FormBorderStyle.FixedSingle;
                 mainMenu1.Dispose();  
            }  
            else
            {
                WindowState = FormWindowState.Normal;
                buttonPanel.Hide();
                // The menu takes its height from the client area here, so the panel fills what is left.
                NetworkProfilePanel.Dock = DockStyle.Fill;
            }  
            
            if (modify == true)
            {
                // Modify mode needs a selected row in the owner's list; a trailing '*' on its text
                // marks the active profile.
                string strEntry = mf.multiNetworkListBox.Items[mf.multiNetworkListBox.SelectedIndices[0]].Text;

                if (strEntry.EndsWith("*"))
                {
                    g_bModifyActiveProf = true;
                }

                // Existing secrets are shown masked. The matching GotFocus handlers drop the mask
                // and empty the box when the user enters it.
                pskTextBox.PasswordChar = HIDDEN_KEY;
                passwordTextBox.PasswordChar = HIDDEN_KEY;
                privKeyPswdTextBox.PasswordChar = HIDDEN_KEY;
                wepKey1TextBox.PasswordChar = HIDDEN_KEY;
                wepKey2TextBox.PasswordChar = HIDDEN_KEY;
                wepKey3TextBox.PasswordChar = HIDDEN_KEY;
                wepKey4TextBox.PasswordChar = HIDDEN_KEY;
            }

            this.main = mf;
            this.prof = pf;
            this.currentAuth = pf.auth;
            this.currentEap = pf.eap;

            // Items are added before any index is set, so the SelectedIndex assignments below fire
            // the change handlers that lay out the panels.
            foreach (String itemName in authString)
                authenticationComboBox.Items.Add(itemName);

            foreach (String itemName in eapString)
                eapMethodComboBox.Items.Add(itemName);

            // Fills the encryption list for the stored auth type. The auth index assignment just
            // below may rebuild the list again, and prof.encr is applied after that.
            showEncryptionPanel(prof.auth);
            ssidTextBox.Text = prof.ssid;
            nameTextBox.Text = prof.name;
            // A stored band index is used only when the band combo is enabled; otherwise the combo
            // shows Auto at index 0.
            cmbBand.SelectedIndex = cmbBand.Enabled ? prof.band : 0;
            authenticationComboBox.SelectedIndex = (int)prof.auth;
            // A networkid of -1 marks a profile not yet added, and it is shown as an empty label.
            networkId.Text = (prof.networkid == -1) ? "" : prof.networkid.ToString();
            encryptionComboBox.SelectedIndex = (int)prof.encr;
            eapMethodComboBox.SelectedIndex = (int)prof.eap;
            pskTextBox.Text = prof.psk;
            chkOKC.Checked = Convert.ToBoolean(prof.proactive_key_caching);
            // Setting this checkbox fires promptPasswd_CheckStateChanged, which disables the
            // identity and password boxes while prompting is on. In that case their stored values
            // are not loaded either.
            promptPasswd.Checked = Convert.ToBoolean(prof.prompt_passwd);
            if (promptPasswd.Checked == false)
            {
                identityTextBox.Text = prof.identity;
                passwordTextBox.Text = prof.password;
            }

            anonyIdentityTextBox.Text = prof.anonyid;
            // With the cert-location panel enabled, the browse buttons follow the File Store /
            // Cert Store choice.
            panelCertLoc.Enabled = true;
            caCertTextBox.Text = prof.ca_cert;
            clientCertTextBox.Text = prof.client_cert;
            privateKeyTextBox.Text = prof.private_key;
            privKeyPswdTextBox.Text = prof.private_key_passwd;

            // Only HEX is set here. ASCII starts checked from the designer, and the two share a
            // panel, so checking one unchecks the other.
            keyHexRadioButton.Checked = prof.wep_key_hex;

            tunnelPacTextBox.Text = prof.pac_file;
            machinePacTextBox.Text = prof.pac_file_machine;
            provisionComboBox.SelectedIndex = prof.fast_provisioning;

            // The key-size button follows each non-empty stored key in turn, so the last non-empty
            // key decides. A hex key longer than 10 digits, or an ASCII key longer than 5
            // characters, selects 128 bits; for example, a 26-digit hex key does.
            for (int i = 0; i < 4; i++)
            {
                if (prof.wep_key[i] == null ||(prof.wep_key[i] != null && prof.wep_key[i].Length == 0))
                {
                    continue;
                }

                if (prof.wep_key_hex == true)
                {
                    key128RadioButton.Checked = (prof.wep_key[i].Length > 10) ? true : false;
                }
                else
                {
                    key128RadioButton.Checked = (prof.wep_key[i].Length > 5) ? true : false;
                }
            }

            wepKey1TextBox.Text = prof.wep_key[0];
            wepKey2TextBox.Text = prof.wep_key[1];
            wepKey3TextBox.Text = prof.wep_key[2];
            wepKey4TextBox.Text = prof.wep_key[3];

            // A stored index outside 0 to 3 leaves the designer default, Key 1, checked.
            switch (prof.wep_tx_keyidx)
            {
                case 0:
                    key1RadioButton.Checked = true;
                    break;
                case 1:
                    key2RadioButton.Checked = true;
                    break;
                case 2:
                    key3RadioButton.Checked = true;
                    break;
                case 3:
                    key4RadioButton.Checked = true;
                    break;
            }
           
            // Applies the maximum key length for the size and format just loaded; the
            // CheckedChanged handlers fired above also call it.
            setWepKeyLength();
            ActiveControl = ssidTextBox;
            // When this changes the state, EnabledChanged runs AdjustWindowHeight to fit the
            // scrolling panel.
            inputPanel1.Enabled = true;
        }

        /// <summary>
        /// Sizes the scrolling panel to the top of the soft input panel when it is up, or to the
        /// form height otherwise, then subtracts a taskbar height. That height is screen bounds
        /// minus working area; for example, a 320-pixel screen with a 294-pixel working area gives
        /// 26. On 5.0, when that difference is zero, twice the gap between screen and form height
        /// is subtracted instead.
        /// </summary>
        private void AdjustWindowHeight()
        {           
            Int32  iTaskBarSizeYLowRes,iTaskBarSizeYHighRes;
            OperatingSystem osVersion = System.Environment.OSVersion;
            iTaskBarSizeYHighRes = Screen.PrimaryScreen.Bounds.Height - Screen.PrimaryScreen.WorkingArea.Height;
            iTaskBarSizeYLowRes = Screen.PrimaryScreen.Bounds.Height - this.Bounds.Height;

            NetworkProfilePanel.Height = inputPanel1.Enabled ? inputPanel1.Bounds.Top : this.Bounds.Height;      
            
            if (osVersion.Version.Major == 5 && osVersion.Version.Minor == 0)
            {
                if (iTaskBarSizeYHighRes != 0)
                {
                    NetworkProfilePanel.Height -= iTaskBarSizeYHighRes ;
                }
                else
                {
                    NetworkProfilePanel.Height -= iTaskBarSizeYLowRes * 2;
                }
            }
            else
            {
                if (inputPanel1.Enabled)
                    NetworkProfilePanel.Height -= iTaskBarSizeYHighRes ;
            }
        }

        private void authenticationChanged()
        {
            // The combo index is cast directly to AuthType, which relies on the order of
            // authString.
            AuthType current = (AuthType)authenticationComboBox.SelectedIndex;

            // On a switch to another authentication type, every secret still holding only the
            // placeholder is cleared, so a masked value from the old type is never saved under the
            // new one. Values the user typed stay.
            if (current != currentAuth)
            {
                currentAuth = current;

                if (isHiddenKey(passwordTextBox.Text))
                {
                    passwordTextBox.Text = "";
                }
                if (isHiddenKey(pskTextBox.Text))
                {
                    pskTextBox.Text = "";
                }
                if (isHiddenKey(privKeyPswdTextBox.Text))
                {
                    privKeyPswdTextBox.Text = "";
                }
                if (isHiddenKey(wepKey1TextBox.Text))
                {
                    wepKey1TextBox.Text = "";
                }
                if (isHiddenKey(wepKey2TextBox.Text))
                {
                    wepKey2TextBox.Text = "";
                }
                if (isHiddenKey(wepKey3TextBox.Text))
                {
                    wepKey3TextBox.Text = "";
                }
                if (isHiddenKey(wepKey4TextBox.Text))
                {
                    wepKey4TextBox.Text = "";
                }
            }
            
            // Open and plain ad-hoc networks need no key fields, so every optional panel is
            // hidden.
            if (current == AuthType.AUTH_NONE || current == AuthType.AUTH_IBSS)
            {
                encryptionPanel.Hide();
                eapMethodPanel.Hide();
                pskPanel.Hide();
                identityPanel.Hide();
                passwordPanel.Hide();
                panelCertLoc.Hide();
                caCertPanel.Hide();
                clientCertPanel.Hide();
                privateKeyPanel.Hide();
                privKeyPswdPanel.Hide();
                wepPanel.Hide();
                fastPanel.Hide();
                anonyIdPanel.Hide();
            }
            else if (current == AuthType.AUTH_WEP || current == AuthType.AUTH_IBSS_WEP)
            {
                // WEP and ad-hoc WEP show only the OPEN/SHARED choice and the four-key panel.
                showEncryptionPanel(current);
                eapMethodPanel.Hide();
                pskPanel.Hide();
                identityPanel.Hide();
                passwordPanel.Hide();
                panelCertLoc.Hide();
                caCertPanel.Hide();
                clientCertPanel.Hide();
                privateKeyPanel.Hide();
                privKeyPswdPanel.Hide();
                wepPanel.Show();
                fastPanel.Hide();
                anonyIdPanel.Hide();
                wepKey1TextBox.Focus();
            }
            else if (current == AuthType.AUTH_IEEE8021X)
            {
                // 802.1X hides the cipher list. Once an EAP method is selected, eapMethodChanged
                // shows the WEP key panel and the fields that method needs.
                encryptionPanel.Hide();
                eapMethodPanel.Show();
                pskPanel.Hide();
                identityPanel.Show();
                passwordPanel.Show();
                panelCertLoc.Hide();
                caCertPanel.Show();
                clientCertPanel.Show();
                privateKeyPanel.Show();
                privKeyPswdPanel.Show();
                eapMethodChanged();
                eapMethodComboBox.Focus();
            }
            else if (current == AuthType.AUTH_WPA_PSK || current == AuthType.AUTH_WPA2_PSK)
            {
                // PSK types show the cipher list and the passphrase field only.
                showEncryptionPanel(current);
                eapMethodPanel.Hide();
                pskPanel.Show();
                identityPanel.Hide();
                passwordPanel.Hide();
                panelCertLoc.Hide();
                caCertPanel.Hide();
                clientCertPanel.Hide();
                privateKeyPanel.Hide();
                privKeyPswdPanel.Hide();
                wepPanel.Hide();
                fastPanel.Hide();
                anonyIdPanel.Hide();
                pskTextBox.Focus();
            }
            else if (current == AuthType.AUTH_WPA_EAP || current == AuthType.AUTH_WPA2_EAP || current == AuthType.AUTH_CCKM)
            {
                // EAP types first show every credential panel, then eapMethodChanged narrows them
                // to the selected method. CCKM puts focus on the cipher list instead of the method
                // list.
                showEncryptionPanel(current);
                eapMethodPanel.Show();
                pskPanel.Hide();
                identityPanel.Show();
                passwordPanel.Show();
                panelCertLoc.Show();
                caCertPanel.Show();
                clientCertPanel.Show();
                privateKeyPanel.Show();
                privKeyPswdPanel.Show();
                wepPanel.Hide();

                eapMethodChanged();
                if (current == AuthType.AUTH_CCKM)
                {
                    encryptionComboBox.Focus();
                }
                else
                {
                    eapMethodComboBox.Focus();
                }
            }
            // Key caching can be ticked only for WPA2-Enterprise, and saveProfile sends
            // proactive_key_caching only while the box is enabled.
            chkOKC.Enabled =  (current == AuthType.AUTH_WPA2_EAP) ? true : false;
        }

        private void authenticationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            authenticationChanged();
            // Mono sizes the scrolling area before it places the panels just shown, so it lays out again.
            NetworkProfilePanel.PerformLayout();
        }

        /// <summary>
        /// Rebuilds the cipher list for an auth type and picks a default. WEP-family types get
        /// OPEN/SHARED at index 0. WPA types are fixed to the first entry with the list disabled,
        /// and WPA2 types default to index 1. CCKM, like any other type, keeps index 0 with the
        /// list still editable.
        /// </summary>
        private void showEncryptionPanel(AuthType auth)
        {
            encryptionPanel.Show();
            encryptionComboBox.Enabled = true;
            encryptionComboBox.Items.Clear();

            if (auth == AuthType.AUTH_WEP || auth == AuthType.AUTH_IBSS_WEP || auth == AuthType.AUTH_IEEE8021X)
            {
                foreach (String itemName in encrStringWEP)
                    encryptionComboBox.Items.Add(itemName);
                encryptionComboBox.SelectedIndex = 0;
            }
            else
            {
                foreach (String itemName in encrStringWPA)
                    encryptionComboBox.Items.Add(itemName);
                encryptionComboBox.SelectedIndex = 0;

                if (auth == AuthType.AUTH_WPA_PSK || auth == AuthType.AUTH_WPA_EAP)
                {
                    encryptionComboBox.Enabled = false;
                }
                else if (auth == AuthType.AUTH_WPA2_PSK || auth == AuthType.AUTH_WPA2_EAP)
                {
                    encryptionComboBox.SelectedIndex = 1;
                }
            }
        }

        /// <summary>
        /// Does nothing for non-EAP auth types; otherwise it shows the panels the chosen method
        /// needs. TLS-based methods use client cert, private key and key password instead of a
        /// password. LEAP drops the CA, anonymous identity and PAC fields, and only the FAST
        /// variants show the PAC panel.
        /// </summary>
        private void eapMethodChanged()
        {
            AuthType cur_auth_type  = (AuthType)authenticationComboBox.SelectedIndex;
               
            if (cur_auth_type != AuthType.AUTH_WPA_EAP && cur_auth_type != AuthType.AUTH_WPA2_EAP &&
                cur_auth_type != AuthType.AUTH_IEEE8021X && cur_auth_type != AuthType.AUTH_CCKM)
                return;

            int current = eapMethodComboBox.SelectedIndex;
            // This runs from authenticationChanged before the constructor has set an EAP index, so
            // -1 is an expected case; it just hides the credential panels.
            if (current < 0)    //eap_method index must not allow <0
            {
                identityPanel.Hide();
                passwordPanel.Hide();
                panelCertLoc.Hide();
                caCertPanel.Hide();
                clientCertPanel.Hide();
                privateKeyPanel.Hide();
                privKeyPswdPanel.Hide();
                fastPanel.Hide();
                anonyIdPanel.Hide();
                return;
            }
            else
            {
                 // Under 802.1X the static WEP keys stay editable alongside the EAP fields.
                 if (cur_auth_type  == AuthType.AUTH_IEEE8021X)
                      wepPanel.Show();        

                identityPanel.Show();
               
                if (current == (int)EapType.EAP_FAST_TLS || current == (int)EapType.EAP_PEAPV1_TLS ||
                        current == (int)EapType.EAP_TLS)
                {
                    passwordPanel.Hide();
                    panelCertLoc.Show();
                    clientCertPanel.Show();
                    privateKeyPanel.Show();
                    privKeyPswdPanel.Show();
                }
                else
                {
                    passwordPanel.Show();
                    clientCertPanel.Hide();
                    privateKeyPanel.Hide();
                    privKeyPswdPanel.Hide();
                }

                if (current == (int)EapType.EAP_LEAP)
                {
                    panelCertLoc.Hide();
                    caCertPanel.Hide();
                    fastPanel.Hide();
                    anonyIdPanel.Hide();
                }
                else
                {
                    anonyIdPanel.Show();
                    panelCertLoc.Show();
                    caCertPanel.Show();
                   
                    if (current == (int)EapType.EAP_FAST_MSCHAPV2 || current == (int)EapType.EAP_FAST_GTC ||
                        current == (int)EapType.EAP_FAST_TLS)
                    {
                        fastPanel.Show();
                    }
                    else
                    {
                        fastPanel.Hide();
                    }
                }

                // A different method makes the stored password irrelevant, so the field is
                // emptied. currentEap is preset in the constructor, so loading does not trigger
                // this.
                if (current != (int)currentEap)
                {
                    currentEap = (EapType)current;
                    passwordTextBox.Text = "";
                }
            }

            identityTextBox.Focus();
        }

        private void eapMethodComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            eapMethodChanged();
            // Mono sizes the scrolling area before it places the panels just shown, so it lays out again.
            NetworkProfilePanel.PerformLayout();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Abort rather than Cancel, so NetworkForm_Closing skips both validation and saving.
            this.DialogResult = DialogResult.Abort;
            this.Close();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Validating here keeps the form open with the error shown; the Closing handler
            // validates again before saving.
            if (validate() == false)
                return;

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void NetworkForm_Closing(object sender, CancelEventArgs e)
        {
            // Only OK and Cancel results lead to a save; an Abort from the cancel paths closes
            // without writing anything.
            if (DialogResult == DialogResult.OK ||
                DialogResult == DialogResult.Cancel)
            {
                // saveProfile ends with Close, which raises Closing again; processed makes that
                // second pass do nothing.
                if (processed == false)
                {
                    if (validate() == false)
                    {
                        // Cancelling the close keeps the dialog open after a failed check.
                        e.Cancel = true;
                        return;
                    }

                    processed = true;
                    saveProfile();
                }
            }
        }

        /// <summary>
        /// Checks only the fields on visible panels. It shows a message box for the first problem
        /// found and returns false, and returns true when everything passes.
        /// </summary>
        private bool validate()
        {
            char[] invalidChars = {' '};
            // The profile name falls back to the SSID when it is blank after trimming, and this
            // name is what must be unique.
            string name = nameTextBox.Text.Trim().Equals("") ? ssidTextBox.Text : nameTextBox.Text.Trim();

            if (!isAscii(nameTextBox.Text))
            {
                MessageBox.Show("Invalid Profile Name");
                return false;
            }
             
            // Each owner row holds the network id, with '*' on the active one, and the profile
            // name. A matching name on any other id is a duplicate. For example, editing id 3
            // skips the row "3*", while a new profile has id -1 and clashes with any existing
            // name.
            for (UInt16 i = 0; i < main.multiNetworkListBox.Items.Count; i++)
            {
                String strEntry = main.multiNetworkListBox.Items[i].SubItems[0].Text;
                String profName = main.multiNetworkListBox.Items[i].SubItems[1].Text;
                if (strEntry.EndsWith("*"))
                {
                    strEntry = strEntry.Remove(strEntry.IndexOf('*'), 1);
                }
               
                if (strEntry != prof.networkid.ToString() && name.Equals(profName))
                {
                    MessageBox.Show("Duplicate profile name or SSID");
                    return false;
                }		
            }
            // An empty SSID is rejected; the upper bound comes from MaxLength 32 on the box.
            if (ssidTextBox.Text.Length <= 0 || !isAscii(ssidTextBox.Text))
            {
                MessageBox.Show("Invalid SSID");
                return false;
            }
            AuthType auth = (AuthType)authenticationComboBox.SelectedIndex;

            // WEP
            if (wepPanel.Visible == true)
            {
                // Required key length in characters: hex 64-bit 10, hex 128-bit 26, ASCII 64-bit
                // 5, ASCII 128-bit 13.
                bool hex = keyHexRadioButton.Checked;
                bool bit64 = key64RadioButton.Checked;
                int key_len = hex ? (bit64 ? 10 : 26) : (bit64 ? 5 : 13);

                if ((wepKey1TextBox.Text.Length == 0) &&
                    (wepKey2TextBox.Text.Length == 0) &&
                    (wepKey3TextBox.Text.Length == 0) &&
                    (wepKey4TextBox.Text.Length == 0))
                {
                    // All four keys may be empty under 802.1X, but not for WEP or ad-hoc WEP.
                    if (auth == AuthType.AUTH_WEP ||
                        auth == AuthType.AUTH_IBSS_WEP)
                    {
                        MessageBox.Show("Invalid WEP key");
                        return false;
                    }
                }
                else
                {
                    // In hex mode each key must be all placeholder or all hex digits, and any
                    // non-empty key must be exactly key_len long. An empty key passes both tests.
                    // With hex 64-bit, "12345ABCDE" passes and "12345" fails on length.
                    if ((hex && (isHiddenKey(wepKey1TextBox.Text) ||
                             isHexAscii(wepKey1TextBox.Text)) == false) ||
                        (wepKey1TextBox.Text.Length > 0 &&
                         wepKey1TextBox.Text.Length != key_len))
                    {
                        MessageBox.Show("Invalid WEP key1");
                        return false;
                    }

                    if ((hex && (isHiddenKey(wepKey2TextBox.Text)||
                             isHexAscii(wepKey2TextBox.Text)) == false) ||
                        (wepKey2TextBox.Text.Length > 0 &&
                         wepKey2TextBox.Text.Length != key_len))
                    {
                        MessageBox.Show("Invalid WEP key2");
                        return false;
                    }

                    if ((hex && (isHiddenKey(wepKey3TextBox.Text)||
                             isHexAscii(wepKey3TextBox.Text)) == false) ||
                        (wepKey3TextBox.Text.Length > 0 &&
                         wepKey3TextBox.Text.Length != key_len))
                    {
                        MessageBox.Show("Invalid WEP key3");
                        return false;
                    }

                    if ((hex && (isHiddenKey(wepKey4TextBox.Text)||
                             isHexAscii(wepKey4TextBox.Text)) == false) ||
                        (wepKey4TextBox.Text.Length > 0 &&
                         wepKey4TextBox.Text.Length != key_len))
                    {
                        MessageBox.Show("Invalid WEP key4");
                        return false;
                    }
                }
            }
            // WPA-PERSONAL
            if (auth == AuthType.AUTH_WPA_PSK || auth == AuthType.AUTH_WPA2_PSK)
            {
                // A 64-character PSK is taken as raw hex and must be all hex digits unless it is
                // the placeholder. Any value under 8 characters is rejected, and the box's
                // MaxLength of 64 caps the upper end.
                if (isHiddenKey(pskTextBox.Text) == false &&
                    pskTextBox.Text.Length == 64 && isHexAscii(pskTextBox.Text) == false)
                {
                    MessageBox.Show("Hex PSK key must contain only valid hex digits");
                    return false;
                }
                else if (pskTextBox.Text.Length < 8)
                {
                    MessageBox.Show("PSK key must be at least 8 characters long");
                    return false;
                }
            }
            // WPA-EAP
            if (auth == AuthType.AUTH_WPA_EAP || auth == AuthType.AUTH_WPA2_EAP ||
                auth == AuthType.AUTH_IEEE8021X || auth == AuthType.AUTH_CCKM)
            {
                // When prompting at connect time is ticked, identity and password are not required
                // here.
                bool userPrompt = (passwordPanel.Visible == true) && (promptPasswd.Checked == true);

                if ((identityPanel.Visible == true) && (userPrompt == false))
                {
                    // The identity must be non-empty ASCII with no spaces; the password below
                    // follows the same rule.
                    if (identityTextBox.Text.Length <= 0 || (identityTextBox.Text.IndexOfAny(invalidChars) >= 0) || !isAscii(identityTextBox.Text))
                    {
                        MessageBox.Show("Invalid identity");
                        return false;
                    }
                }

                if ((passwordPanel.Visible == true) && (userPrompt == false))
                {
                    if (passwordTextBox.Text.Length <= 0 || (passwordTextBox.Text.IndexOfAny(invalidChars) >= 0) || !isAscii(passwordTextBox.Text))
                    {
                        MessageBox.Show("Invalid password");
                        return false;
                    }
                }

                if ((privateKeyPanel.Visible == true) && privateKeyTextBox.Text.Length <= 0)
                {
                    MessageBox.Show("Invalid private key");
                    return false;
                }

                if ((privKeyPswdPanel.Visible == true) && (!privateKeyTextBox.Text.StartsWith("cert:")))
                {
                    if (privKeyPswdTextBox.Text.Length <= 0 || (privKeyPswdTextBox.Text.IndexOfAny(invalidChars) >= 0) || !isAscii(privKeyPswdTextBox.Text))
                    {
                        MessageBox.Show("Invalid private key password");
                        return false;
                    }
                }

                if (anonyIdPanel.Visible == true)
                {
                    if (anonyIdentityTextBox.Text.Length > 0 && (anonyIdentityTextBox.Text.IndexOfAny(invalidChars) >= 0) || !isAscii(anonyIdentityTextBox.Text))
                    {
                        MessageBox.Show("Invalid anonymous identity");
                        return false;
                    }
                }

                // PAC paths may be empty but must be ASCII.
                if (fastPanel.Visible == true)
                {
                    if (!isAscii(tunnelPacTextBox.Text))
                    {
                        MessageBox.Show("Invalid tunnel PAC");
                        return false;
                    }
                    if (!isAscii(machinePacTextBox.Text))
                    {
                        MessageBox.Show("Invalid machine PAC");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Rejects any character above 127; an empty string passes.
        /// </summary>
        private bool isAscii(String s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                if ((s[i] < 0) || (s[i] > 127))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts only 0-9, a-f and A-F, and an empty string passes; for example, "0aF9" gives
        /// true and "0g" gives false.
        /// </summary>
        private bool isHexAscii(String s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                if ((s[i] < '0' || s[i] > '9') &&
                    (s[i] < 'a' || s[i] > 'f') &&
                    (s[i] < 'A' || s[i] > 'F'))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// True when every character is the placeholder, so an empty string counts too: "***" and
        /// "" give true, "a*" gives false. Callers rely on this to skip empty secrets as well as
        /// masked ones.
        /// </summary>
        private bool isHiddenKey(String str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] != HIDDEN_KEY)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the profile field by field, then SAVE_CONFIG. First comes DISCONNECT when editing
        /// the active profile, then RESET_NETWORK when an existing entry changes auth or EAP type,
        /// or ADD_NETWORK for a new one. After that a SET_NETWORK goes out for each field that
        /// applies to the visible panels. The replies to the individual SET_NETWORK calls are not
        /// checked.
        /// </summary>
        private bool saveProfile()
        {
            string id = "";
            string resultstr = "";
            string key_mgmt = "";
            string proto = "";
            string pairwise = "";

            if (g_bModifyActiveProf == true)
            {
               main.comm.request("DISCONNECT", ref resultstr);
            }

            AuthType auth = (AuthType)authenticationComboBox.SelectedIndex;
            EncrType encr = (EncrType)encryptionComboBox.SelectedIndex;
            EapType eap = (EapType)eapMethodComboBox.SelectedIndex;

            // An existing entry whose auth or EAP type changed is reset before the new fields are
            // written.
            if (prof.networkid >= 0)
            {
                if (auth != prof.auth || eap != prof.eap)
                {
                    main.comm.request("RESET_NETWORK " + prof.networkid.ToString(), ref resultstr);
                }
            }

            if (prof.networkid < 0)
            {
                // A new entry takes its id from the ADD_NETWORK reply. On failure the message is
                // shown and nothing else is sent.
                if (main.comm.request("ADD_NETWORK", ref resultstr) == false)
                {
                    Console.WriteLine("ADD_NETWORK Failure");
                    MessageBox.Show("ADD_NETWORK Failure");
                    return true;
                }

                id = resultstr;
            }
            else
            {
                id = prof.networkid.ToString();
            }

            // SSID and name are sent as quoted strings; the keyword and numeric fields below go
            // unquoted.
            setNetworkParam(id, "ssid", ssidTextBox.Text, true);
            setNetworkParam(id, "name", nameTextBox.Text.Trim(), true);

            // Band is written only when the combo is enabled, that is, when the registry checks in
            // the constructor allowed it.
            if (cmbBand.Enabled)
            {
                setNetworkParam(id, "band", cmbBand.SelectedIndex.ToString(), false);
            }

            // mode 1 marks ad-hoc and 0 marks infrastructure.
            if (auth == AuthType.AUTH_IBSS || auth == AuthType.AUTH_IBSS_WEP)
            {
                setNetworkParam(id, "mode", "1", false);
            }
            else
            {
                setNetworkParam(id, "mode", "0", false);
            }

            if (auth == AuthType.AUTH_NONE || auth == AuthType.AUTH_WEP || auth == AuthType.AUTH_IBSS
                || auth == AuthType.AUTH_IBSS_WEP)
            {
                key_mgmt = "NONE";
            }

            // Open networks overwrite all four WEP key slots with empty strings.
            if (auth == AuthType.AUTH_NONE)
            {
                setNetworkParam(id, "wep_key0", "", true);
                setNetworkParam(id, "wep_key1", "", true);
                setNetworkParam(id, "wep_key2", "", true);
                setNetworkParam(id, "wep_key3", "", true);
            }

            if (auth == AuthType.AUTH_WEP || auth == AuthType.AUTH_IEEE8021X ||
                auth == AuthType.AUTH_IBSS_WEP)
            {
                if (auth == AuthType.AUTH_IEEE8021X)
                {
                    key_mgmt = "IEEE8021X";
                }

                // Transmit key index 0 to 3 follows the Key 1 to Key 4 button.
                if (key1RadioButton.Checked == true)
                {
                    setNetworkParam(id, "wep_tx_keyidx", "0", false);
                }
                else if (key2RadioButton.Checked == true)
                {
                    setNetworkParam(id, "wep_tx_keyidx", "1", false);
                }
                else if (key3RadioButton.Checked == true)
                {
                    setNetworkParam(id, "wep_tx_keyidx", "2", false);
                }
                else if (key4RadioButton.Checked == true)
                {
                    setNetworkParam(id, "wep_tx_keyidx", "3", false);
                }

                bool hex = keyHexRadioButton.Checked;

                // Hex keys go unquoted and ASCII keys quoted. A key box that is empty or still
                // masked is not sent.
                if ((isHiddenKey(wepKey1TextBox.Text) == false)) 
                {
                    setNetworkParam(id, "wep_key0", wepKey1TextBox.Text, !hex);
                }

                if ((isHiddenKey(wepKey2TextBox.Text) == false)) 
                {
                    setNetworkParam(id, "wep_key1", wepKey2TextBox.Text, !hex);
                }

                if ((isHiddenKey(wepKey3TextBox.Text) == false)) 
                {
                    setNetworkParam(id, "wep_key2", wepKey3TextBox.Text, !hex);
                }

                if ((isHiddenKey(wepKey4TextBox.Text) == false)) 
                {
                    setNetworkParam(id, "wep_key3", wepKey4TextBox.Text, !hex);
                }

                // 802.1X always uses OPEN; the WEP types use SHARED unless the OPEN entry is
                // chosen.
                if (auth == AuthType.AUTH_IEEE8021X || encr == EncrType.ENCR_OPEN)
                {
                    setNetworkParam(id, "auth_alg", "OPEN", false);
                }
                else
                {
                    setNetworkParam(id, "auth_alg", "SHARED", false);
                }
            }
            else if (auth == AuthType.AUTH_WPA_PSK)
            {
                key_mgmt = "WPA-PSK";
                proto = "WPA";
            }
            else if (auth == AuthType.AUTH_WPA_EAP)
            {
                key_mgmt = "WPA-EAP";
                proto = "WPA";
            }
            else if (auth == AuthType.AUTH_WPA2_PSK)
            {
                key_mgmt = "WPA-PSK";
                proto = "WPA2";
            }
            else if (auth == AuthType.AUTH_WPA2_EAP)
            {
                key_mgmt = "WPA-EAP";
                proto = "WPA2";
            }
            else if (auth == AuthType.AUTH_CCKM)
            {
                key_mgmt = "CCKM";
                // For CCKM the protocol follows the cipher choice: WPA for TKIP, otherwise
                // WPA2.
                proto = (encr == EncrType.ENCR_TKIP) ? "WPA" : "WPA2";
            }

            // The pairwise value comes from the cipher choice: TKIP, CCMP, or both as "TKIP CCMP".
            if (auth == AuthType.AUTH_WPA_PSK || auth == AuthType.AUTH_WPA_EAP ||
                auth == AuthType.AUTH_WPA2_PSK || auth == AuthType.AUTH_WPA2_EAP ||
                auth == AuthType.AUTH_CCKM)
            {
                switch (encr)
                {
                    case EncrType.ENCR_TKIP:
                        {
                            pairwise = "TKIP";
                            break;
                        }
                    case EncrType.ENCR_CCMP:
                        {
                            pairwise = "CCMP";
                            break;
                        }
                    case EncrType.ENCR_TKIP_CCMP:
                        {
                            pairwise = "TKIP CCMP";
                            break;
                        }
                }
            }

            if (auth == AuthType.AUTH_WEP || auth == AuthType.AUTH_IEEE8021X ||
                auth == AuthType.AUTH_IBSS_WEP)
            {
                if (encr == EncrType.ENCR_CCMP)
                {
                    pairwise = "WEP40 WEP104";
                }
            }

            if (proto.Length > 0)
            {
                setNetworkParam(id, "proto", proto, false);
            }

            if (key_mgmt.Length > 0)
            {
                setNetworkParam(id, "key_mgmt", key_mgmt, false);
            }

            // Whenever a pairwise list is written, group is set to the fixed list of four ciphers.
            if (pairwise.Length > 0)
            {
                setNetworkParam(id, "pairwise", pairwise, false);
                setNetworkParam(id, "group", "TKIP CCMP WEP104 WEP40", false);
            }

            if (pskPanel.Visible == true)
            {
                // A 64-character PSK goes unquoted as hex, and anything shorter goes quoted as a
                // passphrase; for example, password1 is sent as psk "password1". The placeholder
                // is not sent.
                if (isHiddenKey(pskTextBox.Text) == false)
                {
                    setNetworkParam(id, "psk", pskTextBox.Text,
                        pskTextBox.Text.Length == 64 ? false : true);
                }
            }

            if (eapMethodPanel.Visible == true)
            {
                setEapNetworkParams(id);
            }

            if (chkOKC.Enabled)
            {
                setNetworkParam(id, "proactive_key_caching", chkOKC.Checked ? "1":"0",false);
            }

            // With prompting on, only the flag is sent and identity and password are not written.
            // Otherwise the flag is cleared and non-empty values are written, skipping a masked
            // password.
            if (passwordPanel.Visible == true && promptPasswd.Checked == true)
            {
                setNetworkParam(id, "prompt_passwd", "1", false);
            }
            else
            {
                setNetworkParam(id, "prompt_passwd", "0", false);

                if (identityPanel.Visible == true && identityTextBox.Text.Length > 0)
                {
                    setNetworkParam(id, "identity", identityTextBox.Text, true);
                }

                if (passwordPanel.Visible == true &&
                    passwordTextBox.Text.Length > 0 &&
                    isHiddenKey(passwordTextBox.Text)==false)
                {
                    setNetworkParam(id, "password", passwordTextBox.Text, true);
                }
            }

            if (caCertPanel.Visible == true && caCertTextBox.Text.Length > 0)
            {
                setNetworkParam(id, "ca_cert", caCertTextBox.Text, true);
            }

            if (clientCertPanel.Visible == true && clientCertTextBox.Text.Length > 0)
            {
                setNetworkParam(id, "client_cert", clientCertTextBox.Text, true);
            }

            if (privateKeyPanel.Visible == true && privateKeyTextBox.Text.Length > 0)
            {
                setNetworkParam(id, "private_key", privateKeyTextBox.Text, true);
            }

            if (privKeyPswdPanel.Visible == true &&
                privKeyPswdTextBox.Text.Length > 0 && isHiddenKey(privKeyPswdTextBox.Text)==false)
            {
                setNetworkParam(id, "private_key_passwd", privKeyPswdTextBox.Text, true);
            }

            if (anonyIdPanel.Visible == true && anonyIdentityTextBox.Text.Length > 0)
            {
                setNetworkParam(id, "anonymous_identity", anonyIdentityTextBox.Text, true);
            }

            // PAC paths are written even when empty, as quoted strings.
            if (fastPanel.Visible == true)
            {
                setNetworkParam(id, "pac_file", tunnelPacTextBox.Text, true);
                setNetworkParam(id, "pac_file_machine", machinePacTextBox.Text, true);
            }

            main.comm.request("SAVE_CONFIG", ref resultstr);

            // This raises the Closing event again; the processed flag set by the caller stops it
            // from saving twice.
            this.Close();
            return true;
        }

        /// <summary>
        /// Builds one SET_NETWORK command and reports whether the reply begins with "OK". With
        /// quote set, the value is wrapped in double quotes: id "2", field "ssid", value "Lab"
        /// gives SET_NETWORK 2 ssid "Lab", while an unquoted call gives, for example, SET_NETWORK 2
        /// mode 0.
        /// </summary>
        private bool setNetworkParam(String id, String field, String value, bool quote)
        {
            String resultstr = "";
            String str;

            if (quote == false)
            {
                str = "SET_NETWORK " + id + " " + field + " " + value;
            }
            else
            {
                str = "SET_NETWORK " + id + " " + field + " \"" + value + "\"";
            }

            main.comm.request(str, ref resultstr);

            if (resultstr.StartsWith("OK"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps the selected method to the eap, phase1 and phase2 fields. Tunnelled methods are
        /// split into an outer eap type and an inner method in phase2.
        /// </summary>
        private void setEapNetworkParams(String id)
        {
            EapType eap = (EapType)eapMethodComboBox.SelectedIndex;

            switch (eap)
            {
                case EapType.EAP_FAST_MSCHAPV2:
                    setNetworkParam(id, "eap", "FAST", false);
                    // The provisioning mode is the combo index 0 to 3; for example, Anonymous
                    // gives "fast_provisioning=1".
                    setNetworkParam(id, "phase1", "fast_provisioning=" + provisionComboBox.SelectedIndex, true);
                    setNetworkParam(id, "phase2", "autheap=MSCHAPV2", true);
                    break;
                case EapType.EAP_FAST_GTC:
                    setNetworkParam(id, "eap", "FAST", false);
                    setNetworkParam(id, "phase1", "fast_provisioning=" + provisionComboBox.SelectedIndex, true);
                    setNetworkParam(id, "phase2", "autheap=GTC", true);
                    break;
                case EapType.EAP_FAST_TLS:
                    setNetworkParam(id, "eap", "FAST", false);
                    setNetworkParam(id, "phase1", "fast_provisioning=" + provisionComboBox.SelectedIndex, true);
                    setNetworkParam(id, "phase2", "auth=TLS", true);
                    break;
                case EapType.EAP_LEAP:
                case EapType.EAP_TLS:
                    setNetworkParam(id, "eap", eapString[(int)eap], false);
                    break;
                case EapType.EAP_TTLS_MD5:
                    setNetworkParam(id, "eap", "TTLS", false);
                    setNetworkParam(id, "phase2", "autheap=MD5", true);
                    break;
                case EapType.EAP_TTLS_MSCHAPV2:
                    setNetworkParam(id, "eap", "TTLS", false);
                    setNetworkParam(id, "phase2", "autheap=MSCHAPV2", true);
                    break;
                case EapType.EAP_TTLS_GTC:
                    setNetworkParam(id, "eap", "TTLS", false);
                    setNetworkParam(id, "phase2", "autheap=GTC", true);
                    break;
                // The PEAP version goes in phase1 as peapver 0 or 1, and the inner method in
                // phase2.
                case EapType.EAP_PEAPV0_MSCHAPV2:
                    setNetworkParam(id, "eap", "PEAP", false);
                    setNetworkParam(id, "phase1", "peapver=0", true);
                    setNetworkParam(id, "phase2", "auth=MSCHAPV2", true);
                    break;
                case EapType.EAP_PEAPV1_MSCHAPV2:
                    setNetworkParam(id, "eap", "PEAP", false);
                    setNetworkParam(id, "phase1", "peapver=1", true);
                    setNetworkParam(id, "phase2", "auth=MSCHAPV2", true);
                    break;
                case EapType.EAP_PEAPV1_GTC:
                    setNetworkParam(id, "eap", "PEAP", false);
                    setNetworkParam(id, "phase1", "peapver=1", true);
                    setNetworkParam(id, "phase2", "auth=GTC", true);
                    break;
                case EapType.EAP_PEAPV1_TLS:
                    setNetworkParam(id, "eap", "PEAP", false);
                    setNetworkParam(id, "phase1", "peapver=1", true);
                    setNetworkParam(id, "phase2", "auth=TLS", true);
                    break;
                // An index of -1, or any value without a case, sends no EAP fields.
                default:
                    break;
            }
        }

        private void key64RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires on both checking and unchecking, so this one handler covers
            // clicks on either size button; the same holds for the ASCII/HEX pair below.
            setWepKeyLength();
        }

        private void keyAsciiRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            setWepKeyLength();
        }

        /// <summary>
        /// Caps each key box at the required length, using the same table as validate: 10, 26, 5 or
        /// 13 characters.
        /// </summary>
        private void setWepKeyLength()
        {
            bool hex = keyHexRadioButton.Checked;
            bool bit64 = key64RadioButton.Checked;
            int key_len = hex ? (bit64 ? 10 : 26) : (bit64 ? 5 : 13);

            wepKey1TextBox.MaxLength = key_len;
            wepKey2TextBox.MaxLength = key_len;
            wepKey3TextBox.MaxLength = key_len;
            wepKey4TextBox.MaxLength = key_len;
        }

        private void cacertBrowseButton_Click(object sender, EventArgs e)
        {
            if (radioBtnStore1.Checked || !panelCertLoc.Enabled)
            {
                openFileDialog1.Filter = "X.509 Certificate (*.cer;*.crt)|*.cer;*.crt|Privacy Enhanced Mail (*.pem)|*.pem";
                openFileDialog1.InitialDirectory = @"\ipsm\certificates";
                
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    caCertTextBox.Text = openFileDialog1.FileName;
                }
            }
            else
            {   // invoke cert store
                CertStore cs = new CertStore("ROOT");
                DialogResult result = cs.ShowDialog();
                if (result == DialogResult.OK)
                {
                    caCertTextBox.Text = "cert://" + cs.CertName;
                }
                // The picker is disposed only after its chosen name has been read.
                cs.Dispose();
            }
        }

        private void clicertBrowseButton_Click(object sender, EventArgs e)
        {
            // The filter is left as last set, either by the designer or by a previous browse.
            openFileDialog1.InitialDirectory = @"\ipsm\certificates";
            
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                clientCertTextBox.Text = openFileDialog1.FileName;
            }
        }

        private void privKeyBrowseButton_Click(object sender, EventArgs e)
        {
            if (radioBtnStore1.Checked || !panelCertLoc.Enabled )
            {
                openFileDialog1.Filter = "X.509 Certificate (*.cer;*.crt)|*.cer;*.crt|Privacy Enhanced Mail (*.pem)|*.pem|Personal Info Exchange (*.pfx;*.p12)|*.pfx;*.p12";
                openFileDialog1.InitialDirectory = @"\ipsm\certificates";
                
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    privateKeyTextBox.Text = openFileDialog1.FileName;
                }
            }
            else
            {   // invoke cert store
                CertStore cs = new CertStore("MY");
                DialogResult result = cs.ShowDialog();
                if (result == DialogResult.OK)
                {
                    privateKeyTextBox.Text = "cert://" + cs.CertName;
                }
                cs.Dispose();
            }            
        }

        private void pacBrowseButton_Click(object sender, EventArgs e)
        {
            // PAC files are picked from their own folder; the filter stays as last set.
            openFileDialog1.InitialDirectory = @"\ipsm\pac";
            
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                tunnelPacTextBox.Text = openFileDialog1.FileName;
            }
        }

        private void machinePacBrowseButton_Click(object sender, EventArgs e)
        {
            openFileDialog1.InitialDirectory = @"\ipsm\pac";
           
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                machinePacTextBox.Text = openFileDialog1.FileName;
            }
        }

        private void wepKey1TextBox_GotFocus(object sender, EventArgs e)
        {
            // On first focus a masked box drops the mask and empties, so the user types a new
            // value that will be sent. Later focus leaves the text alone because the mask is gone.
            if (wepKey1TextBox.PasswordChar == HIDDEN_KEY)
            {
                wepKey1TextBox.PasswordChar = '\0';
                wepKey1TextBox.Text = "";
            }
        }

        private void wepKey2TextBox_GotFocus(object sender, EventArgs e)
        {
            // Same unmask-and-clear step for WEP key 2; keys 3 and 4 follow below.
            if (wepKey2TextBox.PasswordChar == HIDDEN_KEY)
            {
                wepKey2TextBox.PasswordChar = '\0';
                wepKey2TextBox.Text = "";
            }
        }

        private void wepKey3TextBox_GotFocus(object sender, EventArgs e)
        {
            if (wepKey3TextBox.PasswordChar == HIDDEN_KEY)
            {
                wepKey3TextBox.PasswordChar = '\0';
                wepKey3TextBox.Text = "";
            }
        }

        private void wepKey4TextBox_GotFocus(object sender, EventArgs e)
        {
            if (wepKey4TextBox.PasswordChar == HIDDEN_KEY)
            {
                wepKey4TextBox.PasswordChar = '\0';
                wepKey4TextBox.Text = "";
            }
        }

        private void privKeyPswdTextBox_GotFocus(object sender, EventArgs e)
        {
            // Same step for the private key password; once cleared, saveProfile sends whatever is
            // typed.
            if (privKeyPswdTextBox.PasswordChar == HIDDEN_KEY)
            {
                privKeyPswdTextBox.PasswordChar = '\0';
                privKeyPswdTextBox.Text = "";
            }
        }

        private void passwordTextBox_GotFocus(object sender, EventArgs e)
        {
            // Same step for the EAP password and, below, the PSK.
            if (passwordTextBox.PasswordChar == HIDDEN_KEY)
            {
                passwordTextBox.PasswordChar = '\0';
                passwordTextBox.Text = "";
            }
        }

        private void pskTextBox_GotFocus(object sender, EventArgs e)
        {
            if (pskTextBox.PasswordChar == HIDDEN_KEY)
            {
                pskTextBox.PasswordChar = '\0';
                pskTextBox.Text = "";
            }
        }

        private void promptPasswd_CheckStateChanged(object sender, EventArgs e)
        {
            // While prompting is on, identity and password are entered at connect time, so their
            // boxes are disabled here.
            identityTextBox.Enabled = !promptPasswd.Checked;
            passwordTextBox.Enabled = !promptPasswd.Checked;
        }

        private void inputPanel1_EnabledChanged(object sender, EventArgs e)
        {
             // Raised when the soft input panel opens or closes, so the scrolling area is refitted
             // each time.
             AdjustWindowHeight();  
        }

        private void mnuOk_Click(object sender, EventArgs e)
        {
            // Menu equivalent of the OK button, used on versions where the button panel is hidden.
            if (validate() == false)
                return;

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void mnuCancel_Click(object sender, EventArgs e)
        {
            // Abort again, so Closing neither validates nor saves.
            this.DialogResult = DialogResult.Abort;
            this.Close();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on explicit disposal; the base call then releases the
            // form and its controls.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.ssidTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.pskTextBox = new System.Windows.Forms.TextBox();
            this.authenticationComboBox = new System.Windows.Forms.ComboBox();
            this.encryptionComboBox = new System.Windows.Forms.ComboBox();
            this.ssidPanel = new System.Windows.Forms.Panel();
            this.cmbBand = new System.Windows.Forms.ComboBox();
            this.label20 = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.networkId = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.encryptionPanel = new System.Windows.Forms.Panel();
            this.label22 = new System.Windows.Forms.Label();
            this.chkOKC = new System.Windows.Forms.CheckBox();
            this.pskPanel = new System.Windows.Forms.Panel();
            this.label18 = new System.Windows.Forms.Label();
            this.eapMethodPanel = new System.Windows.Forms.Panel();
            this.label13 = new System.Windows.Forms.Label();
            this.eapMethodComboBox = new System.Windows.Forms.ComboBox();
            this.identityPanel = new System.Windows.Forms.Panel();
            this.identityTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.passwordPanel = new System.Windows.Forms.Panel();
            this.promptPasswd = new System.Windows.Forms.CheckBox();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.caCertPanel = new System.Windows.Forms.Panel();
            this.cacertBrowseButton = new System.Windows.Forms.Button();
            this.caCertTextBox = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.clientCertPanel = new System.Windows.Forms.Panel();
            this.clicertBrowseButton = new System.Windows.Forms.Button();
            this.clientCertTextBox = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.privateKeyPanel = new System.Windows.Forms.Panel();
            this.privKeyBrowseButton = new System.Windows.Forms.Button();
            this.privateKeyTextBox = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.privKeyPswdPanel = new System.Windows.Forms.Panel();
            this.privKeyPswdTextBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.wepPanel = new System.Windows.Forms.Panel();
            this.key4RadioButton = new System.Windows.Forms.RadioButton();
            this.key3RadioButton = new System.Windows.Forms.RadioButton();
            this.key2RadioButton = new System.Windows.Forms.RadioButton();
            this.key1RadioButton = new System.Windows.Forms.RadioButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.key128RadioButton = new System.Windows.Forms.RadioButton();
            this.key64RadioButton = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.keyAsciiRadioButton = new System.Windows.Forms.RadioButton();
            this.keyHexRadioButton = new System.Windows.Forms.RadioButton();
            this.wepKey4TextBox = new System.Windows.Forms.TextBox();
            this.wepKey3TextBox = new System.Windows.Forms.TextBox();
            this.wepKey2TextBox = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.wepKey1TextBox = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.mnuOk = new System.Windows.Forms.MenuItem();
            this.mnuCancel = new System.Windows.Forms.MenuItem();
            this.fastPanel = new System.Windows.Forms.Panel();
            this.machinePacBrowseButton = new System.Windows.Forms.Button();
            this.tunnelPacBrowseButton = new System.Windows.Forms.Button();
            this.provisionComboBox = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.machinePacTextBox = new System.Windows.Forms.TextBox();
            this.tunnelPacTextBox = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.anonyIdentityTextBox = new System.Windows.Forms.TextBox();
            this.anonyIdPanel = new System.Windows.Forms.Panel();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            this.NetworkProfilePanel = new System.Windows.Forms.Panel();
            this.panelCertLoc = new System.Windows.Forms.Panel();
            this.radioBtnStore1 = new System.Windows.Forms.RadioButton();
            this.radioBtnStore2 = new System.Windows.Forms.RadioButton();
            this.ssidPanel.SuspendLayout();
            this.encryptionPanel.SuspendLayout();
            this.pskPanel.SuspendLayout();
            this.eapMethodPanel.SuspendLayout();
            this.identityPanel.SuspendLayout();
            this.passwordPanel.SuspendLayout();
            this.caCertPanel.SuspendLayout();
            this.clientCertPanel.SuspendLayout();
            this.privateKeyPanel.SuspendLayout();
            this.privKeyPswdPanel.SuspendLayout();
            this.wepPanel.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.fastPanel.SuspendLayout();
            this.anonyIdPanel.SuspendLayout();
            this.NetworkProfilePanel.SuspendLayout();
            this.panelCertLoc.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(8, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 19);
            this.label1.Text = "SSID";
            // 
            // ssidTextBox
            // 
            this.ssidTextBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.ssidTextBox.Location = new System.Drawing.Point(88, 32);
            this.ssidTextBox.MaxLength = 32;
            this.ssidTextBox.Name = "ssidTextBox";
            this.ssidTextBox.Size = new System.Drawing.Size(128, 19);
            this.ssidTextBox.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label2.Location = new System.Drawing.Point(8, 80);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 20);
            this.label2.Text = "Assoc Mode";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label3.Location = new System.Drawing.Point(8, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(80, 20);
            this.label3.Text = "Encryption";
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label4.Location = new System.Drawing.Point(8, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(80, 20);
            this.label4.Text = "PSK";
            // 
            // pskTextBox
            // 
            this.pskTextBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.pskTextBox.Location = new System.Drawing.Point(88, 1);
            this.pskTextBox.MaxLength = 64;
            this.pskTextBox.Name = "pskTextBox";
            this.pskTextBox.Size = new System.Drawing.Size(128, 19);
            this.pskTextBox.TabIndex = 5;
            this.pskTextBox.GotFocus += new System.EventHandler(this.pskTextBox_GotFocus);
            // 
            // authenticationComboBox
            // 
            this.authenticationComboBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.authenticationComboBox.Location = new System.Drawing.Point(88, 80);
            this.authenticationComboBox.Name = "authenticationComboBox";
            this.authenticationComboBox.Size = new System.Drawing.Size(128, 20);
            this.authenticationComboBox.TabIndex = 3;
            this.authenticationComboBox.SelectedIndexChanged += new System.EventHandler(this.authenticationComboBox_SelectedIndexChanged);
            // 
            // encryptionComboBox
            // 
            this.encryptionComboBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.encryptionComboBox.Location = new System.Drawing.Point(88, 1);
            this.encryptionComboBox.Name = "encryptionComboBox";
            this.encryptionComboBox.Size = new System.Drawing.Size(128, 20);
            this.encryptionComboBox.TabIndex = 4;
            // 
            // ssidPanel
            // 
            this.ssidPanel.Controls.Add(this.label22);
            this.ssidPanel.Controls.Add(this.cmbBand);
            this.ssidPanel.Controls.Add(this.chkOKC);
            this.ssidPanel.Controls.Add(this.label20);
            this.ssidPanel.Controls.Add(this.nameTextBox);
            this.ssidPanel.Controls.Add(this.label21);
            this.ssidPanel.Controls.Add(this.networkId);
            this.ssidPanel.Controls.Add(this.label19);
            this.ssidPanel.Controls.Add(this.authenticationComboBox);
            this.ssidPanel.Controls.Add(this.label2);
            this.ssidPanel.Controls.Add(this.ssidTextBox);
            this.ssidPanel.Controls.Add(this.label1);
            this.ssidPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.ssidPanel.Location = new System.Drawing.Point(0, 0);
            this.ssidPanel.Name = "ssidPanel";
            this.ssidPanel.Size = new System.Drawing.Size(227, 152);
            // 
            // cmbBand
            // 
            this.cmbBand.Enabled = false;
            this.cmbBand.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.cmbBand.Items.Add("Auto");
            this.cmbBand.Items.Add("802.11b/g/n");
            this.cmbBand.Items.Add("802.11a/n");
            this.cmbBand.Location = new System.Drawing.Point(88, 56);
            this.cmbBand.Name = "cmbBand";
            this.cmbBand.Size = new System.Drawing.Size(128, 20);
            this.cmbBand.TabIndex = 2;
            // 
            // label20
            // 
            this.label20.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label20.Location = new System.Drawing.Point(8, 56);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(80, 20);
            this.label20.Text = "Band";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.nameTextBox.Location = new System.Drawing.Point(88, 8);
            this.nameTextBox.MaxLength = 32;
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(128, 19);
            this.nameTextBox.TabIndex = 0;
            // 
            // label21
            // 
            this.label21.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label21.Location = new System.Drawing.Point(8, 8);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(80, 19);
            this.label21.Text = "Profile Name";
            // 
            // networkId
            // 
            this.networkId.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.networkId.Location = new System.Drawing.Point(88, 128);
            this.networkId.Name = "networkId";
            this.networkId.Size = new System.Drawing.Size(128, 19);
            this.networkId.Text = "XX";
            // 
            // label19
            // 
            this.label19.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label19.Location = new System.Drawing.Point(8, 128);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(80, 19);
            this.label19.Text = "Network Id";
            // 
            // encryptionPanel
            // 
            this.encryptionPanel.Controls.Add(this.label3);
            this.encryptionPanel.Controls.Add(this.encryptionComboBox);
            this.encryptionPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.encryptionPanel.Location = new System.Drawing.Point(0, 152);
            this.encryptionPanel.Name = "encryptionPanel";
            this.encryptionPanel.Size = new System.Drawing.Size(227, 24);
            // 
            // label22
            // 
            this.label22.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label22.Location = new System.Drawing.Point(8, 104);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(80, 20);
            this.label22.Text = "Key Caching";
            // 
            // chkOKC
            // 
            this.chkOKC.Enabled = false;
            this.chkOKC.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.chkOKC.Location = new System.Drawing.Point(88, 104);
            this.chkOKC.Name = "chkOKC";
            this.chkOKC.Size = new System.Drawing.Size(76, 19);
            this.chkOKC.TabIndex = 0;
            this.chkOKC.Text = "OKC/PKC";
            // 
            // pskPanel
            // 
            this.pskPanel.Controls.Add(this.label18);
            this.pskPanel.Controls.Add(this.pskTextBox);
            this.pskPanel.Controls.Add(this.label4);
            this.pskPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.pskPanel.Location = new System.Drawing.Point(0, 176);
            this.pskPanel.Name = "pskPanel";
            this.pskPanel.Size = new System.Drawing.Size(227, 64);
            // 
            // label18
            // 
            this.label18.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label18.Location = new System.Drawing.Point(8, 24);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(208, 40);
            this.label18.Text = "Use 8 to 63 chars for ASCII or 64 digits for HEX";
            // 
            // eapMethodPanel
            // 
            this.eapMethodPanel.Controls.Add(this.label13);
            this.eapMethodPanel.Controls.Add(this.eapMethodComboBox);
            this.eapMethodPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.eapMethodPanel.Location = new System.Drawing.Point(0, 240);
            this.eapMethodPanel.Name = "eapMethodPanel";
            this.eapMethodPanel.Size = new System.Drawing.Size(227, 24);
            // 
            // label13
            // 
            this.label13.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label13.Location = new System.Drawing.Point(8, 0);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(80, 24);
            this.label13.Text = "EAP Method";
            // 
            // eapMethodComboBox
            // 
            this.eapMethodComboBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.eapMethodComboBox.Location = new System.Drawing.Point(88, 0);
            this.eapMethodComboBox.Name = "eapMethodComboBox";
            this.eapMethodComboBox.Size = new System.Drawing.Size(128, 20);
            this.eapMethodComboBox.TabIndex = 6;
            this.eapMethodComboBox.SelectedIndexChanged += new System.EventHandler(this.eapMethodComboBox_SelectedIndexChanged);
            // 
            // identityPanel
            // 
            this.identityPanel.Controls.Add(this.identityTextBox);
            this.identityPanel.Controls.Add(this.label5);
            this.identityPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.identityPanel.Location = new System.Drawing.Point(0, 264);
            this.identityPanel.Name = "identityPanel";
            this.identityPanel.Size = new System.Drawing.Size(227, 24);
            // 
            // identityTextBox
            // 
            this.identityTextBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.identityTextBox.Location = new System.Drawing.Point(88, 0);
            this.identityTextBox.Name = "identityTextBox";
            this.identityTextBox.Size = new System.Drawing.Size(128, 19);
            this.identityTextBox.TabIndex = 7;
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label5.Location = new System.Drawing.Point(8, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(80, 20);
            this.label5.Text = "Identity";
            // 
            // passwordPanel
            // 
            this.passwordPanel.Controls.Add(this.promptPasswd);
            this.passwordPanel.Controls.Add(this.passwordTextBox);
            this.passwordPanel.Controls.Add(this.label14);
            this.passwordPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.passwordPanel.Location = new System.Drawing.Point(0, 288);
            this.passwordPanel.Name = "passwordPanel";
            this.passwordPanel.Size = new System.Drawing.Size(227, 48);
            // 
            // promptPasswd
            // 
            this.promptPasswd.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.promptPasswd.Location = new System.Drawing.Point(8, 24);
            this.promptPasswd.Name = "promptPasswd";
            this.promptPasswd.Size = new System.Drawing.Size(208, 20);
            this.promptPasswd.TabIndex = 9;
            this.promptPasswd.Text = "Prompt Id/Passwd When Connecting";
            this.promptPasswd.CheckStateChanged += new System.EventHandler(this.promptPasswd_CheckStateChanged);
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.passwordTextBox.Location = new System.Drawing.Point(88, 1);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new System.Drawing.Size(128, 19);
            this.passwordTextBox.TabIndex = 8;
            this.passwordTextBox.GotFocus += new System.EventHandler(this.passwordTextBox_GotFocus);
            // 
            // label14
            // 
            this.label14.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label14.Location = new System.Drawing.Point(8, 0);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(80, 24);
            this.label14.Text = "Password";
            // 
            // caCertPanel
            // 
            this.caCertPanel.Controls.Add(this.cacertBrowseButton);
            this.caCertPanel.Controls.Add(this.caCertTextBox);
            this.caCertPanel.Controls.Add(this.label15);
            this.caCertPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.caCertPanel.Location = new System.Drawing.Point(0, 384);
            this.caCertPanel.Name = "caCertPanel";
            this.caCertPanel.Size = new System.Drawing.Size(227, 24);
            // 
            // cacertBrowseButton
            // 
            this.cacertBrowseButton.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.cacertBrowseButton.Location = new System.Drawing.Point(192, 0);
            this.cacertBrowseButton.Name = "cacertBrowseButton";
            this.cacertBrowseButton.Size = new System.Drawing.Size(20, 20);
            this.cacertBrowseButton.TabIndex = 1;
            this.cacertBrowseButton.TabStop = false;
            this.cacertBrowseButton.Text = "...";
            this.cacertBrowseButton.Click += new System.EventHandler(this.cacertBrowseButton_Click);
            // 
            // caCertTextBox
            // 
            this.caCertTextBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.caCertTextBox.Location = new System.Drawing.Point(88, 0);
            this.caCertTextBox.Name = "caCertTextBox";
            this.caCertTextBox.Size = new System.Drawing.Size(96, 19);
            this.caCertTextBox.TabIndex = 13;
            // 
            // label15
            // 
            this.label15.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label15.Location = new System.Drawing.Point(8, 0);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(80, 24);
            this.label15.Text = "CA Cert.";
            // 
            // clientCertPanel
            // 
            this.clientCertPanel.Controls.Add(this.clicertBrowseButton);
            this.clientCertPanel.Controls.Add(this.clientCertTextBox);
            this.clientCertPanel.Controls.Add(this.label16);
            this.clientCertPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.clientCertPanel.Location = new System.Drawing.Point(0, 408);
            this.clientCertPanel.Name = "clientCertPanel";
            this.clientCertPanel.Size = new System.Drawing.Size(227, 24);
            // 
            // clicertBrowseButton
            // 
            this.clicertBrowseButton.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.clicertBrowseButton.Location = new System.Drawing.Point(192, 0);
            this.clicertBrowseButton.Name = "clicertBrowseButton";
            this.clicertBrowseButton.Size = new System.Drawing.Size(20, 20);
            this.clicertBrowseButton.TabIndex = 1;
            this.clicertBrowseButton.TabStop = false;
            this.clicertBrowseButton.Text = "...";
            this.clicertBrowseButton.Click += new System.EventHandler(this.clicertBrowseButton_Click);
            // 
            // clientCertTextBox
            // 
            this.clientCertTextBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.clientCertTextBox.Location = new System.Drawing.Point(88, 0);
            this.clientCertTextBox.Name = "clientCertTextBox";
            this.clientCertTextBox.Size = new System.Drawing.Size(96, 19);
            this.clientCertTextBox.TabIndex = 14;
            // 
            // label16
            // 
            this.label16.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label16.Location = new System.Drawing.Point(8, 0);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(80, 24);
            this.label16.Text = "Client Cert.";
            // 
            // privateKeyPanel
            // 
            this.privateKeyPanel.Controls.Add(this.privKeyBrowseButton);
            this.privateKeyPanel.Controls.Add(this.privateKeyTextBox);
            this.privateKeyPanel.Controls.Add(this.label17);
            this.privateKeyPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.privateKeyPanel.Location = new System.Drawing.Point(0, 432);
            this.privateKeyPanel.Name = "privateKeyPanel";
            this.privateKeyPanel.Size = new System.Drawing.Size(227, 24);
            // 
            // privKeyBrowseButton
            // 
            this.privKeyBrowseButton.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.privKeyBrowseButton.Location = new System.Drawing.Point(192, 0);
            this.privKeyBrowseButton.Name = "privKeyBrowseButton";
            this.privKeyBrowseButton.Size = new System.Drawing.Size(20, 20);
            this.privKeyBrowseButton.TabIndex = 1;
            this.privKeyBrowseButton.TabStop = false;
            this.privKeyBrowseButton.Text = "...";
            this.privKeyBrowseButton.Click += new System.EventHandler(this.privKeyBrowseButton_Click);
            // 
            // privateKeyTextBox
            // 
            this.privateKeyTextBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.privateKeyTextBox.Location = new System.Drawing.Point(88, 0);
            this.privateKeyTextBox.Name = "privateKeyTextBox";
            this.privateKeyTextBox.Size = new System.Drawing.Size(96, 19);
            this.privateKeyTextBox.TabIndex = 15;
            // 
            // label17
            // 
            this.label17.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label17.Location = new System.Drawing.Point(8, 0);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(80, 24);
            this.label17.Text = "Private Key";
            // 
            // privKeyPswdPanel
            // 
            this.privKeyPswdPanel.Controls.Add(this.privKeyPswdTextBox);
            this.privKeyPswdPanel.Controls.Add(this.label6);
            this.privKeyPswdPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.privKeyPswdPanel.Location = new System.Drawing.Point(0, 456);
            this.privKeyPswdPanel.Name = "privKeyPswdPanel";
            this.privKeyPswdPanel.Size = new System.Drawing.Size(227, 24);
            this.privKeyPswdPanel.Visible = false;
            // 
            // privKeyPswdTextBox
            // 
            this.privKeyPswdTextBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.privKeyPswdTextBox.Location = new System.Drawing.Point(88, 0);
            this.privKeyPswdTextBox.Name = "privKeyPswdTextBox";
            this.privKeyPswdTextBox.Size = new System.Drawing.Size(128, 19);
            this.privKeyPswdTextBox.TabIndex = 16;
            this.privKeyPswdTextBox.GotFocus += new System.EventHandler(this.privKeyPswdTextBox_GotFocus);
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label6.Location = new System.Drawing.Point(8, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(80, 24);
            this.label6.Text = "Priv Key Pwd";
            // 
            // wepPanel
            // 
            this.wepPanel.Controls.Add(this.key4RadioButton);
            this.wepPanel.Controls.Add(this.key3RadioButton);
            this.wepPanel.Controls.Add(this.key2RadioButton);
            this.wepPanel.Controls.Add(this.key1RadioButton);
            this.wepPanel.Controls.Add(this.panel2);
            this.wepPanel.Controls.Add(this.panel1);
            this.wepPanel.Controls.Add(this.wepKey4TextBox);
            this.wepPanel.Controls.Add(this.wepKey3TextBox);
            this.wepPanel.Controls.Add(this.wepKey2TextBox);
            this.wepPanel.Controls.Add(this.label12);
            this.wepPanel.Controls.Add(this.wepKey1TextBox);
            this.wepPanel.Controls.Add(this.label11);
            this.wepPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.wepPanel.Location = new System.Drawing.Point(0, 551);
            this.wepPanel.Name = "wepPanel";
            this.wepPanel.Size = new System.Drawing.Size(227, 172);
            // 
            // key4RadioButton
            // 
            this.key4RadioButton.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.key4RadioButton.Location = new System.Drawing.Point(8, 136);
            this.key4RadioButton.Name = "key4RadioButton";
            this.key4RadioButton.Size = new System.Drawing.Size(64, 24);
            this.key4RadioButton.TabIndex = 22;
            this.key4RadioButton.TabStop = false;
            this.key4RadioButton.Text = "Key 4";
            // 
            // key3RadioButton
            // 
            this.key3RadioButton.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.key3RadioButton.Location = new System.Drawing.Point(8, 112);
            this.key3RadioButton.Name = "key3RadioButton";
            this.key3RadioButton.Size = new System.Drawing.Size(64, 24);
            this.key3RadioButton.TabIndex = 23;
            this.key3RadioButton.TabStop = false;
            this.key3RadioButton.Text = "Key 3";
            // 
            // key2RadioButton
            // 
            this.key2RadioButton.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.key2RadioButton.Location = new System.Drawing.Point(8, 88);
            this.key2RadioButton.Name = "key2RadioButton";
            this.key2RadioButton.Size = new System.Drawing.Size(64, 24);
            this.key2RadioButton.TabIndex = 20;
            this.key2RadioButton.TabStop = false;
            this.key2RadioButton.Text = "Key 2";
            // 
            // key1RadioButton
            // 
            this.key1RadioButton.Checked = true;
            this.key1RadioButton.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.key1RadioButton.Location = new System.Drawing.Point(8, 64);
            this.key1RadioButton.Name = "key1RadioButton";
            this.key1RadioButton.Size = new System.Drawing.Size(64, 24);
            this.key1RadioButton.TabIndex = 21;
            this.key1RadioButton.TabStop = false;
            this.key1RadioButton.Text = "Key 1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.key128RadioButton);
            this.panel2.Controls.Add(this.key64RadioButton);
            this.panel2.Location = new System.Drawing.Point(72, 8);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(144, 24);
            // 
            // key128RadioButton
            // 
            this.key128RadioButton.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.key128RadioButton.Location = new System.Drawing.Point(72, 0);
            this.key128RadioButton.Name = "key128RadioButton";
            this.key128RadioButton.Size = new System.Drawing.Size(72, 24);
            this.key128RadioButton.TabIndex = 21;
            this.key128RadioButton.Text = "128 bits";
            // 
            // key64RadioButton
            // 
            this.key64RadioButton.Checked = true;
            this.key64RadioButton.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.key64RadioButton.Location = new System.Drawing.Point(0, 0);
            this.key64RadioButton.Name = "key64RadioButton";
            this.key64RadioButton.Size = new System.Drawing.Size(72, 24);
            this.key64RadioButton.TabIndex = 20;
            this.key64RadioButton.Text = "64 bits";
            this.key64RadioButton.CheckedChanged += new System.EventHandler(this.key64RadioButton_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.keyAsciiRadioButton);
            this.panel1.Controls.Add(this.keyHexRadioButton);
            this.panel1.Location = new System.Drawing.Point(72, 32);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(144, 24);
            // 
            // keyAsciiRadioButton
            // 
            this.keyAsciiRadioButton.Checked = true;
            this.keyAsciiRadioButton.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.keyAsciiRadioButton.Location = new System.Drawing.Point(0, 0);
            this.keyAsciiRadioButton.Name = "keyAsciiRadioButton";
            this.keyAsciiRadioButton.Size = new System.Drawing.Size(72, 24);
            this.keyAsciiRadioButton.TabIndex = 22;
            this.keyAsciiRadioButton.Text = "ASCII";
            this.keyAsciiRadioButton.CheckedChanged += new System.EventHandler(this.keyAsciiRadioButton_CheckedChanged);
            // 
            // keyHexRadioButton
            // 
            this.keyHexRadioButton.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.keyHexRadioButton.Location = new System.Drawing.Point(72, 0);
            this.keyHexRadioButton.Name = "keyHexRadioButton";
            this.keyHexRadioButton.Size = new System.Drawing.Size(72, 24);
            this.keyHexRadioButton.TabIndex = 23;
            this.keyHexRadioButton.Text = "HEX";
            // 
            // wepKey4TextBox
            // 
            this.wepKey4TextBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.wepKey4TextBox.Location = new System.Drawing.Point(80, 140);
            this.wepKey4TextBox.Name = "wepKey4TextBox";
            this.wepKey4TextBox.Size = new System.Drawing.Size(136, 19);
            this.wepKey4TextBox.TabIndex = 27;
            this.wepKey4TextBox.GotFocus += new System.EventHandler(this.wepKey4TextBox_GotFocus);
            // 
            // wepKey3TextBox
            // 
            this.wepKey3TextBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.wepKey3TextBox.Location = new System.Drawing.Point(80, 116);
            this.wepKey3TextBox.Name = "wepKey3TextBox";
            this.wepKey3TextBox.Size = new System.Drawing.Size(136, 19);
            this.wepKey3TextBox.TabIndex = 26;
            this.wepKey3TextBox.GotFocus += new System.EventHandler(this.wepKey3TextBox_GotFocus);
            // 
            // wepKey2TextBox
            // 
            this.wepKey2TextBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.wepKey2TextBox.Location = new System.Drawing.Point(80, 92);
            this.wepKey2TextBox.Name = "wepKey2TextBox";
            this.wepKey2TextBox.Size = new System.Drawing.Size(136, 19);
            this.wepKey2TextBox.TabIndex = 25;
            this.wepKey2TextBox.GotFocus += new System.EventHandler(this.wepKey2TextBox_GotFocus);
            // 
            // label12
            // 
            this.label12.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label12.Location = new System.Drawing.Point(8, 36);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(64, 24);
            this.label12.Text = "Key Type";
            // 
            // wepKey1TextBox
            // 
            this.wepKey1TextBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.wepKey1TextBox.Location = new System.Drawing.Point(80, 68);
            this.wepKey1TextBox.Name = "wepKey1TextBox";
            this.wepKey1TextBox.Size = new System.Drawing.Size(136, 19);
            this.wepKey1TextBox.TabIndex = 24;
            this.wepKey1TextBox.GotFocus += new System.EventHandler(this.wepKey1TextBox_GotFocus);
            // 
            // label11
            // 
            this.label11.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label11.Location = new System.Drawing.Point(8, 12);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(64, 24);
            this.label11.Text = "Key Length";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            this.openFileDialog1.Filter = "X.509 Certificate (*.cer;*.crt)|*.cer;*.crt|Privacy Enhanced Mail (*.pem)|*.pem|" +
                "Personal Info Exchange (*.pfx)|*.pfx";
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.cancelButton);
            this.buttonPanel.Controls.Add(this.okButton);
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonPanel.Location = new System.Drawing.Point(0, 723);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(227, 36);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(145, 6);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(72, 24);
            this.cancelButton.TabIndex = 29;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(25, 6);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(72, 24);
            this.okButton.TabIndex = 28;
            this.okButton.Text = "&OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.mnuOk);
            this.mainMenu1.MenuItems.Add(this.mnuCancel);
            // 
            // mnuOk
            // 
            this.mnuOk.Text = "OK";
            this.mnuOk.Click += new System.EventHandler(this.mnuOk_Click);
            // 
            // mnuCancel
            // 
            this.mnuCancel.Text = "Cancel";
            this.mnuCancel.Click += new System.EventHandler(this.mnuCancel_Click);
            // 
            // fastPanel
            // 
            this.fastPanel.Controls.Add(this.machinePacBrowseButton);
            this.fastPanel.Controls.Add(this.tunnelPacBrowseButton);
            this.fastPanel.Controls.Add(this.provisionComboBox);
            this.fastPanel.Controls.Add(this.label8);
            this.fastPanel.Controls.Add(this.label9);
            this.fastPanel.Controls.Add(this.label7);
            this.fastPanel.Controls.Add(this.machinePacTextBox);
            this.fastPanel.Controls.Add(this.tunnelPacTextBox);
            this.fastPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.fastPanel.Location = new System.Drawing.Point(0, 480);
            this.fastPanel.Name = "fastPanel";
            this.fastPanel.Size = new System.Drawing.Size(227, 71);
            // 
            // machinePacBrowseButton
            // 
            this.machinePacBrowseButton.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.machinePacBrowseButton.Location = new System.Drawing.Point(192, 24);
            this.machinePacBrowseButton.Name = "machinePacBrowseButton";
            this.machinePacBrowseButton.Size = new System.Drawing.Size(20, 20);
            this.machinePacBrowseButton.TabIndex = 5;
            this.machinePacBrowseButton.TabStop = false;
            this.machinePacBrowseButton.Text = "...";
            this.machinePacBrowseButton.Click += new System.EventHandler(this.machinePacBrowseButton_Click);
            // 
            // tunnelPacBrowseButton
            // 
            this.tunnelPacBrowseButton.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.tunnelPacBrowseButton.Location = new System.Drawing.Point(192, 0);
            this.tunnelPacBrowseButton.Name = "tunnelPacBrowseButton";
            this.tunnelPacBrowseButton.Size = new System.Drawing.Size(20, 20);
            this.tunnelPacBrowseButton.TabIndex = 3;
            this.tunnelPacBrowseButton.TabStop = false;
            this.tunnelPacBrowseButton.Text = "...";
            this.tunnelPacBrowseButton.Click += new System.EventHandler(this.pacBrowseButton_Click);
            // 
            // provisionComboBox
            // 
            this.provisionComboBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.provisionComboBox.Items.Add("No provisioning");
            this.provisionComboBox.Items.Add("Anonymous");
            this.provisionComboBox.Items.Add("Authenticated");
            this.provisionComboBox.Items.Add("Anonymous + Authenticated");
            this.provisionComboBox.Location = new System.Drawing.Point(88, 48);
            this.provisionComboBox.Name = "provisionComboBox";
            this.provisionComboBox.Size = new System.Drawing.Size(96, 20);
            this.provisionComboBox.TabIndex = 19;
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label8.Location = new System.Drawing.Point(8, 47);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(80, 25);
            this.label8.Text = "Provisioning";
            // 
            // label9
            // 
            this.label9.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label9.Location = new System.Drawing.Point(8, 24);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(80, 24);
            this.label9.Text = "Machine PAC";
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label7.Location = new System.Drawing.Point(8, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(80, 24);
            this.label7.Text = "Tunnel PAC";
            // 
            // machinePacTextBox
            // 
            this.machinePacTextBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.machinePacTextBox.Location = new System.Drawing.Point(88, 24);
            this.machinePacTextBox.Name = "machinePacTextBox";
            this.machinePacTextBox.Size = new System.Drawing.Size(96, 19);
            this.machinePacTextBox.TabIndex = 18;
            // 
            // tunnelPacTextBox
            // 
            this.tunnelPacTextBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.tunnelPacTextBox.Location = new System.Drawing.Point(88, 0);
            this.tunnelPacTextBox.Name = "tunnelPacTextBox";
            this.tunnelPacTextBox.Size = new System.Drawing.Size(96, 19);
            this.tunnelPacTextBox.TabIndex = 17;
            // 
            // label10
            // 
            this.label10.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label10.Location = new System.Drawing.Point(8, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(80, 24);
            this.label10.Text = "Anony ID";
            // 
            // anonyIdentityTextBox
            // 
            this.anonyIdentityTextBox.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.anonyIdentityTextBox.Location = new System.Drawing.Point(88, 0);
            this.anonyIdentityTextBox.Name = "anonyIdentityTextBox";
            this.anonyIdentityTextBox.Size = new System.Drawing.Size(128, 19);
            this.anonyIdentityTextBox.TabIndex = 10;
            // 
            // anonyIdPanel
            // 
            this.anonyIdPanel.Controls.Add(this.anonyIdentityTextBox);
            this.anonyIdPanel.Controls.Add(this.label10);
            this.anonyIdPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.anonyIdPanel.Location = new System.Drawing.Point(0, 336);
            this.anonyIdPanel.Name = "anonyIdPanel";
            this.anonyIdPanel.Size = new System.Drawing.Size(227, 24);
            // 
            // inputPanel1
            // 
            this.inputPanel1.EnabledChanged += new System.EventHandler(this.inputPanel1_EnabledChanged);
            // 
            // NetworkProfilePanel
            // 
            this.NetworkProfilePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.NetworkProfilePanel.AutoScroll = true;
            this.NetworkProfilePanel.Controls.Add(this.buttonPanel);
            this.NetworkProfilePanel.Controls.Add(this.wepPanel);
            this.NetworkProfilePanel.Controls.Add(this.fastPanel);
            this.NetworkProfilePanel.Controls.Add(this.privKeyPswdPanel);
            this.NetworkProfilePanel.Controls.Add(this.privateKeyPanel);
            this.NetworkProfilePanel.Controls.Add(this.clientCertPanel);
            this.NetworkProfilePanel.Controls.Add(this.caCertPanel);
            this.NetworkProfilePanel.Controls.Add(this.panelCertLoc);
            this.NetworkProfilePanel.Controls.Add(this.anonyIdPanel);
            this.NetworkProfilePanel.Controls.Add(this.passwordPanel);
            this.NetworkProfilePanel.Controls.Add(this.identityPanel);
            this.NetworkProfilePanel.Controls.Add(this.eapMethodPanel);
            this.NetworkProfilePanel.Controls.Add(this.pskPanel);
            this.NetworkProfilePanel.Controls.Add(this.encryptionPanel);
            this.NetworkProfilePanel.Controls.Add(this.ssidPanel);
            this.NetworkProfilePanel.Location = new System.Drawing.Point(0, 0);
            this.NetworkProfilePanel.Name = "NetworkProfilePanel";
            this.NetworkProfilePanel.Size = new System.Drawing.Size(240, 268);
            // 
            // panelCertLoc
            // 
            this.panelCertLoc.Controls.Add(this.radioBtnStore1);
            this.panelCertLoc.Controls.Add(this.radioBtnStore2);
            this.panelCertLoc.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelCertLoc.Location = new System.Drawing.Point(0, 360);
            this.panelCertLoc.Name = "panelCertLoc";
            this.panelCertLoc.Size = new System.Drawing.Size(227, 24);
            // 
            // radioBtnStore1
            // 
            this.radioBtnStore1.Checked = true;
            this.radioBtnStore1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.radioBtnStore1.Location = new System.Drawing.Point(44, 1);
            this.radioBtnStore1.Name = "radioBtnStore1";
            this.radioBtnStore1.Size = new System.Drawing.Size(87, 20);
            this.radioBtnStore1.TabIndex = 11;
            this.radioBtnStore1.Text = "File Store";
            // 
            // radioBtnStore2
            // 
            this.radioBtnStore2.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.radioBtnStore2.Location = new System.Drawing.Point(137, 2);
            this.radioBtnStore2.Name = "radioBtnStore2";
            this.radioBtnStore2.Size = new System.Drawing.Size(87, 20);
            this.radioBtnStore2.TabIndex = 12;
            this.radioBtnStore2.Text = "Cert Store";
            // 
            // NetworkForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.NetworkProfilePanel);
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "NetworkForm";
            this.Text = "Network";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.NetworkForm_Closing);
            this.ssidPanel.ResumeLayout(false);
            this.encryptionPanel.ResumeLayout(false);
            this.pskPanel.ResumeLayout(false);
            this.eapMethodPanel.ResumeLayout(false);
            this.identityPanel.ResumeLayout(false);
            this.passwordPanel.ResumeLayout(false);
            this.caCertPanel.ResumeLayout(false);
            this.clientCertPanel.ResumeLayout(false);
            this.privateKeyPanel.ResumeLayout(false);
            this.privKeyPswdPanel.ResumeLayout(false);
            this.wepPanel.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.buttonPanel.ResumeLayout(false);
            this.fastPanel.ResumeLayout(false);
            this.anonyIdPanel.ResumeLayout(false);
            this.NetworkProfilePanel.ResumeLayout(false);
            this.panelCertLoc.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
