namespace SylaNor.Maps.Source
{
    /// <summary>
    /// How DigestiveSampling takes a smaller image from a larger one.
    /// </summary>
    public enum SamplingMode
    {
        /// <summary>
        /// Each target pixel is the mean of all source pixels its area covers.
        /// </summary>
        HighQuality
    }
}
