namespace kG
{
    /// <summary>
    /// How GridResampler.PR picks the pixels of the new size: Default takes the nearest source pixel.
    /// </summary>
    public enum Xe
    {
        Default
    }
}
