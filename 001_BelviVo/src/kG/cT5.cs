namespace kG
{
    public static class cT5
    {
        /// <summary>
        /// True when the two pixels agree in all four channels.
        /// </summary>
        public static bool a7O(Pixel<byte> a, Pixel<byte> b)
        {
            return a.Blue == b.Blue && a.Green == b.Green && a.Red == b.Red && a.Alpha == b.Alpha;
        }
    }
}
