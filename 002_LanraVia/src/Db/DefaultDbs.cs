using System.Collections.Generic;
using LanraVia.Localization;
using static LanraVia.Db.EnumsConsts;

namespace LanraVia.Db
{
    /// <summary>
    /// The standard databases of the program (file name, kind of marks, tables they must have)
    /// and the standard tables that marks are put into.
    /// </summary>
    public class DefaultDbs
    {
        public enum DbType
        {
            /// <summary>
            /// The user's own marks.
            /// </summary>
            Poi,
            Map,
            Pois,
            Shared,
            Asset,
            Temp,
            TrackLogDb,
            GoOutsideDb,
            RoadsDb,
        }

        public enum TableType
        {
            Routes,
            LiveData,
            CurrentLocationDb,
        }

        /// <summary>
        /// A new categorie (not stored) with the name and kind of a standard table.
        /// </summary>
        public static Categorie GetTable(TableType tabletype)
        {
            switch (tabletype)
            {
                case TableType.LiveData: return new Categorie { Name = AppResources.DbSharedLocations, Datatype = eDatatypes.Waypoint };
                case TableType.CurrentLocationDb: return new Categorie { Name = AppResources.MyLocation, Datatype = eDatatypes.Waypoint };
                default: return new Categorie { Name = DbHelper.DatatypesToString(eDatatypes.Route), Datatype = eDatatypes.Route };
            }
        }

        /// <summary>
        /// The file name (without folder and extension) of a standard database, with the kind of
        /// marks it keeps, the tables it must have and the names it had before.
        /// </summary>
        public static string GetDbNameAndProperties(DbType dbtype, out eDatatypes datatype, out List<Categorie> lCats, out List<string> lSourceNames)
        {
            lCats = new List<Categorie>();
            lSourceNames = new List<string>();
            switch (dbtype)
            {
                case DbType.Map:
                    datatype = eDatatypes.Map;
                    lCats.Add(new Categorie { Name = DbHelper.DatatypesToString(eDatatypes.Map), Datatype = eDatatypes.Map });
                    return AppResources.DbMyMaps;
                case DbType.Pois:
                    datatype = eDatatypes.Map;
                    return AppResources.DbOnlineMapsPois;
                case DbType.Shared:
                    datatype = eDatatypes.Waypoint;
                    lCats.Add(GetTable(TableType.LiveData));
                    return AppResources.DbSharedLocations;
                case DbType.Asset:
                    datatype = eDatatypes.Map;
                    return AppResources.DbSampleMaps;
                case DbType.Temp:
                    datatype = eDatatypes.Route;
                    lCats.Add(GetTable(TableType.Routes));
                    return "Temp";
                case DbType.TrackLogDb:
                    datatype = eDatatypes.Track | eDatatypes.Waypoint;
                    lCats.Add(new Categorie { Name = DbHelper.DatatypesToString(eDatatypes.Track), Datatype = eDatatypes.Track });
                    lCats.Add(GetTable(TableType.CurrentLocationDb));
                    return "Tracklogs";
                case DbType.GoOutsideDb:
                    datatype = eDatatypes.Waypoint | eDatatypes.Route | eDatatypes.Track;
                    return "GoOutside";
                case DbType.RoadsDb:
                    datatype = eDatatypes.Route | eDatatypes.Track;
                    return "Roads";
                default:
                    datatype = eDatatypes.Waypoint | eDatatypes.Route | eDatatypes.Track;
                    lCats.Add(new Categorie { Name = DbHelper.DatatypesToString(eDatatypes.Waypoint), Datatype = eDatatypes.Waypoint });
                    lCats.Add(new Categorie { Name = DbHelper.DatatypesToString(eDatatypes.Route), Datatype = eDatatypes.Route });
                    lCats.Add(new Categorie { Name = DbHelper.DatatypesToString(eDatatypes.Track), Datatype = eDatatypes.Track });
                    return AppResources.DbMyData;
            }
        }
    }
}
