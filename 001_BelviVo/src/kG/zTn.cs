namespace kG
{
    /// <summary>
    /// A pixel colour whose channels are of type T.
    /// </summary>
    public interface zTn<T> : hT3 where T : struct
    {
    }
}
