namespace kG {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using LanraVia;
    using LanraVia.Db;
    using LanraVia.Files;
    using LanraVia.Diagnose;
    using LanraVia.Localization;

// Database
    public class DbOperations : IDbOperations {
        /// <summary>
        /// Caches open ViewModels keyed by database file path; every open, copy, delete and send
        /// path goes through it.
        /// </summary>
        private readonly IFileOperations _fileOperations;
        private readonly ObjectCache<string, ViewModel> _cache;
        private readonly string _workspace;
        private readonly string _userDbFolder;
        private readonly string _cacheFolder;
        private ViewModel _projectionsDb;

        /// <summary>
        /// Initialises the SQLite layer before any database is opened, then opens all standard
        /// databases at construction time.
        /// </summary>
        public DbOperations(string workspace,
            string userDb,
            string cacheFolder,
            IFileOperations fileOperations,
            IDiagnose diagnose) {
            _cache = new ObjectCache<string, ViewModel>();
            SQLite.SQLiteConnectionEx.InitForQv(diagnose);
            _workspace = workspace;
            _userDbFolder = userDb;
            _cacheFolder = cacheFolder;
            _fileOperations = fileOperations;

            InitStandardDbs();
        }

        // *** check versions of shared(global) standard dbs ***

        /// <summary>
        /// Opens or creates the standard databases.
        /// </summary>
        private void InitStandardDbs() {
            // Opening every configured standard database up front puts them in the cache, which is
            // what the "+ 5" limit in OpenDatabase accounts for.
            foreach (var dbType in BelviVo.QvxApp.OemConfig.StandardDbs) {
                StandardDb(dbType);
            }
        }

        /// <summary>
        /// Returns ViewModel of standard database, if ViewModel for given database don't exist, 
        /// tries to open or create it and returns new ViewModel.
        /// </summary>
        /// <param name="dbType">Type of standard database</param>
        /// <returns>ViewModel of initialized standard database(or new initialized database).</returns>
        public ViewModel StandardDb(DefaultDbs.DbType dbType) {
            // A standard database is found in the cache by its DbType, not by path, so it is
            // resolved even if it was opened under an old file name; the other databases keep
            // the default DbType and are passed over.
            var vm = _cache.Values.FirstOrDefault(db => db.IsStandardDb && db.DbType == dbType);

            if (vm == null) {
                var name = DefaultDbs.GetDbNameAndProperties(dbType
                    , out var datatype
                    , out var lCats
                    , out var lSourceNames);

                // The returned path may not exist yet; new_file_created tells whether the database
                // file is being created now.
                var file_path = FindDbFile(name, lSourceNames, out var new_file_created);

                vm = OpenDatabase(file_path, false, datatype, false);
                if (vm == null) return null;
                vm.DbType = dbType;
                vm.IsStandardDb = true;

                // Required categories are ensured on every open, so a database missing some of
                // them gets them added.
                foreach (var cat in lCats)
                    vm.GetOrCreateCategorie(cat.Name, cat.Datatype, out var created);

                // Only the POI database gets the extra seeding step, which is also told whether
                // the file is new; added item names are reported to the user.
                if (dbType == DefaultDbs.DbType.Pois) {
                    BelviVo.QvxApp.OemConfig.vBmC(vm, new_file_created, out var addedItems);
                    if (!string.IsNullOrEmpty(addedItems))
                        BelviVo.Helper.ShowMessageBox(string.Format(AppResources.OnlineMapsAdded
                            , AppResources.DbOnlineMapsPois, addedItems), Eto.Forms.MessageBoxType.Information);
                }

                // Runs only when a standard database file was created now.
                if (new_file_created) BelviVo.QvxApp.ConnectionManager?.RefreshRootAsync();
            }

            return vm;
        }
        /// <summary>
        /// Looks for the database under its current name first, then under each alternative name in
        /// the list; if none exists the current-name path is returned for creation.
        /// </summary>
        private string FindDbFile(string shortname, List<string> list, out bool new_file_created) {
            var full_path = Path.Combine(_userDbFolder, shortname + Filetypes.Qvf);

            // is the file existing in the standard folder?
            if (File.Exists(full_path)) {
                new_file_created = false;
                return full_path;
            }

            // if not, then try the old names
            foreach (var item in list) {
                var old_full_path = Path.Combine(_userDbFolder, item + Filetypes.Qvf);

                // is a file with the old name existing in the standard folder?
                if (!string.IsNullOrEmpty(item) && File.Exists(old_full_path)) {
                    new_file_created = false;
                    return old_full_path;
                }
            }

            new_file_created = true;
            return full_path;
        }

        /// <summary>
        /// Assigns the standard database to the entry and makes sure the given category exists in it.
        /// </summary>
        public async Task CheckStandardDbAndTable(IMarkEx markex, DefaultDbs.DbType dbtype, Categorie table) {
            // The entry is moved to the standard database and its mark is put in the requested
            // category, which is created if missing.
            markex.Viewmodel = StandardDb(dbtype);
            var cat = markex.Viewmodel.GetOrCreateCategorie(table.Name, table.Datatype, out var created);

            // Follow-up handling runs only when the category was just created.
            if (created)
                await BelviVo.QvxApp.CommandManager.UpdateAfterNew(
                    new Selection(new CatEx(cat, markex.Viewmodel)), false);

            markex.Mark.IdCat = cat.Id;
        }

        /// <summary>
        /// Returns ViewModel of database from specified path, if ViewModel for specified database don't exist, 
        /// tries to open or create it and returns new ViewModel.
        /// </summary>
        /// <param name="path">Path to database.</param>
        /// <param name="readOnly">Open as readonly database.</param>
        /// <returns>ViewModel of initialized database(or new initialized database), null on failure.</returns>
        public ViewModel OpenDatabase(string path, bool readOnly, EnumsConsts.eDatatypes datatype, bool autoClose) {
            // Returns null on an empty path, on reaching the open limit, on a file whose content
            // does not match, and on any failure while opening.
            if (string.IsNullOrEmpty(path))
                return null;

            // first check dispose or not dispose
            if (_cache.ContainsKey(path) && _cache[path].IsDisposed)
                _cache.RemoveItem(path);

            if (!_cache.ContainsKey(path)) {
                // The limit is MaxCountDbs plus room for the standard databases; for example with
                // MaxCountDbs 20, a 26th database is refused while 25 are open.
                if (_cache.Count >= BelviVo.QvxApp.OemConfig.MaxCountDbs + 5) // statdbs + 5
                {
                    BelviVo.Helper.ShowMessageBox(
                        string.Format(AppResources.DbCountLimitationFmt,
                            BelviVo.QvxApp.OemConfig.MaxCountDbs), Eto.Forms.MessageBoxType.Information);
                    return null;
                }

                if (Filetypes.MatchContent(path, Subtype.QvfCache)) {
                    // A file marked read-only on disk is always opened read-only, even if write
                    // access was asked for.
                    if (!readOnly && _fileOperations.GetFileProperties(path).ReadOnly)
                        readOnly = true;

                    try {
                        var connection = new SQLite.SQLiteConnectionEx(path, readOnly, false)
                            {AutoClose = autoClose};
                        var viewModel = new ViewModel(connection, path
                            , Path.GetFileNameWithoutExtension(path), datatype);
                        _cache.AddItem(path, viewModel);
                    }
                    catch (Exception) {
                        return null;
                    }
                }
                else {
                    return null;
                }
            }

            return _cache[path];
        }

        /// <summary>
        /// Returns null when the map does not use a tile cache; POI layers and map layers get
        /// different cache datatypes.
        /// </summary>
        public ViewModel GetTileCache(MapItem map) {
            if (!map.UseCache) return null;

            var path = GetTileCacheName(map);

            return OpenDatabase(path, false, map.IsPoiLayer ? EnumsConsts.eDatatypes.POI_CACHE : EnumsConsts.eDatatypes.MAP_CACHE, true);
        }

        public string GetTileCacheName(MapItem map) {
            // The cache file name is built from the map name passed through StringAZ_09 plus the
            // version suffix, so changing the suffix points to a different cache file.
            var name = HelperX.StringAZ_09(map.Name,false) + map.CacheFileVersionSuffix;

            return Path.Combine(_cacheFolder,name + Filetypes.MapCache);
        }

        /// <summary>
        /// Writes the entries into a temporary database, then reopens it read-only and points every
        /// entry at the reopened instance.
        /// </summary>
        public ViewModel CreateSaveTempDb(string outputDbName, List<IMarkEx> entries) {
            var dest = OpenDatabase(outputDbName, false, EnumsConsts.eDatatypes.NONE, false);
            if (dest == null) return null;
            dest.IsTemp = true;

            foreach (var m in entries) {
                var cat = dest.GetOrCreateCategorie(DbExtensions.GetCatName2(m),
                    m.Datatype, out var _);
                m.Mark.IdCat = cat.Id;
                m.Viewmodel = dest;
                m.Save(true);
            }

            // Disposing first means the next OpenDatabase finds a disposed entry in the cache and
            // opens the file again as read-only.
            dest.Dispose();
            dest = OpenDatabase(outputDbName, true, EnumsConsts.eDatatypes.NONE, true);

            dest.IsTemp = true;

            entries.ForEach(m => m.Viewmodel = dest);
            return dest;
        }

        public IMarkEx CreateFromUid(UID uid, out string error) {
            error = string.Empty;

            if (uid == null)
                return null;

            if (string.IsNullOrEmpty(uid.Path))
                return null;

            // Stored paths are turned into real paths first, because the cache is keyed by real
            // paths.
            var key = Rootfolder.ToRealPath(uid.Path);

            // If the database is not cached yet, one attempt is made to open it; the second check
            // then tells whether that worked.
            if (!_cache.ContainsKey(key)) FindAndOpenDatabase(key);

            if (!_cache.ContainsKey(key)) {
                error = string.Format(AppResources.DbNotFoundError, uid.Path);
                return null;
            }

            var vm = _cache[key];
            var mark = vm.GetMark(uid.Id, uid.Datatype);
            if (mark != null)
                return DbHelper.NewMarkEx(mark, vm);

            error = string.Format(AppResources.MarkNotFoundError, uid.Datatype, uid.Id
                , Path.GetFileNameWithoutExtension(uid.Path));
            return null;
        }

        public bool DeleteDbs(Selection entries) {
            bool delOccured = false;
            foreach (var item in entries)
                if (item is FileEx file) {
                    DeleteDb(file.Mark.Source);
                    delOccured = true;
                }
                else if (item is FolderEx folder) {
                    DeleteFolder(folder.Mark.Source);
                    delOccured = true;
                }

            return delOccured;
        }

        /// <summary>
        /// Refuses to overwrite an existing target. With moveToTrash the cached ViewModel follows
        /// the file to the new path; otherwise the copy is opened as a separate database.
        /// </summary>
        public bool CopyDb(string oldDbpath, string newDbpath, bool moveToTrash) {
            if (_fileOperations.FileExists(newDbpath)) {
                BelviVo.Helper.ShowMessageBox(AppResources.MessageFileExists + Environment.NewLine + newDbpath);
                return false;
            }

            // db already exist - close it before file operation to release the file lock
            // (mandatory for windows)
            var vm = _cache.GetItem(oldDbpath);
            if (vm != null)
                vm.Close();


            _fileOperations.CopyFile(oldDbpath, newDbpath, moveToTrash, false);

            if (moveToTrash) {
                //"move" address db
                if (vm != null) {
                    _cache.RemoveItem(oldDbpath);
                    _cache.AddItem(newDbpath, vm);
                    vm.ReOpen(newDbpath);
                }
            }
            else {
                OpenDatabase(newDbpath, false, EnumsConsts.eDatatypes.POI_TRACK | EnumsConsts.eDatatypes.USER, true);
            }

            return true;
        }
        /// <summary>
        /// The ViewModel is closed before the attribute change and reopened afterwards with the new
        /// read-only state.
        /// </summary>
        public void SetReadonly(string path, bool set_readonly) {
            // db already exist - close it before file operation to release the file lock
            // (mandatory for windows)
            var vm = _cache.GetItem(path);
            if (vm != null)
                vm.Close();


            _fileOperations.SetReadonly(path, set_readonly);

          
            if (vm != null)
                vm.ReOpen(path, set_readonly);

        }

        /// <summary>
        /// Sends selection to destination.
        /// </summary>
        /// <param name="selection">Entries to send.</param>
        /// <param name="dest">ExternalDataProvider to which to send files.</param>
        public async Task Send(Selection selection, IExternalDataProvider dest) {
            try {
                // Cached files are closed before sending so that the file lock does not block the
                // transfer.
                foreach (var item in selection)
                    if (item is FileEx && _cache.ContainsKey(item.Mark.Source))
                        _cache[item.Mark.Source].Close();

                await dest.Send(selection);
            }
            catch (Exception) {
                throw;
            }
        }

        private void DeleteFolder(string dep) {
            try {
                // Every cached database whose path contains the folder path, in any case, is
                // disposed and deleted before the folder itself; ToList avoids changing the cache
                // while iterating over it.
                var folderPrefix = dep.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                foreach (var pair in _cache.Where(x => x.Key.ContainsCaseInvariant(folderPrefix)).ToList()) DeleteDb(pair.Key);

                BelviVo.QvxApp.FileOperations.DeleteToTrashbin(dep);
            }
            catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// An existing path is opened directly; otherwise the first .qvf file in the user folder
        /// whose path contains the given text is opened.
        /// </summary>
        private ViewModel FindAndOpenDatabase(string path) {
            if (File.Exists(path))
                return OpenDatabase(path, false, EnumsConsts.eDatatypes.NONE, true);
            var file = _fileOperations.GetFiles(_userDbFolder, Filetypes.Qvf, false, true)
                .FirstOrDefault(f => f.LocalPathFile.ContainsCaseInvariant(path));

            if (file != null)
                return OpenDatabase(file.LocalPathFile, false, EnumsConsts.eDatatypes.NONE, true);
            return null;
        }

        /// <summary>
        /// The cached ViewModel is disposed and removed before the file goes to the trash, so no
        /// open connection is left on the deleted file.
        /// </summary>
        private void DeleteDb(string dbkey) {
            try {
                if (_cache.ContainsKey(dbkey)) {
                    _cache[dbkey].Dispose();
                    _cache.RemoveItem(dbkey);
                }

                _fileOperations.DeleteToTrashbin(dbkey);
            }
            catch (Exception) {
                throw;
            }
        }

        public IFileOperations FileOperations() {
            return _fileOperations;
        }

        public List<ViewModel> AllDbs => _cache.Values.ToList();

        public ViewModel ProjectionsDb {
            get {
                // Opened lazily once, from the program's folder; if opening fails it stays null,
                // and the next access tries again.
                if (_projectionsDb == null) {
                    var path = Path.Combine(_workspace, "#projections.qvf");
                    // Made as the other databases are, on first use: the table that the pickers
                    // and EPSG look-ups read, with the calibration's own plain latitude/longitude
                    // on WGS 84.
                    if (!File.Exists(path)) {
                        var vm = OpenDatabase(path, false, EnumsConsts.eDatatypes.USER | EnumsConsts.eDatatypes.ORIENTATION, false);
                        vm.SaveMark(new ProjParams { Name = "4326", Number = 4326, Info = "WGS 84", Source = "+proj=latlon +datum=WGS84" });
                        vm.Dispose();
                    }
                    _projectionsDb = OpenDatabase(path, true
                        ,EnumsConsts.eDatatypes.USER| EnumsConsts.eDatatypes.ORIENTATION
                        ,true);
                }

                return _projectionsDb;
            }
        }
    }
}
