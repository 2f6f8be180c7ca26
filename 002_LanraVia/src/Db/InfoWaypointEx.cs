using LanraVia.Cyterix;
using LanraVia.Geo;

namespace LanraVia.Db
{
    /// <summary>
    /// A waypoint that only shows information at a place (traffic notice, poi of a navigation
    /// log); it is not stored.
    /// </summary>
    public class InfoWaypointEx : WaypointEx
    {
        /// <summary>
        /// The waypoint takes the colour of the style the information is drawn with.
        /// </summary>
        public InfoWaypointEx(Coordinate coordinate, string name, string info, SingleStyle style)
            : base(new Waypoint { Name = name, Info = info, Coordinate = coordinate, Color1 = style?.Color ?? 0, Visible = true }, null)
        {
        }
    }
}
