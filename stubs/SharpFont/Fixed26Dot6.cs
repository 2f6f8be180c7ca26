// Stands in for SharpFont's 26.6 fixed point number (FreeType binding, not served by a registry).
namespace SharpFont
{
    /// <summary>
    /// A number with 6 fraction bits: 64 units make one pixel (or one point for char sizes).
    /// Cast to int gives whole pixels.
    /// </summary>
    public struct Fixed26Dot6
    {
        internal readonly int Value;

        internal Fixed26Dot6(int value)
        {
            Value = value;
        }

        internal static Fixed26Dot6 FromSingle(float value)
        {
            return new Fixed26Dot6((int)System.Math.Round(value * 64f));
        }

        internal float ToSingle()
        {
            return Value / 64f;
        }

        public static explicit operator Fixed26Dot6(int value)
        {
            return new Fixed26Dot6(value * 64);
        }

        public static explicit operator Fixed26Dot6(float value)
        {
            return FromSingle(value);
        }

        public static explicit operator int(Fixed26Dot6 value)
        {
            return value.Value >> 6;
        }
    }
}
