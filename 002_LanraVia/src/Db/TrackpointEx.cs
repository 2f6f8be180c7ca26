using System.Threading.Tasks;
using LanraVia.Geo;
using LanraVia.Maps;

namespace LanraVia.Db
{
    /// <summary>
    /// A point of a track together with its track. Geometry comes from the single coordinate of
    /// Mark.
    /// </summary>
    public class TrackpointEx : IMarkEx, IMarkPointEx
    {
        public TrackpointEx(Trackpoint trp, TrackEx parent_track)
        {
            Mark = trp;
            Parent = parent_track;
        }

        /// <summary>
        /// Without a known track the point gets a new empty track of the database.
        /// </summary>
        public TrackpointEx(Trackpoint trp, ViewModel viewmodel)
        {
            Mark = trp;
            Parent = new TrackEx(new Track(), viewmodel);
        }

        public IMark Mark { get; set; }
        public IMarkWithPointsEx Parent { get; set; }

        public EnumsConsts.eDatatypes Datatype => EnumsConsts.eDatatypes.Trackpoint;

        /// <summary>
        /// The database of the track.
        /// </summary>
        public ViewModel Viewmodel
        {
            get => Parent?.Viewmodel;
            set => Parent.Viewmodel = value;
        }

        public bool IsReadOnly => Viewmodel?.IsReadOnly ?? false;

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

        /// <summary>
        /// A changed point makes its whole track need a new statistic.
        /// </summary>
        public bool NeedRecalc
        {
            get => Parent.NeedRecalc;
            set => Parent.NeedRecalc = value;
        }

        public long ID { get; set; }
        public LocationVector Vector { get; set; }
        public MouseHit MouseHit { get; set; }

        public IMarkEx Clone => new TrackpointEx(Mark.Clone as Trackpoint, Parent as TrackEx);

        /// <summary>
        /// A point is saved once its track is stored (IdParent set).
        /// </summary>
        public async Task Save(bool full_save)
        {
            if (Viewmodel != null && (Mark as IMarkPoint).IdParent != 0)
                Viewmodel.SaveMark(Mark);
        }

        public void SetVectorStart(Coordinate coo)
        {
            Vector = new LocationVector(coo, Mark.Coordinate());
        }

        /// <summary>
        /// Distance of the point along its track and the track's length, its time, and the
        /// distance and direction from the mark at the cursor.
        /// </summary>
        public string PointDistInfo(IMarkEx markatcursor)
        {
            var point = Mark as Trackpoint;
            string info = Units.ToStringDist(point.TotalMeters, false, false, false, false) + " / " + Units.ToStringDist(Parent.LengthMeter, false, false, false, false);
            if (point.Datetime.Year > 2000)
                info += " " + point.DatetimeLocal.ToString();
            var from = markatcursor?.Coordinate();
            if (from != null && !ReferenceEquals(markatcursor.Mark, Mark))
                HelperX.AddLine(ref info, new LocationVector(from, point.Coordinate).Info);
            return info;
        }

        public override string ToString()
        {
            return Mark.Name;
        }
    }
}
