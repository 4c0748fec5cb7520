// Stand-in for the symbols in front of the handheld's scanner: the file named by SCANNER_INPUT
// holds one symbol a line, "<symbology> TAB <data>", with a third field, the path of its
// picture (absolute, or relative to this file), for image captures. Each read takes the next
// line. In the data, \r, \n and \t stand for a carriage return, a line feed and a tab.
using System;
using System.Collections.Generic;
using System.IO;

namespace MiveRix.Embedded.Decoding
{
    internal sealed class ScannerLine
    {
        internal string Symbology;
        internal string Data;
        internal string PicturePath;

        /// <summary>The symbology in a form that does not depend on spelling: "PDF417", "Pdf417" and "pdf-417" are one.</summary>
        internal string Key
        {
            get { return SymbologyKey(Symbology); }
        }

        internal static string SymbologyKey(string name)
        {
            var key = new System.Text.StringBuilder();
            foreach (char c in name.ToLowerInvariant())
                if (Char.IsLetterOrDigit(c))
                    key.Append(c);
            string k = key.ToString();
            switch (k)
            {
                case "aztecdecode": return "aztec";
                case "qrcode": return "qr";
                case "datamatrix": return "dm";
                default: return k;
            }
        }
    }

    internal static class ScannerInput
    {
        private static int s_Next;
        private static readonly object s_Lock = new object();

        // Code ID (the scanner's own one-letter symbology mark) and AIM ID (ISO/IEC 15424) by symbology key.
        private static readonly Dictionary<string, string[]> s_Ids = new Dictionary<string, string[]>
        {
            { "code128", new[] { "j", "]C0" } },
            { "qr", new[] { "s", "]Q1" } },
            { "pdf417", new[] { "r", "]L2" } },
            { "code39", new[] { "b", "]A0" } },
            { "codabar", new[] { "a", "]F0" } },
            { "code93", new[] { "i", "]G0" } },
            { "ean13", new[] { "d", "]E0" } },
            { "upca", new[] { "c", "]E0" } },
            { "dm", new[] { "w", "]d1" } },
            { "aztec", new[] { "z", "]z0" } },
            { "int2of5", new[] { "e", "]I0" } },
        };

        /// <summary>The next line of SCANNER_INPUT, or null when there is none left.</summary>
        internal static ScannerLine Next()
        {
            string path = Environment.GetEnvironmentVariable("SCANNER_INPUT");
            if (String.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            lock (s_Lock)
            {
                string[] lines = File.ReadAllLines(path);
                while (s_Next < lines.Length)
                {
                    string[] fields = lines[s_Next++].Split('\t');
                    if (fields.Length < 2 || fields[0].Trim().Length == 0)
                        continue;
                    string picture = fields.Length > 2 ? fields[2].Trim() : "";
                    return new ScannerLine
                    {
                        Symbology = fields[0].Trim(),
                        Data = fields[1].Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t"),
                        // A picture path is relative to the input file.
                        PicturePath = picture.Length > 0 ? Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), picture) : null
                    };
                }
                return null;
            }
        }

        internal static string CodeId(ScannerLine line)
        {
            string[] ids;
            return s_Ids.TryGetValue(line.Key, out ids) ? ids[0] : "?";
        }

        internal static string AimId(ScannerLine line)
        {
            string[] ids;
            return s_Ids.TryGetValue(line.Key, out ids) ? ids[1] : "]X0";
        }
    }
}
