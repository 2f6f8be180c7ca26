/*
 * Static helpers for the app's mark records (waypoints, routes, tracks, maps, projects, drawings,
 * photos and their containers) that sit between the records and their SQLite-backed ViewModel
 * stores. Some methods name things: new waypoints, duplicates, default categories and the
 * localized labels for each eDatatypes value. Others map between mark classes, eDatatypes values,
 * CLR types and the wrapper (IMarkEx) classes that pair a mark with its ViewModel. The rest locate
 * map cache files, classify files by extension and serialise settings objects to XML. No state is
 * kept between calls. Every method reads only its arguments and the shared AppResources,
 * PlatformDependant and HelperX helpers.
 */
namespace LanraVia.Db
{
    using LanraVia.Declares;
    using LanraVia.Portal;
    using SQLite;
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using LanraVia.Gps;
    using Newtonsoft.Json;
    using static EnumsConsts;
    using LanraVia.Geo;
    using LanraVia.Localization;

    /// <summary>
    /// Stateless, so every member is static and calls can come in any order from any caller.
    /// </summary>
    public class DbHelper
    {                
        #region "Waypoint Naming"
        /// <summary>
        /// set name for waypoint
        /// </summary>
        /// <param name="MobNameMode"></param>
        /// <param name="MobNameNextNumber"></param>
        /// <param name="MobNameFormat"></param>
        /// <param name="ShareMyID"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<int> SetNewWpName(IMark wpmark, int MobNameMode, int MobNameNextNumber, string MobNameFormat, string ShareMyID)
        {
            // The cast is outside the try, so a mark that is not a Waypoint throws
            // InvalidCastException to the caller instead of falling back to a numbered name.
            Waypoint Wpmark = (Waypoint)wpmark;
            try
            {
                // NoName needs an ID to build a name from. Without one it is turned into
                // NumberOnly, so the mark still gets a name and the counter advances.
                if (MobNameMode == (int)EnumsConsts.eNameOpts.NoName && string.IsNullOrEmpty(ShareMyID))
                {
                    MobNameMode = (int)EnumsConsts.eNameOpts.NumberOnly;
                }

                if (MobNameMode == (int)EnumsConsts.eNameOpts.NoName && !string.IsNullOrEmpty(ShareMyID))
                {
                    // The name is the share ID, an underscore and HelperX.NowToString(). The
                    // counter is not touched in this branch.
                    Wpmark.Name = ShareMyID + "_" + HelperX.NowToString();
                }
                else
                    if (MobNameMode == (int)EnumsConsts.eNameOpts.NumberOnly)
                {
                    // For example, MobNameNextNumber 7 with format "000" gives the name "007", and
                    // 8 is returned. The int is a copy, so the caller must store the returned
                    // value to keep the counter.
                    Wpmark.Name = MobNameNextNumber.ToString(MobNameFormat);
                    MobNameNextNumber++;
                }
                else
                    if (MobNameMode == (int)EnumsConsts.eNameOpts.AddressOnline)
                {
                    // Online reverse lookup of the coordinate, with 18 passed as the second
                    // argument. A null result leaves the name unchanged, and an empty name is then
                    // filled by the fallback in finally.
                    Address address = await LanraVia.Portal.MultiSearch.SearchAddress(Wpmark.Coordinate, 18);
                    if (address != null)
                    {
                        address.ApplyToMark(Wpmark);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs after every branch, after a swallowed exception and for modes that set no
                // name. Any mark still without a name gets the next number, so the returned
                // counter advances only when a number was actually used.
                if (string.IsNullOrEmpty(Wpmark.Name))
                {//fallback
                    Wpmark.Name = MobNameNextNumber.ToString(MobNameFormat);
                    MobNameNextNumber++;
                }
            }
            // The counter has advanced once for each number consumed: in the NumberOnly branch, in
            // the fallback, or not at all.
            return MobNameNextNumber;
        }
        #endregion //Waypoint Naming

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetFromDbXml<T>(string xml, ref T instance)
        {
            // Leaves an instance the caller already has untouched. The XML is used only to fill an
            // empty reference.
            if (instance != null) { return; }
            if (!string.IsNullOrEmpty(xml))
            {
                Exception ex;
                // Any deserialisation error comes back in ex and is ignored. A failed parse gives
                // null and falls through to the default instance below.
                instance = HelperX.DeserialiseXmlString<T>(xml, out ex);
            }
            if (instance == null)
            {
                // The caller always ends with a non-null object when the XML is empty or bad. T
                // needs a public parameterless constructor, or Activator throws.
                instance = Activator.CreateInstance<T>();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string WriteToDbXml<T>(T instance) { Exception ex; return HelperX.SerialiseXmlString(instance, out ex); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ViewModel GetMapCache(string map_name, eDatatypes datatype)
        {
            try
            {
                // Only the path is used here. The out size is thrown away, so the file need not
                // exist yet.
                string dbfilename = DbHelper.GetMapCacheName(map_name, out _);
                // The two false arguments are passed as is to SQLiteConnectionEx. The connection
                // belongs to the returned ViewModel from here on.
                SQLiteConnectionEx con = new SQLiteConnectionEx(dbfilename, false, false);
                // The ViewModel is named after the file without extension, e.g. "Topo_cache" for
                // "Topo_cache.qvmdb".
                ViewModel viewmodel = new ViewModel(con, dbfilename, Path.GetFileNameWithoutExtension(dbfilename), datatype);
                return viewmodel;
            }
            catch (Exception)
            {
                // Rethrows with the original stack, so a failure to open the cache still reaches
                // the caller.
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMapCacheName(string map_name, out long size, string ext = "_cache.qvmdb")
        {
            // Stays 0 when the file does not exist yet, so 0 means "missing or empty".
            size = 0;
            try
            {
                // The map name goes through HelperX.StringAZ_09 before it is used as a file name.
                // Two map names that give the same result share one cache file.
                string sfn = HelperX.StringAZ_09(map_name);
                // The path is AppDataRootFolder/Cache/<name><ext>, e.g. "Cache/Topo_cache.qvmdb"
                // with the default ext. Neither folder nor file is created here.
                string dbfilename = Path.Combine(Path.Combine(PlatformDependant.AppDataRootFolder, "Cache"), sfn + ext);
                if (File.Exists(dbfilename))
                {
                    size = new FileInfo(dbfilename).Length;
                }
                return dbfilename;
            }
            catch (Exception)
            {
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsInternalLayer(IMark mark)
        {
            // A null mark is not internal. A Route never counts as an internal layer, even when
            // the eInternalLayer flag is set.
            return mark != null && !(mark is Route) && HelperX.IsFlagSet(mark.Flags, EnumsConsts.GetFlag(EnumsConsts.eMarkGPSEnum.eInternalLayer));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsInternalCursor(IMark mark)
        {
            // Unlike IsInternalLayer there is no null check, so mark must be non-null.
            return HelperX.IsFlagSet(mark.Flags, EnumsConsts.GetFlag(EnumsConsts.eMarkGPSEnum.eIniCrosshair));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsInternalMyLocation(IMark mark)
        {
            // Also needs a non-null mark. It tests the eINIMyLocation flag bit in Flags.
            return HelperX.IsFlagSet(mark.Flags, EnumsConsts.GetFlag(EnumsConsts.eMarkGPSEnum.eINIMyLocation));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMapCacheFile(string file)
        {
            // Matches the same suffix GetMapCacheName uses by default, so cache files are found by
            // name alone.
            return file.EndsWith("_cache.qvmdb", StringComparison.CurrentCultureIgnoreCase);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDbFile(string file)
        {
            // A map cache file also passes this test, because its extension is ".qvmdb" too.
            return Path.GetExtension(file).Equals(".qvmdb", StringComparison.CurrentCultureIgnoreCase);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsGpxFile(string file)
        {
            // Path.GetExtension keeps the leading dot, so the constants compared here include it,
            // e.g. ".gpx".
            return Path.GetExtension(file).Equals(Constants.DOT_GPX, StringComparison.CurrentCultureIgnoreCase);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsKmlFile(string file)
        {
            return Path.GetExtension(file).Equals(Constants.DOT_KML, StringComparison.CurrentCultureIgnoreCase);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPackageFile(string file)
        {
            return Path.GetExtension(file).Equals(Constants.DOT_QMP, StringComparison.CurrentCultureIgnoreCase);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsRoutingFile(string file)
        {
            return Path.GetExtension(file).Equals(Constants.DOT_QMR, StringComparison.CurrentCultureIgnoreCase);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsZipfile(string file)
        {
            return Path.GetExtension(file).Equals(Constants.DOT_ZIP, StringComparison.CurrentCultureIgnoreCase);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AssignDuplicateName(IMarkEx markex)
        {
            //rename as needed to avoid duplicate names
            string newvalue = string.Empty;
            // Cuts the name at the first duplicate marker, so duplicating "Lake Copy (3)" starts
            // again from "Lake" and does not grow to "Lake Copy Copy".
            string xname = markex.Mark.Name.Split(new string[] { AppResources.TextDuplicate }, StringSplitOptions.None).FirstOrDefault();
            if (string.IsNullOrEmpty(xname))
            {
                // A name that is empty or begins with the marker gets the base "Name".
                xname = "Name";
            }
            // Every candidate starts with the trimmed base, a space and the localized duplicate
            // marker.
            xname = xname.Trim() + " " + AppResources.TextDuplicate;
            int idx_start = 99;
            for (int i = 1; i <= idx_start; i++)
            {
                // Candidates run: i=1 has no suffix, i=2..98 add " (2)".." (98)", and i=99 has no
                // suffix again. The loop stops at the first name FindFirstMark does not find in
                // the same datatype and category.
                newvalue = xname + (i == 1 || i == idx_start ? "" : " (" + i + ")");
                if (markex.Viewmodel.FindFirstMark(newvalue, markex.Datatype, markex.Mark.IdCat) == null)
                {
                    break;
                }
            }
            try
            {
                // Whichever candidate the loop ended on is written to the mark. Any exception from
                // the setter is swallowed.
                markex.Mark.Name = newvalue;
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMapFile(string file)
        {
            // The extension is lowercased with the current culture before the lookup, so
            // MAP_DOT_EXTENSIONS must hold lowercase entries with their dots.
            string ext = Path.GetExtension(file).ToLower();
            return Constants.MAP_DOT_EXTENSIONS.Contains(ext);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string StripRoot(string file, IAllDatatabases allmydata)
        {
            string root = allmydata.RootFolder;
            // The prefix test ignores case, so a path that differs from the root only in letter
            // case is still treated as under the root.
            if (file.StartsWith(root, StringComparison.CurrentCultureIgnoreCase))
            {
                // The +1 also drops the separator after the root: root "C:\Data" and file
                // "C:\Data\maps\a.qvmdb" give "maps\a.qvmdb". A file equal to the root itself
                // makes Substring throw.
                return file.Substring(root.Length + 1);
            }
            else
            {
                return file;
            }
        }

        #region "DB"
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IMark ReadMarkFromDb(IMarkEx markex)
        {
            if (markex.Viewmodel != null)
            {
                // Reloads the record by its Id and datatype and replaces markex.Mark with the
                // result. The wrapper now holds the database copy, not the one passed in.
                markex.Mark = markex.Viewmodel.GetMark(markex.Mark.Id, markex.Datatype);
                return markex.Mark;
            }
            // Without a ViewModel the mark is left as it was, and null tells the caller nothing
            // was read.
            return null;
        }
        #endregion

        #region "Texts"
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDatabaseName(IMarkEx markex, bool addnewifnew = true)
        {
            try
            {
                // A null wrapper, and any exception from the lookup, both give the empty string.
                if (markex != null)
                {
                    return GetDatabaseName(markex.Mark, markex.Viewmodel, addnewifnew);
                }
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetDatabaseName(IMark mark, ViewModel viewmodel, bool addnewifnew)
        {
            string name;
            if (viewmodel != null)
            {
                name = viewmodel.Name;
            }
            else
            {
                // A mark without a store is shown by its own name only.
                return mark.Name;
            }
            if ((mark == null || mark.IdCat != 0))
            {
                // For a mark in a category, the category name is appended after the platform
                // separator, e.g. store "Hiking" and category "Summer" give "Hiking/Summer". A
                // category the ViewModel cannot find leaves only the trailing separator.
                name = name + Path.DirectorySeparatorChar + viewmodel.GetCategorie(mark.IdCat)?.Name;
            }
            else
                if (mark is Categorie)
            {
                // A category record (IdCat 0) shows its own name under the store name.
                name = name + Path.DirectorySeparatorChar + mark.Name;
            }

            if (DbHelper.IsNewMark(mark) && addnewifnew)
            {
                // An unsaved record gets the localized "new" text in brackets, unless the caller
                // turned that off.
                name = name + " (" + AppResources.AppBarNewText + ")";
            }
            return name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetUniqueKey(IMarkEx markex)
        {
            if (markex != null && markex.Viewmodel != null)
            {
                // The key has the form "store#category#id", e.g. "Hiking#3#42". It is unique only
                // across loaded stores with different names.
                return markex.Viewmodel.Name + "#" + markex.Mark.IdCat + "#" + markex.Mark.Id;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsNewMark(IMark mark)
        {
            if (mark != null &&
                 (mark is Waypoint || mark is PoiMark ||
                  mark is Route || mark is Track || mark is Drawing || mark is Photo ||
                  mark is DrawingEntity || mark is Project ||
                  mark is Trackpoint || mark is RouteWaypoint || mark is MapItem || mark is Categorie))
            {
                // Id 0 marks a record that has never been saved. Only the stored record classes
                // listed above are tested.
                return mark.Id == 0;
            }
            else
            {
                // Containers, devices and other wrappers are never reported as new, whatever their
                // Id.
                return false;
            }
        }
        #endregion

        #region "NewMark..."
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EnumsConsts.eDatatypes Datatype(IMark mark)
        {
            if (mark != null)
            {
                // The first matching test wins. PoiMark and RouteWaypoint are tested before
                // Waypoint, and GpsDeviceListItem before GpsDevice, so each of them keeps its own
                // datatype even if it derives from the later class.
                if (mark is PoiMark) { return eDatatypes.Poi; }
                if (mark is RouteWaypoint) { return eDatatypes.RouteWP; }
                if (mark is Waypoint) { return eDatatypes.Waypoint; }
                if (mark is Route) { return eDatatypes.Route; }
                if (mark is Track) { return eDatatypes.Track; }
                if (mark is MapItem) { return eDatatypes.Map; }
                if (mark is Trackpoint) { return eDatatypes.Trackpoint; }
                if (mark is Categorie) { return eDatatypes.Categorie; }

                if (mark is GpsDeviceListItem) { return eDatatypes.GpsDevice; }
                if (mark is GpsDevice) { return eDatatypes.GpsDevice; }
                if (mark is FolderItem) { return eDatatypes.Folder; }
                if (mark is FileItem) { return eDatatypes.Database; }
                if (mark is Project) { return eDatatypes.Project; }
                if (mark is ProjectItem) { return eDatatypes.ProjectItem; }
                if (mark is Connection) { return eDatatypes.Connection; }
                if (mark is ProjParams) { return eDatatypes.ProjParams; }
                if (mark is Drawing) { return eDatatypes.Drawing; }
                if (mark is DrawingEntity) { return eDatatypes.DrawingEntity; }
                if (mark is Photo) { return eDatatypes.Photo; }
            }
            // Null and unknown classes both give None.
            return eDatatypes.None;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IMark NewMark(Categorie cat, string name, Coordinate coordinate = null)
        {
            IMark mark = null;
            // Only the five datatypes below produce a mark. Any other category datatype returns
            // null, and the caller must check for it.
            switch (cat.Datatype)
            {
                case eDatatypes.Waypoint:
                    mark = new Waypoint();
                    break;

                case eDatatypes.Track:
                    mark = new Track();
                    break;

                case eDatatypes.Route:
                    mark = new Route();
                    break;

                case eDatatypes.Map:
                    mark = new MapItem();
                    break;

                case eDatatypes.Project:
                    mark = new Project();
                    break;

                default:
                    break;
            }
            if (mark != null)
            {
                mark.Name = name;
                // The new mark is tied to the category by Id only. It stays unsaved (Id 0) until
                // stored.
                mark.IdCat = cat.Id;
            }
            return mark;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IMarkEx GetParent(IMarkEx markex)
        {
            try
            {
                ViewModel viewmodel = markex?.Viewmodel;
                IMark mark = markex?.Mark;
                if (mark != null)
                {
                    // Walks one level up the tree: record to category, point to its
                    // route/track/drawing, category to database file, database or folder to its
                    // folder.
                    switch (Datatype(mark))
                    {
                        case eDatatypes.Waypoint:
                        case eDatatypes.Route:
                        case eDatatypes.Track:
                        case eDatatypes.Map:
                        case eDatatypes.Poi:
                        case eDatatypes.Drawing:
                        case eDatatypes.Project:
                        case eDatatypes.Photo:

                            // A fresh CatEx is built around the record's category on each call, so
                            // calls return equal content but different objects. A null viewmodel
                            // throws here, and the catch returns null.
                            return new CatEx(viewmodel.GetCategorie(mark.IdCat), viewmodel);

                        case eDatatypes.RouteWP:
                        case eDatatypes.Trackpoint:
                        case eDatatypes.DrawingEntity:
                            // Points know their parent only through an IMarkPointEx wrapper. Any
                            // other wrapper gives null.
                            return (markex as IMarkPointEx)?.Parent;

                        case eDatatypes.Database:
                            return (markex as FileEx)?.ParentFolder;
                        case eDatatypes.Categorie:
                            // The database level is rebuilt from the store's path and does not
                            // need an existing FileEx.
                            return new FileEx(new FileItem() { Source = viewmodel.Path }, viewmodel);
                        case eDatatypes.Folder:
                            return (markex as FolderEx)?.ParentFolder;

                        case eDatatypes.GpsDevice:
                        case eDatatypes.Connection:
                            // Devices and connections are roots. Datatypes not listed here, such
                            // as ProjectItem, also end with null.
                            return null;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Any exception while going up is swallowed and treated as "no parent".
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IMarkEx NewMarkEx(IMark mark, ViewModel viewmodel = null, IDbOperations dboperations = null, IMarkEx parent = null)
        {
            if (mark != null)
            {
                // Picks the wrapper class that matches the mark's class. Classes with no match end
                // with null.
                if (mark is Waypoint) { return new WaypointEx(mark as Waypoint, viewmodel); }
                if (mark is Route) { return new RouteEx(mark as Route, viewmodel); }
                if (mark is RouteWaypoint)
                {
                    if (parent != null)
                    {
                        // With a parent the point is linked to its route. The parent is cast with
                        // as, so a parent of another kind passes null.
                        return new RouteWaypointEx(mark as RouteWaypoint, parent as RouteEx);
                    }
                    else
                    {
                        // Without a parent the point is bound straight to the store.
                        return new RouteWaypointEx(mark as RouteWaypoint, viewmodel);
                    }
                }

                if (mark is Track)
                {
                    return new TrackEx(mark as Track, viewmodel);
                }

                if (mark is Trackpoint)
                {
                    if (parent != null)
                    {
                        return new TrackpointEx(mark as Trackpoint, parent as TrackEx);
                    }
                    else
                    {
                        return new TrackpointEx(mark as Trackpoint, viewmodel);
                    }
                }
                if (mark is MapItem) { return new MapEx(mark as MapItem, viewmodel); }

                // A device wrapper takes neither a store nor database operations.
                if (mark is GpsDevice) { return new GpsDeviceEx(mark as GpsDevice); }

                if (mark is FolderItem) { return new FolderEx(mark as FolderItem, dboperations); }
                if (mark is FileItem) { return new FileEx(mark as FileItem, viewmodel, dboperations); }
                if (mark is Categorie) { return new CatEx(mark as Categorie, viewmodel); }

                if (mark is Project) { return new ProjectEx(mark as Project, viewmodel, dboperations); }
                if (mark is ProjectItem) { return new ProjectItemEx(mark as ProjectItem, viewmodel, dboperations); }
                if (mark is ProjParams) { return new ProjParamsEx(mark as ProjParams, viewmodel); }
                if (mark is Drawing) { return new DrawingEx(mark as Drawing, viewmodel); }
                // Drawing entities always take the parent as DrawingEx. Called without a drawing
                // parent, the wrapper gets null.
                if (mark is DrawingEntity) { return new DrawingEntityEx(mark as DrawingEntity, parent as DrawingEx); }
                if (mark is Photo) { return new PhotoEx(mark as Photo, viewmodel); }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Type DatatypesToType(EnumsConsts.eDatatypes datatype)
        {
            // Maps only datatypes with a record class of their own. Poi, Folder, Database,
            // GpsDevice and the rest give null.
            switch (datatype)
            {
                case eDatatypes.Waypoint: return typeof(Waypoint);
                case eDatatypes.Track: return typeof(Track);
                case eDatatypes.Trackpoint: return typeof(Trackpoint);
                case eDatatypes.Route: return typeof(Route);
                case eDatatypes.RouteWP: return typeof(RouteWaypoint);
                case eDatatypes.Map: return typeof(MapItem);
                case eDatatypes.Project: return typeof(Project);
                case eDatatypes.Categorie: return typeof(Categorie);
                case eDatatypes.Drawing: return typeof(Drawing);
                case eDatatypes.DrawingEntity: return typeof(DrawingEntity);
                case eDatatypes.Photo: return typeof(Photo);

                default: return null;
            }
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CategorieDefaultName(eDatatypes datatype)
        {
            // On QvX the template "{0}" gives just the plural label, e.g. "Waypoints". Otherwise
            // the localized TextDbMy template wraps the label.
            string catname = PlatformDependant.IsQvX ? "{0}" : AppResources.TextDbMy;
            switch (datatype)
            {
                case eDatatypes.Waypoint: return string.Format(catname, AppResources.TextDbWps);
                // POI categories are always named "Pois", with no template and no localization.
                case eDatatypes.Poi: return "Pois";
                case eDatatypes.Track: return string.Format(catname, AppResources.TextDbTracks);
                case eDatatypes.Route: return string.Format(catname, AppResources.TextDbRoutes);
                case eDatatypes.Map: return string.Format(catname, AppResources.TextDbMaps);
                case eDatatypes.MapTile: return string.Format(catname, datatype);

                case eDatatypes.Project: return string.Format(catname, AppResources.TextDbProjects);
                case eDatatypes.Drawing: return string.Format(catname, AppResources.TextDbDrawings);
                case eDatatypes.Photo: return string.Format(catname, AppResources.TextDbPhotos);

                // Types without a label use the enum member's name in the template, e.g. Folder
                // gives "Folder" on QvX.
                default: return string.Format(catname, datatype);
            }
        }

        #region "count recs"
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CountRecords(eDatatypes datatype, int count)
        {
            // "#,#" adds group separators by the current culture, e.g. 1234 gives "1,234" in
            // English. It would print nothing for 0, so 0 or less shows the localized "none" text.
            string s1 = count > 0 ? count.ToString("#,#") : AppResources.TextNone;
            // Zero takes the plural label, so 0 gives "none Waypoints" in this pattern and 1 gives
            // "1 Waypoint".
            string s2 = DatatypeToString(datatype, count);
            string recs = s1 + " " + s2;
            return recs;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SaveAsNewString(Selection selection)
        {
            // The label follows the selection count: singular for exactly one item, plural
            // otherwise.
            return AppResources.TextSaveAs + " " + DatatypeToString(selection.Datatype, selection.Count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DatatypeToString(EnumsConsts.eDatatypes datatype, int count)
        {
            switch (datatype)
            {
                // Every case uses the singular label for count 1 only. 0 and all other counts take
                // the plural.
                case eDatatypes.Waypoint: return count == 1 ? AppResources.TextDbWp : AppResources.TextDbWps;
                case eDatatypes.Photo: return count == 1 ? AppResources.TextDbPhoto : AppResources.TextDbPhotos;
                case eDatatypes.Track: return count == 1 ? AppResources.TextDbTrack : AppResources.TextDbTracks;
                case eDatatypes.Route: return count == 1 ? AppResources.TextDbRoute : AppResources.TextDbRoutes;
                case eDatatypes.Map: return count == 1 ? AppResources.TextDbMap : AppResources.TextDbMaps;
                case eDatatypes.Record: return count == 1 ? AppResources.TextDbRecord : AppResources.TextDbRecords;
                case eDatatypes.Categorie: return count == 1 ? AppResources.TextDbCat : AppResources.TextDbCats;
                case eDatatypes.Folder: return count == 1 ? AppResources.TextDbFolder : AppResources.TextDbFolders;
                case eDatatypes.Database: return count == 1 ? AppResources.TextDbDb : AppResources.TextDbDbs;
                case eDatatypes.Package: return count == 1 ? AppResources.TextPackage : AppResources.TextPackages;
                case eDatatypes.Poi: return count == 1 ? "Poi" : "Pois";
                case eDatatypes.Trackpoint: return count == 1 ? AppResources.TextDbTrackpoint : AppResources.TextDbTrackpoints;
                case eDatatypes.RouteWP: return count == 1 ? AppResources.TextDbRouteWP : AppResources.TextDbRouteWPs;
                case eDatatypes.Drawing: return count == 1 ? AppResources.TextDbDrawing : AppResources.TextDbDrawings;
                case eDatatypes.Project: return count == 1 ? AppResources.TextDbProject : AppResources.TextDbProjects;
                case eDatatypes.ProjectItem: return count == 1 ? AppResources.TextDbRecord : AppResources.TextDbRecords;
                case eDatatypes.GpsDevice: return count == 1 ? AppResources.TextDevice : AppResources.TextDevices;
                case eDatatypes.Files: return count == 1 ? AppResources.TextFile : AppResources.TextFiles;
                case eDatatypes.ProjParams:
                // ProjParams and None share the generic record labels.
                case eDatatypes.None: return count == 1 ? AppResources.TextDbRecord : AppResources.TextDbRecords;
                // Unlisted datatypes show the enum member's name and are not localized.
                default: return datatype.ToString();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string NewRecord(eDatatypes datatype)
        {
            switch (datatype)
            {
                case eDatatypes.Waypoint: return AppResources.TextNewWp;
                case eDatatypes.Track: return AppResources.TextNewTrack;
                case eDatatypes.Route: return AppResources.TextNewRoute;
                case eDatatypes.RouteWP: return AppResources.TextNewRouteWP;
                case eDatatypes.Map: return AppResources.TextNewMap;
                case eDatatypes.Database: return AppResources.TextNewTable;
                // Folder joins two localized texts with a space.
                case eDatatypes.Folder: return AppResources.TextNewFolder + " " + AppResources.MessageNewDatabase;
                case eDatatypes.Project: return AppResources.TextNewProject;
                case eDatatypes.Drawing: return AppResources.TextNewDrawing;
                case eDatatypes.ProjParams:
                // ProjParams and Photo get the fixed placeholder "--" in place of a localized
                // label.
                case eDatatypes.Photo: return "--";

                // Any other datatype falls back to the generic "new" text, as NewTableName does.
                default: return AppResources.AppBarNewText;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string NewTableName(eDatatypes datatype)
        {
            switch (datatype)
            {
                case eDatatypes.Waypoint: return AppResources.TextNewTableWp;
                case eDatatypes.Track: return AppResources.TextNewTableTrack;
                case eDatatypes.Route: return AppResources.TextNewTableRoute;
                case eDatatypes.Map: return AppResources.TextNewTableMap;
                case eDatatypes.Project: return AppResources.TextNewTableProject;
                case eDatatypes.Drawing: return AppResources.TextNewTableDrawing;
                case eDatatypes.Photo: return AppResources.TextNewTablePhoto;
                default: return AppResources.AppBarNewText;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DatatypesToString(eDatatypes datatype)
        {
            // Plural or collection label for a datatype, used where no count is involved. Unlisted
            // types get the generic records label.
            switch (datatype)
            {
                case eDatatypes.Waypoint: return AppResources.TextDbWps;
                case eDatatypes.Track: return AppResources.TextDbTracks;
                case eDatatypes.Route: return AppResources.TextDbRoutes;
                case eDatatypes.RouteWP: return AppResources.TextDbRouteWPs;
                case eDatatypes.Map: return AppResources.TextDbMaps;
                case eDatatypes.Project: return AppResources.TextDbProjects;
                case eDatatypes.Drawing: return AppResources.TextDbDrawings;
                case eDatatypes.Poi: return "Pois";
                case eDatatypes.ProjParams: return "ProjParams";
                case eDatatypes.SharedLocation: return AppResources.TextShared;
                case eDatatypes.Database: return AppResources.TextDbDb;
                case eDatatypes.Photo: return AppResources.TextDbPhotos;
                case eDatatypes.All: return AppResources.TextDbRecords;
                case eDatatypes.Categorie: return AppResources.TextDbTable;
                default: return AppResources.TextDbRecords;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DatatypeToString(eDatatypes datatype)
        {
            // Singular label for a datatype. ProjectItem shares the project label and
            // DrawingEntity the drawing label.
            switch (datatype)
            {
                case eDatatypes.Database: return AppResources.TextDbDb;
                case eDatatypes.Categorie: return AppResources.TextDbTable;
                case eDatatypes.Waypoint: return AppResources.TextDbWp;
                case eDatatypes.Track: return AppResources.TextDbTrack;
                case eDatatypes.Trackpoint: return AppResources.TextDbTrackpoint;
                case eDatatypes.Route: return AppResources.TextDbRoute;
                case eDatatypes.RouteWP: return AppResources.TextDbRouteWP;
                case eDatatypes.Map: return AppResources.TextDbMap;
                case eDatatypes.Project: return AppResources.TextDbProject;
                case eDatatypes.ProjectItem: return AppResources.TextDbProject;
                case eDatatypes.Drawing: return AppResources.TextDbDrawing;
                case eDatatypes.Poi: return "Poi";
                case eDatatypes.GpsDevice: return "GPS";
                case eDatatypes.Connection: return "Connection";
                case eDatatypes.Folder: return AppResources.TextDbFolder;
                case eDatatypes.DrawingEntity: return AppResources.TextDbDrawing;
                case eDatatypes.Photo: return AppResources.TextDbPhoto;

                default: return AppResources.TextDbRecord;
            }
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DatatypeToStringProperCase(EnumsConsts.eDatatypes datatype)
        {
            string dt = DatatypeToString(datatype);
            // German capitalises nouns, so the label is kept as it is for German and lowercased
            // for other languages.
            return HelperX.IsGerman ? dt : dt.ToLower();
        }

        #region "RouteWP"
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetIntermediatePoint(RouteWaypoint rwp)
        {
            // Turns a route point into an intermediate one and overwrites its style with fixed
            // values: plain-point flag style, the fixed symbol string, Size1 100 and Color2 0. Any
            // earlier style on the point is lost.
            rwp.IsIntermediatePoint = true;
            rwp.Flagstyle = (ushort)EnumsConsts.eFlagsStyle.PlainPoints;
            rwp.Symbol = "g22_Dot, White";
            rwp.Size1 = 100;
            rwp.Color2 = 0;
        }
        #endregion

        #region "misc"
        /// <summary>
        /// keep id of existing mark if it gets overwritten via save dialog
        /// </summary>
        /// <param name="newmarkex"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void NewMarkOverwriteIfExist(IMarkEx newmarkex)
        {
            // Looks for a record with the same name, datatype and category as the new one.
            // Viewmodel must be non-null.
            IMark mark_to_delete = newmarkex.Viewmodel.FindFirstMark(newmarkex.Mark.Name, newmarkex.Datatype, newmarkex.Mark.IdCat);
            if (mark_to_delete != null)
            {
                // Only the Id is taken over. The existing record's other fields are not merged, so
                // saving the new mark replaces its content under the old Id.
                newmarkex.Mark.Id = mark_to_delete.Id;//write new to old id
            }
        }

        /// <summary>
        /// get a string from mark style - helpful for search lists and for storage of mark style in a combined string
        /// </summary>
        /// <param name="mark"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("use MarkStyleFactory.GetStyleToString from now on")]
        public static string GetStyleToString(IMarkStyle mark)
        {
            // Builds the string from the style fields that are set. Empty symbols and zero colours
            // or sizes are left out, so a part's position in the string does not say which field
            // it came from.
            string ret = "";

            if (!string.IsNullOrEmpty(mark.Symbol))
            {
                HelperX.AddToString(ref ret, "_", mark.Symbol);
            }
            if (mark.Color1 != 0)
            {
                // Colours are written as hex with at least four digits, e.g. 255 gives "00FF". The
                // parts are joined by HelperX.AddToString with "_" as separator.
                HelperX.AddToString(ref ret, "_", mark.Color1.ToString("X4"));
            }
            if (mark.Color2 != 0)
            {
                HelperX.AddToString(ref ret, "_", mark.Color2.ToString("X4"));
            }
            if (mark.Size1 != 0)
            {
                // Sizes are written as hex with at least two digits, e.g. 10 gives "0A".
                HelperX.AddToString(ref ret, "_", mark.Size1.ToString("X2"));
            }
            if (mark.Size2 != 0)
            {
                HelperX.AddToString(ref ret, "_", mark.Size2.ToString("X2"));
            }
            return ret;
        }
        #endregion

    }
}
