namespace SylaNor.Maps.Source
{
    /// <summary>
    /// An image over a grid of pixels stored as [row, column]. Disposing it lets go of the grid;
    /// the grid itself is not cleared, so an image made from a caller's grid leaves it intact.
    /// </summary>
    public class Img32<TPix> : IImage where TPix : struct, IPixBase
    {
        public Img32(TPix[,] pixels)
        {
            Pixels = pixels;
        }

        public Img32(int width, int height) : this(new TPix[height, width])
        {
        }

        public TPix[,] Pixels { get; private set; }

        public int Width => Pixels.GetLength(1);

        public int Height => Pixels.GetLength(0);

        public void Dispose()
        {
            Pixels = null;
        }
    }
}
