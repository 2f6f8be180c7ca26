using LanraVia.Db;
using SylaNor.Maps.Source.Covid19;
using ScreenProjector = kG.IMapRenderer;
using InternalLayer = LanraVia.Db.EnumsConsts.InternalLayer;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Chooses the map layer that shows a drawing in the world view.
    /// </summary>
    public static class DrawingLayerFactory
    {
        /// <summary>
        /// The program's own drawings (the "more" layers) name their layer in their flags: the
        /// grid, the day/night terminator, the weather icons, the debug information; the epidemic
        /// data drawing is known by its name. Any other drawing gets the world layer that draws
        /// its entities through vertex buffers; a mark that holds no drawing gets no layer (null).
        /// </summary>
        public static ScreenProjector CreateLayer(IMarkEx markEx)
        {
            if (!(markEx is DrawingEx))
                return null;
            var mark = markEx.Mark;
            if (GlobalCasesLayer.IsJohnsHopkins(mark))
                return new GlobalCasesLayer();
            if (StandardMaps.IsInternalLayer(mark, InternalLayer.DebugInfo))
                return new DebugInfoLayer();
            if (StandardMaps.IsInternalLayer(mark, InternalLayer.MapGrid))
                return new MapGrid();
            if (StandardMaps.IsInternalLayer(mark, InternalLayer.DayNightTerminator))
                return new DayNightTerminator();
            if (StandardMaps.IsInternalLayer(mark, InternalLayer.OnlineWeatherIcons))
                return new WeatherIconsLayer();
            return new DrawingLayerVbo();
        }
    }
}
