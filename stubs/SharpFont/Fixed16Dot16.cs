// Stands in for SharpFont's 16.16 fixed point number (FreeType binding, not served by a registry).
namespace SharpFont
{
    /// <summary>A number with 16 fraction bits, used for transform matrices and the miter limit.</summary>
    public struct Fixed16Dot16
    {
        internal readonly int Value;

        public Fixed16Dot16(double value)
        {
            Value = (int)System.Math.Round(value * 65536.0);
        }

        internal double ToDouble()
        {
            return Value / 65536.0;
        }
    }
}
