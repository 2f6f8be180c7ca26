namespace kG
{
    /// <summary>
    /// How GridResampler.Resample picks the pixels of the new size: Default takes the nearest source pixel.
    /// </summary>
    public enum Xe
    {
        Default
    }
}
