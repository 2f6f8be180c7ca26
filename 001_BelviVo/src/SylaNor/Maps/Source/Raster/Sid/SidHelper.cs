/*
 * Declares two static methods, Test and DoNothing, whose bodies are empty.
 */
using SylaNor.Maps;
using SylaNor.Maps.OTK;
using SylaNor.Maps.World;
using SkiaSharp;

namespace SylaNor.Maps.Source.Raster.Sid
{
    public class SidHelper
    {
        public static void Test()
        {
        }

        public static void DoNothing()
        {
        }
    }
}
