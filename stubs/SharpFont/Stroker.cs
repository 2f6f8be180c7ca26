// Stands in for SharpFont's Stroker (FreeType binding, not served by a registry): outlines a
// glyph with SkiaSharp's stroking.
using System;
using SkiaSharp;

namespace SharpFont
{
    public class Stroker : IDisposable
    {
        private readonly SKPaint _paint = new SKPaint { Style = SKPaintStyle.Stroke, IsAntialias = true };

        public Stroker(Library library)
        {
            library.Own(this);
        }

        /// <summary>
        /// radius in 26.6 units (64 per pixel); the stroke reaches that far on both sides of the
        /// outline. A miter limit of 0 keeps Skia's default.
        /// </summary>
        public void Set(int radius, StrokerLineCap lineCap, StrokerLineJoin lineJoin, Fixed16Dot16 miterLimit)
        {
            _paint.StrokeWidth = 2f * radius / 64f;
            _paint.StrokeCap = lineCap == StrokerLineCap.Round ? SKStrokeCap.Round : SKStrokeCap.Butt;
            _paint.StrokeJoin = lineJoin == StrokerLineJoin.Round ? SKStrokeJoin.Round : SKStrokeJoin.Miter;
            if (miterLimit.Value > 0)
                _paint.StrokeMiter = (float)miterLimit.ToDouble();
        }

        /// <summary>The filled outline of the stroke around the given outline.</summary>
        internal SKPath StrokeOutline(SKPath outline)
        {
            return _paint.GetFillPath(outline) ?? new SKPath();
        }

        public void Dispose()
        {
            _paint.Dispose();
        }
    }
}
