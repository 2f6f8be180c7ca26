namespace kG
{
    /// <summary>
    /// A pixel colour of three channels of type T.
    /// </summary>
    public interface LTo<T> : WT4, zTn<T> where T : struct
    {
    }
}
