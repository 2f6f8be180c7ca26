namespace BelviVo.UI.Maps
{
    /// <summary>
    /// The text suffixes of the map commands, as MapControlWithToolbar writes them on its own
    /// buttons.
    /// </summary>
    static class q5e
    {
        public const string SpY = ": wy0";
        public const string RH_ = ": H4C";
    }
}
