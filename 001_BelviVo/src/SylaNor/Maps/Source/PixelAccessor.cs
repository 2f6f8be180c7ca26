using System;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Reads and writes the pixels of an image of any of the pixel types (PixRgb, PixRgba,
    /// PixGray with byte channels) as blue, green, red and alpha values from 0 to 255. A grey
    /// pixel reads as equal colour channels and takes their mean when written; pixels without
    /// alpha read as opaque.
    /// </summary>
    public class PixelAccessor
    {
        private readonly PixRgb<byte>[,] _rgb;
        private readonly PixRgba<byte>[,] _rgba;
        private readonly PixGray<byte>[,] _gray;

        public PixelAccessor(IImage image)
        {
            if (image is Img32<PixRgb<byte>> rgb)
                _rgb = rgb.Pixels;
            else if (image is Img32<PixRgba<byte>> rgba)
                _rgba = rgba.Pixels;
            else if (image is Img32<PixGray<byte>> gray)
                _gray = gray.Pixels;
            else
                throw new NotSupportedException("Pixel type not supported: " + image?.GetType().Name);
            Width = image.Width;
            Height = image.Height;
        }

        public int Width { get; }

        public int Height { get; }

        public void Get(int x, int y, out double b, out double g, out double r, out double a)
        {
            if (_rgb != null)
            {
                var p = _rgb[y, x];
                b = p.B; g = p.G; r = p.R; a = 255;
            }
            else if (_rgba != null)
            {
                var p = _rgba[y, x];
                b = p.B; g = p.G; r = p.R; a = p.A;
            }
            else
            {
                b = g = r = _gray[y, x].V;
                a = 255;
            }
        }

        public void Set(int x, int y, double b, double g, double r, double a)
        {
            if (_rgb != null)
                _rgb[y, x] = new PixRgb<byte>(ToByte(r), ToByte(g), ToByte(b));
            else if (_rgba != null)
                _rgba[y, x] = new PixRgba<byte>(ToByte(r), ToByte(g), ToByte(b), ToByte(a));
            else
                _gray[y, x] = new PixGray<byte>(ToByte((r + g + b) / 3));
        }

        private static byte ToByte(double v)
        {
            return (byte)Math.Max(0, Math.Min(255, Math.Round(v)));
        }
    }
}
