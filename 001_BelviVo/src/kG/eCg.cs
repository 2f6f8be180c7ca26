namespace kG
{
    /// <summary>
    /// Works out the destination pixel from the source pixel.
    /// </summary>
    public delegate void eCg<TSrc, TDst>(TSrc source, ref TDst destination);
}
