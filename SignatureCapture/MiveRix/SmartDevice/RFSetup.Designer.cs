namespace MiveRix.SmartDevice
{
    partial class RFSetup
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemFile = new System.Windows.Forms.MenuItem();
            this.menuItemEsc = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItemClose = new System.Windows.Forms.MenuItem();
            this.txtIPAddress = new System.Windows.Forms.TextBox();
            this.lblIPAddress = new System.Windows.Forms.Label();
            this.txtTCPImagePort = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemFile);
            this.mainMenu1.MenuItems.Add(this.menuItemClose);
            // 
            // menuItemFile
            // 
            this.menuItemFile.MenuItems.Add(this.menuItemEsc);
            this.menuItemFile.MenuItems.Add(this.menuItem2);
            this.menuItemFile.Text = "File";
            this.menuItemFile.Click += new System.EventHandler(this.menuItemClose_Click);
            // 
            // menuItemEsc
            // 
            this.menuItemEsc.Text = "<Esc> Cancel";
            this.menuItemEsc.Click += new System.EventHandler(this.menuItemEsc_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "-";
            // 
            // menuItemClose
            // 
            this.menuItemClose.Text = "Close";
            this.menuItemClose.Click += new System.EventHandler(this.menuItemClose_Click);
            // 
            // txtIPAddress
            // 
            this.txtIPAddress.Location = new System.Drawing.Point(49, 76);
            this.txtIPAddress.Name = "txtIPAddress";
            this.txtIPAddress.Size = new System.Drawing.Size(140, 23);
            this.txtIPAddress.TabIndex = 11;
            this.txtIPAddress.WordWrap = false;
            this.txtIPAddress.LostFocus += new System.EventHandler(this.txtIPAddress_LostFocus);
            this.txtIPAddress.GotFocus += new System.EventHandler(this.txtIPAddress_GotFocus);
            this.txtIPAddress.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtIPAddress_KeyPress);
            this.txtIPAddress.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RFSetup_KeyDown);
            // 
            // lblIPAddress
            // 
            this.lblIPAddress.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblIPAddress.Location = new System.Drawing.Point(-1, 56);
            this.lblIPAddress.Name = "lblIPAddress";
            this.lblIPAddress.Size = new System.Drawing.Size(240, 17);
            this.lblIPAddress.Text = "IP Address:";
            this.lblIPAddress.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtTCPImagePort
            // 
            this.txtTCPImagePort.Location = new System.Drawing.Point(49, 128);
            this.txtTCPImagePort.Name = "txtTCPImagePort";
            this.txtTCPImagePort.Size = new System.Drawing.Size(140, 23);
            this.txtTCPImagePort.TabIndex = 16;
            this.txtTCPImagePort.WordWrap = false;
            this.txtTCPImagePort.LostFocus += new System.EventHandler(this.txtTCPImagePort_LostFocus);
            this.txtTCPImagePort.GotFocus += new System.EventHandler(this.txtTCPImagePort_GotFocus);
            this.txtTCPImagePort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtTCPImagePort_KeyPress);
            this.txtTCPImagePort.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RFSetup_KeyDown);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(-1, 108);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(240, 17);
            this.label1.Text = "TCP Port:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // RFSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(238, 267);
            this.ControlBox = false;
            this.Controls.Add(this.txtTCPImagePort);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtIPAddress);
            this.Controls.Add(this.lblIPAddress);
            this.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "RFSetup";
            this.Text = "RFSetup";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RFSetup_KeyDown);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.TextBox txtIPAddress;
        private System.Windows.Forms.Label lblIPAddress;
        private System.Windows.Forms.TextBox txtTCPImagePort;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.MenuItem menuItemFile;
        private System.Windows.Forms.MenuItem menuItemEsc;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItemClose;
    }
}
