// Stands in for SharpFont's FTVector (FreeType binding, not served by a registry).
namespace SharpFont
{
    /// <summary>A vector of two 16.16 numbers; the columns of an FTMatrix.</summary>
    public struct FTVector
    {
        internal readonly Fixed16Dot16 X;
        internal readonly Fixed16Dot16 Y;

        public FTVector(Fixed16Dot16 x, Fixed16Dot16 y)
        {
            X = x;
            Y = y;
        }
    }
}
