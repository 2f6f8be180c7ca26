namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Common base of the pixel structs (PixRgb, PixRgba, PixGray) that BitmapPageCache keeps its
    /// page grids in.
    /// </summary>
    public interface IPixBase
    {
    }
}
