using System.Collections.Generic;
using SQLite;

namespace LanraVia.Db
{
    /// <summary>
    /// The open databases of the program, for searches over all of them.
    /// </summary>
    public interface IAllDatatabases
    {
        IEnumerable<ViewModel> AllDBs { get; }
        /// <summary>
        /// The folder the databases are kept in; paths below it are stored relative to it.
        /// </summary>
        string RootFolder { get; }
        SQLiteConnectionEx OpenNewSqliteDb(string path, bool readOnly);
    }
}
