/*
 * Reads and writes values in an XML configuration file whose path is fixed at construction. Each
 * public method loads the whole file again, finds one node with an XPath query, and then returns
 * its text, returns its child elements as id/value pairs, or replaces its text and saves the file;
 * nothing is cached, so a read after a write sees the new value.
 */
using System;
using System.Collections.Specialized;
using System.Xml;

namespace MiveRix.SmartDevice.Component
{
    public class ConfigurationManagerEXM : IDisposable
    {
        /// <summary>
        /// Path used by every Load and Save; the file is opened only inside the methods, not by the
        /// constructor.
        /// </summary>
        private readonly String m_ExmFilePathName;

        public ConfigurationManagerEXM(String l_ExmFilePathName)
        {
            try
            {
                m_ExmFilePathName = l_ExmFilePathName;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void Dispose()
        {
            try
            {
                System.GC.SuppressFinalize(this);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public NameValueCollection ReadSection(String l_XPathQuery)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                // With the resolver set to null, no DTD or external entity is fetched while the
                // file loads.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(m_ExmFilePathName);

                NameValueCollection nameValueCollection = new NameValueCollection();

                XmlNode xmlNode = xmlDocument.SelectSingleNode(l_XPathQuery);
                // Each child must be an element with an id attribute; a comment child fails the
                // cast, and a missing id or an unmatched query throws. Duplicate ids append, so
                // two children with id a and texts 1 and 2 give "1,2" for a.
                foreach (XmlElement xmlElement in xmlNode.ChildNodes)
                {
                    nameValueCollection.Add(xmlElement.Attributes.GetNamedItem("id").Value.Trim(),
                                     xmlElement.InnerText.Trim());
                }

                return nameValueCollection;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public String ReadSetting(String l_XPathQuery)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(m_ExmFilePathName);

                XmlNode xmlNode = xmlDocument.SelectSingleNode(l_XPathQuery);

                // The text is returned untrimmed, unlike the values ReadSection trims.
                return xmlNode.InnerText;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void WriteSetting(String l_XPathQuery, String l_ElementValue)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(m_ExmFilePathName);

                XmlNode xmlNode = xmlDocument.SelectSingleNode(l_XPathQuery);
                // Setting InnerText replaces any child nodes with one text node; an unmatched
                // query throws here, before the file is saved.
                xmlNode.InnerText = l_ElementValue;

                // save data to EXM config file
                xmlDocument.Save(m_ExmFilePathName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
