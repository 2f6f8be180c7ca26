using Imaging;
using kG;
using Xunit;

namespace Tests.BelviVo.Qv7
{
    public class ResampleTests
    {
        // A 4 by 4 colour grid whose red channel counts the columns (0, 10, 20, 30) and green the rows.
        private static oGH<byte>[,] Grid()
        {
            var grid = new oGH<byte>[4, 4];
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 4; x++)
                    grid[y, x] = new oGH<byte> { E70 = (byte)(10 * x), j7x = (byte)(10 * y), e7e = 7 };
            return grid;
        }

        [Fact]
        public void NearestAndBilinearHalveAColourGrid()
        {
            var size = default(SdK);
            size.Width = 2;
            size.SetHeight(2);

            oGH<byte>[,] nearest = Grid().ResampleGenericBytes(size, ResampleMode.NearestNeighbor);
            Assert.Equal(2, nearest.GetLength(0));
            Assert.Equal(2, nearest.GetLength(1));
            Assert.Equal(20, nearest[1, 1].E70);
            Assert.Equal(20, nearest[1, 1].j7x);

            // Bilinear reads at (width - 1) / newWidth = 1.5 steps: column 1 lies half way between 10 and 20.
            oGH<byte>[,] bilinear = Grid().ResampleGenericBytes(size, ResampleMode.Bilinear);
            Assert.Equal(15, bilinear[1, 1].E70);
            Assert.Equal(15, bilinear[1, 1].j7x);
            Assert.Equal(7, bilinear[0, 1].e7e);
        }
    }
}
