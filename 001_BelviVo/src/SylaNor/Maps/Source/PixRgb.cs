namespace SylaNor.Maps.Source
{
    /// <summary>
    /// A pixel of red, green and blue channels.
    /// </summary>
    public struct PixRgb<T> : IPixBase where T : struct
    {
        public T R;
        public T G;
        public T B;

        public PixRgb(T r, T g, T b)
        {
            R = r;
            G = g;
            B = b;
        }
    }
}
