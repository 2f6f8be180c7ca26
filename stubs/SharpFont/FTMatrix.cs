// Stands in for SharpFont's FTMatrix (FreeType binding, not served by a registry).
using SkiaSharp;

namespace SharpFont
{
    /// <summary>
    /// A 2x2 transform in glyph space (y up), given by its two columns: where the x axis and
    /// the y axis go. A rotation by a is (cos a, sin a), (-sin a, cos a).
    /// </summary>
    public struct FTMatrix
    {
        private readonly FTVector _x;
        private readonly FTVector _y;

        public FTMatrix(FTVector x, FTVector y)
        {
            _x = x;
            _y = y;
        }

        /// <summary>
        /// The same transform for Skia's space, where y points down.
        /// </summary>
        internal SKMatrix ToSkia()
        {
            float xx = (float)_x.X.ToDouble();
            float yx = (float)_x.Y.ToDouble();
            float xy = (float)_y.X.ToDouble();
            float yy = (float)_y.Y.ToDouble();
            return new SKMatrix(xx, -xy, 0, -yx, yy, 0, 0, 0, 1);
        }
    }
}
