// Stands in for SharpFont's GlyphSlot (FreeType binding, not served by a registry): the glyph a
// Face loaded last, with its outline, metrics and, when rendered, its bitmap.
using SkiaSharp;

namespace SharpFont
{
    public class GlyphSlot
    {
        private SKPath _outline = new SKPath();

        internal GlyphSlot()
        {
            Bitmap = FTBitmap.Empty();
            Metrics = new GlyphMetrics(default(Fixed26Dot6));
        }

        public FTBitmap Bitmap { get; private set; }
        /// <summary>Columns from the pen position to the bitmap's left edge.</summary>
        public int BitmapLeft { get; private set; }
        /// <summary>Rows from the baseline up to the bitmap's top edge.</summary>
        public int BitmapTop { get; private set; }
        /// <summary>The transformed advance, y up.</summary>
        public FTVector26Dot6 Advance { get; private set; }
        public GlyphMetrics Metrics { get; private set; }

        /// <summary>A copy of the loaded (transformed) outline.</summary>
        public Glyph GetGlyph()
        {
            return new Glyph(new SKPath(_outline));
        }

        /// <summary>Takes over outline; the previous glyph's bitmap is disposed.</summary>
        internal void Load(SKPath outline, FTVector26Dot6 advance, GlyphMetrics metrics, bool render)
        {
            _outline.Dispose();
            Bitmap.Release();

            _outline = outline;
            Advance = advance;
            Metrics = metrics;
            if (render)
            {
                Bitmap = FTBitmap.Render(outline, out int left, out int top);
                BitmapLeft = left;
                BitmapTop = top;
            }
            else
            {
                Bitmap = FTBitmap.Empty();
                BitmapLeft = 0;
                BitmapTop = 0;
            }
        }
    }
}
