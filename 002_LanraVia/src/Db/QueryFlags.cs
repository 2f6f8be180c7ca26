namespace LanraVia.Db
{
    /// <summary>
    /// Flag bits of a mark that navigation sets on the routes it makes, in bits the mark flags
    /// (EnumsConsts.eFlags) leave free.
    /// </summary>
    public static class QueryFlags
    {
        /// <summary>
        /// A route calculated for navigation from a destination; it is reused as is when
        /// navigation starts on it again.
        /// </summary>
        public const int NaviRoute = 1 << 4;

        /// <summary>
        /// A way back, so going back from it is refused.
        /// </summary>
        public const int BackTour = 1 << 5;
    }
}
