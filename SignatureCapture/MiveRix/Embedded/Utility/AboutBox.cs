using System;
using System.Windows.Forms;
using System.Reflection;

namespace MiveRix.Embedded.Utility
{
    public partial class AboutBox : Form
    {
        /// <summary>
        /// Instantiates a new instance of the AboutBox class.
        /// </summary>
        /// <remarks>
        /// Instantiates a new instance of the AboutBox class.
        /// </remarks>
        public AboutBox()
        {
            try
            {
                // With this constructor the portrait flag stays false, so OnLoad shows the
                // landscape panel with empty texts unless the properties are set first.
                this.m_appName = string.Empty;
                this.m_assVersion = string.Empty;
                this.m_appCopyright = string.Empty;

                InitializeComponent();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public AboutBox(System.Reflection.Assembly oAssembly, bool bPortrait)
        {
            try
            {
                m_appName = oAssembly.GetName().Name;
                m_assVersion = oAssembly.GetName().Version.ToString();
                m_appCopyright = ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(oAssembly,
                                        typeof(AssemblyCopyrightAttribute))).Copyright;
                m_bPortrait = bPortrait;

                InitializeComponent();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private string m_appName;
        private string m_assVersion;
        private string m_appCopyright;
        private bool m_bPortrait;


        public string ApplicationName
        {
            get { return m_appName; }
            set { m_appName = value; }
        }

        public string AssemblyVersion
        {
            get { return m_assVersion; }
            set { m_assVersion = value; }
        }

        public string AssemblyCopyrightAttribute
        {
            get { return m_appCopyright; }
            set { m_appCopyright = value; }
        }

        public bool IsPortrait
        {
            get { return m_bPortrait; }
            set { m_bPortrait = value; }
        }

        private void btn_Click(object sender, EventArgs e)
        {
            try
            { Close(); }
            catch (Exception ex)
            { throw ex; }
        }

        private void AboutBox_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // The designer sets KeyPreview, so Escape reaches this handler even while a button
                // has focus.
                if (e.KeyCode == Keys.Escape)
                {
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                this.Text = m_appName;

                string sCopyright = "Ver. " + m_assVersion + "\r\n\r\n";
                sCopyright += m_appCopyright;

                if (m_bPortrait)
                {
                    // Both panels start hidden in the designer; only the chosen one is docked to
                    // fill the form and made visible, so the other stays hidden at its designer
                    // position.
                    pnPor.Dock = DockStyle.Fill;
                    lblPorName.Text = m_appName;
                    lblPor.Text = sCopyright;
                    pnPor.Visible = true;
                }
                else
                {
                    pnLan.Dock = DockStyle.Fill;
                    lblLanName.Text = m_appName;
                    lblLan.Text = sCopyright;
                    pnLan.Visible = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }
    }
}
