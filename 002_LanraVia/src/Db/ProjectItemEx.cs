/*
 * Wraps a ProjectItem mark as an IMarkEx so it can be saved through a view model and sorted by
 * name. The item is a reference: GetOriginalItem turns its RelativeUid into a UID and asks the
 * database operations for the referenced item. If that lookup fails, it returns a renamed
 * placeholder instead.
 */
using System;
using System.Threading.Tasks;
using LanraVia.Geo;
using LanraVia.Maps;
using LanraVia.Cyterix;

namespace LanraVia.Db
{
    /// <summary>
    /// Project-Item-Reference helper for operations with database
    /// </summary>
    public class ProjectItemEx : IMarkEx, IComparable
    {
        /// <summary>
        /// Used only by GetOriginalItem; the placeholder it returns is built with this set to null.
        /// </summary>
        IDbOperations _dbOperations;
        IMark _projectitem;
        /// <summary>
        /// When null, Save writes nothing and IsReadOnly reports false.
        /// </summary>
        ViewModel _viewmodel;

        /// <summary>
        /// Create reference to project
        /// </summary>
        public ProjectItemEx(ProjectItem projectitem, ViewModel viewmodel, IDbOperations dboperations)
        {
            Mark = projectitem;
            Viewmodel = viewmodel;
            _dbOperations = dboperations;
        }

        public EnumsConsts.eDatatypes Datatype
        {
            get { return EnumsConsts.eDatatypes.ProjectItem; }
        }

        /// <summary>
        /// Saving goes entirely through the view model's SaveMark, so an item without a view model,
        /// such as the not-found placeholder, is never written.
        /// </summary>
        public async Task Save(bool full_save)
        {
            if (Viewmodel != null)
                Viewmodel.SaveMark(Mark);
        }

        /// <summary>
        /// Returns original item
        /// </summary>
        public IMarkEx GetOriginalItem()
        {
            // Mark holds the ProjectItem passed to the constructor unless the Mark setter has
            // replaced it.
            ProjectItem pi = Mark as ProjectItem;

            var uid = UID.Create(pi.RelativeUid, _dbOperations);
            var orig = _dbOperations.CreateFromUid(uid, out string source);
            if (orig != null)
            {
                // Stamping Source with the relative uid lets the returned original show which
                // reference it was resolved from.
                orig.Mark.Source = pi.RelativeUid;
                return orig;
            }

            // Cloning keeps the reference itself unchanged, so a missing target named "Route A"
            // comes back as "Route A not found".
            var dummy = pi.Clone as ProjectItem;
            dummy.Name += " not found";
            return new ProjectItemEx(dummy, null, null);
        }

        #region Interface IMarkEx

        public IMark Mark
        {
            get { return _projectitem; }
            set { _projectitem = value; }
        }

        /// <summary>
        /// Returns Readonly-State of the view model
        /// </summary>
        public bool IsReadOnly
        {
            // Without a view model the item counts as writable.
            get { return Viewmodel == null ? false : Viewmodel.IsReadOnly; }
        }

        public ViewModel Viewmodel
        {
            get { return _viewmodel; }
            set { _viewmodel = value; }
        }

        #endregion

        #region Database: Track, BoundingBox, start-Coordinate

        Segments _track;
        readonly LocationArea _boundingbox;
        readonly Coordinate _startpoint;

        /// <summary>
        /// Get Track 
        /// </summary>
        public Segments Track
        {
            get { return _track; }
            set { _track = value; }
        }

        /// <summary>
        /// Get Bounding-Box 
        /// </summary>
        public LocationArea BoundingBox
        {
            get { return _boundingbox; }
        }

        /// <summary>
        /// Get Startpoint-Coordinate 
        /// </summary>
        public Coordinate Startpoint
        {
            get { return _startpoint; }
        }

        #endregion

        #region VectorMap

        private VectorMap _vectormap;
        private readonly IMarkEx _clone;

        /// <summary>
        /// Content and positioning of the map-arrows
        /// </summary>
        public VectorMap VectorMap
        {
            get { return _vectormap; }
            set { _vectormap = value; }
        }

        public bool Hidden { get; set; }

        public MouseHit MouseHit { get; set; }
        public string Name2 { get; set; }
        public bool NeedRecalc { get; set; }
        public long ID { get; set; }

        public LocationVector Vector { get; set; }

        public IMarkEx Clone { get { return _clone; } }

        public void SetVectorStart(Coordinate coo)
        {
        }

        #endregion

        public override string ToString()
        {
            return Mark.Name;
        }

        /// <summary>
        /// Orders items by Name with string.CompareTo; an obj that isn't an IMarkEx turns into null
        /// through the cast and throws when its Mark is read.
        /// </summary>
        public int CompareTo(object obj)
        {
            return Mark.Name.CompareTo((obj as IMarkEx).Mark.Name);
        }

    }
}
