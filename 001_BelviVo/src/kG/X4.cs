namespace kG
{
    /// <summary>
    /// The quality uS.Scale scales with.
    /// </summary>
    public enum X4
    {
        Best
    }
}
