// Stand-in for the per-symbology configuration object of the handheld's scanner SDK, as the IQ
// image demo uses it: ReadConfig copies the symbology's enable state (the shared state of
// SymbologyConfigurator.cs) into Flags, WriteConfig sets it from Flags. Mask chooses what the two
// act on; only the enable bit is kept by this stand-in, the other settings have no effect here.
using System;

namespace MiveRix.Embedded.Decoding
{
    public partial class SymbologyConfigurator
    {
        [Flags]
        public enum BitMasks { Enable = 1, Status = 1, Mask91_96Enable = 3, All = 0xFF }

        [Flags]
        public enum SymbologyFlags { Enabled = 1 }

        private readonly Symbologies m_Symbology;
        private BitMasks m_Mask = BitMasks.All;
        private SymbologyFlags m_Flags;

        public SymbologyConfigurator(Symbologies symbology)
        {
            m_Symbology = symbology;
        }

        public BitMasks Mask
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public SymbologyFlags Flags
        {
            get { return m_Flags; }
            set { m_Flags = value; }
        }

        /// <summary>Reads the settings that Mask selects; where they are kept (setup type) is one state here.</summary>
        public void ReadConfig(DecodeAssembly.SetupTypes setupType)
        {
            if ((m_Mask & BitMasks.Enable) == 0)
                return;
            if (IsEnabled(m_Symbology.ToString()))
                m_Flags |= SymbologyFlags.Enabled;
            else
                m_Flags &= ~SymbologyFlags.Enabled;
        }

        /// <summary>Writes the settings that Mask selects.</summary>
        public void WriteConfig()
        {
            if ((m_Mask & BitMasks.Enable) != 0)
                SetEnabled(m_Symbology, (m_Flags & SymbologyFlags.Enabled) != 0);
        }
    }
}
