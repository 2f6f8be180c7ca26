/*
 * Wraps a single point-of-interest mark so it can be handled as an IMarkEx next to other map
 * items, and pairs it with an optional view model that decides read-only state and performs
 * saving. The constructors set Mark before anything else, because ToString, CompareTo and the ID
 * check all read the wrapped mark. Most members are plain stored properties that callers set and
 * read. The class itself derives only Datatype, IsReadOnly, the display text and the sort order,
 * all from the wrapped mark or the view model.
 */
using LanraVia.Geo;
using LanraVia.Maps;
using LanraVia.Cyterix;
using System;
using System.Threading.Tasks;

namespace LanraVia.Db
{
    public class PoiMarkEx : IMarkEx, IComparable
    {
        private IMark mark;
        private ViewModel viewmodel;
        private Segments track;

        /// <summary>
        /// Neither constructor assigns this readonly field, so BoundingBox always returns its
        /// default value.
        /// </summary>
        private readonly LocationArea boundingBox;
        private VectorMap vectorMap;
        private bool hidden;
        private string name2;
        private bool needrecalc;
        private long id;
        private LocationVector vector;
        private MouseHit mousehit;

        /// <summary>
        /// Builds a transient wrapper around a Cyterix.Poi; no view model is set, so IsReadOnly reads
        /// false and Save cannot reach a store.
        /// </summary>
        public PoiMarkEx(Cyterix.Poi poi)
        {
            Mark = new PoiMark
            {
                Tag = poi
            };
        }

        /// <summary>
        /// ID is a separate wrapper field that starts at 0 and is not copied from Mark.Id. A
        /// waypoint whose Id is 0 gets a fresh random wrapper ID. A stored waypoint, for example
        /// one with Id 42, leaves the wrapper ID at 0.
        /// </summary>
        public PoiMarkEx(Db.Waypoint poi, ViewModel viewmodel)
        {
            Viewmodel = viewmodel;
            Mark = poi;
            if (Mark.Id == 0)
            {
                ID = DbExtensions.NewRandomID;
            }
        }

        /// <summary>
        /// Wraps a waypoint that belongs to no store, e.g. a map item that was hit.
        /// </summary>
        public PoiMarkEx(Db.Waypoint poi) : this(poi, null)
        {
        }

        public EnumsConsts.eDatatypes Datatype
        {
            get
            {
                // Always the Poi constant, which lets callers tell this wrapper apart from other
                // IMarkEx kinds such as projects.
                return EnumsConsts.eDatatypes.Poi;
            }
        }


        /// <summary>
        /// Persists only the wrapped mark through the view model; full_save has no effect here.
        /// Needs Viewmodel set, which the Cyterix.Poi constructor does not do.
        /// </summary>
        public async Task Save(bool full_save)
        {
            // Nothing is awaited, so the call finishes synchronously, and the value returned by
            // SaveMark is discarded.
            Viewmodel.SaveMark(Mark);
        }


        public IMark Mark
        {
            get
            {
                return mark;
            }

            set
            {
                mark = value;
            }
        }

        public ViewModel Viewmodel
        {
            get
            {
                return viewmodel;
            }

            set
            {
                viewmodel = value;
            }
        }

        /// <summary>
        /// Without a view model the wrapper counts as editable; with one, it takes the view model's
        /// read-only flag.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                if (Viewmodel == null)
                {
                    return false;
                }

                return Viewmodel.IsReadOnly;
            }
        }

        public Segments Track
        {
            get
            {
                return track;
            }

            set
            {
                track = value;
            }
        }

        public LocationArea BoundingBox
        {
            get
            {
                return boundingBox;
            }
        }

        public VectorMap VectorMap
        {
            get
            {
                return vectorMap;
            }

            set
            {
                vectorMap = value;
            }
        }

        public bool Hidden
        {
            get
            {
                return hidden;
            }

            set
            {
                hidden = value;
            }
        }

        public string Name2
        {
            get
            {
                return name2;
            }

            set
            {
                name2 = value;
            }
        }

        public bool NeedRecalc
        {
            get
            {
                return needrecalc;
            }

            set
            {
                needrecalc = value;
            }
        }

        public long ID
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        public LocationVector Vector
        {
            get
            {
                return vector;
            }

            set
            {
                vector = value;
            }
        }

        public IMarkEx Clone => throw new NotImplementedException();

        public Coordinate Startpoint => throw new NotImplementedException();

        public MouseHit MouseHit
        {
            get
            {
                return mousehit;
            }

            set
            {
                mousehit = value;
            }
        }

        public void SetVectorStart(Coordinate coo)
        {
        }

        /// <summary>
        /// The wrapped mark's name is the display text, so Mark must be set before this is called.
        /// </summary>
        public override string ToString()
        {
            return Mark.Name;
        }

        /// <summary>
        /// Orders alphabetically by mark name through string.CompareTo. obj must be an IMarkEx,
        /// because the as cast yields null for any other object and reading its Mark then throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            return Mark.Name.CompareTo((obj as IMarkEx).Mark.Name);
        }
    }
}
