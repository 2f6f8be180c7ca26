/*
 * Wraps an arbitrary object of type T as an IMarkEx entry so it can sit in lists alongside real
 * marks. Its state is kept only in plain stored properties: Datatype is fixed at Unknown,
 * IsReadOnly is always false, and BoundingBox stays at its default. Clone and Startpoint throw
 * NotSupportedException, and SetVectorStart and Save do nothing, so callers cannot rely on those
 * members for these entries. Display text comes from the wrapped object, whereas sorting goes
 * through Mark, which the constructor does not set.
 */
using LanraVia.Files;
using LanraVia.Geo;
using LanraVia.Maps;
using LanraVia.Cyterix;
using System;
using System.Threading.Tasks;

namespace LanraVia.Db
{
    public class ObjectEx<T> : IMarkEx
    {
        private T _markObject = default;
        public T MarkObject
        {
            get => _markObject;
            set => _markObject = value;
        }

        /// <summary>
        /// Only MarkObject is set; Mark and Viewmodel stay null until assigned.
        /// </summary>
        public ObjectEx(T markobject)
        {
            MarkObject = markobject;
        }

        #region IEntry

        private readonly EnumsConsts.eDatatypes _datatype = EnumsConsts.eDatatypes.Unknown;
        public EnumsConsts.eDatatypes Datatype => _datatype;

        private IMark _mark = null;
		public IMark Mark
        {
            get => _mark ;
            set => _mark = value;
        }

        private ViewModel _viewmodel = null;
		public ViewModel Viewmodel
        {
            get => _viewmodel;
            set => _viewmodel = value;
        }

        private readonly bool _isReadOnly = false;
        public bool IsReadOnly => _isReadOnly;


        private Segments _track = default;
        public Segments Track
        {
            get => _track;
            set => _track = value;
        }
        private readonly LocationArea _boundingBox = default;
        public LocationArea BoundingBox => _boundingBox;

        #endregion IEntry

        public LanraVia.Cyterix.VectorMap VectorMap
        {
            get => _vectorMap;
            set => _vectorMap = value;
        }
        private Cyterix.VectorMap _vectorMap = default;

        public bool Hidden
        {
            get => _hidden;
            set => _hidden = value;
        }
        private bool _hidden = false;

        public string Name2
        {
            get => _name2;
            set => _name2 = value;
        }
        string _name2 = default;

        public bool NeedRecalc
        {
            get => _needRecalc;
            set => _needRecalc = value;
        }
        bool _needRecalc = false;

        public long ID
        {
            get => _id;
            set => _id = value;
        }
        long _id = 0;

        public LocationVector Vector
        {

            get => _vector;
            set => _vector = value;
        }
        LocationVector _vector = default;

        /// <summary>
        /// Any read throws NotSupportedException, so generic IMarkEx code that clones an entry or
        /// asks for its start point fails on these entries.
        /// </summary>
        public IMarkEx Clone => throw new NotSupportedException();

        public Coordinate Startpoint => throw new NotSupportedException();

        public MouseHit MouseHit
        {
            get => _mouseHit;
            set => _mouseHit = value;
        }

        MouseHit _mouseHit = default;
        public void SetVectorStart(Coordinate coo)
        {
        }

        /// <summary>
        /// Delegates to the wrapped object, so a null MarkObject makes this throw a
        /// NullReferenceException.
        /// </summary>
        public override string ToString() => MarkObject.ToString();
        public int CompareTo(object obj)
        {
            // Compares by Mark name; a missing Mark or a non-entry obj sorts first.
            return string.Compare(Mark?.Name, (obj as IMarkEx)?.Mark?.Name);
        }
        /// <summary>
        /// Completes at once without persisting anything, whatever full_save is.
        /// </summary>
        public async Task Save(bool full_save)
        {
        }
    }
}
