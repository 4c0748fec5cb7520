// Stand-in for the symbology settings of the handheld's scanner SDK. Whether a symbology is
// enabled is one state for the whole program, shared by DecodeAssembly.EnableSymbology, this
// class, ConfigureFromExm and the symbology control. A symbology nobody has set is enabled.
using System;
using System.Collections.Generic;

namespace MiveRix.Embedded.Decoding
{
    public partial class SymbologyConfigurator
    {
        // Every spelling the demos use.
        public enum Symbologies { All, AztecDecode, Aztec, Code128, Code39, Codabar, PDF417, Pdf417, QR, DataMatrix, Code93, EAN13, UPCA, Int2of5 }

        public enum OCRFonts { Disable, A, B, Money }

        private static readonly Dictionary<string, bool> s_Enabled = new Dictionary<string, bool>();

        internal static bool IsEnabled(string symbology)
        {
            bool enabled;
            lock (s_Enabled)
                return !s_Enabled.TryGetValue(ScannerLine.SymbologyKey(symbology), out enabled) || enabled;
        }

        internal static void SetEnabled(string symbology, bool enable)
        {
            lock (s_Enabled)
                s_Enabled[ScannerLine.SymbologyKey(symbology)] = enable;
        }

        internal static void SetEnabled(Symbologies symbology, bool enable)
        {
            if (symbology != Symbologies.All)
            {
                SetEnabled(symbology.ToString(), enable);
                return;
            }
            foreach (string name in Enum.GetNames(typeof(Symbologies)))
                if (name != "All")
                    SetEnabled(name, enable);
        }
    }
}
