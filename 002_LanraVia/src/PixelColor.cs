namespace LanraVia
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// One pixel of a Pixels image, its channels in memory order B, G, R, A (unpremultiplied).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PixelColor
    {
        public byte B;
        public byte G;
        public byte R;
        public byte A;

        public PixelColor(byte b, byte g, byte r, byte a)
        {
            B = b;
            G = g;
            R = r;
            A = a;
        }

        /// <summary>
        /// The fully transparent pixel, where there is nothing to show.
        /// </summary>
        public static PixelColor Null()
        {
            return new PixelColor(0, 0, 0, 0);
        }
    }
}
