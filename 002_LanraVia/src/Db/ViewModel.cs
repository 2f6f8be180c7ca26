using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanraVia.Db.Statistic;
using LanraVia.Geo;
using SQLite;
using static LanraVia.Db.EnumsConsts;

namespace LanraVia.Db
{
    /// <summary>
    /// One open database file (marks database, map or poi cache): reads and writes its marks.
    /// A mark that is deleted stays in its table with Deleted set (trash bin) until it is deleted
    /// for good.
    /// </summary>
    public class ViewModel : IDisposable
    {
        private SQLiteConnectionEx _connection;
        private readonly object _lock = new object();
        private readonly HashSet<Type> _tablesChecked = new HashSet<Type>();
        private readonly HashSet<Type> _tablesFound = new HashSet<Type>();
        private Track _onlineTrack;

        /// <summary>
        /// The table of each kind of mark.
        /// </summary>
        private static readonly Dictionary<eDatatypes, Type> _tables = new Dictionary<eDatatypes, Type>
        {
            { eDatatypes.Waypoint, typeof(Waypoint) },
            { eDatatypes.SharedLocation, typeof(Waypoint) },
            { eDatatypes.Route, typeof(Route) },
            { eDatatypes.RouteWP, typeof(RouteWaypoint) },
            { eDatatypes.Track, typeof(Track) },
            { eDatatypes.Trackpoint, typeof(Trackpoint) },
            { eDatatypes.Map, typeof(MapItem) },
            { eDatatypes.Drawing, typeof(Drawing) },
            { eDatatypes.DrawingEntity, typeof(DrawingEntity) },
            { eDatatypes.Categorie, typeof(Categorie) },
            { eDatatypes.Project, typeof(Project) },
            { eDatatypes.ProjectItem, typeof(ProjectItem) },
            { eDatatypes.Photo, typeof(Photo) },
            { eDatatypes.Poi, typeof(PoiMark) },
            { eDatatypes.ProjParams, typeof(ProjParams) },
        };

        /// <summary>
        /// A cache database read on the connection of its map source (tiles or pois of a map):
        /// disposing the ViewModel leaves that connection open.
        /// </summary>
        public ViewModel(SQLiteConnectionEx connection) : this(connection, connection.DatabasePath, System.IO.Path.GetFileNameWithoutExtension(connection.DatabasePath), eDatatypes.None)
        {
            _ownsConnection = false;
        }

        private readonly bool _ownsConnection = true;

        /// <summary>
        /// Checks the version of the file: a file this version can't use is kept with CantUse set
        /// and the reason. A new file gets the version; tables are made when their first record
        /// is written.
        /// </summary>
        public ViewModel(SQLiteConnectionEx connection, string path, string name, eDatatypes datatype)
        {
            _connection = connection;
            Path = path;
            Name = name;
            Datatype = datatype;

            bool isnewdb;
            string reason;
            CantUse = !QvmdbVersion.CheckVersion(connection, out isnewdb, out reason);
            CantUseReason = reason;
            if (!CantUse && !IsReadOnly && isnewdb)
                QvmdbVersion.WriteVersion(connection);
        }

        #region Database

        public string Path { get; private set; }
        public string Name { get; private set; }
        public eDatatypes Datatype { get; private set; }
        public DefaultDbs.DbType DbType { get; set; }
        public bool IsStandardDb { get; set; }

        /// <summary>
        /// A database that is only written for a transfer (send, export) and then read.
        /// </summary>
        public bool IsTemp { get; set; }
        public bool CantUse { get; private set; }
        public string CantUseReason { get; private set; }
        public bool IsDisposed { get; private set; }
        public bool IsReadOnly => _connection?.IsReadOnly ?? _readOnlyAfterClose;

        /// <summary>
        /// A note on the database (e.g. when and from what it was imported), kept in its Meta table.
        /// </summary>
        public string Info
        {
            get => TableExists(typeof(Meta)) ? Meta.GetValue(this, nameof(Info)) : null;
            set
            {
                CreateTableForWrite(typeof(Meta));
                Meta.SetValue(this, nameof(Info), value);
            }
        }

        public static bool IsCyterix(ViewModel viewmodel)
        {
            return viewmodel?.Path != null && viewmodel.Path.EndsWith(".cyterix", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// The connection; one that was closed is opened again.
        /// </summary>
        public SQLiteConnectionEx GetConenction()
        {
            lock (_lock)
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(Path);
                if (_connection == null)
                    _connection = new SQLiteConnectionEx(Path, _readOnlyAfterClose) { AutoClose = _autoCloseAfterClose };
                return _connection;
            }
        }

        private bool _readOnlyAfterClose;
        private bool _autoCloseAfterClose;

        /// <summary>
        /// A database opened with AutoClose is closed after each write, so the file is not held
        /// open between uses.
        /// </summary>
        private void Release()
        {
            if (_connection != null && _connection.AutoClose && !_connection.IsInTransaction)
                Close();
        }

        /// <summary>
        /// Closes the file (e.g. to copy or move it); the next access opens it again.
        /// </summary>
        public void Close()
        {
            lock (_lock)
            {
                if (_connection != null)
                {
                    _readOnlyAfterClose = _connection.IsReadOnly;
                    _autoCloseAfterClose = _connection.AutoClose;
                    _connection.Close();
                    _connection = null;
                }
            }
        }

        /// <summary>
        /// Opens the database again at its (new) path, keeping read-only as it was.
        /// </summary>
        public void ReOpen(string path)
        {
            ReOpen(path, IsReadOnly || (_connection == null && _readOnlyAfterClose));
        }

        public void ReOpen(string path, bool readOnly)
        {
            lock (_lock)
            {
                bool autoclose = _connection?.AutoClose ?? false;
                Close();
                _connection = new SQLiteConnectionEx(path, readOnly) { AutoClose = autoclose };
                Path = path;
                Name = System.IO.Path.GetFileNameWithoutExtension(path);
                _tablesChecked.Clear();
                _tablesFound.Clear();
            }
        }

        public void Dispose()
        {
            if (_ownsConnection)
                Close();
            IsDisposed = true;
        }

        public void CreateTable<T>()
        {
            CreateTable(typeof(T));
        }

        private void CreateTable(Type type)
        {
            lock (_lock)
            {
                if (_tablesChecked.Contains(type))
                    return;
                GetConenction().CreateTable(type);
                _tablesChecked.Add(type);
            }
        }

        /// <summary>
        /// Tables are created when the first record of their kind is written.
        /// </summary>
        private void CreateTableForWrite(Type type)
        {
            if (!IsReadOnly)
                CreateTable(type);
        }

        private bool TableExists(Type type)
        {
            if (_tablesChecked.Contains(type) || _tablesFound.Contains(type))
                return true;
            var conn = GetConenction();
            if (conn.ExecuteScalar<int>("SELECT COUNT(*) FROM sqlite_master WHERE type = ? AND name = ?", "table", conn.GetMapping(type).TableName) == 0)
                return false;
            _tablesFound.Add(type);
            return true;
        }

        private string TableName(Type type)
        {
            return GetConenction().GetMapping(type).TableName;
        }

        /// <summary>
        /// The table of a mark's kind; null for a kind that isn't stored.
        /// </summary>
        public static Type TableType(eDatatypes datatype)
        {
            Type type;
            return _tables.TryGetValue(datatype, out type) ? type : null;
        }

        private static eDatatypes DatatypeOf(Type type)
        {
            if (type == typeof(Waypoint)) return eDatatypes.Waypoint;
            return _tables.FirstOrDefault(t => t.Value == type).Key;
        }

        #endregion

        #region Reading

        /// <summary>
        /// Runs a select on a table of marks: deleted marks are left out unless the query asks for
        /// them, and the '%text%' of LIKE conditions is bound as a parameter.
        /// </summary>
        private List<T> QueryMarks<T>(string query, string order, params object[] args) where T : new()
        {
            if (!TableExists(typeof(T)))
                return new List<T>();
            query = HelperSql.InjectDeletedCondition(query, false, TableName(typeof(T)));
            query = HelperSql.PrepareLike(query, ref args);
            if (!string.IsNullOrEmpty(order))
                query += " ORDER BY " + order;
            return GetConenction().Query<T>(query, args);
        }

        private static string Where(int idcat, string phrase)
        {
            return HelperSql.CombineWhere(idcat != 0 ? "IdCat=" + idcat : null, string.IsNullOrEmpty(phrase) ? null : "(" + phrase + ")");
        }

        /// <summary>
        /// The marks of a kind, of one categorie (0: all), filtered by a condition.
        /// </summary>
        public List<T> GetMarks<T>(int idcat = 0, string order = null, string phrase = null) where T : IMark, new()
        {
            string where = Where(idcat, phrase);
            string query = "SELECT * FROM \"" + TableName(typeof(T)) + "\"" + (string.IsNullOrEmpty(where) ? "" : " WHERE " + where);
            return QueryMarks<T>(query, order);
        }

        public List<Waypoint> GetWaypoints(int idcat = 0, string order = null, string phrase = null) => GetMarks<Waypoint>(idcat, order, phrase);
        public List<Route> GetRoutes(int idcat = 0, string order = null, string phrase = null) => GetMarks<Route>(idcat, order, phrase);
        public List<Track> GetTracks(int idcat = 0, string order = null, string phrase = null) => GetMarks<Track>(idcat, order, phrase);
        public List<MapItem> GetMaps(int idcat = 0, string order = null, string phrase = null) => GetMarks<MapItem>(idcat, order, phrase);

        public bool HasMaps => TableExists(typeof(MapItem)) && GetConenction().GetCounts(TableName(typeof(MapItem)), "(Deleted=0 OR Deleted IS NULL)") > 0;

        public Route GetRoute(int id) => GetMark(id, eDatatypes.Route) as Route;
        public Track GetTrack(int id) => GetMark(id, eDatatypes.Track) as Track;

        /// <summary>
        /// The mark as stored, also when it is in the trash bin; null when there is none.
        /// </summary>
        public IMark GetMark(int id, eDatatypes datatype)
        {
            var type = TableType(datatype);
            if (type == null || !TableExists(type))
                return null;
            var conn = GetConenction();
            return conn.Find(id, conn.GetMapping(type)) as IMark;
        }

        /// <summary>
        /// The first mark of a kind with this name, in a categorie (0: any).
        /// </summary>
        public IMark FindFirstMark(string name, eDatatypes datatype, int idcat = 0)
        {
            var type = TableType(datatype);
            if (type == null || !TableExists(type))
                return null;
            var conn = GetConenction();
            var map = conn.GetMapping(type);
            string query = "SELECT * FROM \"" + map.TableName + "\" WHERE Name=?" + (idcat != 0 && type != typeof(Categorie) ? " AND IdCat=?" : "");
            query = HelperSql.InjectDeletedCondition(query, false, map.TableName);
            object[] args = idcat != 0 && type != typeof(Categorie) ? new object[] { name, idcat } : new object[] { name };
            return conn.Query(map, query + " LIMIT 1", args).FirstOrDefault() as IMark;
        }

        public List<RouteWaypoint> GetRouteWaypoints(IMark route, string where = null)
        {
            return GetPoints<RouteWaypoint>(route, where, "Pos, Id");
        }

        public List<Trackpoint> GetTrackPoints(IMark track, string where = null, string order = null)
        {
            return GetPoints<Trackpoint>(track, where, order ?? "Pos, Id");
        }

        public List<DrawingEntity> GetDrawingEntities(IMark drawing)
        {
            return GetPoints<DrawingEntity>(drawing, null, "Pos, Id");
        }

        public List<ProjectItem> GetProjectItems(IMark project, string where = null, string order = null)
        {
            return GetPoints<ProjectItem>(project, where, order ?? "MapwindowIndex, Pos");
        }

        private List<T> GetPoints<T>(IMark parent, string where, string order) where T : new()
        {
            if (parent == null || parent.Id == 0)
                return new List<T>();
            string query = "SELECT * FROM \"" + TableName(typeof(T)) + "\" WHERE IdParent=?";
            if (!string.IsNullOrEmpty(where))
                query += " AND (" + where + ")";
            return QueryMarks<T>(query, order, parent.Id);
        }

        /// <summary>
        /// The points of a track, split into segments where a point starts one.
        /// </summary>
        public Segments GetSegments(IMark track)
        {
            return new Segments(GetTrackPoints(track));
        }

        /// <summary>
        /// The summary of a track; one that has none yet is calculated from its points and saved.
        /// </summary>
        public string GetSummary(IMark mark)
        {
            if (string.IsNullOrEmpty(mark.Summary) && mark is Track && mark.Id != 0)
            {
                if (StatsManager.UpdateTrackStatistic(mark, GetSegments(mark)) && !IsReadOnly)
                    SaveMark(mark);
            }
            return mark.Summary;
        }

        /// <summary>
        /// A condition on the Id of routes (tracks) that have a point inside the area; empty when
        /// there are none.
        /// </summary>
        public string GetParentsIdInArea<T>(LocationArea area) where T : IMarkPoint
        {
            if (!TableExists(typeof(T)))
                return string.Empty;
            string query = "SELECT DISTINCT IdParent FROM \"" + TableName(typeof(T)) + "\" WHERE Lat BETWEEN ? AND ? AND Lon BETWEEN ? AND ?";
            query = HelperSql.InjectDeletedCondition(query, false, TableName(typeof(T)));
            var ids = GetConenction().QueryScalars<int>(query, area.South, area.North, area.West, area.East);
            if (ids.Count == 0)
                return string.Empty;
            return "Id IN (" + string.Join(",", ids) + ")";
        }

        #endregion

        #region Categories

        public Categorie GetCategorie(int id)
        {
            return GetMark(id, eDatatypes.Categorie) as Categorie;
        }

        /// <summary>
        /// The categories (tables) of the database; with count, each gets the number of its marks.
        /// </summary>
        public IEnumerable<Categorie> GetCategories(bool count)
        {
            var cats = GetCategories();
            if (count)
            {
                foreach (var cat in cats)
                {
                    cat.CountRecords = GetCategorieRecordsCount(cat.Datatype, cat.Id);
                }
            }
            return cats;
        }

        /// <summary>
        /// The number of marks (not in the trash bin) of a categorie.
        /// </summary>
        public int GetCategorieRecordsCount(eDatatypes datatype, int idcat)
        {
            var type = TableType(datatype);
            if (type == null || !TableExists(type))
                return 0;
            return GetConenction().GetCounts(TableName(type), "IdCat=" + idcat + " AND (Deleted=0 OR Deleted IS NULL)");
        }

        /// <summary>
        /// The categories of one kind (None: all), filtered by a condition.
        /// </summary>
        public List<Categorie> GetCategories(eDatatypes datatype = eDatatypes.None, string order = null, string phrase = null)
        {
            string where = HelperSql.CombineWhere(datatype != eDatatypes.None ? "Datatype=" + (int)datatype : null, string.IsNullOrEmpty(phrase) ? null : "(" + phrase + ")");
            string query = "SELECT * FROM Categorie" + (string.IsNullOrEmpty(where) ? "" : " WHERE " + where);
            return QueryMarks<Categorie>(query, order ?? "Name");
        }

        /// <summary>
        /// The categorie of this name and kind; created when there is none.
        /// </summary>
        public Categorie GetOrCreateCategorie(string name, eDatatypes datatype, out bool created)
        {
            lock (_lock)
            {
                created = false;
                var cat = QueryMarks<Categorie>("SELECT * FROM Categorie WHERE Name=? AND Datatype=?", null, name, (int)datatype).FirstOrDefault();
                if (cat == null)
                {
                    cat = new Categorie { Name = name, Datatype = datatype };
                    SaveMark(cat);
                    created = true;
                }
                return cat;
            }
        }

        /// <summary>
        /// The first categorie of a kind; one named after the kind is created when there is none.
        /// </summary>
        public Categorie GetOrCreateCategorie(eDatatypes datatype)
        {
            var cat = GetCategories(datatype).FirstOrDefault();
            if (cat != null)
                return cat;
            bool created;
            return GetOrCreateCategorie(DbHelper.DatatypesToString(datatype), datatype, out created);
        }

        public int GetOrCreateCategorieId(string name, eDatatypes datatype)
        {
            bool created;
            return GetOrCreateCategorie(name, datatype, out created).Id;
        }

        public int GetOrCreateCategorieId(Type marktype)
        {
            return GetOrCreateCategorie(DatatypeOf(marktype)).Id;
        }

        public void SetDefaultCategorieIfNull(IMark mark)
        {
            if (mark.IdCat == 0)
                mark.IdCat = GetOrCreateCategorieId(mark.GetType());
        }

        /// <summary>
        /// The categorie that keeps the route being navigated.
        /// </summary>
        public int ActiveRoutesCategorieId
        {
            get
            {
                var table = DefaultDbs.GetTable(DefaultDbs.TableType.Routes);
                return GetOrCreateCategorieId(table.Name, table.Datatype);
            }
        }

        #endregion

        #region Writing

        /// <summary>
        /// Inserts a new mark (Id 0) or updates it; sets Created and Modified unless a synchronised
        /// mark keeps its dates. Returns the Id.
        /// </summary>
        public int SaveMark(IMark mark)
        {
            lock (_lock)
            {
                var conn = GetConenction();
                CreateTableForWrite(mark.GetType());
                var now = DateTime.Now;
                if (!mark.SyncKeepModifiedDate())
                    mark.Modified = now;
                if (mark.Id == 0)
                {
                    if (!mark.SyncKeepCreatedDate() || mark.Created == default(DateTime))
                        mark.Created = now;
                    conn.Insert(mark);
                }
                else if (conn.Update(mark) == 0)
                {
                    conn.Insert(mark);
                }
                Release();
                return mark.Id;
            }
        }

        public int SaveMap(MapItem map)
        {
            return SaveMark(map);
        }

        /// <summary>
        /// Saves one point of a route, track, drawing or project (IdParent set).
        /// </summary>
        public void SavePoint(IMarkPoint point)
        {
            if (point is IMark mark)
            {
                SaveMark(mark);
            }
            else
            {
                lock (_lock)
                {
                    CreateTableForWrite(point.GetType());
                    if (point.Id == 0 || GetConenction().Update(point) == 0)
                        GetConenction().Insert(point);
                }
            }
        }

        /// <summary>
        /// Inserts points as new records, in one transaction.
        /// </summary>
        public void SavePointsAdd<T>(IEnumerable<T> points)
        {
            lock (_lock)
            {
                CreateTableForWrite(typeof(T));
                var now = DateTime.Now;
                var list = points.ToList();
                foreach (var mark in list.OfType<IMark>())
                {
                    mark.Id = 0;
                    if (mark.Created == default(DateTime)) mark.Created = now;
                    mark.Modified = now;
                }
                GetConenction().InsertAll(list, typeof(T));
                Release();
            }
        }

        /// <summary>
        /// Adds a point to a track: the point continues the totals of the last point; with
        /// updatestatistic the track's length, duration and count are carried on and the track
        /// saved. A track that is not stored yet gets the point in memory only.
        /// </summary>
        public Trackpoint AddTrackPoint(Track track, Coordinate coo, bool fp, bool updatestatistic, Trackpoint last = null)
        {
            var trp = new Trackpoint
            {
                IdParent = track.Id,
                Coordinate = coo,
                Datetime = coo.Datetime != default(DateTime) ? coo.Datetime : DateTime.UtcNow,
                Speed = coo.Speed,
                Course = coo.Course,
                Depth = coo.Depth,
                Fp = fp,
                Visible = true,
            };
            if (last != null)
            {
                trp.Pos = last.Pos + 1;
                trp.TotalMeters = last.TotalMeters + Calculations.CalcDistanceMeter(last.Coordinate, trp.Coordinate);
                trp.TotalSeconds = last.TotalSeconds + (trp.Datetime - last.Datetime).TotalSeconds;
            }
            else
            {
                trp.Pos = track.CountPoints + 1;
            }
            if (track.Id != 0)
                SaveMark(trp);
            if (updatestatistic)
            {
                if (track.CountPoints == 0)
                    track.StartTime = trp.Datetime;
                track.CountPoints = trp.Pos;
                track.LengthMeters = trp.TotalMeters;
                track.DurationSeconds = trp.TotalSeconds;
                track.Summary = null;
                if (track.Id != 0)
                    SaveMark(track);
            }
            return trp;
        }

        /// <summary>
        /// The track of this name; with create, a new track (in the categorie of tracks) when there
        /// is none.
        /// </summary>
        public Track GetOrCreateTrack(string name, bool create, int color1, int color2)
        {
            var track = FindFirstMark(name, eDatatypes.Track) as Track;
            if (track == null && create)
            {
                track = new Track
                {
                    Name = name,
                    IdCat = GetOrCreateCategorieId(typeof(Track)),
                    Color1 = color1,
                    Color2 = color2,
                    Visible = true,
                    Datetime = DateTime.UtcNow,
                };
                SaveMark(track);
            }
            return track;
        }

        /// <summary>
        /// The track that the positions of my location are logged to: named by the prefix and the
        /// day it was started.
        /// </summary>
        public Track GetOnlineTrack(string prefix, bool create)
        {
            if (_onlineTrack == null)
                _onlineTrack = GetOrCreateTrack(prefix + "_" + HelperX.TodayToString(), create, 0, 0);
            return _onlineTrack;
        }

        /// <summary>
        /// True when the logged track is from an earlier day and a new one is kept each day; the
        /// next GetOnlineTrack then starts the track of today.
        /// </summary>
        public bool NeedNewOnlineTrack(bool neweachday)
        {
            if (_onlineTrack != null && neweachday && _onlineTrack.Created.Date != DateTime.Now.Date)
            {
                _onlineTrack = null;
                return true;
            }
            return false;
        }

        #endregion

        #region Deleting

        private static bool DeletesForGood(DeleteMode deletemode)
        {
            return deletemode == DeleteMode.Force || deletemode == DeleteMode.ForceDelete || deletemode == DeleteMode.Complete || deletemode == DeleteMode.DontKeepId;
        }

        /// <summary>
        /// Moves the mark to the trash bin (it keeps its Id and can be restored); Force, Complete
        /// and DontKeepId delete it with its points for good.
        /// </summary>
        public void DeleteItemKeepId(IMark mark, DeleteMode deletemode)
        {
            if (DeletesForGood(deletemode))
                DeleteItem(mark, deletemode);
            else
                SetDeleted(mark, true);
        }

        /// <summary>
        /// Deletes the mark and its points from the database.
        /// </summary>
        public void DeleteItem(IMark mark, DeleteMode deletemode)
        {
            lock (_lock)
            {
                if (mark.Id == 0 || !TableExists(mark.GetType()))
                    return;
                if (mark is Track)
                    DeleteTrackpoints(mark.Id, deletemode);
                else if (mark is Route)
                    DeleteRouteWaypoints(mark.Id, deletemode);
                else if (mark is Drawing)
                    DeleteDrawingEntities(mark.Id);
                else if (mark is Project)
                    DeleteProjectItems(mark.Id, deletemode);
                GetConenction().Execute("DELETE FROM \"" + TableName(mark.GetType()) + "\" WHERE Id=?", mark.Id);
                Release();
            }
        }

        /// <summary>
        /// Takes the mark back from the trash bin.
        /// </summary>
        public void RestoreItem(IMark mark)
        {
            SetDeleted(mark, false);
        }

        private void SetDeleted(IMark mark, bool deleted)
        {
            lock (_lock)
            {
                if (mark.Id == 0 || !TableExists(mark.GetType()))
                    return;
                object[] args = { deleted, mark.Id };
                string command = HelperSql.InjectModified("UPDATE \"" + TableName(mark.GetType()) + "\" SET Deleted=? WHERE Id=?", ref args);
                GetConenction().Execute(command, args);
                mark.Deleted = deleted;
                Release();
            }
        }

        /// <summary>
        /// The points of a track, route, drawing or project are deleted for good: they are written
        /// again as a whole when their parent is saved.
        /// </summary>
        private void DeletePoints(Type type, int idparent)
        {
            lock (_lock)
            {
                if (TableExists(type))
                    GetConenction().Execute("DELETE FROM \"" + TableName(type) + "\" WHERE IdParent=?", idparent);
            }
        }

        public void DeleteTrackpoints(int idparent, DeleteMode deletemode) => DeletePoints(typeof(Trackpoint), idparent);
        public void DeleteRouteWaypoints(int idparent, DeleteMode deletemode) => DeletePoints(typeof(RouteWaypoint), idparent);
        public void DeleteProjectItems(int idparent, DeleteMode deletemode) => DeletePoints(typeof(ProjectItem), idparent);
        public void DeleteDrawingEntities(int idparent) => DeletePoints(typeof(DrawingEntity), idparent);

        #endregion

        #region Cache

        public int CountTiles => TableExists(typeof(MapTile)) ? GetConenction().GetCounts(TableName(typeof(MapTile))) : 0;
        public int CountPois => TableExists(typeof(PoiMark)) ? GetConenction().GetCounts(TableName(typeof(PoiMark))) : 0;

        public MapTile GetMapTile(int z, int x, int y)
        {
            if (!TableExists(typeof(MapTile)))
                return null;
            return GetConenction().Query<MapTile>("SELECT * FROM MapTile WHERE Z=? AND X=? AND Y=?", z, x, y).FirstOrDefault();
        }

        /// <summary>
        /// Keeps the tile, replacing one stored before for the same place.
        /// </summary>
        public void SaveMapTile(int z, int x, int y, byte[] tile)
        {
            lock (_lock)
            {
                CreateTableForWrite(typeof(MapTile));
                var conn = GetConenction();
                conn.Execute("DELETE FROM MapTile WHERE Z=? AND X=? AND Y=?", z, x, y);
                conn.Insert(new MapTile { Z = z, X = x, Y = y, Tile = tile });
                Release();
            }
        }

        /// <summary>
        /// The pois stored for a tile key.
        /// </summary>
        public List<PoiMark> GetPoiMarks(string tilekey)
        {
            return QueryMarks<PoiMark>("SELECT * FROM PoiMark WHERE TileKey=?", null, tilekey);
        }

        /// <summary>
        /// Stores the pois that are not stored yet for their tile key (the others keep Id 0);
        /// returns how many were stored.
        /// </summary>
        public int SavePoiMarks(IEnumerable<PoiMark> pois)
        {
            lock (_lock)
            {
                CreateTableForWrite(typeof(PoiMark));
                var conn = GetConenction();
                int count = 0;
                conn.RunInTransaction(() =>
                {
                    foreach (var poi in pois)
                    {
                        if (conn.ExecuteScalar<int>("SELECT COUNT(*) FROM PoiMark WHERE OriginalId=? AND TileKey=?", poi.OriginalId, poi.TileKey) > 0)
                            continue;
                        poi.Id = 0;
                        poi.Created = poi.Modified = DateTime.Now;
                        conn.Insert(poi);
                        count++;
                    }
                });
                Release();
                return count;
            }
        }

        #endregion
    }
}
