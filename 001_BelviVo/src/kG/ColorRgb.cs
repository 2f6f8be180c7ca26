/*
 * Holds one colour as three byte channels, R, G and B.
 */
namespace kG
{
    public struct ColorRgb
    {
        public byte R;
        public byte G;
        public byte B;
    }
}
