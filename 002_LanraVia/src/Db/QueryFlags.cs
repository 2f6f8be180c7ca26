namespace LanraVia.Db
{
    /// <summary>
    /// Flag bits of a mark that navigation sets on the routes it makes: the active route's bit of
    /// the mark flags (EnumsConsts.eFlags), and one they leave free.
    /// </summary>
    public static class QueryFlags
    {
        /// <summary>
        /// A route calculated for navigation from a destination, the active route whose dialog
        /// starts navigation; it is reused as is when navigation starts on it again.
        /// </summary>
        public const int NaviRoute = (int)EnumsConsts.eFlags.ActiveRoute;

        /// <summary>
        /// A way back, so going back from it is refused.
        /// </summary>
        public const int BackTour = 1 << 5;
    }
}
