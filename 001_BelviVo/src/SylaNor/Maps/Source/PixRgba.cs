namespace SylaNor.Maps.Source
{
    /// <summary>
    /// A pixel of red, green, blue and alpha channels.
    /// </summary>
    public struct PixRgba<T> : IPixBase where T : struct
    {
        public T R;
        public T G;
        public T B;
        public T A;

        public PixRgba(T r, T g, T b, T a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }
    }
}
