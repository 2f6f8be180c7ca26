// Replacement for ExifLibrary: the unsigned fraction in which Exif stores rational values.
using System;

namespace ExifLibrary
{
    public static class MathEx
    {
        public struct UFraction32
        {
            public uint Numerator { get; }
            public uint Denominator { get; }

            public UFraction32(uint numerator, uint denominator)
            {
                Numerator = numerator;
                Denominator = denominator;
            }

            /// <summary>
            /// The nearest fraction with a power-of-ten denominator, up to six decimals.
            /// </summary>
            internal static UFraction32 FromFloat(float value)
            {
                double v = Math.Abs((double)value);
                uint denominator = 1;
                while (denominator < 1000000 && v * denominator * 10 <= uint.MaxValue && Math.Abs(v * denominator - Math.Round(v * denominator)) > 1e-6)
                {
                    denominator *= 10;
                }
                return new UFraction32((uint)Math.Min(uint.MaxValue, Math.Round(v * denominator)), denominator);
            }

            public static explicit operator double(UFraction32 f)
            {
                return (double)f.Numerator / f.Denominator;
            }

            public static explicit operator float(UFraction32 f)
            {
                return (float)f.Numerator / f.Denominator;
            }

            public override string ToString()
            {
                return Numerator + "/" + Denominator;
            }
        }
    }
}
