namespace SylaNor.Maps.Source
{
    /// <summary>
    /// A pixel of one grey channel.
    /// </summary>
    public struct PixGray<T> : IPixBase where T : struct
    {
        public T V;

        public PixGray(T v)
        {
            V = v;
        }
    }
}
