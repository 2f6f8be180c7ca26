namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Text formats of a popup theme.
    /// </summary>
    public class PenTheme
    {
        /// <summary>
        /// An HTML heading ({0}) followed by further HTML ({1}).
        /// </summary>
        public string HtmlH1 => "<h1>{0}</h1>{1}";
    }
}
