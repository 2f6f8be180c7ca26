// Stands in for SharpFont's Glyph (FreeType binding, not served by a registry): a glyph's outline
// taken out of its slot, which can be stroked and then turned into a bitmap with SkiaSharp.
using System;
using SkiaSharp;

namespace SharpFont
{
    public class Glyph
    {
        private SKPath _outline;
        private BitmapGlyph _bitmap;

        internal Glyph(SKPath outline)
        {
            _outline = outline;
        }

        /// <summary>A glyph whose outline is the stroke around this one; destroySelf frees this outline.</summary>
        public Glyph Stroke(Stroker stroker, bool destroySelf)
        {
            if (_outline == null)
                throw new InvalidOperationException("The glyph has no outline.");
            var stroked = new Glyph(stroker.StrokeOutline(_outline));
            if (destroySelf)
            {
                _outline.Dispose();
                _outline = null;
            }
            return stroked;
        }

        /// <summary>
        /// Renders the outline, shifted by origin (26.6, y up), into this glyph's bitmap;
        /// destroy frees the outline afterwards.
        /// </summary>
        public void ToBitmap(RenderMode renderMode, FTVector26Dot6 origin, bool destroy)
        {
            if (_outline == null)
                throw new InvalidOperationException("The glyph has no outline.");
            using (var shifted = new SKPath(_outline))
            {
                shifted.Offset(origin.X.ToSingle(), -origin.Y.ToSingle());
                _bitmap = new BitmapGlyph(FTBitmap.Render(shifted, out _, out _));
            }
            if (destroy)
            {
                _outline.Dispose();
                _outline = null;
            }
        }

        public BitmapGlyph ToBitmapGlyph()
        {
            if (_bitmap == null)
                throw new InvalidCastException("The glyph has not been rendered to a bitmap.");
            return _bitmap;
        }
    }
}
