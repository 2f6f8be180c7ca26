namespace kG
{
    /// <summary>
    /// A pixel colour.
    /// </summary>
    public interface hT3
    {
    }
}
