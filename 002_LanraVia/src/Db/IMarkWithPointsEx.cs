/*
 * Extends IMarkEx with the point list and its editing: adding a point at a position (int.MaxValue
 * by default), removing, clearing, counting, undo, reloading after a change, and a tour planner
 * that sets points for the mark.
 */
using System.Collections.Generic;

namespace LanraVia.Db
{
    /// <summary>
    /// A mark made of points: track, route, drawing...
    /// </summary>
    public interface IMarkWithPointsEx : IMarkEx
    {
        double LengthMeter { get; }
        MoreData MoreData { get; set; }
        ITourPlanner TourPlanner { get; set; }
        UndoEdit Undo { get; }
        void UndoLast();
        bool AddPoint(IMarkPoint point, int insert_at = int.MaxValue);
        void RemovePoints(List<IMarkPoint> points);
        void ClearPoints();
        void ReloadAfterChange();
        int CountPoints();
    }
}
