using System.Collections.Generic;
using System.Linq;
using static LanraVia.Db.EnumsConsts;

namespace LanraVia.Db
{
    /// <summary>
    /// The standard databases the program opens or creates in the user's database folder, and
    /// the tables they must hold.
    /// </summary>
    public static class DefaultDbs
    {
        /// <summary>
        /// Every value is a standard database; the file is named after the value.
        /// </summary>
        public enum DbType
        {
            Map,
            Asset,
            Pois,
            TrackLogDb,
            Temp,
            Shared,
            GoOutsideDb,
            RoadsDb,
        }

        public enum TableType
        {
            LiveData,
            Routes,
            CurrentLocationDb,
        }

        /// <summary>
        /// The table of a kind, named after the kind.
        /// </summary>
        public static Categorie GetTable(TableType tabletype)
        {
            var cat = new Categorie { Name = tabletype.ToString() };
            switch (tabletype)
            {
                case TableType.LiveData: cat.Datatype = eDatatypes.SharedLocation; break;
                case TableType.Routes: cat.Datatype = eDatatypes.Route; break;
                case TableType.CurrentLocationDb: cat.Datatype = eDatatypes.Waypoint; break;
            }
            return cat;
        }

        /// <summary>
        /// File name (without extension) of a standard database, with its datatype, the tables it
        /// must hold and the names it had before.
        /// </summary>
        public static string GetDbNameAndProperties(DbType dbtype, out eDatatypes datatype, out List<Categorie> categories, out List<string> sourcenames)
        {
            sourcenames = new List<string>();
            var tables = new List<TableType>();
            switch (dbtype)
            {
                case DbType.Map:
                case DbType.Asset: datatype = eDatatypes.Map; break;
                case DbType.Pois: datatype = eDatatypes.Poi; break;
                case DbType.TrackLogDb: datatype = eDatatypes.None; tables.Add(TableType.CurrentLocationDb); break;
                case DbType.Temp: datatype = eDatatypes.None; tables.Add(TableType.Routes); break;
                case DbType.Shared: datatype = eDatatypes.None; tables.Add(TableType.LiveData); break;
                default: datatype = eDatatypes.None; break;
            }
            categories = tables.Select(GetTable).ToList();
            return dbtype.ToString();
        }
    }
}
