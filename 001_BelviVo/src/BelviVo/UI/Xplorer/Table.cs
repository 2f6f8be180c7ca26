/*
 * Presents one database category as a tree node and as a list source. The constructor reads the
 * category's data type, gets the feature that type needs and checks it against the running
 * version; that result decides whether children and queries are offered. GetCursor builds a query
 * over the records linked to the category, narrowed by the user's filter text and sort column, and
 * keeps it in the shared _cursor field. AddChildren reuses that cursor to make child nodes, and
 * GetColumns supplies the grid columns, with cell colouring for maps and photos.
 */
using kG;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Db;
using Newtonsoft.Json;
using SylaNor.Maps.Source;
using LanraVia.Pois;
using LanraVia.Localization;
using static LanraVia.Db.EnumsConsts;

namespace BelviVo.UI.Xplorer
{
    /// <summary>
    /// Wraps a category record reached through MarkEx.Mark; Datatype, Allowed and _allowed are
    /// fixed in the constructor and drive every other member.
    /// </summary>
    public class Table : ListPresenterTreeItem, ITreeItemsSort, kG.IFeatureFlags, kG.kJm
    {
        /// <summary>
        /// Result of SetAllowed; when false, GetCursor returns a one-line message instead of a
        /// query and NameStatus passes true as the toggle flag to TogglePrefix.
        /// </summary>
        bool _allowed;
        /// <summary>
        /// Static, so every Table shares one pair of captured default colours, taken from the first
        /// cell any handler formats and used to undo red, yellow or orange highlighting.
        /// </summary>
        static Eto.Drawing.Color _backColor;
        static Eto.Drawing.Color _foreColor;
        /// <summary>
        /// A value of zero means no feature is required, because SetAllowed then skips the version
        /// check.
        /// </summary>
        public Feature Allowed { get; set; }
        public Feature AllowedInitially { get; set; }
        public void SetAllowed(gJ0 qvversion)
        {
            // Recomputed on every call, so calling again with a version that passes can turn
            // children back on for Track, Route, Project, Drawing and MapEx categories.
            CanHaveTreeChildren = Datatype == eDatatypes.Track || Datatype == eDatatypes.Route || Datatype == eDatatypes.Project || Datatype == eDatatypes.Drawing || Datatype == eDatatypes.MapEx;
            // The check short-circuits, so qvversion.tBxI is not called when Allowed is zero.
            _allowed = Allowed == 0 || qvversion.tBxI(Allowed);
            if (!_allowed)
            {
                CanHaveTreeChildren = false;
                // A change is raised only on the disabling path; the allowed path raises nothing
                // here.
                RaisePropertyChanged();
            }

        }


        /// <summary>
        /// The cast yields null when Mark is not a Categorie, and the constructor dereferences it
        /// at once, so a Table must be built from a CatEx whose Mark is a Categorie.
        /// </summary>
        LanraVia.Db.Categorie _cat => MarkEx.Mark as Categorie;

        public Table(CatEx c) : base(c)
        {
            // Order matters: Allowed is derived from Datatype, and SetAllowed reads both Datatype
            // and Allowed.
            Datatype = _cat.Datatype;
            Allowed = qJp.DEN(Datatype);
            SetAllowed(QvxApp.ActualVersion);
            qJp.nEs(this);
            RaisePropertyChanged();
        }

        protected override Eto.Drawing.Image Icon => GridImages.GetDefaultImageForDataType(DbItemState.Normal, Datatype);

        /// <summary>
        /// For an active category named "Lakes" this is the active mark, then string 1304, then
        /// "Lakes"; an inactive one shows just the name.
        /// </summary>
        public override string NameStatus => ((_cat.IsActive ? AppResources.ActiveTableActiveMark + StringTable.Get(1304) : "") + _cat.Name).TogglePrefix(StringTable.Get(10702), !_allowed);

        string ITreeItemsSort.InternalSortName => _cat.Name;

        /// <summary>
        /// Rebuilds the child list from the current cursor, creating the cursor first if none
        /// exists; any exception ends the loop and keeps the children added so far.
        /// </summary>
        protected override async Task AddChildren()
        {
            try
            {
                Children.Clear();

                // An existing cursor is reused as is, so children follow the filter and sort that
                // built it.
                if (_cursor == null)
                {
                    await GetCursor(null, CancellationToken.None);
                }

                var le = _cursor as IList;

                // The null-conditional count makes the loop run zero times when the cursor is not
                // an IList.
                for (int i = 0; i < le?.Count; i++)
                {
                    var m = (le[i] as ListPresenterGridItem).Mark;
                    if (m != null)
                    {
                        // Under a map category only POI maps that are not CYTERIX files become
                        // children. Other map records are skipped.
                        if (Datatype == eDatatypes.MapEx)
                        {
                            if (PoiManager.IsPoi(m) && !(m as MapItem).IsCyterix)
                            {
                                var mi = new MapEx(m as MapItem, MarkEx.Viewmodel);
                                Children.Add(new PoiRecordTreeitem(mi));
                            }
                        }
                        else
                        {
                            // Every record type other than maps is wrapped through
                            // DbHelper.NewMarkEx and shown as a plain Record node.
                            IMarkEx me = DbHelper.NewMarkEx(m, MarkEx.Viewmodel, QvxApp.DatabaseFactory);
                            Children.Add(new Record(me));
                        }
                    }
                }

                // Sorting by name with a culture-aware, case-insensitive compare puts "alpha"
                // before "Beta", whatever ORDER BY the cursor used.
                Children.Sort((x, y) => string.Compare((x as ListPresenterTreeItem).Mark.Name, (y as ListPresenterTreeItem).Mark.Name, StringComparison.CurrentCultureIgnoreCase));

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns the shared _cursor after filling it on a pool thread; when the feature is not
        /// allowed it returns a list holding one message string instead.
        /// </summary>
        public override async Task<IEnumerable<object>> GetCursor(ReportProgressDelegate reportprogress, CancellationToken canceltoken)
        {
            if (!_allowed)
            {
                // The message names the data type and the first version from KJF.USh() that passes
                // the same tBxI check used in SetAllowed.
                gJ0 ver = KJF.USh().FirstOrDefault(v => v.tBxI(Allowed));
                string s = string.Format(StringTable.Get(188522), Datatype, ver.Name);
                return new List<string>() { s };
            }

            // Runs through Task.Run below and captures reportprogress and canceltoken for the
            // QueryCursor.
            void BuildCursor()
            {
                QueryCursor c = new QueryCursor(reportprogress, canceltoken);
                string sql = "";
                string add = "";
                string orderby = string.Empty;

                PresenterExtensions.PresenterGridColumn usedOrderColumn = null;
                if (_sortColumn?.SortColumn != null)
                {
                    // A sort column whose name contains "TrackBased" becomes no ORDER BY text; it
                    // is handed as an object to the Track query only, so other types get no
                    // ordering from it.
                    if (_sortColumn.SortColumn.Contains("TrackBased"))
                    {
                        usedOrderColumn = _sortColumn;
                    }
                    else
                    {
                        orderby = _sortColumn.GetOrderBy();
                    }
                }

                string filter;

                // Limits rows to the current category id; the filter clauses in add are appended
                // to it.
                filter = $@" CatName = {_cat.Id}";

                if (!string.IsNullOrEmpty(QueryFilter))
                {
                    // Doubling quotes keeps user text inside the SQL string literal: O'Neil
                    // becomes O''Neil.
                    string safeFilter = QueryFilter.Replace("'", "''");
                    // Only photo categories add the extra search clause from Photo.SqlExtraSearch,
                    // filled with the same escaped text.
                    string whereextra = Datatype == eDatatypes.Photo ? $" AND {string.Format(Photo.SqlExtraSearch, safeFilter)}" : "";
                    // Tests run in order: a rating expression first, then text with "@", a leading
                    // "!", a leading "F", and otherwise a match on FileMatchString.
                    if (Ratings.IsRatingFilter(QueryFilter, out int v, out string op))
                    {
                        // A set Ranking takes precedence over Rating: with op ">" and v 3, rows
                        // match when Ranking is null and Rating > 3, or when Ranking > 3.
                        add = $@" AND ( (Rating {op} {v} AND Ranking IS NULL) OR Ranking {op} {v} )";
                    }
                    else if (QueryFilter.Contains("@"))
                    {
                        add = $@" AND (MatchString LIKE '%{safeFilter}%' {whereextra})";
                    }
                    else if (QueryFilter.StartsWith("!"))
                    {
                        // Replace strips every "!" in the text, so "!lake" becomes NOT LIKE
                        // '%lake%'.
                        add = $@"AND  (MatchString NOT LIKE '%{safeFilter.Replace("!", "")}%' {whereextra})";
                    }
                    else if (QueryFilter.StartsWith("F"))
                    {
                        add = string.Format(StringTable.Get(188228), safeFilter.Replace("F", ""), whereextra);
                    }
                    else
                    {
                        add = $@" AND (FileMatchString LIKE '%{safeFilter}%' {whereextra})";
                    }
                }



                // Each case picks the record table and the SetQuery type; the subquery selects ids
                // linked in CatEx, with "?" bound to _cat.Id and a per-type Datatype constant.
                switch (Datatype)
                {
                    case eDatatypes.MapEx:
                        sql = "SELECT * FROM x$Maps as t1 WHERE x$Id IN ( SELECT RefId FROM CatEx AS t6 WHERE CatName = ? AND Datatype = 64 ) ";
                        c.SetQuery<MapItem>(Viewmodel.GetConenction(), sql, _cat.Id, filter + add, orderby);
                        break;
                    case eDatatypes.Waypoint:
                        sql = "SELECT * FROM x$Waypoints as t2 WHERE x$Id IN ( SELECT RefId FROM CatEx AS t6 WHERE CatName = ? AND Datatype = 2 ) ";
                        c.SetQuery<Waypoint>(Viewmodel.GetConenction(), sql, _cat.Id, filter + add, orderby);
                        break;
                    case eDatatypes.Route:
                        sql = "SELECT * FROM x$Routes as t3 WHERE x$Id IN ( SELECT RefId FROM CatEx AS t6 WHERE CatName = ? AND Datatype = 4 ) ";
                        c.SetQuery<Route>(Viewmodel.GetConenction(), sql, _cat.Id, filter + add, orderby);
                        break;
                    case eDatatypes.Track:
                        sql = "SELECT * FROM x$Tracks as t4 WHERE x$Id IN ( SELECT RefId FROM CatEx AS t6 WHERE CatName = ? AND Datatype = 16 ) ";
                        c.SetQuery<Track>(Viewmodel.GetConenction(), sql, _cat.Id, filter + add, orderby, usedOrderColumn);
                        break;
                    case eDatatypes.Project:
                        sql = "SELECT * FROM x$Projects as t5 WHERE x$Id IN ( SELECT RefId FROM CatEx AS t6 WHERE CatName = ? AND Datatype = 32768 ) ";
                        c.SetQuery<Project>(Viewmodel.GetConenction(), sql, _cat.Id, filter + add, orderby);
                        break;
                    case eDatatypes.ProjParams:
                        sql = @"SELECT * FROM x$ProjParams AS pp JOIN CatEx AS ce6 ON ce6.RefId = pp.x$Id AND ce6.Datatype == 4194304 ";
                        c.SetQuery<ProjParams>(Viewmodel.GetConenction(), sql, _cat.Id, filter + add, orderby);
                        break;
                    case eDatatypes.Drawing:
                        sql = "SELECT * FROM x$Drawings AS t5 WHERE x$Id IN ( SELECT RefId FROM CatEx AS t6 WHERE CatName = ? AND Datatype = 4096 ) ";
                        c.SetQuery<Drawing>(Viewmodel.GetConenction(), sql, _cat.Id, filter + add, orderby);
                        break;
                    case eDatatypes.Photo:
                        sql = "SELECT * FROM x$Photos AS t5 WHERE x$Id IN ( SELECT RefId FROM CatEx AS t6 WHERE CatName = ? AND Datatype = 33554432 ) ";
                        c.SetQuery<Photo>(Viewmodel.GetConenction(), sql, _cat.Id, filter + add, orderby);
                        break;
                    default:
                        _cursor = null;
                        break;
                }

                // Set after the switch, so the cursor is kept even when the default branch cleared
                // it.
                _cursor = c;

            }
            await Task.Run(BuildCursor);
            // Returning the field means AddChildren and later callers see this same cursor.
            return _cursor;
        }

        public override List<Eto.Forms.GridColumn> GetColumns()
        {
            // Rebuilt on each call, and the handler is reset so only MapEx and Photo categories
            // end up with one.
            _columns = new List<Eto.Forms.GridColumn>();
            CellFormattingHandler = null;

            switch (Datatype)
            {
                case eDatatypes.MapEx:
                    _columns.AddRange(ListColumns.GetGridColumns(Datatype));

                    CellFormattingHandler = (object s, Eto.Forms.GridCellFormatEventArgs e) =>
                    {
                        // In this handler the colour capture sits outside the try block; in the
                        // Photo handler it sits inside.
                        if (_backColor == default)
                        {
                            _backColor = e.BackgroundColor;
                            _foreColor = e.ForegroundColor;
                        }

                        try
                        {
                            // Columns are matched by comparing their ID with string-table text
                            // rather than a fixed name.
                            if (e.Column.ID == StringTable.Get(168612))
                            {
                                var mi = (e.Item as ListPresenterGridItem).Mark as MapItem;
                                // A map whose MVT file cannot be found gets a red cell.
                                if (!mi.TryGetMvtFile(out string mvtfile))
                                {
                                    e.BackgroundColor = Eto.Drawing.Colors.Red;
                                }
                                else
                                {
                                    e.BackgroundColor = _backColor;
                                    e.ForegroundColor = _foreColor;
                                }
                            }
                            else if (e.Column.ID == StringTable.Get(168536))
                            {
                                var mi = (e.Item as ListPresenterGridItem).Mark as MapItem;
                                // Checked before calibration, so a map needing reimport shows
                                // yellow even when it is also uncalibrated.
                                if (mi.Calibration.Qv7NeedReimport)
                                {
                                    e.BackgroundColor = Eto.Drawing.Colors.Yellow;
                                }
                                else if (!mi.Calibration.IsCalibrated)
                                {
                                    e.BackgroundColor = Eto.Drawing.Colors.Orange;
                                }
                                else
                                {
                                    e.BackgroundColor = _backColor;
                                    e.ForegroundColor = _foreColor;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    };

                    break;

                case eDatatypes.Waypoint:
                case eDatatypes.Route:
                case eDatatypes.Track:
                case eDatatypes.ProjParams:
                    _columns.AddRange(ListColumns.GetGridColumns(Datatype));
                    break;
                case eDatatypes.Photo:
                    _columns.AddRange(ListColumns.GetGridColumns(Datatype));


                    CellFormattingHandler = (object s, Eto.Forms.GridCellFormatEventArgs e) =>
                    {
                        try
                        {
                            if (_backColor == default)
                            {
                                _backColor = e.BackgroundColor;
                                _foreColor = e.ForegroundColor;
                            }

                            if (e.Column.ID == StringTable.Get(163296))
                            {
                                var mi = (e.Item as ListPresenterGridItem).Mark as Photo;
                                // The folder column turns red when the photo's Path directory does
                                // not exist.
                                if (!System.IO.Directory.Exists(mi.Path))
                                {
                                    e.BackgroundColor = Eto.Drawing.Colors.Red;
                                }
                                else
                                {
                                    e.BackgroundColor = _backColor;
                                    e.ForegroundColor = _foreColor;
                                }
                            }
                            else if (e.Column.ID == StringTable.Get(163308))
                            {
                                var m = (e.Item as ListPresenterGridItem).Mark as Photo;
                                // The file column turns red when the file at PathFile does not
                                // exist.
                                var ft = System.IO.File.Exists(m.PathFile);
                                if (!ft)
                                {
                                    e.BackgroundColor = Eto.Drawing.Colors.Red;
                                }
                                else
                                {
                                    e.BackgroundColor = _backColor;
                                    e.ForegroundColor = _foreColor;
                                }
                            }

                        }
                        catch (Exception)
                        {
                        }
                    };

                    break;

                default:
                    // Project, Drawing and any other type not listed get a single image, text and
                    // name column.
                    _columns.Add(PresenterExtensions.ImageTextIconNameColumn);
                    break;
            }

            return _columns;
        }
    }
}
