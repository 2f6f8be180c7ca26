namespace kG
{
    /// <summary>
    /// A pixel colour of four channels of type T.
    /// </summary>
    public interface VTc<T> : zTn<T> where T : struct
    {
    }
}
