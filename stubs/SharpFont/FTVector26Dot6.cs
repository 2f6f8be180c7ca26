// Stands in for SharpFont's FTVector26Dot6 (FreeType binding, not served by a registry).
namespace SharpFont
{
    /// <summary>A vector in 26.6 units, y pointing up: a glyph advance or a render origin.</summary>
    public struct FTVector26Dot6
    {
        public Fixed26Dot6 X { get; }
        public Fixed26Dot6 Y { get; }

        internal FTVector26Dot6(Fixed26Dot6 x, Fixed26Dot6 y)
        {
            X = x;
            Y = y;
        }
    }
}
