using System.Collections.Generic;
using System.Threading.Tasks;
using LanraVia.Files;

namespace LanraVia.Db
{
    /// <summary>
    /// Opens, copies, deletes and sends the database files of the program; keeps one ViewModel
    /// for each open file.
    /// </summary>
    public interface IDbOperations
    {
        /// <summary>
        /// A standard database of the program, opened (or created) on first use.
        /// </summary>
        ViewModel StandardDb(DefaultDbs.DbType dbType = default(DefaultDbs.DbType));
        Task CheckStandardDbAndTable(IMarkEx markex, DefaultDbs.DbType dbtype, Categorie table);
        /// <summary>
        /// The database of this file, opened when it isn't yet; null when it can't be opened.
        /// </summary>
        ViewModel OpenDatabase(string path, bool readOnly = false, EnumsConsts.eDatatypes datatype = EnumsConsts.eDatatypes.None, bool autoClose = false);
        ViewModel GetTileCache(MapItem map);
        string GetTileCacheName(MapItem map);
        ViewModel CreateSaveTempDb(string outputDbName, List<IMarkEx> entries);
        IMarkEx CreateFromUid(UID uid, out string error);
        bool DeleteDbs(Selection entries);
        bool CopyDb(string oldDbpath, string newDbpath, bool moveToTrash = true);
        void SetReadonly(string path, bool set_readonly);
        Task Send(Selection selection, IExternalDataProvider dest);
        IFileOperations FileOperations();
        List<ViewModel> AllDbs { get; }
        ViewModel ProjectionsDb { get; }
    }
}
