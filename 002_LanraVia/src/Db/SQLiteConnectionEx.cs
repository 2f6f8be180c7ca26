using System;
using System.Collections.Generic;
using System.Linq;
using LanraVia.Cyterix;
using LanraVia.Diagnose;

namespace SQLite
{
    /// <summary>
    /// A sqlite-net connection to a database file of the program (marks database, map cache,
    /// vector map), with the queries the program runs on it.
    /// </summary>
    public class SQLiteConnectionEx : SQLiteConnection
    {
        private static IDiagnose _diagnose;

        /// <summary>
        /// Called once before any database is opened: a database that can't be opened is written
        /// to the program's diagnose log from then on.
        /// </summary>
        public static void InitForQv(IDiagnose diagnose)
        {
            _diagnose = diagnose;
        }

        /// <summary>
        /// A read/write connection creates the file when it does not exist yet.
        /// </summary>
        public SQLiteConnectionEx(string path, bool readOnly = false, bool storeDateTimeAsTicks = false)
            : base(Open(path, readOnly, storeDateTimeAsTicks))
        {
            IsReadOnly = readOnly;
            // The program's SQL writes text in double quotes (Label LIKE "%...%"); SQLite builds
            // that default to taking those as column names are set back to reading them as text.
            SQLitePCL.raw.sqlite3_db_config(Handle, SQLITE_DBCONFIG_DQS_DML, 1, out int _);
        }

        private const int SQLITE_DBCONFIG_DQS_DML = 1013;

        private static SQLiteConnectionString Open(string path, bool readOnly, bool storeDateTimeAsTicks)
        {
            if (readOnly && !System.IO.File.Exists(path))
                _diagnose?.AddEvent(nameof(SQLiteConnectionEx), EventType.Error, "Database not found: " + path, false);
            var flags = readOnly ? SQLiteOpenFlags.ReadOnly : SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create;
            return new SQLiteConnectionString(path, flags | SQLiteOpenFlags.FullMutex, storeDateTimeAsTicks);
        }

        public bool IsReadOnly { get; private set; }

        /// <summary>
        /// The ViewModel over this connection closes it when it is not used and opens it again on
        /// the next query (map caches, rarely used databases).
        /// </summary>
        public bool AutoClose { get; set; }

        public IEnumerable<T> QueryVec<T>(string sql, params object[] args) where T : new()
        {
            return Query<T>(sql, args);
        }

        /// <summary>
        /// Lines of a vector map (columns Id, Label, Coords, Flags, StyleId).
        /// </summary>
        public IEnumerable<Line> QueryVecLines(string sql, params object[] args)
        {
            return Query<Line>(sql, args);
        }

        /// <summary>
        /// Pois of a vector map (columns Id, Label, Info, Lat, Lon, Z, Flags, StyleId).
        /// </summary>
        public IEnumerable<Poi> QueryVecPois(string sql, params object[] args)
        {
            return Query<Poi>(sql, args);
        }

        public List<T> QuerySimple<T>(string sql, params object[] args) where T : new()
        {
            return Query<T>(sql, args);
        }

        /// <summary>
        /// The command with its values bound as parameters, never written into the SQL text.
        /// </summary>
        public int ExecuteNoInject(string cmd, params object[] args)
        {
            return Execute(cmd, args);
        }

        /// <summary>
        /// Number of rows of a table, with an optional filter (the text after WHERE).
        /// </summary>
        public int GetCounts(string tablename, string where = null)
        {
            string sql = "SELECT COUNT(*) FROM \"" + tablename.Replace("\"", "\"\"") + "\"";
            if (!string.IsNullOrEmpty(where))
                sql += " WHERE " + where;
            return ExecuteScalar<int>(sql);
        }

        public IEnumerable<TableItem> GetTables()
        {
            return Query<TableItem>("SELECT name FROM sqlite_master WHERE type = ?", "table");
        }

        public int GetTableCounts()
        {
            return ExecuteScalar<int>("SELECT COUNT(*) FROM sqlite_master WHERE type = ?", "table");
        }

        /// <summary>
        /// Takes effect on a new database or after VACUUM.
        /// </summary>
        public void SetPageSize(int pagesize)
        {
            ExecuteScalar<int>("PRAGMA page_size = " + pagesize.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public void ReleaseMemory()
        {
            ExecuteScalar<int>("PRAGMA shrink_memory");
        }

        public void VacuumDb()
        {
            Execute("VACUUM");
        }
    }
}
