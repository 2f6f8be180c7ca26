// Stands in for SharpFont's FTBitmap (FreeType binding, not served by a registry): a glyph
// image of 8-bit coverage drawn by SkiaSharp.
using System;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace SharpFont
{
    public class FTBitmap
    {
        private byte[] _buffer;

        private FTBitmap(int width, int rows, byte[] buffer)
        {
            Width = width;
            Rows = rows;
            _buffer = buffer;
        }

        public int Width { get; }
        public int Rows { get; }
        /// <summary>Bytes per row; rows run top down with no padding.</summary>
        public int Pitch => Width;
        public PixelMode PixelMode => PixelMode.Gray;
        /// <summary>A glyph slot's bitmap is disposed when the slot loads its next glyph.</summary>
        public bool IsDisposed { get; private set; }
        public byte[] BufferData => _buffer;

        internal void Release()
        {
            _buffer = null;
            IsDisposed = true;
        }

        internal static FTBitmap Empty()
        {
            return new FTBitmap(0, 0, new byte[0]);
        }

        /// <summary>
        /// Draws a filled outline (pixels, y down, pen at 0,0) anti-aliased into a bitmap that
        /// covers its bounds rounded out to whole pixels. left and top place the bitmap: columns
        /// right of the pen and rows above the baseline.
        /// </summary>
        internal static FTBitmap Render(SKPath outline, out int left, out int top)
        {
            left = 0;
            top = 0;
            if (outline == null || outline.IsEmpty)
                return Empty();

            SKRect bounds = outline.Bounds;
            int x0 = (int)Math.Floor(bounds.Left);
            int y0 = (int)Math.Floor(bounds.Top);
            int width = (int)Math.Ceiling(bounds.Right) - x0;
            int rows = (int)Math.Ceiling(bounds.Bottom) - y0;
            if (width <= 0 || rows <= 0)
                return Empty();

            byte[] buffer = new byte[width * rows];
            using (var bitmap = new SKBitmap(new SKImageInfo(width, rows, SKColorType.Alpha8, SKAlphaType.Premul)))
            using (var canvas = new SKCanvas(bitmap))
            using (var paint = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Fill, Color = SKColors.White })
            {
                canvas.Clear(SKColors.Transparent);
                canvas.Translate(-x0, -y0);
                canvas.DrawPath(outline, paint);
                canvas.Flush();
                IntPtr pixels = bitmap.GetPixels();
                for (int r = 0; r < rows; r++)
                    Marshal.Copy(pixels + r * bitmap.RowBytes, buffer, r * width, width);
            }
            left = x0;
            top = -y0;
            return new FTBitmap(width, rows, buffer);
        }
    }
}
