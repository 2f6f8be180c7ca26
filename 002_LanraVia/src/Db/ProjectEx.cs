/*
 * Holds a project mark together with a list of ProjectItem entries. Each entry refers to another
 * mark by a relative UID string and carries a map window index plus main-map, cursor or
 * normal-mark flags. The items are either passed in or loaded through the view model, and Add can
 * extend them from a selection. GetMarks resolves them back into marks through IDbOperations,
 * collecting failures in LoadError, and Save writes the project and then rewrites every item. Both
 * Add and resolution need _dbOperations, which the shorter constructor sets only when a view model
 * is given.
 */
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Maps;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanraVia.Db
{
    public class ProjectEx : IMarkEx, IComparable
    {
        public List<ProjectItem> ProjectItems { get; set; }

        /// <summary>
        /// This one instance serves both directions: it builds relative paths in Add and turns
        /// those paths back into marks in GetOriginalItem.
        /// </summary>
        private IDbOperations _dbOperations;

        /// <summary>
        /// Cleared at the start of each GetMarks call and appended to by GetOriginalItem. It stays
        /// empty when no item failed with a reported error.
        /// </summary>
        public string LoadError { get; private set; }
        private IMark mark;
        private ViewModel viewmodel;
        private Segments track;

        /// <summary>
        /// Neither readonly field is assigned by a constructor, so BoundingBox and Startpoint
        /// return default values.
        /// </summary>
        private readonly LocationArea boundingBox;
        private readonly Coordinate startpoint;
        private VectorMap vectorMap;
        private bool hidden;
        private string name2;
        private bool needrecalc;
        private long id;
        private LocationVector vector;

        /// <summary>
        /// The caller's list becomes ProjectItems by reference, so later edits through Add or Save
        /// change that same list. A project whose Id is 0 gets a random wrapper ID.
        /// </summary>
        public ProjectEx(Project project, ViewModel viewmodel, List<ProjectItem> items, IDbOperations dboperations)
        {
            Mark = project;
            Viewmodel = viewmodel;
            ProjectItems = items;
            _dbOperations = dboperations;
            if (Mark.Id == 0)
            {
                ID = DbExtensions.NewRandomID;
            }
        }

        /// <summary>
        /// When viewmodel is null, ProjectItems and _dbOperations stay null, so Add, GetMarks and
        /// GetMapwindows would throw. This constructor also never assigns a random ID.
        /// </summary>
        public ProjectEx(Project project, ViewModel viewmodel, IDbOperations dboperations)
        {
            Mark = project;
            if (viewmodel != null)
            {
                Viewmodel = viewmodel;
                _dbOperations = dboperations;
                ProjectItems = Viewmodel.GetProjectItems(project, null, null).ToList();
            }
        }

        /// <summary>
        /// Each mark in the selection becomes a new item that has only RelativeUid set, so its
        /// MapwindowIndex keeps the int default of 0. No duplicate check is made, so adding the
        /// same mark twice produces two items.
        /// </summary>
        public void Add(Selection selection)
        {
            foreach (IMarkEx mark in selection)
            {
                UID uid = UID.Create(mark);

                ProjectItem point = new ProjectItem
                {
                    RelativeUid = uid.ToStringRelativePath(_dbOperations)
                };
                ProjectItems.Add(point);
            }
        }

        /// <summary>
        /// Returns one entry per distinct window index in first-seen order; for example, items with
        /// indices 0, 1, 0, 2 give [0, 1, 2].
        /// </summary>
        public List<int> GetMapwindows()
        {
            return ProjectItems.Select(p => p.MapwindowIndex).Distinct().ToList();
        }

        /// <summary>
        /// Returns the first matching item, or null when that window has none.
        /// </summary>
        public ProjectItem GetMainMap(int mapwindowidx)
        {
            return ProjectItems.FirstOrDefault(p => p.IsMainmap && p.MapwindowIndex == mapwindowidx);
        }

        /// <summary>
        /// Same lookup as GetMainMap, but matches the cursor flag instead.
        /// </summary>
        public ProjectItem GetCursor(int mapwindowidx)
        {
            return ProjectItems.FirstOrDefault(p => p.IsCursor && p.MapwindowIndex == mapwindowidx);
        }

        /// <summary>
        /// Layers are numbered from 1 in item order, counting only items that resolve. For example,
        /// if three normal items exist and the second one fails, the two marks returned get layers
        /// 1 and 2.
        /// </summary>
        public Selection GetMarks(int mapwindowidx)
        {
            LoadError = string.Empty;
            int layer = 0;
            Selection selection = new Selection();

            foreach (ProjectItem point in ProjectItems.Where(p => p.IsNormalMark && p.MapwindowIndex == mapwindowidx))
            {
                IMarkEx poi = GetOriginalItem(point);
                if (poi != null)
                {
                    poi.Mark.Layer = ++layer;
                    selection.Add(poi);
                }
            }

            return selection;
        }

        /// <summary>
        /// Creates a new mark from the stored UID on every call, and the item's Visible flag is
        /// inverted into Hidden. If resolution fails without an error text, null is returned and
        /// nothing is recorded.
        /// </summary>
        public IMarkEx GetOriginalItem(ProjectItem projectitem)
        {
            UID uid = UID.Create(projectitem.RelativeUid, _dbOperations);
            string error;
            IMarkEx poi = _dbOperations.CreateFromUid(uid, out error);

            if (poi != null)
            {
                poi.Hidden = !projectitem.Visible;
                return poi;
            }
            else
            {
                if (!string.IsNullOrEmpty(error))
                {
                    // The header naming the project is written only once. With two failing items,
                    // LoadError holds the header followed by two "- uid: error" lines.
                    if (string.IsNullOrEmpty(LoadError))
                    {
                        LoadError = String.Format(AppResources.ProjectLoadError, Mark.Name) + "\n";
                    }
                    LoadError += "\n- " + projectitem.RelativeUid + ": " + error;
                }
                return null;
            }
        }

        public EnumsConsts.eDatatypes Datatype
        {
            get
            {
                return EnumsConsts.eDatatypes.Project;
            }
        }

        /// <summary>
        /// Does nothing when there is no view model or when Mark.IdCat is 0. The project mark is
        /// saved first because its returned id becomes the parent of every item.
        /// </summary>
        public async Task Save(bool full_save)
        {
            if (Viewmodel != null && Mark.IdCat != 0)
            {
                var projectid = Viewmodel.SaveMark(Mark);

                // Mark.Id is read after SaveMark has run. When it is nonzero, the project's stored
                // items are deleted, so that the list written below replaces them.
                if (Mark.Id != 0)
                {
                    Viewmodel.DeleteProjectItems(Mark.Id, DeleteMode.Delete);
                }
                int pos = 0;
                foreach (ProjectItem point in ProjectItems)
                {
                    // Pos is renumbered 1..n in list order, and Id is reset to 0 with IdParent set
                    // to the project id, so each item is saved as a new entry under this project.
                    point.Pos = ++pos;
                    point.Id = 0;
                    point.IdParent = projectid;
                    Viewmodel.SavePoint(point);
                }
            }
        }

        #region statische Methoden
        public static ProjectEx CreateNewProject(Selection source_selection, Selection dest_selection)
        {
            var datasources = source_selection
                .Select(s => s.Mark.Source)
                .Distinct()
                .Where(s => !string.IsNullOrEmpty(s))
                .FirstOrDefault();

            if (datasources == null && source_selection != null)
            {
                string nn = source_selection.ToString();
            }

            return null;
        }


        #endregion

        #region Properties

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

        public Coordinate Startpoint
        {
            get
            {
                return startpoint;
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

        /// <summary>
        /// Deep-copies every item through its Clone, and the project mark through its own Clone.
        /// The view model and _dbOperations are shared with the original. Because the four-argument
        /// constructor is used, a clone whose Mark.Id is 0 receives a new random ID.
        /// </summary>
        public IMarkEx Clone
        {
            get
            {
                List<ProjectItem> itemsclone = new List<ProjectItem>();
                foreach (ProjectItem item in ProjectItems)
                {
                    itemsclone.Add(item.Clone as ProjectItem);
                }

                return new ProjectEx(Mark.Clone as Db.Project, Viewmodel, itemsclone, _dbOperations);
            }
        }

        public MouseHit MouseHit
        {
            get
            {
                throw new NotImplementedException();
            }

            set
            {
                throw new NotImplementedException();
            }
        }
        #endregion

        #region public methods
        public void SetVectorStart(Coordinate coo)
        {
        }

        public override string ToString()
        {
            return Mark.Name;
        }

        /// <summary>
        /// Orders by mark name, so projects sort alongside other IMarkEx wrappers. obj must be an
        /// IMarkEx or the as cast gives null and throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            return Mark.Name.CompareTo((obj as IMarkEx).Mark.Name);
        }

        #endregion
    }
}
