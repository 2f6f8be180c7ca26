namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Asks the owner of a page cache to draw again, e.g. when a page has been loaded.
    /// </summary>
    public delegate void RepaintDelegate();
}
