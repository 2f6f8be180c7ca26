using System;
using LanraVia.Geo;

namespace LanraVia.Db
{
    /// <summary>
    /// A point of a mark with points: trackpoint, route waypoint, drawing entity...
    /// </summary>
    public interface IMarkPoint
    {
        int Id { get; set; }
        int IdParent { get; set; }
        int Pos { get; set; }
        double Lat { get; set; }
        double Lon { get; set; }
        double Alt { get; set; }
        double Depth { get; set; }
        double Course { get; set; }
        double Speed { get; set; }
        double TotalMeters { get; set; }
        double TotalSeconds { get; set; }
        DateTime Datetime { get; set; }
        Coordinate Coordinate { get; set; }
    }
}
