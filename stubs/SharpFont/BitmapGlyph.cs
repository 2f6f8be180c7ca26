// Stands in for SharpFont's BitmapGlyph (FreeType binding, not served by a registry).
namespace SharpFont
{
    /// <summary>The image of a glyph after Glyph.ToBitmap.</summary>
    public class BitmapGlyph
    {
        public FTBitmap Bitmap { get; }

        internal BitmapGlyph(FTBitmap bitmap)
        {
            Bitmap = bitmap;
        }
    }
}
