// Stand-in for the decoder settings of the handheld's scanner SDK that ScanDemo uses: the decode
// mode, scanning lights, OCR and centering window, set from the settings file (ConfigureFromExm)
// or by the program, held and reported back; the engine's revisions; and SaveLastImage, which
// writes the picture of the last decoded line of SCANNER_INPUT.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;
using MiveRix.Embedded.Hardware;

namespace MiveRix.Embedded.Decoding
{
    public enum ExmDecodeSection { Default, Symbology, Property }

    public partial class DecodeAssembly
    {
        public enum DecodeModes { ALD, FullOmni, QuickOmni }

        public enum OcrFormats { Disable, A, B, Money }

        public enum ScanningLightsModes { None, AimerOnly, AimerAndIllumination }

        public enum IqImageFileFormats { Auto }

        public class CenteringWindow
        {
            public CenteringWindow(int left, int top, int right, int bottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
            }

            public int Left { get; internal set; }
            public int Top { get; internal set; }
            public int Right { get; internal set; }
            public int Bottom { get; internal set; }
        }

        /// <summary>Where SaveLastImage writes, without the extension of the picture's format.</summary>
        internal const string LastImagePath = @"\My Documents\LastImage";

        private DecodeModes m_DecodeMode = DecodeModes.FullOmni;
        private ScanningLightsModes m_ScanningLightsMode = ScanningLightsModes.AimerAndIllumination;
        private SymbologyConfigurator.OCRFonts m_OcrFont = SymbologyConfigurator.OCRFonts.Disable;
        private string m_OcrTemplate = String.Empty, m_OcrGroupG = String.Empty, m_OcrGroupH = String.Empty, m_OcrCheckChar = String.Empty;
        private bool m_Centering;
        private readonly CenteringWindow m_CenteringWindow = new CenteringWindow(0, 0, 0, 0);
        private readonly Dictionary<string, string> m_DecodeKeys = new Dictionary<string, string>();

        public DecodeModes DecodeMode
        {
            get { return m_DecodeMode; }
            set { m_DecodeMode = value; }
        }

        public ScanningLightsModes ScanningLightsMode
        {
            get { return m_ScanningLightsMode; }
            set { m_ScanningLightsMode = value; }
        }

        public string ApiRevision
        {
            get { return Revision(); }
        }

        public string ScanDriverRevision
        {
            get { return Revision(); }
        }

        // Engine properties the settings file may carry in Property/Decode; unset, they keep the engine's defaults.
        public int DecodeAttemptLimit { get { return DecodeKey("DecodeAttemptLimit", 0); } }
        public int MaxMessageChars { get { return DecodeKey("MaxMessageChars", 4096); } }
        public int ExposureMode { get { return DecodeKey("ExposureMode", 0); } }
        public int LinearRange { get { return DecodeKey("LinearRange", 3); } }
        public int PrintWeight { get { return DecodeKey("PrintWeight", 4); } }
        public int SearchTimeLimit { get { return DecodeKey("SearchTimeLimit", 400); } }
        public bool VideoReverse { get { return DecodeKey("VideoReverse", 0) != 0; } }

        internal static string Revision()
        {
            return typeof(DecodeAssembly).Assembly.GetName().Version.ToString();
        }

        private int DecodeKey(string key, int defaultValue)
        {
            string value;
            int result;
            if (m_DecodeKeys.TryGetValue(key, out value) && Int32.TryParse(value, out result))
                return result;
            if (value == "true")
                return 1;
            return defaultValue;
        }

        public void GetOcr(ref SymbologyConfigurator.OCRFonts font, ref string template, ref string groupG, ref string groupH, ref string checkChar)
        {
            font = m_OcrFont;
            template = m_OcrTemplate;
            groupG = m_OcrGroupG;
            groupH = m_OcrGroupH;
            checkChar = m_OcrCheckChar;
        }

        /// <summary>An OCR line of SCANNER_INPUT reads only while an OCR font is set.</summary>
        public void SetOcr(SymbologyConfigurator.OCRFonts font, string template, string groupG, string groupH, string checkChar)
        {
            m_OcrFont = font;
            m_OcrTemplate = template ?? String.Empty;
            m_OcrGroupG = groupG ?? String.Empty;
            m_OcrGroupH = groupH ?? String.Empty;
            m_OcrCheckChar = checkChar ?? String.Empty;
            SymbologyConfigurator.SetEnabled("OCR", font != SymbologyConfigurator.OCRFonts.Disable);
        }

        public void GetDecodeCenteringWindow(SetupTypes setup, ref bool enabled, CenteringWindow window)
        {
            enabled = m_Centering;
            window.Left = m_CenteringWindow.Left;
            window.Top = m_CenteringWindow.Top;
            window.Right = m_CenteringWindow.Right;
            window.Bottom = m_CenteringWindow.Bottom;
        }

        /// <summary>
        /// Applies the Property section (decode mode, scan timeout, lights, OCR, the centering window
        /// of this engine's series) and/or the Symbology section (the enables) of a settings file to
        /// assembly. A file or value that cannot be applied gives a DecodeException.
        /// </summary>
        public void ConfigureFromExm(ref DecodeAssembly assembly, string exmPath, ExmDecodeSection section)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(exmPath);
                if (section != ExmDecodeSection.Symbology)
                    assembly.ApplyProperty(doc);
                if (section != ExmDecodeSection.Property)
                {
                    foreach (XmlElement symbology in doc.SelectNodes("ConfigDoc/Section[@name='Symbology']/Section"))
                    {
                        XmlNode enable = symbology.SelectSingleNode("Key[@id='Enable']");
                        if (enable != null)
                            SymbologyConfigurator.SetEnabled(symbology.GetAttribute("id"), Boolean.Parse(enable.InnerText.Trim()));
                    }
                }
            }
            catch (Exception e)
            {
                throw new DecodeException(ResultCodes.InvalidConfiguration, exmPath + ": " + e.Message);
            }
        }

        private void ApplyProperty(XmlDocument doc)
        {
            XmlNode decode = doc.SelectSingleNode("ConfigDoc/Section[@name='Property']/Section[@name='Decode']");
            if (decode == null)
                return;
            m_DecodeKeys.Clear();
            foreach (XmlNode key in decode.SelectNodes("Key"))
                m_DecodeKeys[((XmlElement)key).GetAttribute("id")] = key.InnerText.Trim();

            string value;
            if (m_DecodeKeys.TryGetValue("DecodeMode", out value))
                DecodeMode = (DecodeModes)Enum.Parse(typeof(DecodeModes), value);
            if (m_DecodeKeys.TryGetValue("ScanTimeout", out value))
                ScanTimeout = Int32.Parse(value);
            if (m_DecodeKeys.TryGetValue("ScanningLightsMode", out value))
                ScanningLightsMode = (ScanningLightsModes)Enum.Parse(typeof(ScanningLightsModes), value);

            XmlNode ocr = decode.SelectSingleNode("Section[@name='OCR']");
            if (ocr != null)
            {
                string font = Text(ocr, "OcrFont", OcrFormats.Disable.ToString());
                SetOcr((SymbologyConfigurator.OCRFonts)Enum.Parse(typeof(SymbologyConfigurator.OCRFonts), font),
                    Text(ocr, "Template", m_OcrTemplate), Text(ocr, "GroupG", m_OcrGroupG),
                    Text(ocr, "GroupH", m_OcrGroupH), Text(ocr, "CheckChar", m_OcrCheckChar));
            }

            XmlNode centering = decode.SelectSingleNode("Section[@name='Centering (Series " + EngineSeries(Device.Imager) + " Image Engine)']");
            if (centering != null)
            {
                m_Centering = Boolean.Parse(Text(centering, "Enable", "false"));
                m_CenteringWindow.Left = Int32.Parse(Text(centering, "Left", "0"));
                m_CenteringWindow.Top = Int32.Parse(Text(centering, "Top", "0"));
                m_CenteringWindow.Right = Int32.Parse(Text(centering, "Right", "0"));
                m_CenteringWindow.Bottom = Int32.Parse(Text(centering, "Bottom", "0"));
            }
        }

        private static string Text(XmlNode section, string key, string defaultValue)
        {
            XmlNode node = section.SelectSingleNode("Key[@id='" + key + "']");
            return node == null ? defaultValue : node.InnerText.Trim();
        }

        /// <summary>The image engine series from the engine id: IT4x00 engines are 4000, IT5x00 are 5000.</summary>
        private static string EngineSeries(Imager imager)
        {
            string id = imager.EngineId.ToUpperInvariant();
            return id.StartsWith("IMAGER4") || id.StartsWith("IMAGERIT4") ? "4000" : "5000";
        }

        /// <summary>
        /// Writes the picture of the last decoded line (its third field) to \My Documents\LastImage,
        /// in the picture's own format.
        /// </summary>
        public void SaveLastImage(IqImageFileFormats format)
        {
            ScannerLine line = m_LastLine;
            if (line == null || line.PicturePath == null)
                throw new InvalidOperationException("The last read has no image.");
            using (Image picture = Image.FromFile(line.PicturePath))
            {
                ImageFormat imageFormat = picture.RawFormat;
                string extension;
                if (imageFormat.Equals(ImageFormat.Jpeg)) extension = ".jpg";
                else if (imageFormat.Equals(ImageFormat.Png)) extension = ".png";
                else if (imageFormat.Equals(ImageFormat.Gif)) extension = ".gif";
                else { extension = ".bmp"; imageFormat = ImageFormat.Bmp; }
                // Through a stream, so the device path maps like every other file the programs open.
                using (System.IO.Stream file = System.IO.File.Create(LastImagePath + extension))
                    picture.Save(file, imageFormat);
            }
        }
    }

    public class DecodeVersionInfo : IDisposable
    {
        public enum DecodeLayer { DecodeEngine, ScanInterface, ScanDriver }

        /// <summary>Every layer of the stand-in is this one assembly, so each reports its version.</summary>
        public string GetDecodeVersion(DecodeLayer layer)
        {
            return DecodeAssembly.Revision();
        }

        public void Dispose()
        {
        }
    }
}
