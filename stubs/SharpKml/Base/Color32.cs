// Replacement for SharpKml: a KML colour, written as the hex text aabbggrr.
using System.Globalization;

namespace SharpKml.Base
{
    public struct Color32
    {
        public byte Alpha { get; }
        public byte Blue { get; }
        public byte Green { get; }
        public byte Red { get; }

        public Color32(byte alpha, byte blue, byte green, byte red)
        {
            Alpha = alpha;
            Blue = blue;
            Green = green;
            Red = red;
        }

        internal static Color32? Parse(string text)
        {
            string hex = text?.Trim().TrimStart('#');
            if (string.IsNullOrEmpty(hex) || hex.Length > 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint abgr))
            {
                return null;
            }
            // A short value lacks its leading (alpha) digits; they count as opaque.
            if (hex.Length < 8)
            {
                abgr |= 0xFFFFFFFFu << (hex.Length * 4);
            }
            return new Color32((byte)(abgr >> 24), (byte)(abgr >> 16), (byte)(abgr >> 8), (byte)abgr);
        }

        public override string ToString()
        {
            return Alpha.ToString("x2") + Blue.ToString("x2") + Green.ToString("x2") + Red.ToString("x2");
        }
    }
}
