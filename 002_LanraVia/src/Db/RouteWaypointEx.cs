/*
 * Wraps a single route waypoint mark so it can be handled through the same extended-mark
 * interfaces as other map objects. Position data is read from the wrapped mark. Recalculation
 * flags and the view model are read and written through the parent route, so every waypoint with
 * the same parent shares that state. Hidden state, second name, id, vector and mouse hit are kept
 * on the wrapper itself. Saving goes through the view model first and then, when needed, writes
 * the coordinate back into EXIF data.
 */
namespace LanraVia.Db
{
    using Maps;
    using LanraVia.Exif;
    using LanraVia.Geo;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    public class RouteWaypointEx : IMarkEx, IMarkPointEx
    {
        private IMark mark;
        private bool hidden;
        private string name2;
        private long id = 0L;
        /// <summary>
        /// Several properties delegate to this parent, so it must not be null; both constructors
        /// set it.
        /// </summary>
        private IMarkWithPointsEx parent;
        private LocationVector vector;
        private MouseHit mouseHit;

        public IMark Mark
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mark;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => mark = value;
        }

        public EnumsConsts.eDatatypes Datatype
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => EnumsConsts.eDatatypes.RouteWP;
        }

        public Segments Track
        {
            // Each read returns a new empty Segments and the setter stores nothing, so a waypoint
            // carries no track data of its own.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => new Segments();
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        public LocationArea BoundingBox
        {
            // The area is built from the mark's one coordinate, so it covers a single point.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => new LocationArea(Mark.Coordinate());
        }

        public Coordinate Startpoint
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => Mark.Coordinate();
        }

        public bool Hidden
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => hidden;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => hidden = value;
        }

        public string Name2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => name2;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => name2 = value;
        }

        public bool NeedRecalc
        {
            // The flag lives on the parent route, so setting it on one waypoint marks the whole
            // route for recalculation.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => Parent.NeedRecalc;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => Parent.NeedRecalc = value;
        }

        public long ID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => id;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => id = value;
        }

        public IMarkWithPointsEx Parent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => parent;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => parent = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RouteWaypointEx(RouteWaypoint rwp, ViewModel viewmodel)
        {
            Mark = rwp;
            // With only a view model given, a new empty route is created as parent so that
            // NeedRecalc and Viewmodel still have somewhere to delegate.
            Parent = new RouteEx(new Route(), viewmodel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RouteWaypointEx(RouteWaypoint rwp, RouteEx parent_route)
        {
            Mark = rwp;
            Parent = parent_route;
        }

        public ViewModel Viewmodel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => Parent.Viewmodel;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => Parent.Viewmodel = value;
        }

        public bool IsReadOnly
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Without a view model the waypoint counts as editable.
                if (Viewmodel == null)
                    return false;

                return Viewmodel.IsReadOnly;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task Save(bool full_save)
        {
            // Saving happens only with a view model and a nonzero parent id. The mark must
            // implement IMarkPoint, otherwise the cast yields null and reading IdParent throws.
            if (Viewmodel != null && (Mark as IMarkPoint).IdParent != 0)
            {
                long oldId = Mark.Id;
                Viewmodel.SaveMark(Mark);
                long newId = Mark.Id;
                
                // After the view model has saved the mark, the coordinate goes to EXIF only when
                // ExifFile reports that a save is needed.
                if (ExifFile.NeedSave(Mark))
                    ExifFile.TrySaveCoordinate(Mark);
            }
        }

        public LocationVector Vector
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => vector;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => vector = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetVectorStart(Coordinate coo)
        {
            // The vector runs from the given start coordinate to this waypoint's current position.
            Vector = new LocationVector(coo, Mark.Coordinate());
        }

        public IMarkEx Clone
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => new RouteWaypointEx(Mark.Clone as RouteWaypoint, Viewmodel);
        }

        public MouseHit MouseHit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mouseHit;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => mouseHit = value;
        }
    }
}
