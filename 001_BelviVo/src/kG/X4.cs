namespace kG
{
    /// <summary>
    /// The quality uS.eea scales with.
    /// </summary>
    public enum X4
    {
        Best
    }
}
