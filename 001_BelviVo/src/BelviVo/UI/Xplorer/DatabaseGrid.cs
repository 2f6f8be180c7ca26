/*
 * Three tree nodes for a database browser, each filling a grid cursor and tree children. Folder
 * lists the subdirectories and database files of a directory. Database opens a database file and
 * lists its categories. Record lists the rows of one category through a query cursor. Each
 * GetCursor builds its rows on a background task, applies the grid's sort column and then
 * QueryFilter, and stores the result in _cursor. The AddChildren methods turn those rows into
 * child nodes and order them by InternalSortName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eto.Forms;
using Eto.Drawing;
using LanraVia;
using LanraVia.Files;
using LanraVia.Db;
using BelviVo.Database;
using static LanraVia.Db.EnumsConsts;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;
using System.Collections.ObjectModel;
using kG;

namespace BelviVo.UI.Xplorer
{
    public partial class Database : ListPresenterTreeItem, ITreeItemsSort
    {
        /// <summary>
        /// The database file this node stands for; it drives the icon, the sort name and the
        /// database opened by Viewmodel.
        /// </summary>
        private LanraVia.Db.FileItem _fileItem;

        /// <summary>
        /// Tree node of a database file; its tables are loaded when it is expanded.
        /// </summary>
        public Database(LanraVia.Db.FileItem fileitem) : base(new FileEx(fileitem, null, QvxApp.DatabaseFactory))
        {
            _fileItem = fileitem;
            CanHaveTreeChildren = true;
            Expand();
        }

        /// <summary>
        /// Closed wins when a view model is already cached and reports CantUse; otherwise the state
        /// is Open while expanded and Normal when not. Only standard databases pass the extra
        /// stored string.
        /// </summary>
        protected override Image Icon => GridImages.GetImageForFileItem(MarkEx.Viewmodel != null && MarkEx.Viewmodel.CantUse ? DbItemState.Closed : Expanded ? DbItemState.Open : DbItemState.Normal, _fileItem, _fileItem.IsStandardDb ? lyn.QeBC(166558) : "");
        /// <summary>
        /// Standard databases get a fixed prefix in front of their name, so the prefix decides
        /// their place among siblings before the name does.
        /// </summary>
        string ITreeItemsSort.InternalSortName => (_fileItem.IsStandardDb ? lyn.QeBC(168928) : "") + _fileItem.Name;

        protected override async Task AddChildren()
        {
            try
            {
                // Children are cleared before the await. Any failure is caught here, so the node
                // keeps whatever children were added before it.
                Children.Clear();
                // A cursor that was already built is returned as is, so the rows come from the
                // first listing.
                var res = await GetCursor(null, CancellationToken.None);
                foreach (ListPresenterGridItem c in res)
                {
                    // Each category becomes a Table child that shares this node's view model.
                    Children.Add(new Table(new CatEx(c.Mark as Categorie, Viewmodel)));
                }
                // Siblings are ordered by InternalSortName, ignoring case, using the current
                // culture.
                Children.Sort((ITreeGridItem x, ITreeGridItem y) => string.Compare((x as ITreeItemsSort).InternalSortName, (y as ITreeItemsSort).InternalSortName, StringComparison.CurrentCultureIgnoreCase));
            }
            catch (Exception)
            {
            }
        }

        public override ViewModel Viewmodel
        {
            get
            {
                // The database is opened lazily and reopened after disposal. It is cached on
                // MarkEx, so the icon check and every category wrapper use the same instance.
                if (MarkEx.Viewmodel == null || MarkEx.Viewmodel.IsDisposed)
                {
                    MarkEx.Viewmodel = QvxApp.DatabaseFactory.OpenDatabase(_fileItem.Source, _fileItem.Properties.ReadOnly, 0, true);
                }
                return MarkEx.Viewmodel;
            }
        }

        public override async Task<IEnumerable<object>> GetCursor(ReportProgressDelegate reportprogress, CancellationToken ct)
        {
            if (_cursor != null) return _cursor;

            await Task.Run(() =>
            {
                try
                {
                    var cats = Viewmodel?.GetCategories(true);
                    // Without this version feature, only Routepoint, Track and Route categories
                    // are listed.
                    if (!QvxApp.ActualVersion.tBxI(kG.Feature.DatatypesEx))
                    {
                        var alloweddatatypes = new List<eDatatypes>
                        {
                            eDatatypes.Routepoint,
                            eDatatypes.Track,
                            eDatatypes.Route
                        };

                        cats = cats.Where(m => alloweddatatypes.Contains(m.Datatype));
                    }
                    // Sorting runs before the name filter. With the filter "tr", "Track 1" and "My
                    // TRIP" both stay.
                    if (_sortColumn != null)
                    {
                        cats = _sortColumn.Sort(cats);
                    }
                    if (!string.IsNullOrEmpty(QueryFilter))
                    {
                        cats = cats.Where(a => LanraVia.Extensions.ContainsCaseInvariant(a.Name, QueryFilter));
                    }

                    // The query is lazy. Building the ObservableCollection enumerates it, so the
                    // category read, sort and filter all run inside the background task.
                    var lst = cats.Select(a => new CatListItem(a, Viewmodel));
                    _cursor = new ObservableCollection<object>(lst);
                }
                catch (Exception)
                {
                }
            });
            return _cursor;
        }

        /// <summary>
        /// Grid row for one category. NameStatus puts a stored marker before the names of active
        /// categories.
        /// </summary>
        public class CatListItem : ListPresenterGridItem
        {
            /// <summary>
            /// Wraps the same category together with the view model that CountInTable queries.
            /// </summary>
            private CatEx _catex;

            private Categorie _cat => _catex.Mark as Categorie;
            public string NameStatus => (_cat.IsActive ? lyn.QeBC(187642) : "") + _cat.Name;

            public CatListItem(IMark a, ViewModel b) : base(a)
            {
                _catex = new CatEx(a as Categorie, b);
            }

            public string CountInTable
            {
                get
                {
                    // Every read runs a count query and writes the result back into CountRecords,
                    // so the grid shows the count at the moment it reads it.
                    _cat.CountRecords = _catex.Viewmodel.GetCategorieRecordsCount(_cat.Datatype, Mark.Id);
                    return _cat.CountRecords.ToString();
                }
            }
        }

        public override List<GridColumn> GetColumns()
        {
            // A fresh list is built on each call and kept in _columns: the icon-and-name column,
            // then one column built from three stored strings.
            _columns = new List<GridColumn>();
            _columns.Add(PresenterExtensions.ImageTextIconNameColumn);
            _columns.Add(PresenterExtensions.CreatePresenterGridColumn(lyn.QeBC(164892), lyn.QeBC(164920), lyn.QeBC(164942)));
            return _columns;
        }
    }

    public partial class Folder : ListPresenterTreeItem, ITreeItemsSort
    {
        /// <summary>
        /// The folder this node lists; Source is the directory path that gets scanned.
        /// </summary>
        private FolderItem _folderItem;

        /// <summary>
        /// Tree node of a folder; its subfolders and database files are loaded when it is
        /// expanded.
        /// </summary>
        public Folder(FolderItem folderitem) : base(new FolderEx(folderitem, QvxApp.DatabaseFactory))
        {
            _folderItem = folderitem;
            // Checked here so the icon can show the Closed state before any listing. GetCursor
            // checks it again.
            _folderFound = Directory.Exists(folderitem.Source);
            CanHaveTreeChildren = true;
            Expand();
        }

        /// <summary>
        /// The root connection contributes an empty name, so its key is just the fixed prefix.
        /// </summary>
        public override string SortKey => lyn.QeBC(168972) + (_folderItem.Name == ConnectionManager.RootConnection.Name ? "" : _folderItem.Name);

        private bool _folderFound;
        protected override Image Icon
        {
            get
            {
                // A missing directory shows Closed. Folders with a connection get a location icon
                // instead of a file icon.
                var state = !_folderFound ? DbItemState.Closed : Expanded ? DbItemState.Open : DbItemState.Normal;
                if (_folderItem.Connection != null) return GridImages.GetImageForLacation(state, _folderItem.Connection);
                return GridImages.GetImageForFileItem(state,
                    _folderItem, null);
            }
        }
        string ITreeItemsSort.InternalSortName => lyn.QeBC(115836) + _folderItem.Name;

        protected override async Task AddChildren()
        {
            try
            {
                // Unlike Database, the cursor is fetched before the children are cleared, and
                // failures propagate to the caller.
                var res = await GetCursor(null, CancellationToken.None);
                Children.Clear();
                foreach (ListPresenterGridItem c in res)
                {
                    // Rows whose Source ends with the stored suffix become Database nodes; all
                    // others become Folder nodes. The casts rely on GetCursor having created a
                    // FileItem or a FolderItem to match.
                    if (c.Mark.Source.EndsWith(lyn.QeBC(133700))) { Children.Add(new Database((LanraVia.Db.FileItem)c.Mark)); }
                    else { Children.Add(new Folder((FolderItem)c.Mark)); }
                }
                Children.Sort((ITreeGridItem x, ITreeGridItem y) => string.Compare((x as ITreeItemsSort).InternalSortName, (y as ITreeItemsSort).InternalSortName, StringComparison.CurrentCultureIgnoreCase));
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override async Task<IEnumerable<object>> GetCursor(ReportProgressDelegate reportprogress, CancellationToken ct)
        {
            if (_cursor != null) return _cursor;

            await Task.Run(() =>
            {
                var lst = new List<IMark>();
                // If the directory is missing, lst stays empty, so the cursor is empty and the
                // icon turns Closed.
                _folderFound = Directory.Exists(_folderItem.Source);
                if (_folderFound)
                {
                    // Only direct subdirectories are listed; nested levels appear when those child
                    // folders expand.
                    var dirs = Directory.GetDirectories(_folderItem.Source, lyn.QeBC(10702), SearchOption.TopDirectoryOnly);
                    foreach (var d in dirs)
                    {
                        var di = new DirectoryInfo(d);
                        // The name drops the text after the last dot, so a directory "maps.v2" is
                        // named "maps". The size is recorded as 0.
                        lst.Add(new FolderItem()
                        {
                            Source = d,
                            Name = Path.GetFileNameWithoutExtension(d),
                            Properties = new FileProperties(d, di.LastWriteTimeUtc, 0, di.Attributes.HasFlag(FileAttributes.ReadOnly))
                        });
                    }
                    // Database files come from the file service, matched by the stored pattern.
                    var files = QvxApp.FileOperations.GetFiles(_folderItem.Source, lyn.QeBC(133716), true, false);
                    foreach (var fileinfo in files)
                    {
                        var fio = new LanraVia.Db.FileItem
                        {
                            Source = fileinfo.LocalPathFile,
                            Name = Path.GetFileNameWithoutExtension(fileinfo.Name),
                            Properties = fileinfo,
                            IsStandardDb = QvxApp.DatabaseFactory.AllDbs.FirstOrDefault(d => d.Path == fileinfo.LocalPathFile && d.IsStandardDb) != null
                        };

                        lst.Add(fio);
                    }
                    // Folders and files are sorted together, then filtered by name only.
                    if (_sortColumn != null)
                    {
                        lst = _sortColumn.Sort(lst).ToList();
                    }
                    if (!string.IsNullOrEmpty(QueryFilter))
                    {
                        lst = lst.Where(a => LanraVia.Extensions.ContainsCaseInvariant(a.Name, QueryFilter)).ToList();
                    }
                }
                // The rows are plain grid items; AddChildren later reads their Mark to choose the
                // node type.
                var dg = lst.Select(m => new ListPresenterGridItem(m));
                _cursor = new ObservableCollection<object>(dg);
            });
            return _cursor;
        }

        public override List<GridColumn> GetColumns()
        {
            _columns = new List<GridColumn>();
            _columns.Add(PresenterExtensions.ImageTextIconNameColumn);
            _columns.Add(PresenterExtensions.FilePropertiesSizeBytesColumn);
            _columns.Add(PresenterExtensions.SourceColumn);

            return _columns;
        }
    }

    /// <summary>
    /// Leaf node for one category. The parent datatype picks the row type: Track gives Trackpoint,
    /// Route gives RouteWaypoint, Project gives ProjectItem and Drawing gives DrawingEntity.
    /// </summary>
    public class Record : ListPresenterTreeItem
    {
        public Record(IMarkEx a) : base(a)
        {
            CanHaveTreeChildren = false;
            // The category mark; its Id is the cat_id that every query filters on.
            _record = a.Mark;
            _parentDatatype = a.Datatype;
        }

        private IMark _record;
        private eDatatypes _parentDatatype;
        protected override Image Icon => GridImages.GetDefaultImageForDataType(DbItemState.Normal, MarkEx.Mark);

        public override List<GridColumn> GetColumns()
        {
            _columns = new List<GridColumn>();

            // Datatype is set here as a side effect of choosing the columns. Any other parent
            // datatype gets a single text column.
            if (_parentDatatype == eDatatypes.Track)
            {
                Datatype = eDatatypes.Trackpoint;
                _columns.AddRange(ListColumns.GetGridColumns(Datatype));
            }
            else if (_parentDatatype == eDatatypes.Route)
            {
                Datatype = eDatatypes.RouteWaypoint;
                _columns.AddRange(ListColumns.GetGridColumns(Datatype));
            }
            else if (_parentDatatype == eDatatypes.Project)
            {
                Datatype = eDatatypes.ProjectItem;
                _columns.AddRange(ListColumns.GetGridColumns(Datatype));
            }
            else if (_parentDatatype == eDatatypes.Drawing)
            {
                Datatype = eDatatypes.DrawingEntity;
                _columns.AddRange(ListColumns.GetGridColumns(Datatype));
            }
            else
            {
                _columns.Add(PresenterExtensions.CreateTextColumn(lyn.QeBC(163196)));
            }


            return _columns;
        }

        public override async Task<IEnumerable<object>> GetCursor(ReportProgressDelegate reportprogress, CancellationToken ct)
        {
            // No cache check here: each call replaces _cursor with a new QueryCursor, assigned
            // before its query is set. A parent datatype outside the four branches leaves the
            // cursor without a query.
            await Task.Run(() =>
            {
                QueryCursor qc = new QueryCursor(reportprogress, CancellationToken.None);
                _cursor = qc;
                string query = "";
                string cursorwhere = "";
                int cat_id = _record.Id;
                // The sort column supplies the ORDER BY; a stored default is used when it gives
                // nothing.
                string sort = _sortColumn?.GetOrderBy();
                if (string.IsNullOrEmpty(sort))
                {
                    sort = lyn.QeBC(187674);
                }

                if (_parentDatatype == eDatatypes.Track)
                {
                    // The where clause is formatted from a stored template, the constant 262144
                    // and the category id.
                    cursorwhere = string.Format(lyn.QeBC(187702), 262144, cat_id);
                    query = lyn.QeBC(187804);
                    qc.SetQuery<Trackpoint>(Viewmodel.GetConenction(), query, cat_id, cursorwhere, sort);
                }
                else if (_parentDatatype == eDatatypes.Route)
                {
                    string filterquery="";
                    // A QueryFilter starting with the stored keyword appends an extra stored
                    // condition to the where clause.
                    if (!string.IsNullOrEmpty(QueryFilter) && QueryFilter.StartsWithCaseInvariant(lyn.QeBC(187834)))
                    {
                        filterquery = lyn.QeBC(187842);
                    }
                    cursorwhere = lyn.QeBC(187866) + cat_id.ToString() + filterquery;
                    query = lyn.QeBC(187900);
                    qc.SetQuery<Trackpoint>(Viewmodel.GetConenction(), query, cat_id, cursorwhere, sort);
                }
                else if (_parentDatatype == eDatatypes.Project)
                {
                    // Project rows always use ProjectItem's own where template and order, ignoring
                    // the sort column.
                    cursorwhere = string.Format(ProjectItem.CursorWhere, cat_id);
                    sort = ProjectItem.CursorOrder;
                    query = lyn.QeBC(187924);
                    qc.SetQuery<ProjectItem>(Viewmodel.GetConenction(), query, cat_id, cursorwhere, sort);
                }
                else if (_parentDatatype == eDatatypes.Drawing)
                {
                    string filterquery = "";
                    // filterquery stays empty, so the where clause is just the stored prefix
                    // followed by the category id.
                    cursorwhere = lyn.QeBC(187866) + cat_id.ToString() + filterquery;
                    query = lyn.QeBC(187950);
                    qc.SetQuery<DrawingEntity>(Viewmodel.GetConenction(), query, cat_id, cursorwhere, sort);
                }
            });
            return _cursor;
        }

        public override void CloseCursor()
        {
            (_cursor as QueryCursor)?.Cancel();
            // A running query cursor is cancelled first, then the base cleanup runs.
            base.CloseCursor();
        }
    }
}
