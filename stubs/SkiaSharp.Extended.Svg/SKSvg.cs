// Replacement for SkiaSharp.Extended.Svg (not served): the SVG loading that SkiaConversions calls,
// handed on to the Svg.Skia package.
using System.IO;

namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        public SKPicture Picture { get; private set; }

        public SKSize CanvasSize { get; private set; }

        public SKPicture Load(Stream stream)
        {
            var svg = new global::Svg.Skia.SKSvg();
            Picture = svg.Load(stream);
            CanvasSize = Picture?.CullRect.Size ?? SKSize.Empty;
            return Picture;
        }
    }
}
