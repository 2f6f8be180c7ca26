/*
 * Keeps one shared set of drawing styles that map sources use by name; DebugInfoLayer, for
 * example, outlines tiles with the magenta one. The static constructor builds them all once,
 * before the class is first used. The fields are internal, static and assignable, so replacing or
 * changing one affects every layer that reads it afterwards.
 */
using SylaNor.Maps.World;
using LanraVia;
using BelviVo;
using LanraVia.Geo;
using LanraVia.Cyterix;

namespace SylaNor.Maps.Source
{
    public static class SampleStyles
    {
        internal static SingleStyle _styleGreen;
        internal static SingleStyle _styleBlue;
        internal static SingleStyle _styleBlack;
        internal static SingleStyle _styleMagenta;

        internal static SingleStyle _styleRedLine;
        internal static SingleStyle _styleLandArea;
        internal static SingleStyle _styleWaterArea;
        internal static SingleStyle _styleLineLabel;
        internal static SingleStyle _stylePoiLabel;
        internal static SingleStyle _styleWhiteOutline;
        static SampleStyles()
        {
            // Only the red line and magenta styles set Draworder 100; the others keep whatever
            // default SingleStyle has. Colors are given as red, green and blue components from 0
            // to 255.
            SampleStyles._styleRedLine = new SingleStyle() { Color = HelperX.Rgb2Color(255, 0, 0), Size = 5, Flagstyle = FlagStyle.OneLineWithBorders, Draworder=100 };
            SampleStyles._styleMagenta = new SingleStyle() { Color = HelperX.Rgb2Color(178, 0, 255), Size = 1, Flagstyle = FlagStyle.OneLineWithBorders , Draworder = 100 };

            SampleStyles._styleGreen = new SingleStyle() { Color = HelperX.Rgb2Color(0, 255, 0), Size = 5, Flagstyle = FlagStyle.OneLineWithBorders };
            SampleStyles._styleBlue = new SingleStyle() { Color = HelperX.Rgb2Color(0, 0, 255), Size = 5, Flagstyle = FlagStyle.OneLineWithBorders };
            // The white outline is 7 wide, wider than the 5-wide green, blue and red lines.
            SampleStyles._styleWhiteOutline = new SingleStyle() { Color = HelperX.Rgb2Color(255, 255, 255), Size = 7, Flagstyle = FlagStyle.OneLineWithBorders };
            SampleStyles._styleBlack = new SingleStyle() { Color = HelperX.Rgb2Color(0, 0, 0), Size = 1, Flagstyle = FlagStyle.OneLineWithBorders };
            // Label styles also use the second color and size: black Color with white Color2, Size
            // 10 and Size2 2, under the TextColorHaloColor flag style.
            SampleStyles._styleLineLabel = new SingleStyle()
            {
                Color = HelperX.Rgb2Color(0, 0, 0),
                Color2 = HelperX.Rgb2Color(255, 255, 255),
                Size = 10,
                Size2 = 2,
                Flagstyle = FlagStyle.TextColorHaloColor

        };

            // Same black and white pair as the line label, but sized 30 and 5 under IconColorLine.
            SampleStyles._stylePoiLabel = new SingleStyle()
            {
                Color = HelperX.Rgb2Color(0, 0, 0),
                Color2 = HelperX.Rgb2Color(255, 255, 255),
                Size = 30,
                Size2 = 5,
                Flagstyle = FlagStyle.IconColorLine

            };

            // The two area styles use BackgroundFilled and differ only in color, pale pinkish gray
            // versus pale blue.
            SampleStyles._styleLandArea = new SingleStyle() { Color = HelperX.Rgb2Color(230, 210, 220), Size = 5, Flagstyle = FlagStyle.BackgroundFilled };
            SampleStyles._styleWaterArea = new SingleStyle() { Color = HelperX.Rgb2Color(200, 200, 240), Size = 5, Flagstyle = FlagStyle.BackgroundFilled };

        }
    }
}
