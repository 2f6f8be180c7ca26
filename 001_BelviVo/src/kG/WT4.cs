namespace kG
{
    /// <summary>
    /// A pixel colour of three channels.
    /// </summary>
    public interface WT4 : hT3
    {
    }
}
