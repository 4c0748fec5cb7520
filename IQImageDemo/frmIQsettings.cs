using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MiveRix.Embedded.Decoding;

namespace MiveRix.SmartDevice
{
    /// <summary>
    /// Edits the capture region of the Noformat tab. The form is reused: the descriptor set before
    /// each ShowDialog is shown, and after it the edited one is handed back on OK, the one given
    /// on Cancel.
    /// </summary>
    public class frmIQsettings : Form
    {
        private IContainer components = null;
        private Button buttonOK;
        private Button buttonCancel;
        private Label labelTitle;
        private Label labelOffsetX;
        private Label labelOffsetY;
        private Label labelWidth;
        private Label labelHeight;
        private Label labelAspectRatio;
        private Label labelResolution;
        private TextBox textBoxOffsetX;
        private TextBox textBoxOffsetY;
        private TextBox textBoxWidth;
        private TextBox textBoxHeight;
        private TextBox textBoxAspectRatio;
        private TextBox textBoxResolution;
        private RadioButton radioButtonBinary;
        private RadioButton radioButtonGrayscale;

        private DecodeAssembly.IqImageDescriptors m_IntellImgDesc;

        public frmIQsettings()
            : this(new DecodeAssembly.IqImageDescriptors())
        {
        }

        public frmIQsettings(DecodeAssembly.IqImageDescriptors intellImgDesc)
        {
            InitializeComponent();
            IntellImgDesc_Settings = intellImgDesc;
        }

        /// <summary>
        /// Setting it shows the descriptor's values; reading it gives the edited descriptor after
        /// OK, otherwise the one last set.
        /// </summary>
        public DecodeAssembly.IqImageDescriptors IntellImgDesc_Settings
        {
            get
            {
                return m_IntellImgDesc;
            }
            set
            {
                m_IntellImgDesc = value;
                textBoxOffsetX.Text = m_IntellImgDesc.OffsetX.ToString();
                textBoxOffsetY.Text = m_IntellImgDesc.OffsetY.ToString();
                textBoxWidth.Text = m_IntellImgDesc.Width.ToString();
                textBoxHeight.Text = m_IntellImgDesc.Height.ToString();
                textBoxAspectRatio.Text = m_IntellImgDesc.AspectRatio.ToString();
                textBoxResolution.Text = m_IntellImgDesc.Resolution.ToString();
                radioButtonBinary.Checked = m_IntellImgDesc.Format == DecodeAssembly.IqImageFormats.Binary;
                radioButtonGrayscale.Checked = !radioButtonBinary.Checked;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelOffsetX = new System.Windows.Forms.Label();
            this.labelOffsetY = new System.Windows.Forms.Label();
            this.labelWidth = new System.Windows.Forms.Label();
            this.labelHeight = new System.Windows.Forms.Label();
            this.labelAspectRatio = new System.Windows.Forms.Label();
            this.labelResolution = new System.Windows.Forms.Label();
            this.textBoxOffsetX = new System.Windows.Forms.TextBox();
            this.textBoxOffsetY = new System.Windows.Forms.TextBox();
            this.textBoxWidth = new System.Windows.Forms.TextBox();
            this.textBoxHeight = new System.Windows.Forms.TextBox();
            this.textBoxAspectRatio = new System.Windows.Forms.TextBox();
            this.textBoxResolution = new System.Windows.Forms.TextBox();
            this.radioButtonBinary = new System.Windows.Forms.RadioButton();
            this.radioButtonGrayscale = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.labelTitle.Location = new System.Drawing.Point(3, 6);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(232, 20);
            this.labelTitle.Text = "Noformat Capture Region";
            this.labelTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labels and boxes, one row each
            // 
            this.InitializeRow(this.labelOffsetX, this.textBoxOffsetX, "X Offset:", 0);
            this.InitializeRow(this.labelOffsetY, this.textBoxOffsetY, "Y Offset:", 1);
            this.InitializeRow(this.labelWidth, this.textBoxWidth, "Width:", 2);
            this.InitializeRow(this.labelHeight, this.textBoxHeight, "Height:", 3);
            this.InitializeRow(this.labelAspectRatio, this.textBoxAspectRatio, "Aspect Ratio:", 4);
            this.InitializeRow(this.labelResolution, this.textBoxResolution, "Resolution:", 5);
            // 
            // radioButtonBinary
            // 
            this.radioButtonBinary.Location = new System.Drawing.Point(20, 200);
            this.radioButtonBinary.Name = "radioButtonBinary";
            this.radioButtonBinary.Size = new System.Drawing.Size(95, 20);
            this.radioButtonBinary.TabIndex = 6;
            this.radioButtonBinary.Text = "Binary";
            // 
            // radioButtonGrayscale
            // 
            this.radioButtonGrayscale.Location = new System.Drawing.Point(120, 200);
            this.radioButtonGrayscale.Name = "radioButtonGrayscale";
            this.radioButtonGrayscale.Size = new System.Drawing.Size(105, 20);
            this.radioButtonGrayscale.TabIndex = 7;
            this.radioButtonGrayscale.Text = "Grayscale";
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(30, 232);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 26);
            this.buttonOK.TabIndex = 8;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(128, 232);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 26);
            this.buttonCancel.TabIndex = 9;
            this.buttonCancel.Text = "Cancel";
            // 
            // frmIQsettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Info;
            this.ClientSize = new System.Drawing.Size(238, 267);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.radioButtonBinary);
            this.Controls.Add(this.radioButtonGrayscale);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmIQsettings";
            this.Text = "Unformatted Tab";
            this.ResumeLayout(false);
        }

        private void InitializeRow(Label label, TextBox textBox, string text, int row)
        {
            label.Location = new System.Drawing.Point(10, 32 + row * 27);
            label.Size = new System.Drawing.Size(110, 20);
            label.Text = text;
            textBox.Location = new System.Drawing.Point(125, 30 + row * 27);
            textBox.Size = new System.Drawing.Size(95, 23);
            textBox.TabIndex = row;
            this.Controls.Add(label);
            this.Controls.Add(textBox);
        }
        #endregion

        /// <summary>
        /// Takes the edited values as a new descriptor, so the one given is left as it was.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                m_IntellImgDesc = new DecodeAssembly.IqImageDescriptors(
                    Convert.ToInt32(textBoxAspectRatio.Text.Trim()),
                    Convert.ToInt32(textBoxOffsetX.Text.Trim()),
                    Convert.ToInt32(textBoxOffsetY.Text.Trim()),
                    Convert.ToInt32(textBoxWidth.Text.Trim()),
                    Convert.ToInt32(textBoxHeight.Text.Trim()),
                    Convert.ToInt32(textBoxResolution.Text.Trim()),
                    radioButtonBinary.Checked ? DecodeAssembly.IqImageFormats.Binary : DecodeAssembly.IqImageFormats.Grayscale);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Unformatted Tab", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
