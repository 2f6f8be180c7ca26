using System.Threading.Tasks;
using LanraVia.Geo;
using LanraVia.Maps;
using LanraVia.Maps.Projection;

namespace LanraVia.Db
{
    /// <summary>
    /// A calibration point of a raster map shown in the map (its waypoint from
    /// CalibrationPoint.CreateCalWaypoint, whose Pos is the index of the calibration point), with
    /// the map it calibrates. Moving or deleting it changes the map's calibration.
    /// </summary>
    public class CalpointEx : IMarkEx
    {
        public CalpointEx(Waypoint calwaypoint, IMarkEx parentmap)
        {
            Mark = calwaypoint;
            ParentMap = parentmap;
        }

        public IMark Mark { get; set; }
        public IMarkEx ParentMap { get; }

        private int Index => (Mark as Waypoint).Pos;

        private CalibrationInfo Calibration => (ParentMap.Mark as MapItem).Calibration;

        /// <summary>
        /// The point now lies at this place of the map image; the map is saved with it.
        /// </summary>
        public void PointMoved(CalibrationInfo.Point xy)
        {
            var points = Calibration.CalibrationPoints;
            if (Index < 0 || Index >= points.Count)
                return;
            points[Index].MapPoint = xy;
            ParentMap.Save(true);
        }

        /// <summary>
        /// Takes the point out of the map's calibration; the map is saved without it.
        /// </summary>
        public void DeletePoint()
        {
            var points = Calibration.CalibrationPoints;
            if (Index < 0 || Index >= points.Count)
                return;
            points.RemoveAt(Index);
            ParentMap.Save(true);
        }

        public ViewModel Viewmodel
        {
            get => ParentMap.Viewmodel;
            set => ParentMap.Viewmodel = value;
        }

        public bool IsReadOnly => ParentMap.IsReadOnly;
        public EnumsConsts.eDatatypes Datatype => EnumsConsts.eDatatypes.Waypoint;

        /// <summary>
        /// A point has no segments of its own.
        /// </summary>
        public Segments Track
        {
            get => new Segments();
            set { }
        }

        public LocationArea BoundingBox => new LocationArea(Mark.Coordinate());
        public Coordinate Startpoint => Mark.Coordinate();
        public bool Hidden { get; set; }
        public string Name2 { get; set; }
        public bool NeedRecalc { get; set; }
        public long ID { get; set; }
        public LocationVector Vector { get; set; }
        public MouseHit MouseHit { get; set; }

        public IMarkEx Clone => new CalpointEx(Mark.Clone as Waypoint, ParentMap);

        /// <summary>
        /// The point is stored with its map.
        /// </summary>
        public Task Save(bool full_save)
        {
            return ParentMap.Save(full_save);
        }

        public void SetVectorStart(Coordinate coo)
        {
            Vector = new LocationVector(coo, Mark.Coordinate());
        }

        public override string ToString()
        {
            return Mark.Name;
        }
    }
}
