// Stands in for SharpFont's Face (FreeType binding, not served by a registry): a font file read
// by SkiaSharp, whose glyphs are loaded into one glyph slot at the set size and transform.
using System;
using System.IO;
using SkiaSharp;

namespace SharpFont
{
    public class Face : IDisposable
    {
        private readonly SKTypeface _typeface;
        private readonly SKFont _font;
        private SKMatrix _transform = SKMatrix.Identity;

        public Face(Library library, string path)
        {
            _typeface = SKTypeface.FromFile(path);
            if (_typeface == null)
                throw new FileNotFoundException("No font could be read from the file.", path);
            _font = new SKFont(_typeface);
            _font.Edging = SKFontEdging.Antialias;
            _font.Subpixel = false;
            Glyph = new GlyphSlot();
            library.Own(this);
        }

        public GlyphSlot Glyph { get; }

        /// <summary>
        /// The size in points at the given resolution in dpi. A width of 0 means the height, a
        /// resolution of 0 the other one, both 0 mean 72 dpi.
        /// </summary>
        public void SetCharSize(Fixed26Dot6 width, Fixed26Dot6 height, uint horizontalResolution, uint verticalResolution)
        {
            float h = height.ToSingle();
            float w = width.Value == 0 ? h : width.ToSingle();
            if (h == 0)
                h = w;
            uint hres = horizontalResolution == 0 ? verticalResolution : horizontalResolution;
            uint vres = verticalResolution == 0 ? hres : verticalResolution;
            if (hres == 0)
                hres = vres = 72;

            float sizeY = h * vres / 72f;
            float sizeX = w * hres / 72f;
            _font.Size = sizeY;
            _font.ScaleX = sizeY > 0 ? sizeX / sizeY : 1f;
        }

        /// <summary>Glyphs loaded from now on are transformed by matrix.</summary>
        public void SetTransform(FTMatrix matrix)
        {
            _transform = matrix.ToSkia();
        }

        /// <summary>Glyphs loaded from now on are not transformed.</summary>
        public void SetTransform()
        {
            _transform = SKMatrix.Identity;
        }

        /// <summary>0 when the font has no glyph for the character.</summary>
        public uint GetCharIndex(uint charCode)
        {
            return _font.GetGlyph((int)charCode);
        }

        /// <summary>
        /// Loads the character's glyph into the slot. Metrics and advance are fitted to whole
        /// pixels; LoadFlags.Render also draws the bitmap unless NoBitmap is given.
        /// </summary>
        public void LoadChar(uint charCode, LoadFlags flags, LoadTarget target)
        {
            ushort glyph = _font.GetGlyph((int)charCode);
            SKPath outline = _font.GetGlyphPath(glyph) ?? new SKPath();

            var widths = new float[1];
            var bounds = new SKRect[1];
            _font.GetGlyphWidths(new[] { glyph }, widths, bounds, null);
            float advance = (float)Math.Round(widths[0]);

            var metrics = new GlyphMetrics((Fixed26Dot6)(int)Math.Ceiling(-outline.Bounds.Top));

            outline.Transform(_transform);
            // The advance (advance, 0) goes where the transform takes the x axis; y up.
            int advanceX = (int)Math.Round(_transform.ScaleX * advance);
            int advanceY = (int)Math.Round(-_transform.SkewY * advance);

            bool render = (flags & LoadFlags.Render) != 0 && (flags & LoadFlags.NoBitmap) == 0;
            Glyph.Load(outline, new FTVector26Dot6((Fixed26Dot6)advanceX, (Fixed26Dot6)advanceY), metrics, render);
        }

        public void Dispose()
        {
            _font.Dispose();
            _typeface.Dispose();
        }
    }
}
