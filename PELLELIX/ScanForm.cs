/*
 * Shows the results of a wireless network scan in a list and lets the user turn a chosen network
 * into a profile. The constructor and RescanNetworks both send SCAN through the MainForm's comm
 * object, wait a fixed seven seconds, then call ShowScanList. ShowScanList requests SCAN_RESULTS
 * and parses each tab-separated line into a list row. AddNetwork reads the SSID and flags of the
 * first selected row, derives auth and encryption types, opens a NetworkForm for that profile and
 * then closes this form.
 */
namespace PELLELIX
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Network selection dialog (scan results)
	/// </summary>
	public class ScanForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Owner form; its comm object carries every SCAN and SCAN_RESULTS request, and it is
		/// passed on to new profiles and NetworkForm.
		/// </summary>
		public MainForm main;
        private System.Windows.Forms.ListView scanListView;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.Button rescanButton;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private MainMenu mainMenu1;
        private MenuItem cmdAdd;
        private MenuItem cmdRescan;
        private System.Windows.Forms.Panel buttonCmdPanel;
        private System.Windows.Forms.Panel panelScanList;

		/// <summary>
		/// Windows CE shell call; it is used only from ScanForm_GotFocus.
		/// </summary>
		[DllImport("aygshell.dll")]
		public static extern bool SHSipPreference(IntPtr hWnd, int st);
		
		public ScanForm(MainForm mf)
		{
			InitializeComponent();
			main = mf;

            // If we're running on a pocket pc, don't show the Add and Rescan buttons
            OperatingSystem oscheck = System.Environment.OSVersion;
            // OS version 5.0 keeps the Add/Rescan button panel and drops the menu. Any other
            // version hides the panel, stretches the list over the client area, and relies on the
            // menu commands for Add and Rescan.
            if (oscheck.Version.Major == 5 && oscheck.Version.Minor == 0)
            {
                this.WindowState = FormWindowState.Maximized;
                this.FormBorderStyle = FormBorderStyle.FixedSingle;
                this.mainMenu1.Dispose();
            }
            else
            {
                this.WindowState = FormWindowState.Normal;
                this.buttonCmdPanel.Hide();
                scanListView.Height = this.ClientSize.Height;
                scanListView.Width = this.ClientSize.Width;
            }

			// The SCAN reply is filled in but never inspected; results are read later by
			// ShowScanList.
			string reply = "";

            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            
            // send off a scan request
			main.comm.request("SCAN", ref reply);

            // Wait for it to finish
            System.Threading.Thread.Sleep(7000);
            System.Windows.Forms.Cursor.Current = Cursors.Default;

            // Now show the results
            ShowScanList();
		}

		
		private void ShowScanList()
		{
			string reply = "";
			// The first line of the SCAN_RESULTS reply is a header and is skipped.
			bool skip = true;
			scanListView.Items.Clear();
            ListViewItem row;
            
			main.comm.request("SCAN_RESULTS", ref reply);
			
			foreach (string line in reply.Split(new char[] {'\n'}))
			{
				if (skip)
				{
					skip = false;
					continue;
				}
				
                string[] data = line.Split(new char[] { '\t' });
                // Slot order matches the column order: 0 SSID, 1 dB, 2 Ch, 3 MHz, 4 Flags, 5
                // BSSID. A line with fewer fields leaves the later slots null, and an empty line
                // gives a row whose only text is an empty BSSID.
                string[] listItem = new string[7];
				
				for (int i = 0; i < data.Length; i++)
				{		
					if (i == 0) // BSSID
					{
                        listItem[5] = data[0];
					}
					else if (i == 1) // MHz
					{
                        // Throws a FormatException if the second field is not an integer.
                        int mhz = Convert.ToInt32(data[1]);

                        // Frequencies outside every range below leave the channel as 0.
                        int chan = 0;
						// Calculate channel
						if (mhz >= 2412 && mhz <= 2472)
						{
                            // 5 MHz spacing from channel 1. For example, 2437 gives (25/5)+1 = 6.
                            // Integer division truncates off-grid values, so 2414 still gives 1.
                            chan = ((mhz - 2412) / 5) + 1;
						}
						else if (mhz == 2484){
                            chan = 14;
						}
						// Go ahead and calculate 802.11a channels too
						else if (mhz >= 4915 &&  mhz <= 4980){
							// 802.11j (channels 183 to 196)
                            chan = ((mhz - 4915) / 5) + 183;
						}
						else if (mhz >= 5035 && mhz <= 5825){
							// 802.11a (channels 7-165)
                            chan = ((mhz - 5035) / 5) + 7;
						}

                        listItem[2] = chan.ToString();
                        listItem[3] = mhz.ToString();
					}
					else if (i == 2) // dB
					{
                        listItem[1] = data[2];
					}
					else if (i == 3) // Flags
					{
                        listItem[4] = data[3];
					}
					else if (i == 4) // SSID
					{
                        listItem[0] = data[4];
					}
				}

                row = new ListViewItem(listItem);
                scanListView.Items.Add(row);
			}
			
		}
		
		// Clean up resources.
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}

        private void InitializeComponent()
        {
            this.scanListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.rescanButton = new System.Windows.Forms.Button();
            this.addButton = new System.Windows.Forms.Button();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.cmdAdd = new System.Windows.Forms.MenuItem();
            this.cmdRescan = new System.Windows.Forms.MenuItem();
            this.buttonCmdPanel = new System.Windows.Forms.Panel();
            this.panelScanList = new System.Windows.Forms.Panel();
            this.buttonCmdPanel.SuspendLayout();
            this.panelScanList.SuspendLayout();
            this.SuspendLayout();
            // 
            // scanListView
            // 
            this.scanListView.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right);
            this.scanListView.Columns.Add(this.columnHeader1);
            this.scanListView.Columns.Add(this.columnHeader2);
            this.scanListView.Columns.Add(this.columnHeader5);
            this.scanListView.Columns.Add(this.columnHeader6);
            this.scanListView.Columns.Add(this.columnHeader3);
            this.scanListView.Columns.Add(this.columnHeader4);
            this.scanListView.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.scanListView.FullRowSelect = true;
            this.scanListView.Location = new System.Drawing.Point(0, 0);
            this.scanListView.Name = "scanListView";
            this.scanListView.Size = new System.Drawing.Size(238, 230);
            this.scanListView.TabIndex = 0;
            this.scanListView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "SSID";
            this.columnHeader1.Width = 100;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "dB";
            this.columnHeader2.Width = 40;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Ch";
            this.columnHeader5.Width = 40;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "MHz";
            this.columnHeader6.Width = 40;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Flags";
            this.columnHeader3.Width = 100;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "BSSID";
            this.columnHeader4.Width = 120;
            // 
            // rescanButton
            // 
            this.rescanButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.rescanButton.Location = new System.Drawing.Point(145, 6);
            this.rescanButton.Name = "rescanButton";
            this.rescanButton.Size = new System.Drawing.Size(72, 24);
            this.rescanButton.TabIndex = 1;
            this.rescanButton.Text = "&Rescan";
            this.rescanButton.Click += new System.EventHandler(this.rescanButton_Click);
            // 
            // addButton
            // 
            this.addButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.addButton.Location = new System.Drawing.Point(25, 6);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(72, 24);
            this.addButton.TabIndex = 2;
            this.addButton.Text = "&Add";
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.cmdAdd);
            this.mainMenu1.MenuItems.Add(this.cmdRescan);
            // 
            // cmdAdd
            // 
            this.cmdAdd.Text = "Add";
            this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
            // 
            // cmdRescan
            // 
            this.cmdRescan.Text = "Rescan";
            this.cmdRescan.Click += new System.EventHandler(this.cmdRescan_Click);
            // 
            // buttonCmdPanel
            // 
            this.buttonCmdPanel.Controls.Add(this.addButton);
            this.buttonCmdPanel.Controls.Add(this.rescanButton);
            this.buttonCmdPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonCmdPanel.Location = new System.Drawing.Point(0, 232);
            this.buttonCmdPanel.Name = "buttonCmdPanel";
            this.buttonCmdPanel.Size = new System.Drawing.Size(240, 36);
            // 
            // panelScanList
            // 
            this.panelScanList.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right);
            this.panelScanList.AutoScroll = true;
            this.panelScanList.Controls.Add(this.buttonCmdPanel);
            this.panelScanList.Controls.Add(this.scanListView);
            this.panelScanList.Location = new System.Drawing.Point(0, 0);
            this.panelScanList.Name = "panelScanList";
            this.panelScanList.Size = new System.Drawing.Size(240, 268);
            // 
            // ScanForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.panelScanList);
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "ScanForm";
            this.Text = "Scan";
            this.GotFocus += new System.EventHandler(this.ScanForm_GotFocus);
            this.buttonCmdPanel.ResumeLayout(false);
            this.panelScanList.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        private void RescanNetworks()
        {
            string reply = "";

            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

            // send off a scan request
            main.comm.request("SCAN", ref reply);

            // Wait for it to finish
            System.Threading.Thread.Sleep(7000);
            System.Windows.Forms.Cursor.Current = Cursors.Default;

            // Now show the results
            ShowScanList();

        }

        private void rescanButton_Click(object sender, System.EventArgs e)
        {
            RescanNetworks();
        }


        private void AddNetwork()
        {
            NetworkProfile profile = new NetworkProfile(main);
            string flags;

            // Only the first selected row is used because of the break below; with no selection
            // nothing happens.
            foreach (int i in scanListView.SelectedIndices)
            {
                profile.ssid = scanListView.Items[i].SubItems[0].Text;

                flags = scanListView.Items[i].SubItems[4].Text;

                // Ad-hoc networks only distinguish WEP from open and keep the profile's default
                // encryption.
                if (flags.IndexOf("IBSS") >= 0)
                {
                    if (flags.IndexOf("WEP") >= 0)
                    {
                        profile.auth = AuthType.AUTH_IBSS_WEP;
                    }
                    else
                    {
                        profile.auth = AuthType.AUTH_IBSS;
                    }
                }
                else
                {
                    // Substring checks run in this order, so a flags string containing both
                    // WPA-PSK and WPA2-PSK resolves to AUTH_WPA_PSK.
                    if (flags.IndexOf("NONE") >= 0)
                    {
                        profile.auth = AuthType.AUTH_NONE;
                    }
                    else if (flags.IndexOf("WEP") >= 0)
                    {
                        profile.auth = AuthType.AUTH_WEP;
                    }
                    else if (flags.IndexOf("IEEE8021X") >= 0)
                    {
                        profile.auth = AuthType.AUTH_IEEE8021X;
                    }
                    else if (flags.IndexOf("WPA-PSK") >= 0)
                    {
                        profile.auth = AuthType.AUTH_WPA_PSK;
                    }
                    else if (flags.IndexOf("WPA2-PSK") >= 0)
                    {
                        profile.auth = AuthType.AUTH_WPA2_PSK;
                    }
                    else if (flags.IndexOf("WPA-EAP") >= 0)
                    {
                        profile.auth = AuthType.AUTH_WPA_EAP;
                    }
                    else if (flags.IndexOf("WPA2-EAP") >= 0)
                    {
                        profile.auth = AuthType.AUTH_WPA2_EAP;
                    }
                    else if (flags.IndexOf("CCKM") >= 0)
                    {
                        profile.auth = AuthType.AUTH_CCKM;
                    }

                    // "-TKIP" is checked before "-CCMP", so a network advertising both gets
                    // ENCR_TKIP.
                    if (flags.IndexOf("-TKIP") >= 0)
                    {
                        profile.encr = EncrType.ENCR_TKIP;
                    }
                    else if (flags.IndexOf("-CCMP") >= 0)
                    {
                        profile.encr = EncrType.ENCR_CCMP;
                    }
                    else if (flags.IndexOf("WEP") >= 0)
                    {
                        // Reached only when the flags name WEP and carry neither cipher suffix;
                        // auth is set to WEP again, together with ENCR_TKIP.
                        profile.auth = AuthType.AUTH_WEP;
                        profile.encr = EncrType.ENCR_TKIP;
                    }
                }

                NetworkForm networkForm = new NetworkForm(main, profile, false);

                // Modal; the form closes only after the profile dialog returns.
                networkForm.ShowDialog();

                if (scanListView.SelectedIndices != null)
                {
                    scanListView.Items[scanListView.SelectedIndices[0]].Selected = false;
                }

                Close();
                break;
            }
            
        }
        
        private void addButton_Click(object sender, System.EventArgs e)
        {
            AddNetwork();
        }

        private void ScanForm_GotFocus(object sender, System.EventArgs e)
        {
            // Runs every time the form gains focus, passing its window handle and the fixed value
            // 2.
            SHSipPreference(this.Handle, 2);
        }

        private void cmdAdd_Click(object sender, System.EventArgs e)
        {
            AddNetwork();
        }

        private void cmdRescan_Click(object sender, System.EventArgs e)
        {
            RescanNetworks();
        }

    }
}
