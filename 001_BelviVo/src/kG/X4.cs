namespace kG
{
    /// <summary>
    /// The quality PixmapTransforms.Scale scales with.
    /// </summary>
    public enum X4
    {
        Best
    }
}
