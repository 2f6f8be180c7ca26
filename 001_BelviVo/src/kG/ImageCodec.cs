/*
 * Decoding picks LibTiff when the bytes start with a TIFF header and SkiaSharp otherwise; encoding
 * picks by file extension. Both paths work on grids whose Pixel<byte> layout, blue first, matches
 * Skia's Bgra8888 byte order. That lets Skia read and write the grid's memory directly under a
 * BufferFactory lock, while the TIFF paths reorder the channels one pixel at a time.
 */
using System.IO;
using BitMiracle.LibTiff.Classic;
using SkiaSharp;

namespace kG
{
    /// <summary>
    /// Reads and writes images as pixel grids [row, column] of blue, green, red, alpha: TIFF through
    /// LibTiff, the other formats (png, jpeg, webp, bmp, gif) through SkiaSharp.
    /// </summary>
    public static class ImageCodec
    {
        /// <summary>
        /// The pixels of an encoded image.
        /// </summary>
        public static Pixel<byte>[,] Decode(byte[] data)
        {
            // A TIFF starts with II (little-endian) and 42 in byte 2, or with MM (big-endian) and
            // 42 in byte 3, because the two-byte number 42 is stored in that byte order.
            if (data.Length > 4 && ((data[0] == 'I' && data[1] == 'I' && data[2] == 42) || (data[0] == 'M' && data[1] == 'M' && data[3] == 42)))
            {
                return ReadTiff(data);
            }
            using (SKBitmap decoded = SKBitmap.Decode(data))
            using (SKBitmap bitmap = new SKBitmap(new SKImageInfo(decoded.Width, decoded.Height, SKColorType.Bgra8888, SKAlphaType.Unpremul)))
            {
                // The decoded bitmap may be in any colour type; copying converts it to
                // unpremultiplied Bgra8888 so its bytes fit the grid.
                decoded.CopyTo(bitmap, SKColorType.Bgra8888);
                Pixel<byte>[,] pixels = new Pixel<byte>[bitmap.Height, bitmap.Width];
                using (mCw<Pixel<byte>> image = BufferFactory.Lock(pixels))
                {
                    // Rows are written at the lock's stride into the memory the lock exposes,
                    // which is why pixels holds the image once the lock ends.
                    bitmap.PeekPixels().ReadPixels(new SKImageInfo(bitmap.Width, bitmap.Height, SKColorType.Bgra8888, SKAlphaType.Unpremul), image.ImageData, image.Stride, 0, 0);
                }
                return pixels;
            }
        }

        private static Pixel<byte>[,] ReadTiff(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            using (Tiff tiff = Tiff.ClientOpen("image", "r", stream, new TiffStream()))
            {
                int width = tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
                int height = tiff.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
                int[] raster = new int[width * height];
                // TOPLEFT puts the first row at the top, so raster index y * width + x matches
                // grid [y, x]; each int packs the four channels that GetR, GetG, GetB and GetA
                // pull out.
                tiff.ReadRGBAImageOriented(width, height, raster, Orientation.TOPLEFT);
                Pixel<byte>[,] pixels = new Pixel<byte>[height, width];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int p = raster[y * width + x];
                        pixels[y, x] = new Pixel<byte>((byte)Tiff.GetB(p), (byte)Tiff.GetG(p), (byte)Tiff.GetR(p), (byte)Tiff.GetA(p));
                    }
                }
                return pixels;
            }
        }

        /// <summary>
        /// Writes the pixels to path in the format its extension names (png for an unknown one).
        /// </summary>
        public static void Save(Pixel<byte>[,] pixels, string path)
        {
            // The extension is lower-cased and loses its dot, so photo.TIFF and photo.tif both go
            // to WriteTiff; any extension other than the jpeg and webp ones is encoded as png.
            string ext = Path.GetExtension(path).TrimStart('.').ToLowerInvariant();
            if (ext == "tif" || ext == "tiff")
            {
                WriteTiff(pixels, path);
                return;
            }
            SKEncodedImageFormat format = SKEncodedImageFormat.Png;
            if (ext == "jpg" || ext == "jpeg")
                format = SKEncodedImageFormat.Jpeg;
            else if (ext == "webp")
                format = SKEncodedImageFormat.Webp;
            File.WriteAllBytes(path, Encode(pixels, format, 100));
        }

        /// <summary>
        /// The pixels as jpeg of the given quality (0 to 100).
        /// </summary>
        public static byte[] EncodeJpeg(Pixel<byte>[,] pixels, int quality)
        {
            return Encode(pixels, SKEncodedImageFormat.Jpeg, quality);
        }

        private static byte[] Encode(Pixel<byte>[,] pixels, SKEncodedImageFormat format, int quality)
        {
            SKImageInfo info = new SKImageInfo(pixels.GetLength(1), pixels.GetLength(0), SKColorType.Bgra8888, SKAlphaType.Unpremul);
            // The lock keeps the grid's memory in place while Skia copies the pixels out at the
            // lock's stride.
            using (mCw<Pixel<byte>> image = BufferFactory.Lock(pixels))
            using (SKImage encoded = SKImage.FromPixelCopy(info, image.ImageData, image.Stride))
            using (SKData data = encoded.Encode(format, quality))
            {
                return data.ToArray();
            }
        }

        private static void WriteTiff(Pixel<byte>[,] pixels, string path)
        {
            int height = pixels.GetLength(0);
            int width = pixels.GetLength(1);
            using (Tiff tiff = Tiff.Open(path, "w"))
            {
                tiff.SetField(TiffTag.IMAGEWIDTH, width);
                tiff.SetField(TiffTag.IMAGELENGTH, height);
                tiff.SetField(TiffTag.SAMPLESPERPIXEL, 4);
                tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
                // One extra sample, marked as unassociated alpha, matches the unpremultiplied
                // alpha the grid holds.
                tiff.SetField(TiffTag.EXTRASAMPLES, 1, new short[] { (short)ExtraSample.UNASSALPHA });
                tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.RGB);
                tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                // All rows go into a single strip.
                tiff.SetField(TiffTag.ROWSPERSTRIP, height);
                byte[] row = new byte[width * 4];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Pixel<byte> p = pixels[y, x];
                        // TIFF RGB wants red first, so the blue-first Pixel order is reversed for
                        // the colour channels, and alpha stays last.
                        row[x * 4] = p.Red;
                        row[x * 4 + 1] = p.Green;
                        row[x * 4 + 2] = p.Blue;
                        row[x * 4 + 3] = p.Alpha;
                    }
                    tiff.WriteScanline(row, y);
                }
            }
        }
    }
}
