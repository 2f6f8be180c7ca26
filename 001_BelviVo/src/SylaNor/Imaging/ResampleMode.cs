namespace Imaging
{
    /// <summary>
    /// How a pixel grid is resampled to another size.
    /// </summary>
    public enum ResampleMode
    {
        NearestNeighbor,
        Bilinear
    }
}
