/*
 * Adapts a DrawingEntity mark to the mark-with-points interfaces by treating the entity as one
 * coordinate. Bounding box and start point both come from Mark.Coordinate(), the track is empty
 * and the length is zero. When a parent drawing is set, it supplies the view model and the recalc
 * flag. Save first writes the mark back into a DrawingEx parent and then passes it to the view
 * model. Points are appended to the entity's Segment.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using LanraVia.Geo;
using LanraVia.Maps;

namespace LanraVia.Db
{
    public class DrawingEntityEx : IMarkWithPointsEx, IMarkEx, IMarkPointEx
    {
        public IMark Mark { get; set; }

        /// <summary>
        /// AddPoint and CountPoints reach the segment through this cast, so they need Mark to be a
        /// DrawingEntity.
        /// </summary>
        private DrawingEntity _dre
        {
            get { return Mark as DrawingEntity; }
        }

        public EnumsConsts.eDatatypes Datatype
        {
            get { return EnumsConsts.eDatatypes.DrawingEntity; }
        }

        public Segments Track
        {
            // Each read returns a new empty Segments and the setter discards its value, so edits
            // to the returned list are not kept.
            get { return new Segments(); }
            set { }
        }

        public double LengthMeter
        {
            get { return 0; }
        }

        public LocationArea BoundingBox
        {
            get { return new LocationArea(Mark.Coordinate()); }
        }

        public Coordinate Startpoint
        {
            get { return Mark.Coordinate(); }
        }

        public bool Hidden { get; set; }
        public string Name2 { get; set; }
        public bool NeedRecalc
        {
            // Reading or writing this needs Parent to be set, which the view-model constructor
            // does not do.
            get { return Parent.NeedRecalc; }
            set { Parent.NeedRecalc = value; }
        }

        public long ID { get; set; }
        public IMarkWithPointsEx Parent { get; set; }


        public DrawingEntityEx(DrawingEntity dre, ViewModel viewmodel)
        {
            Mark = dre;
            Viewmodel = viewmodel;
        }

        /// <summary>
        /// The parent's view model is also stored in _viewmodel, so the getter still has one if
        /// Parent is later cleared.
        /// </summary>
        public DrawingEntityEx(DrawingEntity dre, DrawingEx parent)
        {
            Mark = dre;
            Parent = parent;
            Viewmodel = parent.Viewmodel;
        }

        private ViewModel _viewmodel;

        /// <summary>
        /// The getter reads Parent when there is one, else the view model that was set.
        /// </summary>
        public ViewModel Viewmodel
        {
            get { return Parent?.Viewmodel ?? _viewmodel; }
            set { _viewmodel = value; }
        }

        public bool IsReadOnly
        {
            get => Viewmodel?.IsReadOnly ?? false;
        }

        public async Task Save(bool full_save)
        {
            // The entity is replaced inside the parent drawing before the view model saves it.
            if (Parent is DrawingEx parent) parent.DREsReplace(Mark);
            Viewmodel?.SavePoint(Mark as IMarkPoint);
        }

        public LocationVector Vector { get; set; }

        public void SetVectorStart(Coordinate coo)
        {
        }

        public IMarkEx Clone
        {
            // Mark.Clone supplies the copied entity. The clone shares the same Parent reference
            // and gets the view model resolved at clone time.
            get { return new DrawingEntityEx(Mark.Clone as DrawingEntity,Viewmodel){Parent = Parent}; }
        }

        public MouseHit MouseHit { get; set; }
        [JsonIgnore]
        public MoreData MoreData { get; set; }
        [JsonIgnore]
        public ITourPlanner TourPlanner { get; set; }

        public UndoEdit Undo
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// A non-null point is appended to the end of the entity's segment, and a null point is
        /// skipped.
        /// </summary>
        public bool AddPoint(IMarkPoint point, int insert_at = int.MaxValue)
        {
            if(point!=null)
                _dre.Segment.Add(point);
            return false;
        }

        public void RemovePoints(List<IMarkPoint> points)
        {
            throw new System.NotImplementedException();
        }

        public void ClearPoints()
        {
           throw new System.NotImplementedException();
        }

        public void ReloadAfterChange()
        {
            throw new System.NotImplementedException();
        }

        public int CountPoints()
        {
            // Returns zero when the entity has no segment.
            return _dre.Segment?.Count ??0;
        }

        public void UndoLast()
        {
            throw new System.NotImplementedException();
        }
    }
}
