namespace kG
{
    public static class cT5
    {
        /// <summary>
        /// True when the two pixels agree in all four channels.
        /// </summary>
        public static bool a7O(VGP<byte> a, VGP<byte> b)
        {
            return a.V7A == b.V7A && a.n71 == b.n71 && a.I7Q == b.I7Q && a.I7F == b.I7F;
        }
    }
}
