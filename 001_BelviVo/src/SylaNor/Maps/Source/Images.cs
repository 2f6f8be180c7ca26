using System;
using BitMiracle.LibTiff.Classic;
using SkiaSharp;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Loads raster map images into pixel grids: grey, colour or colour with alpha, as the file
    /// holds them.
    /// </summary>
    public static class Images
    {
        /// <summary>
        /// Loads an image that SkiaSharp decodes (PNG, JPEG, BMP, GIF, WebP...), or else a TIFF.
        /// </summary>
        public static IImage LoadAnyBitmap(string path)
        {
            using (var bitmap = SKBitmap.Decode(path))
            {
                if (bitmap != null)
                    return FromSkia(bitmap);
            }
            return LoadTiff(path) ?? throw new NotSupportedException("Cannot read image " + path);
        }

        /// <summary>
        /// Loads an image whose samples may have fewer bits than 8 per colour (as TIFF holds
        /// them): through LibTiff first, else as LoadAnyBitmap does.
        /// </summary>
        public static IImage LoadAnyBitmap2(string path)
        {
            return LoadTiff(path) ?? LoadAnyBitmap(path);
        }

        private static IImage FromSkia(SKBitmap bitmap)
        {
            int w = bitmap.Width, h = bitmap.Height;
            if (bitmap.ColorType == SKColorType.Gray8)
            {
                var gray = new Img32<PixGray<byte>>(w, h);
                var bytes = bitmap.Bytes;
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        gray.Pixels[y, x] = new PixGray<byte>(bytes[y * bitmap.RowBytes + x]);
                return gray;
            }
            using (var rgba = bitmap.Copy(SKColorType.Rgba8888))
            {
                var bytes = rgba.Bytes;
                if (bitmap.AlphaType == SKAlphaType.Opaque)
                {
                    var rgb = new Img32<PixRgb<byte>>(w, h);
                    for (int y = 0; y < h; y++)
                        for (int x = 0; x < w; x++)
                        {
                            int i = y * rgba.RowBytes + x * 4;
                            rgb.Pixels[y, x] = new PixRgb<byte>(bytes[i], bytes[i + 1], bytes[i + 2]);
                        }
                    return rgb;
                }
                var image = new Img32<PixRgba<byte>>(w, h);
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                    {
                        int i = y * rgba.RowBytes + x * 4;
                        image.Pixels[y, x] = new PixRgba<byte>(bytes[i], bytes[i + 1], bytes[i + 2], bytes[i + 3]);
                    }
                return image;
            }
        }

        /// <summary>
        /// A TIFF's first page: grey for one sample per pixel, colour with alpha where it has an
        /// extra sample, else colour. Null when the file is no TIFF.
        /// </summary>
        private static IImage LoadTiff(string path)
        {
            using (var tiff = Tiff.Open(path, "r"))
            {
                if (tiff == null)
                    return null;
                int w = tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
                int h = tiff.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
                int samples = tiff.GetField(TiffTag.SAMPLESPERPIXEL)?[0].ToInt() ?? 1;
                var raster = new int[w * h];
                if (!tiff.ReadRGBAImageOriented(w, h, raster, Orientation.TOPLEFT))
                    return null;
                if (samples == 1)
                {
                    var gray = new Img32<PixGray<byte>>(w, h);
                    for (int y = 0; y < h; y++)
                        for (int x = 0; x < w; x++)
                            gray.Pixels[y, x] = new PixGray<byte>((byte)Tiff.GetR(raster[y * w + x]));
                    return gray;
                }
                if (samples >= 4)
                {
                    var rgba = new Img32<PixRgba<byte>>(w, h);
                    for (int y = 0; y < h; y++)
                        for (int x = 0; x < w; x++)
                        {
                            int p = raster[y * w + x];
                            rgba.Pixels[y, x] = new PixRgba<byte>((byte)Tiff.GetR(p), (byte)Tiff.GetG(p), (byte)Tiff.GetB(p), (byte)Tiff.GetA(p));
                        }
                    return rgba;
                }
                var rgb = new Img32<PixRgb<byte>>(w, h);
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                    {
                        int p = raster[y * w + x];
                        rgb.Pixels[y, x] = new PixRgb<byte>((byte)Tiff.GetR(p), (byte)Tiff.GetG(p), (byte)Tiff.GetB(p));
                    }
                return rgb;
            }
        }
    }
}
