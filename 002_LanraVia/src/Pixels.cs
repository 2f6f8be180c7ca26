namespace LanraVia
{
    using System;
    using System.IO;
    using SkiaSharp;

    /// <summary>
    /// An image as rows of PixelColor, [y, x] with the top row first.
    /// </summary>
    public class Pixels
    {
        private PixelColor[,] _bits;

        public Pixels(PixelColor[,] bits)
        {
            _bits = bits;
        }

        public Pixels(int width, int height)
        {
            _bits = new PixelColor[height, width];
        }

        public int Width => _bits.GetLength(1);

        public int GetHeight()
        {
            return _bits.GetLength(0);
        }

        public PixelColor[,] GetBits()
        {
            return _bits;
        }

        public void SetBits(PixelColor[,] bits)
        {
            _bits = bits;
        }

        /// <summary>
        /// Scales every pixel's opacity by alpha/255, so 128 makes opaque pixels half transparent
        /// and leaves transparent ones as they are.
        /// </summary>
        public void SetTransparency(byte alpha)
        {
            for (int y = 0; y < GetHeight(); y++)
                for (int x = 0; x < Width; x++)
                    _bits[y, x].A = (byte)(_bits[y, x].A * alpha / 255);
        }

        /// <summary>
        /// Draws top over this image (source over), pixel by pixel where both have pixels.
        /// </summary>
        public void Blend(Pixels top)
        {
            var over = top.GetBits();
            int height = Math.Min(GetHeight(), top.GetHeight());
            int width = Math.Min(Width, top.Width);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    var t = over[y, x];
                    var b = _bits[y, x];
                    float ta = t.A / 255f;
                    float ba = b.A / 255f * (1 - ta);
                    float a = ta + ba;
                    if (a <= 0)
                    {
                        _bits[y, x] = PixelColor.Null();
                        continue;
                    }
                    _bits[y, x] = new PixelColor(
                        (byte)Math.Round((t.B * ta + b.B * ba) / a),
                        (byte)Math.Round((t.G * ta + b.G * ba) / a),
                        (byte)Math.Round((t.R * ta + b.R * ba) / a),
                        (byte)Math.Round(a * 255));
                }
            }
        }

        /// <summary>
        /// The image encoded as png, jpg or webp (png for any other name).
        /// </summary>
        public byte[] ToImageByteArray(string format)
        {
            var encoding = SKEncodedImageFormat.Png;
            switch ((format ?? "").TrimStart('.').ToLowerInvariant())
            {
                case "jpg":
                case "jpeg":
                    encoding = SKEncodedImageFormat.Jpeg;
                    break;
                case "webp":
                    encoding = SKEncodedImageFormat.Webp;
                    break;
            }
            var info = new SKImageInfo(Width, GetHeight(), SKColorType.Bgra8888, SKAlphaType.Unpremul);
            using (var lck = PixelToSKImageConverter.LockPixelArray(_bits))
            using (var image = SKImage.FromPixelCopy(info, lck.ImageData, Width * 4))
            using (var data = image.Encode(encoding, 90))
            {
                return data.ToArray();
            }
        }

        /// <summary>
        /// Writes the image to the file as png.
        /// </summary>
        public void Save(string path)
        {
            File.WriteAllBytes(path, ToImageByteArray("png"));
        }
    }
}
