namespace SylaNor.Maps.Source
{
    /// <summary>
    /// The text formats of the map's popups.
    /// </summary>
    public static class Pens
    {
        public static PenTheme CurrentTheme { get; } = new PenTheme();
    }
}
