/*
 * Wraps a stored drawing mark together with its view model, and keeps the drawing's entities in a
 * list that is loaded lazily. AddPoint turns incoming points into entities: it starts a new
 * DrawingEntity, styled from NewEntityStyle and wrapped in a DrawingEntityEx, whenever the current
 * one must end, and feeds each point to it. Save writes the mark through the view model and, on a
 * full save, replaces every stored entity with the in-memory list. _dres, _currentDrex and
 * _createNewDreOnNextPoint carry state between calls, and NewEntityStyle must be set before
 * AddPoint creates its first entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using LanraVia.Db.Style;
using LanraVia.Geo;
using LanraVia.Maps;
using LanraVia.Cyterix;

namespace LanraVia.Db
{
    public class DrawingEx : IMarkWithPointsEx
    {
        #region sql drawings

        private bool _hidden;
        private string _legendFile;

        #endregion

        public DrawingEx() : this(new Drawing(), null)
        {
        }

        public DrawingEx(Drawing drawing, ViewModel viewmodel)
        {
            Mark = drawing;
            Viewmodel = viewmodel;

            // A mark with Id 0 has not been stored yet, so it gets a random ID, which Save resets
            // to 0 once the mark is written.
            if (Mark.Id == 0)
            {
                ID = DbExtensions.NewRandomID;
            }
        }
        /// <summary>
        /// A drawing whose new entities take the given style.
        /// </summary>
        public DrawingEx(Drawing drawing, ViewModel viewmodel, IMarkStyle newEntityStyle)
            : this(drawing, viewmodel)
        {
            NewEntityStyle = newEntityStyle;
        }

        public EnumsConsts.eDatatypes Datatype => EnumsConsts.eDatatypes.Drawing;



        #region sql Drawings

        public bool Hidden
        {
            get => _hidden;
            set { _hidden = value; }
        }

        public string LegendFile
        {
            get => _legendFile;
            set { _legendFile = value; }
        }

        /// <summary>
        /// Does nothing without a view model or while IdCat is 0. SaveMark returns the database Id,
        /// and entities are re-saved only on a full save with a nonzero Id.
        /// </summary>
        public async Task Save(bool full_save)
        {
            if (Viewmodel != null && Mark.IdCat != 0)
            {
                Mark.Id = Viewmodel.SaveMark(Mark);

                if (full_save && Mark.Id != 0)
                {
                    SaveAndRenumberPoints();
                }

                if (ID != 0)
                {
                    ID = 0;
                }

            }
        }

        /// <summary> Indexabfolge abschneiden. Punkte speichern. ACHTUNG: Bestehende Punkte auf Datenbank werden gelöscht und neu in Memory erzeugt </summary>
        private void SaveAndRenumberPoints()
        {
            if (Mark.Id != 0)
            {
                // Positions follow list order starting at 1, so three entities get Pos 1, 2 and 3,
                // and each is tied to this mark's Id.
                int cp = 0;
                foreach (var dre in DREs)
                {
                    dre.IdParent = Mark.Id;
                    dre.Pos = ++cp;
                }
                //wipe out old/new rows
                Viewmodel.DeleteDrawingEntities(Mark.Id);
                //total re-save
                Viewmodel.SavePointsAdd(DREs);
            }
        }
        #endregion

        #region sql drawingentities and track
        /// <summary>
        /// Joins every entity's segment box into a fresh area, so each entity needs a non-null
        /// Segment; with no entities the area is left as constructed.
        /// </summary>
        public LocationArea BoundingBox
        {
            get
            {
                LocationArea la = new LocationArea();
                foreach (var dre in DREs)
                {
                    la.Join(dre.Segment.BoundingBox);
                }

                return la;
            }
        }

        private List<DrawingEntity> _dres;

        public List<DrawingEntity> DREs
        {
            get
            {//aus db holen bei neuem/nicht vorhandenen track
                // Loads only on first access; an unsaved mark or a missing view model yields an
                // empty list, and later reads return the cached list.
                if (_dres == null)
                {
                    _dres = Mark?.Id == 0 || Viewmodel == null
                        ? new List<DrawingEntity>()
                        : Viewmodel.GetDrawingEntities(Mark).ToList();
                }

                return _dres;
            }

            set => _dres = value;
        }


        private DrawingEntityEx _currentDrex;
        private DrawingEntityType _newEntityType;
        private IMarkStyle _newEntityStyle;

        public DrawingEntityType NewEntityType
        {
            get => _newEntityType;
            set
            {
                _newEntityType = value;
            }
        }

        public IMarkStyle NewEntityStyle
        {
            get => _newEntityStyle;
            set => _newEntityStyle = value;
        }

        /// <summary>
        /// Does nothing if the list was never loaded. An unsaved entity (Id 0) is matched by
        /// reference and a stored one by Id; with no match the list stays unchanged.
        /// </summary>
        internal void DREsReplace(IMark newdre)
        {
            if (_dres == null) return;
            var pos = newdre.Id == 0
                ? _dres.FindIndex(d => ReferenceEquals(d, newdre))
                : _dres.FindIndex(d => d.Id == newdre.Id);
            if (pos >= 0)
            {
                _dres[pos] = (DrawingEntity)newdre;
            }
        }

        public void AddEntity(DrawingEntity dre)
        {
            DREs.Add(dre);
        }

        #endregion
#region IMarkPointsEx
        private MoreData _moreData;
        private ITourPlanner _tourPlanner;

        [JsonIgnore]
        public MoreData MoreData
        {
            get => _moreData;
            set => _moreData = value;
        }

        [JsonIgnore]
        public ITourPlanner TourPlanner
        {
            get => _tourPlanner;
            set => _tourPlanner = value;
        }

        private bool _createNewDreOnNextPoint;
        /// <summary>
        /// A null point only flags that the next point must start a new entity, and returns true.
        /// Otherwise a new entity starts when none is current, the flag is set, or NewEntityType
        /// has changed. It is named after the type plus the list count plus one, so with two
        /// entities already present a new Circle is named Circle3.
        /// </summary>
        public bool AddPoint(IMarkPoint point, int insert_at = Int32.MaxValue)
        {
            if (point == null)
            {
                _createNewDreOnNextPoint = true;
                return _createNewDreOnNextPoint;
            }

            if (_currentDrex == null || _createNewDreOnNextPoint || ((DrawingEntity)_currentDrex.Mark).EntityType != NewEntityType)
            {

                _createNewDreOnNextPoint = false;
                var dre = new DrawingEntity { EntityType = NewEntityType, Name = NewEntityType + "" + (DREs?.Count + 1) };

                dre.Segment = new Segment();//eine owner gen. segment ist notwendig! 

                NewEntityStyle.CopyStyleToMark(dre);
                _currentDrex = new DrawingEntityEx(dre, this);
                DREs.Add(dre);
            }

            _currentDrex.AddPoint(point, insert_at);

            // These shapes are defined by two points, so after the second point the entity is
            // closed and the third point starts another one. Other types keep growing until a null
            // point or a type change.
            if (NewEntityType == DrawingEntityType.Circle ||
                NewEntityType == DrawingEntityType.Ellipse ||
                NewEntityType == DrawingEntityType.Rectangle)
            {
                _createNewDreOnNextPoint = _currentDrex.CountPoints() == 2;
            }
            else
            {
                _createNewDreOnNextPoint = false;
            }

            // Tells the caller whether the next point will begin a new entity.
            return _createNewDreOnNextPoint;
        }

        /// <summary>
        /// Each item must be a DrawingEntity, and items not in the list are ignored. Reading DREs
        /// may trigger the lazy load first.
        /// </summary>
        public void RemovePoints(List<IMarkPoint> drawingentities)
        {
            foreach (var dre in drawingentities)
            {
                DREs.Remove((DrawingEntity)dre);
            }
        }

        public void ClearPoints()
        {
            DREs.Clear();
        }

        public void ReloadAfterChange()
        {
        }

        public int CountPoints()
        {
            // The DREs getter never returns null, so the fallback to 0 is not reached through it.
            return DREs?.Count ?? 0;
        }
#endregion

        public MouseHit MouseHit { get; set; }
        public IMark Mark { get; set; }
        public ViewModel Viewmodel { get; set; }

        public bool IsReadOnly =>
            Viewmodel?.IsReadOnly ?? false;

        public Segments Track { get; set; }
        public double LengthMeter => 0;

        public VectorMap VectorMap { get; set; }
        public string Name2 { get; set; }
        public bool NeedRecalc { get; set; }
        public long ID { get; set; }
        public LocationVector Vector { get; set; }

        /// <summary>
        /// Copies the mark and each entity, but shares the view model and the style object. The
        /// current entity is not carried over, so the clone's first AddPoint starts a new entity.
        /// </summary>
        public IMarkEx Clone =>
            new DrawingEx((Drawing)Mark.Clone, Viewmodel)
            {
                NewEntityType = NewEntityType,
                NewEntityStyle = NewEntityStyle,
                DREs = DREs.Select(d => (DrawingEntity)d.Clone).ToList()
            };

        public Coordinate Startpoint => BoundingBox?.Center;

        public UndoEdit Undo => throw new NotImplementedException();

        public void SetVectorStart(Coordinate coo)
        {
        }

        public override string ToString()
        {
            return Mark.Name;
        }

        /// <summary>
        /// Orders by mark name; obj must be an IMarkEx whose Mark is set.
        /// </summary>
        public int CompareTo(object obj)
        {
            return Mark.Name.CompareTo(((IMarkEx)obj).Mark.Name);
        }

        public void UndoLast()
        {
            throw new NotImplementedException();
        }
    }
}
