using System.Threading.Tasks;

namespace kG
{
    public static class eCE
    {
        /// <summary>
        /// A new grid of the same size, each pixel made by convert from the source pixel at its place.
        /// </summary>
        public static TDst[,] dHn<TSrc, TDst>(TSrc[,] source, PixelConverter<TSrc, TDst> convert) where TSrc : struct where TDst : struct
        {
            int height = source.GetLength(0);
            int width = source.GetLength(1);
            TDst[,] result = new TDst[height, width];
            Parallel.For(0, height, y =>
            {
                for (int x = 0; x < width; x++)
                {
                    convert(source[y, x], ref result[y, x]);
                }
            });
            return result;
        }
    }
}
