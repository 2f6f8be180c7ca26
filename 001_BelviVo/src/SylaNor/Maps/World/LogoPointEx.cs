using LanraVia.Db;
using LanraVia.Geo;

namespace SylaNor.Maps.World
{
    /// <summary>
    /// The point of a logo shown in the map; it gives no tooltip.
    /// </summary>
    public class LogoPointEx : ObjectEx<Coordinate>
    {
        public LogoPointEx(Coordinate point)
            : base(point)
        {
        }
    }
}
