namespace SylaNor.Maps.Source
{
    /// <summary>
    /// The owner of a page cache (the raster source that reads through it), asked to draw again,
    /// e.g. when a page has been loaded.
    /// </summary>
    public interface RepaintDelegate
    {
        void Invalidate();
    }
}
