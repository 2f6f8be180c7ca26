/*
 * Declares an empty class with no members.
 */
using SylaNor.Maps.Scene;


namespace SylaNor.Maps.Source.Raster.Ecw
{
    public class Test
    {
    }
}
