/*
 * Runs the Atlas1000 colour shader over a 4 by 4 elevation grid and decodes the PNG it produces to
 * check colours, orientation and the transparency of a missing value.
 */
using SkiaSharp;
using SylaNor.Maps.Dems;
using Xunit;

namespace Tests.BelviVo.SylaNor
{
    public class DemShadingTests
    {
        [Fact]
        public void AtlasShaderColoursElevationsNorthUpAndLeavesHolesClear()
        {
            // Passed to the shader as the no-data value.
            const float none = -32768;
            // 4 x 4 elevation grid, rows from the south; the shader crops the outer ring.
            var values = new float[]
            {
                0, 0,    0,    0,
                0, 0,    none, 0,
                0, 1000, 500,  0,
                0, 0,    0,    0,
            };

            var shader = ColorShader.FromShaderType(ColorShader.ShaderType.Atlas1000);
            // Cropping the outer ring leaves grid rows 1 and 2; row 2, the northern one, becomes
            // the image's top row, so 1000 and 500 land in image row 0, and 0 and the missing
            // value in row 1.
            var img = shader.GetDemTileZoom(values, 4, 4, null, none);

            Assert.Equal(2, img.Width);
            Assert.Equal(2, img.GetHeight());

            using (var bmp = SKBitmap.Decode(img.ToImageByteArray("png")))
            {
                Assert.Equal(new SKColor(255, 255, 255, 255), bmp.GetPixel(0, 0));   // 1000 m, north row
                Assert.Equal(new SKColor(0, 128, 0, 255), bmp.GetPixel(0, 1));       // sea level, south row
                Assert.Equal(0, bmp.GetPixel(1, 1).Alpha);                           // no elevation
                var mid = bmp.GetPixel(1, 0);                                         // 500 m: orange
                Assert.Equal(255, mid.Red);
                Assert.InRange(mid.Green, 150, 165);
                Assert.Equal(0, mid.Blue);
            }
        }
    }
}
