namespace kG
{
    /// <summary>
    /// A pixel of three channels, in this order in memory: red (E70), green (j7x), blue (e7e).
    /// </summary>
    public struct oGH<T> : LTo<T> where T : struct
    {
        public T E70;
        public T j7x;
        public T e7e;
    }
}
