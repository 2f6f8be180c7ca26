/*
 * Imports map data from files into the application's databases and mark lists. ImportPackages
 * copies database files and passes zip packages to an external helper on a worker thread, counting
 * each success. ImportFile picks a route by data type, and ImportFileByExtension parses the file
 * according to its extension. The parsed marks are left in ImportedMarks, marks of types that were
 * not requested go to CantImportMarks, and unnamed marks get a name. ImportedMarks is instance
 * state that every import overwrites, so ImportToNewMap and CreateNewMarkEx read it after an
 * ImportFile call; errors collect in Error and are also reported through a progress delegate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Db;
using static LanraVia.Db.EnumsConsts;
using LanraVia.Db.Statistic;
using LanraVia.Exif;
using LanraVia.Files;
using LanraVia.Gps;
using LanraVia.Localization;
using LanraVia.Xml;
using BelviVo.Packages;
using SylaNor.Maps.Source;
using QvxPhotos;

namespace BelviVo.Import
{
    /// <summary>
    /// An instance keeps only the results of its latest call in its properties, so each new import
    /// replaces what the previous one left there.
    /// </summary>
    public class ImportManager
    {
        /// <summary>
        /// Reset to empty only at the start of ImportPackagesThread. ImportFile overwrites it on
        /// failure and ShowGpsBabelListErrors appends to it, so it can hold messages from several
        /// calls; HasError tests it.
        /// </summary>
        public string Error                          { get; private set; }
        /// <summary>
        /// Null after an extension import that produced nothing; a QV9 import that yields no map
        /// leaves the previous value in place.
        /// </summary>
        public List<IMarkEx> ImportedMarks           { get; private set; }
        /// <summary>
        /// Parsed marks whose Datatype is not contained in the requested flags; only
        /// ImportFileByExtension sets it.
        /// </summary>
        public List<IMarkEx> CantImportMarks         { get; private set; }
        /// <summary>
        /// Used by the package and extension imports, and as the first fallback when ImportFile
        /// gets no delegate.
        /// </summary>
        private readonly ReportProgressDelegate _reportProgress;
        //------------------------------------------------------------------
        #region ctor
        public ImportManager(ReportProgressDelegate progress)
        {
            _reportProgress = progress;
        }
        #endregion

        public async Task<int> ImportPackages(List<string> dbfiles, string destpath)
        {
            int result = 0;
            // The closure writes result on the pool thread; it is read only after the await, when
            // the task has finished.
            await Task.Run(() => { result = ImportPackagesThread(dbfiles, destpath); });
            return result;
        }

        /// <summary>
        /// Returns how many packages were imported; a failing file is reported and skipped without
        /// stopping the rest.
        /// </summary>
        private int ImportPackagesThread(List<string> dbfiles, string destpath)
        {
            int              count = 0;
            Error = string.Empty;

            try
            {
                // Database files are selected by a case-insensitive suffix match, and ToList takes
                // a snapshot before the loop starts.
                foreach (string db in dbfiles.Where(db => db.EndsWithCaseInvariant(FileFormats.ERR_FILE_FORMAT)).ToList())
                {
                    try
                    {
                        string newfile = Path.Combine(destpath, Path.GetFileName(db));
                        // When the renumbering call returns a message, that message is reported
                        // with Ready status, not as an error.
                        newfile = HelperFiles.RenumberFileIfExist(newfile, out string msg);
                        if (!string.IsNullOrEmpty(msg))
                        {
                            _reportProgress(msg, eReportStatus.Ready);
                        }

                        QvxApp.DatabaseFactory.CopyDb(db, newfile, false);
                        _reportProgress(string.Format(AppResources.ImportSuccessful, Path.GetFileNameWithoutExtension(newfile)), eReportStatus.Ready);
                        // Incremented only after the copy and the success report both finish, so a
                        // failed copy does not count.
                        count++;
                    }
                    catch (Exception ex)
                    {
                        // The per-file catch reports the error and lets the loop continue with the
                        // next database file.
                        _reportProgress(HelperX.CreateExeptionMessage(ex), eReportStatus.Error);
                    }
                }

                var zips = dbfiles.Where(db => db.EndsWithCaseInvariant(FileFormats.ZIP)).ToList();
                if (zips.Count > 0)
                {
                    // When the helper is unavailable, every zip is skipped with one error report
                    // and the count stays unchanged.
                    if (!HelperQv7.IsAvailable(out string msg))
                    {
                        _reportProgress(msg, eReportStatus.Error);
                    }
                    else
                    {
                        count += HelperQv7.Run(zips, destpath, _reportProgress);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-file try, such as those from the zip helper;
                // the count reached so far is still returned.
                Error = ex.Message;
            }

            return count;
        }

        /// <summary>
        /// Builds the new database path by using the first selected item's Source as a folder. The
        /// file name is name without its directory, with every occurrence of FileFormats.ERX
        /// removed, plus ERR_FILE_FORMAT. Any exception, from opening the database or from saving a
        /// mark, makes the method return null.
        /// </summary>
        public IMarkEx CreateNewMarkEx(string name, Selection selection, string catprefix = null)
        {
            try
            {
                // create new db
                string      dbPath = selection.MarkFirstItem.Source;
                FileItem    db     = new(){Source = Path.Combine(dbPath, 
                    Path.GetFileName(name).Replace(FileFormats.ERX, string.Empty) + FileFormats.ERR_FILE_FORMAT)
                };
                
                ViewModel vm = QvxApp.DatabaseFactory.OpenDatabase(db.Source, false);
                // Stamps the database with the current local time and the import name.
                vm.Info = DateTime.Now + ": " + name;

                foreach (var m in ImportedMarks)
                {
                    m.Viewmodel = vm;
                    // Without a prefix the category is looked up by data type alone; with one, by
                    // prefix and data type.
                    m.Mark.IdCat = string.IsNullOrEmpty(catprefix) ? vm.GetOrCreateCategorie(m.Datatype).Id :
                        vm.GetOrCreateCategorieId(catprefix, m.Datatype);
                    // Each mark is saved only after it has been bound to the new view model and
                    // category.
                    m.Save(true);
                }
                
                return new FileEx(db, vm, QvxApp.DatabaseFactory);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task ImportToNewMap(string file, ReportProgressDelegate progress = null, string catprefix = null)
        {
            var imported = new List<IMarkEx>();
            
            // The list holds one combined flag value, so the loop runs once and hits the combined
            // case in ImportFile.
            var map = new List<eDatatypes>
            {
                eDatatypes.Waypoint | eDatatypes.Track | eDatatypes.Route | eDatatypes.QV9 | eDatatypes.Poi | eDatatypes.Photo | eDatatypes.Itinero
            };
            
            foreach (eDatatypes dt in map)
            {
                // ImportFile can leave ImportedMarks from an earlier call untouched when it fails,
                // so the marks are added only when the call succeeds.
                if (await ImportFile(file, dt, progress, catprefix) && ImportedMarks != null)
                {
                    imported.AddRange(ImportedMarks);
                }
            }

            // Replaces ImportedMarks with the merged list, which is empty when no pass succeeded.
            ImportedMarks = imported;
        }
        
        /// <summary>
        /// Returns true only when at least one mark, or a map, was imported.
        /// </summary>
        public async Task<bool> ImportFile(string file, eDatatypes datatype, ReportProgressDelegate progress = null, string catprefix = null, bool alwaysallow = false)
        {
            bool result = false;
            // The delegate falls back first to the constructor's delegate, then to the main
            // window's status reporter.
            if (progress == null)
                progress = _reportProgress;
            if (progress == null)
                progress = QvxApp.MainWindow.ReportStatus;

            try
            {
                // Runs on the thread pool. Exceptions from the lambda come back through the await
                // and land in the catch below.
                await Task.Run(async () =>
                {
                    switch (datatype)
                    {
                        case eDatatypes.QV9:
                            {
                                // Only this branch uses the resolved progress delegate;
                                // ImportFileByExtension reports through _reportProgress.
                                MapItem mapItem = MapSourceFactory.ImportMap(file, progress);
                                if (mapItem != null)
                                {
                                    ImportedMarks = new List<IMarkEx> {new MapEx(mapItem, null)};
                                    result = true;
                                }
                                break;
                            }
                        case eDatatypes.Waypoint:
                        case eDatatypes.Track:
                        case eDatatypes.Route:
                        case eDatatypes.Photo:
                        // Any other flag value, such as Poi alone, matches no case, so result
                        // stays false and nothing is imported.
                        case eDatatypes.Waypoint | eDatatypes.Track | eDatatypes.Route | eDatatypes.QV9 | eDatatypes.Poi | eDatatypes.Photo | eDatatypes.Itinero:
                            result = await ImportFileByExtension(file, datatype, alwaysallow);
                            break;
                    }

                    // Runs only on success, when ImportedMarks has just been set to a non-empty
                    // list.
                    if (result)
                    {
                        // update statistics
                        foreach (TrackEx trackEx in ImportedMarks.Where(t => t is TrackEx))
                        {
                            StatsManager.UpdateTrackStatistic(trackEx.Mark, trackEx.Track);
                        }
                        
                        string fn = Path.GetFileName(file);
                        foreach (var im in ImportedMarks)
                        {
                            // Source becomes the bare file name with its extension; Name2 is set
                            // to catprefix even when that is null.
                            im.Mark.Source = fn;
                            im.Name2       = catprefix;
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // Overwrites any earlier Error text instead of appending to it.
                Error = "Import error: " + file + Environment.NewLine + ex.Message;
            }

            return result;
        }

        private bool AllowImport(string extension)
        {
            // GPX and ZIP fall under the ImportGpx feature; every other extension, unsupported
            // ones included, falls under ImportOther.
            return extension switch
            {
                FileFormats.GPX or FileFormats.ZIP => QvxApp.ActualVersion.tBxI(kG.Feature.ImportGpx),
                _ => QvxApp.ActualVersion.tBxI(kG.Feature.ImportOther)
            };
        }

        private async Task<bool> ImportFileByExtension(string file, eDatatypes datatype, bool alwaysallow = false)
        {
            try
            {
                // Lowercased so that files with upper-case extensions still match the switch
                // cases.
                string extension = Path.GetExtension(file).ToLower();
                // The thrown exception is caught at the end of this method, reported and appended
                // to Error, and the method returns false.
                if (!alwaysallow && !AllowImport(extension))
                {
                    throw new Exception(AppResources.AccountFunctionNoLicFound);
                }

                // Raw photo files go to the photo branch whatever their extension, but only when
                // Photo alone is requested.
                if (datatype == eDatatypes.Photo && HelperPhotos.IsRaw(file))
                {
                    extension = FileFormats.DNG;
                }

                // Cleared so that a branch producing no marks leaves null behind, and the method
                // then returns false.
                ImportedMarks = null;
                GpsBabelManager gpsBabelManager;
                    
                switch (extension)
                {
                    case FileFormats.PNA:
                        {
                            _reportProgress?.Invoke("PNA " + file, eReportStatus.Working);
                            // use gpsbabel to transform PNAs poi data to gpx
                            gpsBabelManager = new GpsBabelManager();
                            ImportedMarks = await gpsBabelManager.ImportFileThroughGpsBabel(file, datatype);
                            // GpsBabel errors are reported, but any marks it returned are still
                            // kept.
                            ShowGpsBabelListErrors(gpsBabelManager.Error, file);
                            break;
                        }
                    case FileFormats.JPG:
                    case FileFormats.DNG:
                        {
                            _reportProgress?.Invoke("PHOTO " + file, eReportStatus.Working);
                            // A Photo request builds a full photo mark; otherwise the EXIF data is
                            // turned into a waypoint. When either step fails, ImportedMarks stays
                            // null.
                            if (datatype == eDatatypes.Photo)
                            {
                                Photo photo = await HelperPhotos.CreatePhotoFull(file);
                                if(photo != null)
                                    ImportedMarks = new List<IMarkEx> {new PhotoEx(photo, null)};
                            }
                            else
                            {
                                ExifFile ef = new (file);
                                if(ef.TryCreateWp(out WaypointEx wp))
                                    ImportedMarks = new List<IMarkEx> {wp};
                            }
                            break;
                        }
                    case FileFormats.GPX:
                        {
                            _reportProgress?.Invoke("GPX " + file, eReportStatus.Working);
                            using Stream stream = File.OpenRead(file);
                            GpxManager gpxmanager = new();
                            await gpxmanager.Read(stream).ConfigureAwait(true);
                            ImportedMarks = gpxmanager.Marks;

                            // On the ERX platform, each imported route gets the default routing
                            // profile and is recalculated before returning.
                            if (PlatformDependant.IsERX)
                            {
                                foreach (RouteEx? route in ImportedMarks.Where(m => m is RouteEx))
                                {
                                    route!.Profile = QvxApp.OemConfig.DefaultRoutingProfile;
                                    await route.CalculateAsync(ReportProgressHelper.DummyReportProgress).ConfigureAwait(true);
                                }
                            }
                            break;
                        }
                    case FileFormats.TCX:
                        {
                            _reportProgress?.Invoke("TCX " + file, eReportStatus.Working);
                            using Stream stream = File.OpenRead(file);
                            TcxManager tcxmanager = new(stream);
                            ImportedMarks = tcxmanager.Marks;
                            break;
                        }
                    case FileFormats.NMEA:
                        {
                            _reportProgress?.Invoke("NMEA " + file, eReportStatus.Working);
                            using Stream stream = File.OpenRead(file);
                            ImportedMarks = new List<IMarkEx>();
                            TrackEx track = NMEA.Import(stream, Path.GetFileNameWithoutExtension(file));
                            // A missing track leaves an empty list, so the method returns false.
                            if (track != null!)
                            {
                                ImportedMarks.Add(track);
                            }
                            break;
                        }
                    case FileFormats.QVE:
                        {
                            _reportProgress?.Invoke("QVE " + file, eReportStatus.Working);
                            using Stream stream = File.OpenRead(file);
                            Q7Binary q7 = new Q7Binary();
                            await q7.ReadMmfMarksAsync(stream, file);
                            ImportedMarks = q7.GetMarks();
                            break;
                        }
                    case FileFormats.ITN:
                        {
                            _reportProgress?.Invoke("ITN " + file, eReportStatus.Working);
                            {
                                using Stream stream = File.OpenRead(file);
                                TomTomManager tom = new TomTomManager();
                                await tom.ReadItn(stream, file);
                                ImportedMarks = tom.Marks;
                            }

                            break;
                        }
                    case FileFormats.FIT:
                        {
                            _reportProgress?.Invoke("ANT " + file, eReportStatus.Working);
                            {
                                QvFit.FitManager fitManager = new QvFit.FitManager();
                                await fitManager.ReadFit(file);
                                ImportedMarks = fitManager.Marks;
                            }
                            break;
                        }
                    case FileFormats.ZIP:
                        // Zip packages are unpacked by the package importer, which reports
                        // progress itself and supplies the marks.
                        var packageManager = new PackageImporter();
                        await packageManager.ImportPackage(file, _reportProgress);
                        ImportedMarks = packageManager.Imported;
                        break;
                    default:
                        // An unknown extension is reported as an error without throwing;
                        // ImportedMarks stays null, so the result is false.
                        _reportProgress?.Invoke("File extension not implemented:" + extension.ToUpper() + " --> " + file, eReportStatus.Error);
                        break;
                }

                // HasFlag keeps a mark when all its type bits are set in datatype. Example: a GPX
                // file with 2 tracks and 3 waypoints, imported as Track, gives 2 imported marks
                // and 3 in CantImportMarks. CantImportMarks is computed first because the next
                // line replaces ImportedMarks.
                CantImportMarks = ImportedMarks?.Where(m => !datatype.HasFlag(m.Datatype)).ToList();
                ImportedMarks = ImportedMarks?.Where(m => datatype.HasFlag(m.Datatype)).ToList();
                // Naming runs after filtering, so numbers go only to marks that are kept.
                SetEmptyNames(ImportedMarks, file);

                // When ImportedMarks is null, the comparison with a null count is false.
                return ImportedMarks?.Count > 0;
            }
            catch (Exception ex)
            {
                // Any failure, including the license check, is reported through the same error
                // path as GpsBabel messages.
                ShowGpsBabelListErrors(ex.Message, file);
            }

            return false;
        }

        public bool HasError => !string.IsNullOrEmpty(Error);

        /// <summary>
        /// Does nothing when the message is null or empty; otherwise it reports the message and
        /// appends it to Error.
        /// </summary>
        private void ShowGpsBabelListErrors(string list, string file)
        {
            if (!string.IsNullOrEmpty(list))
            {
                string txt = AppResources.ErrorLoadingFile2 + file + " --> " + list;
                _reportProgress?.Invoke(txt, eReportStatus.Error);
                // A newline is added before the text even when Error was empty.
                Error += Environment.NewLine + txt;
            }
        }

        /// <summary>
        /// Names are counted per call. Example: file trip.gpx with marks named null, A and empty
        /// become trip_1, A, trip_2; marks that already have names use no number.
        /// </summary>
        private void SetEmptyNames(List<IMarkEx> imported, string file)
        {
            if (imported == null || string.IsNullOrEmpty(file))
            {
                return;
            }

            int count = 0;
            string filename = Path.GetFileNameWithoutExtension(file);
            foreach (var im in imported)
            {
                if (string.IsNullOrEmpty(im.Mark.Name))
                {
                    im.Mark.Name = filename + "_" + (++count);
                }
            }
        }
    }
}
