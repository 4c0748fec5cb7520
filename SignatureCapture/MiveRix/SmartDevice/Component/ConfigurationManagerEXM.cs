/*
 * Reads and edits an XML file by XPath. Every call reloads the file from disk with external
 * resolution turned off, so edits made elsewhere are seen and no cache has to be kept in step. The
 * constructor only stores the path; a missing file or an XPath that matches nothing shows up as an
 * exception from the first read or write.
 */
using System;
using System.Xml;
using System.Collections.Specialized;


namespace MiveRix.SmartDevice.Component
{
    /// <summary>
    /// Enables us to read as well as edit the manifest file (XML format).
    /// </summary>
    public class ConfigurationManagerEXM : IDisposable
    {
        private readonly string m_ExmFilePathName;
        public ConfigurationManagerEXM(string l_ExmFilePathName) { try { m_ExmFilePathName = l_ExmFilePathName; } catch (Exception ex) { throw ex; } }
        public void Dispose()
        {
            try
            {
                GC.SuppressFinalize(this);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public NameValueCollection ReadSection(string l_XPathQuery)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(m_ExmFilePathName);
                NameValueCollection nvCollection = new NameValueCollection();
                XmlNode node = doc.SelectSingleNode(l_XPathQuery);

                // Every child of the matched node must be an element with an id attribute; a text
                // or comment child fails the cast and a missing id throws. Duplicate ids are kept,
                // so Get joins their values, e.g. x and y become "x,y".
                foreach (XmlElement element in node.ChildNodes)
                {
                    nvCollection.Add(element.Attributes.GetNamedItem("id").Value.Trim(), element.InnerText.Trim());
                }
                return nvCollection;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public string ReadSetting(string l_XPathQuery)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(m_ExmFilePathName);
                XmlNode node = doc.SelectSingleNode(l_XPathQuery);
                return node.InnerText;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <param name="l_ElementValue">The value of the attribute that we want to write.</param>
        public void WriteSetting(string l_XPathQuery, string l_ElementValue)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(m_ExmFilePathName);
                XmlNode node = doc.SelectSingleNode(l_XPathQuery);
                // Setting InnerText replaces any child nodes of the target with a single text
                // value, and then the whole document is saved back to the same path.
                node.InnerText = l_ElementValue;
                doc.Save(m_ExmFilePathName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
