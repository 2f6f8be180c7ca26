/*
 * Writes a 3 by 2 RGBA TIFF with LibTiff and a 2 by 2 PNG with SkiaSharp in memory, loads each
 * into a RasterImage and checks pixel reading, cropping, flipping and turning a colour
 * transparent.
 */
using System.IO;
using BitMiracle.LibTiff.Classic;
using kG;
using SkiaSharp;
using Xunit;

namespace Tests.BelviVo.kG
{
    public class RasterImageTests
    {
        // A 3 wide, 2 high RGBA TIFF: the pixel at (x, y) has red 10*x, green 100+y, blue 200, alpha 255.
        private static byte[] SmallTiff()
        {
            using (var stream = new MemoryStream())
            {
                // The Tiff is disposed before the bytes are taken so all its data has been
                // written; MemoryStream.ToArray still works once the stream is closed.
                using (Tiff tiff = Tiff.ClientOpen("test", "w", stream, new TiffStream()))
                {
                    tiff.SetField(TiffTag.IMAGEWIDTH, 3);
                    tiff.SetField(TiffTag.IMAGELENGTH, 2);
                    tiff.SetField(TiffTag.SAMPLESPERPIXEL, 4);
                    tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
                    // The fourth sample is declared as unassociated alpha, so the colour values
                    // are stored without premultiplying.
                    tiff.SetField(TiffTag.EXTRASAMPLES, 1, new short[] { (short)ExtraSample.UNASSALPHA });
                    tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.RGB);
                    tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                    tiff.SetField(TiffTag.ROWSPERSTRIP, 2);
                    for (int y = 0; y < 2; y++)
                    {
                        var row = new byte[12];
                        for (int x = 0; x < 3; x++)
                        {
                            row[x * 4] = (byte)(10 * x);
                            row[x * 4 + 1] = (byte)(100 + y);
                            row[x * 4 + 2] = 200;
                            row[x * 4 + 3] = 255;
                        }
                        tiff.WriteScanline(row, y);
                    }
                }
                return stream.ToArray();
            }
        }

        [Fact]
        public void ReadsATiffAndCropsAndFlipsItsPixels()
        {
            var image = new RasterImage(SmallTiff());
            Assert.Equal(3, image.Width);
            Assert.Equal(2, image.Height);
            // Pixels is indexed [row, column]: [1, 2] is x 2, y 1, so red 20 and green 101.
            Pixel<byte> p = image.Pixels[1, 2];
            Assert.Equal(new byte[] { 200, 101, 20, 255 }, new[] { p.Blue, p.Green, p.Red, p.Alpha });

            // The crop is 2 wide and 1 high from (1,1), so its first pixel is source x 1 (red 10)
            // and its second source x 2 on row 1 (green 101).
            RasterImage cropped = image.Crop(1, 1, 2, 1);
            Assert.Equal(2, cropped.Width);
            Assert.Equal(1, cropped.Height);
            Assert.Equal(10, cropped.Pixels[0, 0].Red);
            Assert.Equal(101, cropped.Pixels[0, 1].Green);

            // Flipping with the first flag swaps the two rows, so row 0 now has the green 101 that
            // row 1 had.
            image.Flip(true, false);
            Assert.Equal(101, image.Pixels[0, 0].Green);
            Assert.Equal(100, image.Pixels[1, 0].Green);
        }

        [Fact]
        public void ReadsAPngWithTransparencyAndMakesAColourClear()
        {
            byte[] png;
            using (var bitmap = new SKBitmap(new SKImageInfo(2, 2, SKColorType.Bgra8888, SKAlphaType.Unpremul)))
            {
                bitmap.SetPixel(0, 0, new SKColor(255, 0, 0, 255));
                bitmap.SetPixel(1, 0, new SKColor(0, 0, 255, 255));
                bitmap.SetPixel(0, 1, new SKColor(0, 255, 0, 255));
                bitmap.SetPixel(1, 1, new SKColor(0, 0, 0, 0));
                png = bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
            }

            var image = new RasterImage(png);
            Assert.Equal(255, image.Pixels[0, 0].Red);
            Assert.Equal(255, image.Pixels[0, 1].Blue);
            Assert.Equal(0, image.Pixels[1, 1].Alpha);

            // Pixel<byte> takes blue, green, red, alpha here, so this names the blue pixel at [0,
            // 1], not the red one.
            image.MakeTransparent(new System.Collections.Generic.List<Pixel<byte>> { new Pixel<byte>(255, 0, 0, 255) });
            Assert.Equal(0, image.Pixels[0, 1].Alpha);
            Assert.Equal(255, image.Pixels[0, 0].Alpha);
            Assert.False(image.IsBlank);
        }
    }
}
