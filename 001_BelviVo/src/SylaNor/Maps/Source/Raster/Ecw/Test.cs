using SylaNor.Maps.Scene;
using SylaNor.Maps.RenderHelper;


namespace SylaNor.Maps.Source.Raster.Ecw
{
    /// <summary>
    /// Empty class with no members.
    /// </summary>
    public class Test
    {
    }
}
