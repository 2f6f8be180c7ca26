/*
 * Holds three byte channels, R, G and B, with no fourth field.
 */
namespace kG
{
    public struct ColorRgba
    {
        public byte R;
        public byte G;
        public byte B;
    }
}
