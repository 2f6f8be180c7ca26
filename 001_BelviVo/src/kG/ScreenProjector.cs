using LanraVia.Geo;

namespace kG
{
    /// <summary>
    /// Places coordinates on a drawing surface: a map layer, or the elevation profile graph.
    /// </summary>
    public interface ScreenProjector
    {
        /// <summary>
        /// Coordinate to pixel of the surface.
        /// </summary>
        void ConvertToPixel(Coordinate coordinate, out float x, out float y);
    }
}
