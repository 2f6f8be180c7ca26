using System;
using System.Threading.Tasks;

namespace LanraVia.Db
{
    /// <summary>
    /// A planning tool (route, roundtrip, track, waypoints, drawing) that gets the points the user
    /// sets in the map for the mark it plans.
    /// </summary>
    public interface ITourPlanner
    {
        IMarkEx MarkEx { get; }
        Task AddPoint(IMarkPoint point, Action<Selection> afterundoaction, ReportProgressDelegate progress);
        Task SetActive(bool active);
    }
}
