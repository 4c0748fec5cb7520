// Stand-in for the symbology settings control of the handheld's scanner SDK: it lists the
// symbologies of the settings file's Symbology section, each with a check box for its Enable key,
// and writes the checks back to the file on PersistSymbologySettings. ConfigureFromExm then applies
// the file to the decoder.
using System;
using System.Windows.Forms;
using System.Xml;

namespace MiveRix.Embedded.Decoding
{
    public class SymbologyConfiguratorUserControl : UserControl
    {
        private const string SymbologySections = "ConfigDoc/Section[@name='Symbology']/Section";

        private readonly CheckedListBox m_List = new CheckedListBox();
        private string m_ExmFilePathName = String.Empty;

        public SymbologyConfiguratorUserControl()
        {
            m_List.Dock = DockStyle.Fill;
            m_List.CheckOnClick = true;
            m_List.IntegralHeight = false;
            Controls.Add(m_List);
        }

        /// <summary>The settings file; setting it lists its symbologies. Empty lists none.</summary>
        public string ExmFilePathName
        {
            get { return m_ExmFilePathName; }
            set
            {
                m_ExmFilePathName = value ?? String.Empty;
                m_List.Items.Clear();
                if (m_ExmFilePathName.Length == 0)
                    return;
                XmlDocument doc = new XmlDocument();
                doc.Load(m_ExmFilePathName);
                foreach (XmlElement section in doc.SelectNodes(SymbologySections))
                {
                    XmlNode enable = section.SelectSingleNode("Key[@id='Enable']");
                    if (enable != null)
                        m_List.Items.Add(section.GetAttribute("name"), enable.InnerText.Trim() == "true");
                }
            }
        }

        /// <summary>Writes the checks to the Enable keys of the file; without a file there is nothing to write.</summary>
        public void PersistSymbologySettings()
        {
            if (m_ExmFilePathName.Length == 0)
                return;
            XmlDocument doc = new XmlDocument();
            doc.Load(m_ExmFilePathName);
            for (int i = 0; i < m_List.Items.Count; i++)
            {
                XmlNode enable = doc.SelectSingleNode(SymbologySections + "[@name='" + m_List.Items[i] + "']/Key[@id='Enable']");
                if (enable != null)
                    enable.InnerText = m_List.GetItemChecked(i) ? "true" : "false";
            }
            doc.Save(m_ExmFilePathName);
        }
    }
}
