namespace BelviVo.UI.Maps
{
    /// <summary>
    /// The icon names and the toolbar group of the map commands, as MapControlWithToolbar writes
    /// them on its own buttons.
    /// </summary>
    static class fi21
    {
        public const string _9VA = "t4r";
        public const string Q9D = "F4H";
        public const string Am6 = "y4X";
    }
}
