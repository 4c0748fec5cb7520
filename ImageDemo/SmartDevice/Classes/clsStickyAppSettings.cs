/*
 * Holds application settings as read/write properties for sound, auto-send, preview, aimer,
 * illumination, scroll bars, zoom, border width and profile. Most setters store any value.
 * BorderWidth and Profile silently ignore values outside their allowed set and keep the previous
 * one.
 */
using System.Xml.Serialization;

namespace MiveRix.SmartDevice.Classes
{
    class clsStickyAppSettings
    {
        private bool m_bSound;
        public bool Sound
        {
            get { return m_bSound; }
            set { m_bSound = value; }
        }

        private bool m_bAutoSend;
        public bool AutoSend
        {
            get { return m_bAutoSend; }
            set { m_bAutoSend = value; }
        }

        private bool m_bAutoSendPreview;
        public bool AutoSendPreview
        {
            get { return m_bAutoSendPreview; }
            set { m_bAutoSendPreview = value; }
        }

        private bool m_bAimer;
        public bool Aimer
        {
            get { return m_bAimer; }
            set { m_bAimer = value; }
        }

        private bool m_bIllumination;
        public bool Illumination
        {
            get { return m_bIllumination; }
            set { m_bIllumination = value; }
        }

        private int m_iBorderWidth;
        public int BorderWidth
        {
            get { return m_iBorderWidth; }
            set
            {
                // Only 0, 1 or 2 are accepted; for example, setting 3 or -1 leaves the field
                // unchanged, and it stays 0 until a valid value is set.
                if (value >= 0 && value <= 2)
                    m_iBorderWidth = value;
            }
        }

        private string m_strProfile;
        public string Profile
        {
            get { return m_strProfile; }
            set
            {
                // Matching is exact and case-sensitive, so "normal" is dropped, and Profile stays
                // null until one of these six names is set.
                switch (value)
                {
                    case "Normal":
                    case "Distant":
                    case "Document":
                    case "Low Light":
                    case "Signature (BW)":
                    case "Signature (GS)":
                        m_strProfile = value;
                        break;
                    default:
                        break;
                }
            }
        }

        private bool m_bScrollBars;
        public bool ScrollBars
        {
            get { return m_bScrollBars; }
            set { m_bScrollBars = value; }
        }

        private bool m_bZoom;
        public bool Zoom
        {
            get { return m_bZoom; }
            set { m_bZoom = value; }
        }
    }
}
