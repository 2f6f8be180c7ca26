using LanraVia.Geo;

namespace kG
{
    /// <summary>
    /// Places coordinates on a drawing surface that is not a map layer, e.g. the elevation
    /// profile graph (map layers do it through IMapRenderer.CoordinateToPixel).
    /// </summary>
    public interface ScreenProjector
    {
        /// <summary>
        /// Coordinate to pixel of the surface.
        /// </summary>
        void CoordinateToPixel(Coordinate coordinate, out float x, out float y);
    }
}
