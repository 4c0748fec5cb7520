/*
 * Shows five check boxes that mirror and change whether the Codabar, Code 128, Code 39, PDF-417
 * and Aztec symbologies are enabled in the decoder configuration. The constructor builds the
 * controls, then ReadSettings loads each symbology's flags and sets its box. Each box change
 * writes the new Enabled flag straight back through its SymbologyConfigurator. Each box's state at
 * load is kept so that, when the form closes, a shared dirty flag is raised if any symbology ends
 * differently from how it started.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MiveRix.Embedded.Decoding;

namespace MiveRix.SmartDevice
{
    /// <summary>
    /// Samples to demonstrate enabling/disabling the five symbologies.
    /// </summary>
    public class SymEnables : Form
    {
        private IContainer components = null;
        private MainMenu mainMenu1;
        private CheckBox checkBoxCodabar;
        private CheckBox checkBoxCode128;
        private CheckBox checkBoxCode39;
        private CheckBox checkBoxPDF;
        private CheckBox checkBoxAztec;
        private Label labelSymEnables;
        /// <summary>
        /// One configurator per symbology; each holds the Mask and Flags that ReadSettings sets and
        /// that the box handlers change and write.
        /// </summary>
        private SymbologyConfigurator aztec = new SymbologyConfigurator(SymbologyConfigurator.Symbologies.Aztec);
        private SymbologyConfigurator code128 = new SymbologyConfigurator(SymbologyConfigurator.Symbologies.Code128);
        private SymbologyConfigurator code39 = new SymbologyConfigurator(SymbologyConfigurator.Symbologies.Code39);
        private SymbologyConfigurator codabar = new SymbologyConfigurator(SymbologyConfigurator.Symbologies.Codabar);
        private SymbologyConfigurator pdf417 = new SymbologyConfigurator(SymbologyConfigurator.Symbologies.Pdf417);

        /// <summary>
        /// Box states recorded right after loading, then compared with the final states in
        /// SymEnables_Closing.
        /// </summary>
        private bool m_bAztecEnableStatusAtStart = false;
        private bool m_bCode39EnableStatusAtStart = false;
        private bool m_bCode128EnableStatusAtStart = false;
        private bool m_bCodabarEnableStatusAtStart = false;
        private bool m_bPDF417EnableStatusAtStart = false;

        public SymEnables()
        {
            InitializeComponent();
            // Must come after InitializeComponent, which creates the boxes that ReadSettings sets.
            ReadSettings();
        }

        /// <summary>
        /// Dispose of all used resources.
        /// </summary>
        /// <param name="disposing">
        /// Determines if the object should be disposed of.
        /// </param>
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
        /// Besides the layout, this attaches each box's CheckStateChanged handler and the form's
        /// Closing handler. Because they are attached before ReadSettings runs, its assignments to
        /// Checked can already trigger them.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.checkBoxCodabar = new System.Windows.Forms.CheckBox();
            this.checkBoxCode128 = new System.Windows.Forms.CheckBox();
            this.checkBoxCode39 = new System.Windows.Forms.CheckBox();
            this.checkBoxPDF = new System.Windows.Forms.CheckBox();
            this.checkBoxAztec = new System.Windows.Forms.CheckBox();
            this.labelSymEnables = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // checkBoxCodabar
            // 
            this.checkBoxCodabar.Location = new System.Drawing.Point(30, 55);
            this.checkBoxCodabar.Name = "checkBoxCodabar";
            this.checkBoxCodabar.Size = new System.Drawing.Size(175, 20);
            this.checkBoxCodabar.TabIndex = 0;
            this.checkBoxCodabar.Text = "Codabar Enabled";
            this.checkBoxCodabar.CheckStateChanged += new System.EventHandler(this.checkBoxCodabar_CheckStateChanged);
            // 
            // checkBoxCode128
            // 
            this.checkBoxCode128.Location = new System.Drawing.Point(30, 82);
            this.checkBoxCode128.Name = "checkBoxCode128";
            this.checkBoxCode128.Size = new System.Drawing.Size(196, 20);
            this.checkBoxCode128.TabIndex = 1;
            this.checkBoxCode128.Text = "Code 128/EAN 128 Enabled";
            this.checkBoxCode128.CheckStateChanged += new System.EventHandler(this.checkBoxCode128_CheckStateChanged);
            // 
            // checkBoxCode39
            // 
            this.checkBoxCode39.Location = new System.Drawing.Point(30, 109);
            this.checkBoxCode39.Name = "checkBoxCode39";
            this.checkBoxCode39.Size = new System.Drawing.Size(175, 20);
            this.checkBoxCode39.TabIndex = 2;
            this.checkBoxCode39.Text = "Code 39 Enabled";
            this.checkBoxCode39.CheckStateChanged += new System.EventHandler(this.checkBoxCode39_CheckStateChanged);
            // 
            // checkBoxPDF
            // 
            this.checkBoxPDF.Location = new System.Drawing.Point(30, 136);
            this.checkBoxPDF.Name = "checkBoxPDF";
            this.checkBoxPDF.Size = new System.Drawing.Size(175, 20);
            this.checkBoxPDF.TabIndex = 3;
            this.checkBoxPDF.Text = "PDF-417 Code Enabled";
            this.checkBoxPDF.CheckStateChanged += new System.EventHandler(this.checkBoxPDF_CheckStateChanged);
            // 
            // checkBoxAztec
            // 
            this.checkBoxAztec.Location = new System.Drawing.Point(30, 163);
            this.checkBoxAztec.Name = "checkBoxAztec";
            this.checkBoxAztec.Size = new System.Drawing.Size(175, 20);
            this.checkBoxAztec.TabIndex = 4;
            this.checkBoxAztec.Text = "Aztec Code Enabled";
            this.checkBoxAztec.CheckStateChanged += new System.EventHandler(this.checkBoxAztec_CheckStateChanged);
            // 
            // labelSymEnables
            // 
            this.labelSymEnables.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.labelSymEnables.Location = new System.Drawing.Point(3, 24);
            this.labelSymEnables.Name = "labelSymEnables";
            this.labelSymEnables.Size = new System.Drawing.Size(232, 20);
            this.labelSymEnables.Text = "IQ Bar Code Symbologies";
            this.labelSymEnables.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // SymEnables
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Info;
            this.ClientSize = new System.Drawing.Size(238, 267);
            this.Controls.Add(this.labelSymEnables);
            this.Controls.Add(this.checkBoxAztec);
            this.Controls.Add(this.checkBoxPDF);
            this.Controls.Add(this.checkBoxCode39);
            this.Controls.Add(this.checkBoxCode128);
            this.Controls.Add(this.checkBoxCodabar);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SymEnables";
            this.Text = "Enable/Disable Symbologies";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SymEnables_Closing);
            this.ResumeLayout(false);

        }
        #endregion

        private void ReadSettings()
        {
            /*
             * Checking the current setting of this specific bit in the flags.
             * 
             */
            aztec.Mask = SymbologyConfigurator.BitMasks.Mask91_96Enable;
            // Reads the Main setup into Flags using the mask set just above; the box is then
            // checked when the Enabled bit is set.
            aztec.ReadConfig(DecodeAssembly.SetupTypes.Main);
            // When the stored flag is set, assigning true here raises CheckStateChanged, so
            // checkBoxAztec_CheckStateChanged runs now and writes back the flags just read, with
            // only the Mask narrowed.
            checkBoxAztec.Checked = ((aztec.Flags & SymbologyConfigurator.SymbologyFlags.Enabled) > 0);
            // Recorded after the assignment, so it matches what the box shows rather than the
            // default false.
            m_bAztecEnableStatusAtStart = checkBoxAztec.Checked;

            // The same four steps repeat for each remaining symbology, in the order Codabar, Code
            // 128, Code 39, PDF-417.
            codabar.Mask = SymbologyConfigurator.BitMasks.Mask91_96Enable;
            codabar.ReadConfig(DecodeAssembly.SetupTypes.Main);
            checkBoxCodabar.Checked = ((codabar.Flags & SymbologyConfigurator.SymbologyFlags.Enabled) > 0);
            m_bCodabarEnableStatusAtStart = checkBoxCodabar.Checked;

            code128.Mask = SymbologyConfigurator.BitMasks.Mask91_96Enable;
            code128.ReadConfig(DecodeAssembly.SetupTypes.Main);
            checkBoxCode128.Checked = ((code128.Flags & SymbologyConfigurator.SymbologyFlags.Enabled) > 0);
            m_bCode128EnableStatusAtStart = checkBoxCode128.Checked;

            code39.Mask = SymbologyConfigurator.BitMasks.Mask91_96Enable;
            code39.ReadConfig(DecodeAssembly.SetupTypes.Main);
            checkBoxCode39.Checked = ((code39.Flags & SymbologyConfigurator.SymbologyFlags.Enabled) > 0);
            m_bCode39EnableStatusAtStart = checkBoxCode39.Checked;

            pdf417.Mask = SymbologyConfigurator.BitMasks.Mask91_96Enable;
            pdf417.ReadConfig(DecodeAssembly.SetupTypes.Main);
            checkBoxPDF.Checked = ((pdf417.Flags & SymbologyConfigurator.SymbologyFlags.Enabled) > 0);
            m_bPDF417EnableStatusAtStart = checkBoxPDF.Checked;
        }

        /// <summary>
        /// Narrows Mask by AND with BitMasks.Enable, which changes it only on the first call. It
        /// then sets or clears only the Enabled bit and writes at once, so every click reaches the
        /// configuration whether or not the form is later closed.
        /// </summary>
        private void checkBoxCodabar_CheckStateChanged(object sender, EventArgs e)
        {
            /*
             * if the box is checked, enable the symbology
             * if the box is unchecked, disable the symbology
             */
            codabar.Mask &= SymbologyConfigurator.BitMasks.Enable;

            if (checkBoxCodabar.Checked)
            {
                codabar.Flags |= SymbologyConfigurator.SymbologyFlags.Enabled;
            }
            else
            {
                // Clearing with AND NOT leaves every other flag bit as it was read.
                codabar.Flags &= ~SymbologyConfigurator.SymbologyFlags.Enabled;
            }

            codabar.WriteConfig();
        }

        /// <summary>
        /// Same steps as the Codabar handler, applied to code128.
        /// </summary>
        private void checkBoxCode128_CheckStateChanged(object sender, EventArgs e)
        {
            /*
             * if the box is checked, enable the symbology
             * if the box is unchecked, disable the symbology
             */
            code128.Mask &= SymbologyConfigurator.BitMasks.Enable;

            if (checkBoxCode128.Checked)
            {
                code128.Flags |= SymbologyConfigurator.SymbologyFlags.Enabled;
            }
            else
            {
                code128.Flags &= ~SymbologyConfigurator.SymbologyFlags.Enabled;
            }

            code128.WriteConfig();
        }

        /// <summary>
        /// Same steps as the Codabar handler, applied to code39.
        /// </summary>
        private void checkBoxCode39_CheckStateChanged(object sender, EventArgs e)
        {
            /*
             * if the box is checked, enable the symbology
             * if the box is unchecked, disable the symbology
             */
            code39.Mask &= SymbologyConfigurator.BitMasks.Enable;

            if (checkBoxCode39.Checked)
            {
                code39.Flags |= SymbologyConfigurator.SymbologyFlags.Enabled;
            }
            else
            {
                code39.Flags &= ~SymbologyConfigurator.SymbologyFlags.Enabled;
            }

            code39.WriteConfig();
        }

        /// <summary>
        /// Same steps as the Codabar handler, applied to pdf417.
        /// </summary>
        private void checkBoxPDF_CheckStateChanged(object sender, EventArgs e)
        {
            /*
             * if the box is checked, enable the symbology
             * if the box is unchecked, disable the symbology
             */
            pdf417.Mask &= SymbologyConfigurator.BitMasks.Enable;

            if (checkBoxPDF.Checked)
            {
                pdf417.Flags |= SymbologyConfigurator.SymbologyFlags.Enabled;
            }
            else
            {
                pdf417.Flags &= ~SymbologyConfigurator.SymbologyFlags.Enabled;
            }

            pdf417.WriteConfig();
        }

        /// <summary>
        /// Same steps as the Codabar handler, applied to aztec.
        /// </summary>
        private void checkBoxAztec_CheckStateChanged(object sender, EventArgs e)
        {
            /*
             * if the box is checked, enable the symbology
             * if the box is unchecked, disable the symbology
             */
            aztec.Mask &= SymbologyConfigurator.BitMasks.Enable;

            if (checkBoxAztec.Checked)
            {
                aztec.Flags |= SymbologyConfigurator.SymbologyFlags.Enabled;
            }
            else
            {
                aztec.Flags &= ~SymbologyConfigurator.SymbologyFlags.Enabled;
            }

            aztec.WriteConfig();
        }

        /// <summary>
        /// Only ever sets DataDirty to true, never clears it. A box turned on and then off again
        /// equals its start value and raises nothing, even though WriteConfig was called twice.
        /// </summary>
        private void SymEnables_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Aztec
            if( m_bAztecEnableStatusAtStart != checkBoxAztec.Checked )
            {
                Classes.clsGlobals.DataDirty = true ;
            }

            // Codabar
            if( m_bCodabarEnableStatusAtStart != checkBoxCodabar.Checked )
            {
                Classes.clsGlobals.DataDirty = true ;
            }

            // Code 128
            if( m_bCode128EnableStatusAtStart != checkBoxCode128.Checked )
            {
                Classes.clsGlobals.DataDirty = true ;
            }

            // Code 39
            if( m_bCode39EnableStatusAtStart != checkBoxCode39.Checked )
            {
                Classes.clsGlobals.DataDirty = true ;
            }

            // PDF 417
            if( m_bPDF417EnableStatusAtStart != checkBoxPDF.Checked )
            {
                Classes.clsGlobals.DataDirty = true ;
            }
        }
    }
}
