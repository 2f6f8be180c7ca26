/*
 * Renders text into raster images glyph by glyph with FreeType through SharpFont, optionally
 * stroking an outline behind each glyph and rotating it. PrepareScene sets size, outline width and
 * rotation and marks them dirty. The library, face and stroker are created on the first uncached
 * glyph, and dirty settings are applied then. RenderString stacks lines from RenderLine, which
 * lays glyphs on a shared baseline, and RenderChar returns one glyph with placement data. Glyph
 * images sit in a static cache shared by all instances.
 */
using LanraVia;
using BelviVo;
using SylaNor.Maps.World;
using SharpFont;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Img32 = kG.RasterImage;

namespace SylaNor.Maps.Scene {
    public class SharpfontLabelRenderer : IDisposable {
        private Library _lib;
        private Face _fontFace;
        private Stroker _stroker;

        float _fontSize;
        float _rotationDegree;
        int _outline;
        bool _needSetProperties;

        static ObjectCache<string, BitmapEx> _cache = new ObjectCache<string, BitmapEx>();

        public SharpfontLabelRenderer() {
        }

        public void Dispose() {
            if (_lib != null && !_lib.IsDisposed)
                _lib.Dispose();
        }

        public void PrepareScene(float fontSize, int outline, float rotationDegree) {
            _fontSize = fontSize;
            if (_fontSize < 8)
                _fontSize = 8;
            _outline = outline;
            _rotationDegree = rotationDegree;
            _needSetProperties = true;
        }

        public Img32 RenderString(string s, kG.Pixel<byte> color) {
            // Text made of a, CR, LF and b splits into two lines, and blank lines are dropped.
            string[] lines = s.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            List<Img32> strings = new List<Img32>();
            foreach (var line in lines) {
                Img32 lineString = RenderLine(line, color);
                if (lineString != null)
                    strings.Add(lineString);
            }

            if (strings.Count == 0)
                return null;

            int width = strings.Max(o => o.Width);
            int lineHeight = strings.Max(o => o.Height);
            // With several lines each gets a third extra spacing: a tallest line of 30 over three
            // lines gives a step of 40 and a height of 120. Every line is left-aligned.
            if (strings.Count > 1)
                lineHeight += lineHeight / 3;
            int height = lineHeight * strings.Count;
            Img32 multiLine = new Img32(width, height);

            int top = 0;
            foreach (var line in strings) {
                multiLine.DrawOverlayAt(line, 0, top, false);
                top += lineHeight;
            }
            return multiLine;
        }

        public Img32 RenderLine(string chars, kG.Pixel<byte> color) {
            var images = new List<BitmapEx>();
            for (int k = 0; k < chars.Length; k++) {
                // The character-index check is off here, so characters the font lacks are not
                // filtered out.
                var bitmap = GetBitmap(chars[k], color, false);
                if (bitmap != null)
                    images.Add(bitmap);
            }

            // A single glyph is returned as its own image, without the baseline padding and
            // outline margin applied below.
            if (images.Count == 1)
                return images.First().Bitmap;

            int aboveBaseline = images.Max(c => c.AboveBaseline);
            int belowBaseline = images.Max(c => c.BelowBaseline);

            int width = images.Sum(c => c.AdvanceX);
            // Height reserves the outline width above and below plus the tallest extent on each
            // side of the baseline; width is the sum of the advances.
            int height = _outline + _outline + aboveBaseline + belowBaseline;

            int left = 0;
            int top = aboveBaseline;

            var dst = new Img32(width, height);

            foreach (var bitmap in images) {
                int l = left + bitmap.BitmapLeft;
                // top is the baseline row, so with aboveBaseline 20 a glyph whose bitmap top is 15
                // starts at row 5.
                int t = top - bitmap.BitmapTop;
                if (bitmap.Bitmap != null)
                    dst.DrawOverlayAt(bitmap.Bitmap, l, t, false);
                left += bitmap.AdvanceX;
            }

            return dst;
        }

        public Img32 RenderChar(char ch, kG.Pixel<byte> color, float rotationDegree, out double diagonalLength, out kG.IntPoint origin) {
            // A new rotation marks the font settings dirty, so the next uncached glyph is rendered
            // with it.
            if (_rotationDegree != rotationDegree) {
                _rotationDegree = rotationDegree;
                _needSetProperties = true;
            }

            var img = GetBitmap(ch, color, false);
            diagonalLength = Math.Sqrt(img.AdvanceX * img.AdvanceX + img.AdvanceY * img.AdvanceY);
            // The cast comes before the division, so font size 13.7 gives 6, and with
            // AboveBaseline 12 the origin is (0, -6).
            origin = new kG.IntPoint(0, -(img.AboveBaseline- (int)_fontSize/2));
            return img.Bitmap;
        }

        private void EnsureFont() {
            if (_lib == null) {
                string path = CachedBitmapLabels.FontPath;
                _lib = new Library();
                _fontFace = new Face(_lib, path);
                _stroker = new Stroker(_lib);
            }

            if (_needSetProperties) {
                _needSetProperties = false;
                // Zero width means the same as the height, and zero horizontal resolution means
                // the same as the vertical 96 dpi.
                _fontFace.SetCharSize((Fixed26Dot6)0, (Fixed26Dot6)_fontSize, 0, 96);

                // The stroker radius is in 26.6 fixed point, so 64 times _outline gives an outline
                // _outline pixels wide.
                _stroker.Set(64*_outline, StrokerLineCap.Round, StrokerLineJoin.Round, new Fixed16Dot16(0));

                // Non-zero rotation sets a 16.16 rotation matrix on the face, and zero resets the
                // transform, because the face keeps its settings between glyphs.
                if (_rotationDegree != 0) {
                    double angle = _rotationDegree / 180.0 * Math.PI;
                    double cos = Math.Cos(angle);
                    double sin = Math.Sin(angle);
                    FTMatrix matrix = new FTMatrix(new FTVector(new Fixed16Dot16(cos), new Fixed16Dot16(sin)), new FTVector(new Fixed16Dot16(-sin), new Fixed16Dot16(cos)));
                    _fontFace.SetTransform(matrix);
                }
                else {
                    _fontFace.SetTransform();
                }
            }
        }

        private BitmapEx GetBitmap(char c, kG.Pixel<byte> color, bool checkCharIndex = true) {
            // The key combines character, colour hash, size, rotation to two decimals and outline
            // width, so changing any of them renders the glyph afresh.
            string key = c.ToString()+"/"+color.GetHashCode().ToString()+"/"+ _fontSize.ToString()+"/"+ _rotationDegree.ToString("F2")+"/"+_outline.ToString();

            if (_cache.ContainsKey(key))
                return _cache[key];

            // _outline uses as outline size
            // _outline==0, no out-line

            EnsureFont();
            if (checkCharIndex && _fontFace.GetCharIndex((uint)c) == 0) {
                return null;
            }

            SharpFont.Glyph glyph;
            BitmapEx outline = null;

            // With an outline, the glyph is first loaded as an outline, stroked and rasterised
            // into a one-colour mask; the main glyph is then rendered in the requested colour and
            // merged on top.
            if (_outline > 0) {
                _fontFace.LoadChar(c, LoadFlags.NoBitmap, LoadTarget.Normal);
                glyph = _fontFace.Glyph.GetGlyph();
                glyph = glyph.Stroke(_stroker, true);

                glyph.ToBitmap(RenderMode.Normal, default(FTVector26Dot6), true);
                var bitmap = glyph.ToBitmapGlyph().Bitmap;

                outline = new BitmapEx(_fontFace.Glyph, bitmap, kG.Pixel<byte>.Null(), true);
            }

            _fontFace.LoadChar(c, LoadFlags.Render, LoadTarget.Normal);
            var mainBitmap = _fontFace.Glyph.Bitmap;
            BitmapEx bitmapEx = new BitmapEx(_fontFace.Glyph, mainBitmap, color, false);

            // The cached and returned entry carries the main glyph's metrics even when an outline
            // image is merged in.
            outline = MergeOutline(outline, bitmapEx);

            _cache.AddItem(key, outline);
            return outline;
        }

        internal class BitmapEx {
            internal Img32 Bitmap;
            internal int BitmapTop;
            internal int BitmapLeft;
            internal int AdvanceX;
            internal int AdvanceY;
            internal int AboveBaseline;
            internal int BelowBaseline;

            internal BitmapEx() {
            }

            internal BitmapEx(SharpFont.GlyphSlot glyph, SharpFont.FTBitmap ftBitmap, kG.Pixel<byte> color, bool stroke) {
                this.Bitmap = From(ftBitmap, color, stroke);
                BitmapLeft = glyph.BitmapLeft;
                BitmapTop = glyph.BitmapTop;
                AdvanceX = (int) glyph.Advance.X;
                AdvanceY = (int) glyph.Advance.Y;

                AboveBaseline = (int) glyph.Metrics.HorizontalBearingY;
                // Height below the baseline is the bitmap rows minus the bearing above it: 20 rows
                // with bearing 15 leaves 5.
                BelowBaseline = ftBitmap.Rows - (int) glyph.Metrics.HorizontalBearingY;
            }

            public object Clone() {
                return MemberwiseClone();
            }

            private Img32 From(SharpFont.FTBitmap ftBitmap, kG.Pixel<byte> color, bool stroke) {
                // Empty glyphs such as a space, non-grey bitmaps and negative pitch all give a
                // null image.
                if (ftBitmap.Width == 0 || ftBitmap.Rows==0)
                    return null;

                if (ftBitmap.PixelMode != SharpFont.PixelMode.Gray || ftBitmap.IsDisposed || ftBitmap.Pitch < 0)
                    return null;

                var buffer = new kG.Pixel<byte>[ftBitmap.Rows, ftBitmap.Width];
                int pos = 0;
                var data = ftBitmap.BufferData;
                for (int r = 0; r < ftBitmap.Rows; r++) {
                    for (int c = 0; c < ftBitmap.Width; c++) {
                        // Stroke masks take the full colour wherever coverage is non-zero; other
                        // glyphs scale every channel by coverage, so coverage 128 with red 200
                        // gives about 100.
                        if (stroke) {
                            if (data[pos++] != 0)
                                buffer[r, c] = color;
                        }
                        else {
                            float value = (float)data[pos++]/255;
                            buffer[r, c].Alpha = (byte)(value * color.Alpha);
                            buffer[r, c].Red = (byte)(value * color.Red);
                            buffer[r, c].Green = (byte)(value * color.Green);
                            buffer[r, c].Blue = (byte)(value * color.Blue);
                        }
                    }
                }

                return new Img32(buffer);
            }
        }

        private BitmapEx MergeOutline(BitmapEx back, BitmapEx front) {
            if (back?.Bitmap == null)
                return front;

            Img32 r = new Img32(back.Bitmap.Width, back.Bitmap.Height);
            r.CopyFrom(back.Bitmap);

            // The glyph is centred over the outline image: an outline 24 wide and a glyph 20 wide
            // put the glyph at x 2.
            int left2 = (back.Bitmap.Width - front.Bitmap.Width) / 2;
            int top2 = (back.Bitmap.Height - front.Bitmap.Height) / 2;
            r.DrawOverlayAt(front.Bitmap, left2, top2, false);

            BitmapEx bmp = front.Clone() as BitmapEx;
            bmp.Bitmap = r;
            return bmp;
        }
    }
}
