/*
 * Remembers, per dialog purpose, the last file or folder and filter index in the app settings, and
 * uses them to seed Eto open-file dialogs. GetStartFile and GetStartDirectory turn a caller's path
 * plus the saved choice into a start location, falling back to the export or import root.
 * AddFilters fills the dialog's filter list, RestoreFilterIndex reselects the saved filter, and
 * WriteStartFile stores the outcome once the user confirms. Filters must be added before the index
 * is restored, because the index refers to that list. FileDialogChoice is the saved record, and
 * its two computed checks are left out of JSON.
 */
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Files;
using LanraVia.Geo;
using LanraVia.Localization;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using BelviVo;

namespace BelviVo.UI.Xplorer.Dialogs
{
    /// <summary>
    /// Static helpers shared by the dialogs. Their state lives in
    /// QvxApp.Settings.Dialogs.FileChoices, keyed by purpose.
    /// </summary>
    public class FileDialogChoices
    {
        public static void RestoreFilterIndex(FileDialog dialog, FileDialogChoice choice)
        {
            try
            {
                // Any exception from setting the index is swallowed, and the dialog keeps its own
                // default. A saved index need not fit the filter list that AddFilters builds now.
                dialog.CurrentFilterIndex = choice.Filterindex;
            }
            catch (Exception )
            {

            }
        }

        public static FileDialogChoice GetStartFile(FileDialogPurpose purpose, string filename)
        {
            // A saved choice whose folder no longer exists is treated as if nothing were saved.
            var has = QvxApp.Settings.Dialogs.FileChoices.TryGetValue(purpose, out var choice);
            if (has && choice.NoValidFile)
                has = false;


            // anpassen an inhalte
            var ch = new FileDialogChoice() { Filename = filename };

            // The caller's filename wins whenever its folder exists. Only otherwise is the saved
            // choice used, and then a default under the root. Purposes not listed keep the
            // filename exactly as given.
            switch (purpose)
            {
                case FileDialogPurpose.ExportMapPng:
                case FileDialogPurpose.ExportMapJpg:
                case FileDialogPurpose.ExportMapCyterix:
                case FileDialogPurpose.ExportMapQmz:
                    {
                        // For example, an empty filename with no usable saved choice becomes
                        // ExportRoot combined with "New Map". A full path whose folder exists is
                        // returned unchanged.
                        if (ch.NoValidFile)
                            ch.Filename = has ? choice.Filename : Path.Combine(
                                QvxApp.ExportRoot,
                                "New Map");
                        else if (ch.JustFileNoFolder)
                            ch.Filename = Path.Combine(QvxApp.ExportRoot, ch.Filename);
                    }
                    break;

                case FileDialogPurpose.ExportGpx:
                case FileDialogPurpose.ExportItn:
                case FileDialogPurpose.ExportKml:
                case FileDialogPurpose.ExportKmz:
                case FileDialogPurpose.ExportCsv:
                case FileDialogPurpose.ExportQmp:
                case FileDialogPurpose.SaveScreenshot:
                case FileDialogPurpose.SaveScreenshotWiki:
                    {
                        // This follows the same rule as the map group, but with "New Routes" as
                        // the default name, and it also covers both screenshot purposes.
                        if (ch.NoValidFile)
                            ch.Filename = has ? choice.Filename : Path.Combine(
                                QvxApp.ExportRoot,
                                "New Routes");
                        else if (ch.JustFileNoFolder)
                            ch.Filename = Path.Combine(QvxApp.ExportRoot, ch.Filename);
                    }
                    break;

                case FileDialogPurpose.ImportMap:
                case FileDialogPurpose.ImportTrRtWp:
                case FileDialogPurpose.ImportDbs:
                case FileDialogPurpose.ImportGpsData:
                case FileDialogPurpose.ImportIcons:
                case FileDialogPurpose.ImportPhotos:
                case FileDialogPurpose.InstallPackage:
                case FileDialogPurpose.ImportPbf:
                case FileDialogPurpose.ImportWebTilesLocal:
                    {
                        // Combining with an empty part yields the import root itself, so an import
                        // with no usable path starts in that folder rather than at a file name.
                        if (ch.NoValidFile)
                            ch.Filename = has ? choice.Filename : Path.Combine(
                                QvxApp.ImportRoot,
                                "").Trim();
                    }
                    break;
            }

            return ch;

        }






        /// <summary>
        /// Unlike GetStartFile, a saved choice replaces the passed dir entirely and is not checked
        /// first. The dir is used only when nothing is saved for the purpose.
        /// </summary>
        public static FileDialogChoice GetStartDirectory(FileDialogPurpose purpose, string dir)
        {
            var has = QvxApp.Settings.Dialogs.FileChoices.TryGetValue(purpose, out var choice);

            // anpassen an inhalte
            var ch = new FileDialogChoice() { Filename = dir };

            switch (purpose)
            {
                case FileDialogPurpose.ExportMapPng:
                case FileDialogPurpose.ExportMapJpg:
                case FileDialogPurpose.ExportMapCyterix:
                case FileDialogPurpose.ExportMapQmz:
                case FileDialogPurpose.SaveScreenshot:
                    {
                        // ch then refers to the saved object itself, so a fallback filename
                        // assigned below also changes the entry held in the settings.
                        if (has)
                            ch = choice;

                        if (ch.NoValidFile)
                            ch.Filename = Path.Combine(
                                QvxApp.ExportRoot,
                                "New Map");

                        else if (ch.JustFileNoFolder)
                            ch.Filename = Path.Combine(QvxApp.ExportRoot, ch.Filename);
                    }
                    break;

                case FileDialogPurpose.ExportGpx:
                case FileDialogPurpose.ExportItn:
                case FileDialogPurpose.ExportKml:
                case FileDialogPurpose.ExportKmz:
                case FileDialogPurpose.ExportCsv:
                case FileDialogPurpose.ExportQmp:
                    {
                        // As in the map group, the saved object is taken over and corrected in
                        // place, here with "New Routes" as the default name.
                        if (has)
                            ch = choice;

                        if (ch.NoValidFile)
                            ch.Filename = Path.Combine(QvxApp.ExportRoot, "New Routes");

                        else if (ch.JustFileNoFolder)
                            ch.Filename = Path.Combine(QvxApp.ExportRoot, ch.Filename);
                    }
                    break;


                case FileDialogPurpose.ImportMap:
                case FileDialogPurpose.ImportTrRtWp:
                case FileDialogPurpose.ImportDbs:
                case FileDialogPurpose.ImportGpsData:
                case FileDialogPurpose.ImportIcons:
                case FileDialogPurpose.ImportPhotos:
                case FileDialogPurpose.InstallPackage:
                case FileDialogPurpose.ImportPbf:
                case FileDialogPurpose.ImportWebTilesLocal:
                    {
                        if (has)
                            ch = choice;

                        // An invalid saved or passed value falls back to the import root folder.
                        if (ch.NoValidFile)
                            ch.Filename = Path.Combine(
                                QvxApp.ImportRoot,
                                "").Trim();
                    }
                    break;
            }

            return ch;
        }



        public static void WriteStartFile(FileDialogPurpose purpose, string filename, int selectedFilterIndex)
        {
            // Removing first makes the add replace any choice already saved for this purpose
            // instead of clashing with it.
            QvxApp.Settings.Dialogs.FileChoices.Remove(purpose);
            QvxApp.Settings.Dialogs.FileChoices.Add(purpose,
               new FileDialogChoice()
               {
                   Filename = filename,
                   Filterindex = selectedFilterIndex
               });
        }



        /// <summary>
        /// Routes, tracks and waypoints share one import purpose. Any datatype not listed falls
        /// back to ExportMapPng.
        /// </summary>
        public static FileDialogPurpose DatatypeToPurpose(EnumsConsts.eDatatypes dtype)
        {
            switch (dtype)
            {
                case EnumsConsts.eDatatypes.Databases:
                    return FileDialogPurpose.ImportDbs;
                case EnumsConsts.eDatatypes.Map:
                    return FileDialogPurpose.ImportMap;
                case EnumsConsts.eDatatypes.Routes:
                case EnumsConsts.eDatatypes.Tracks:
                case EnumsConsts.eDatatypes.Waypoints:
                    return FileDialogPurpose.ImportTrRtWp;
                case EnumsConsts.eDatatypes.Photos:
                    return FileDialogPurpose.ImportPhotos;
                default:
                    return FileDialogPurpose.ExportMapPng;
            }
        }
    }

    public class FileDialogChoice
    {
        /// <summary>
        /// Only Filename and Filterindex are persisted. The computed checks below are marked
        /// JsonIgnore.
        /// </summary>
        public string Filename { get; set; }
        public int Filterindex { get; set; }

        [JsonIgnore]
        public bool NoValidFile
        {
            get
            {
                // Returns true for null or empty, for a path whose folder part does not exist, and
                // when path parsing throws. For example, a bare "a.gpx" has an empty folder part
                // and so counts as not valid.
                if (string.IsNullOrEmpty(Filename))
                    return true;

                try
                {
                    return !Directory.Exists(Path.GetDirectoryName(Filename));
                }
                catch (Exception)
                {
                    return true;
                }
            }
        }

        [JsonIgnore]
        public bool JustFileNoFolder
        {
            get
            {
                // Returns true for a bare name such as "a.gpx", and false for empty input or any
                // path with a folder part.
                return !string.IsNullOrEmpty(Filename) && string.IsNullOrEmpty(Path.GetDirectoryName(Filename));
            }
        }
    }




    /// <summary>
    /// Only the static helpers are used. Each builds its own plain OpenFileDialog rather than an
    /// instance of this class.
    /// </summary>
    public class OpenFileDialogEx : OpenFileDialog
    {
        public static List<string> GetOpenFilenames(FileDialogPurpose purpose, string title, string filename, Control parent)
        {
            var choice = FileDialogChoices.GetStartFile(purpose, filename);
            // The multi-select dialog gets only a start folder, never a preselected file name.
            var dlg = new OpenFileDialog() { Title = title, Directory = new Uri(choice.Filename), MultiSelect = true };

            AddFilters(dlg.Filters, purpose);
            FileDialogChoices.RestoreFilterIndex(dlg, choice);

            if (dlg.ShowDialog(null) == DialogResult.Ok)
            {
                // What is saved is the folder of the first selected file, not a file path, so the
                // next start points at that folder.
                var dir = Path.GetDirectoryName(dlg.Filenames.FirstOrDefault());
                FileDialogChoices.WriteStartFile(purpose, dir, dlg.CurrentFilterIndex);

                return dlg.Filenames.ToList();
            }

            // Cancel returns null, whereas the single-file variant returns an empty string.
            return null;
        }




        public static string GetOpenFilename(FileDialogPurpose purpose, string title, string filename, Control parent)
        {
            var choice = FileDialogChoices.GetStartFile(purpose, filename);
            var dlg = new OpenFileDialog() { Title = title };

            // A directory start opens in that folder. Anything else is offered as a preselected
            // file name.
            if (HelperFiles.IsDirectory(choice.Filename))
                dlg.Directory = new Uri(choice.Filename);
            else
                dlg.FileName = choice.Filename;

            AddFilters(dlg.Filters, purpose);
            FileDialogChoices.RestoreFilterIndex(dlg, choice);

            if (dlg.ShowDialog(null) == DialogResult.Ok)
            {
                // The full chosen path is saved, so GetStartFile accepts it next time as long as
                // its folder still exists.
                FileDialogChoices.WriteStartFile(purpose, dlg.FileName, dlg.CurrentFilterIndex);

                return dlg.FileName;
            }

            return "";
        }

        static void AddFilters(System.Collections.ObjectModel.Collection<FileFilter> filters, FileDialogPurpose purpose)
        {

            // Purposes not listed here, such as the exports, get no filters at all.
            switch (purpose)
            {

                case FileDialogPurpose.ImportPbf:
                    filters.Add(new FileFilter("PBF", Filetypes.DialogExtensions(Subtype.Pbf)));
                    break;


                case FileDialogPurpose.InstallPackage:
                    filters.Add(new FileFilter(AppResources.TextPackages, Filetypes.DialogExtensions(Subtype.QvPackage)));
                    filters.Add(new FileFilter("Database Seeds (osmand map-creator)", Filetypes.DialogExtensions(Subtype.OsmandSeed)));
                    filters.Add(new FileFilter("OsmAnd rendering " + AppResources.TextRendertheme, Filetypes.DialogExtensions(Subtype.ImportRender)));
                    break;
                case FileDialogPurpose.ImportMap:
                    // The map filters come first, so a fresh dialog starts on raster maps, and the
                    // all-files entry comes last.
                    filters.Add(new FileFilter(AppResources.Rastermaps, Filetypes.DialogExtensions(Subtype.Rastermap)));
                    filters.Add(new FileFilter(AppResources.Vectormaps, Filetypes.DialogExtensions(Subtype.Vectormap)));
                    filters.Add(new FileFilter("4.8.8 & 5.7 vector maps", Filetypes.DialogExtensions(Subtype.OldVectormap)));
                    filters.Add(new FileFilter("Mapsforge maps", Filetypes.DialogExtensions(Subtype.Mapsforge)));
                    filters.Add(new FileFilter(AppResources.TextAll, Filetypes.AllExtensions));
                    break;

                case FileDialogPurpose.ImportPhotos:
                    filters.Add(new FileFilter("Image files", Filetypes.DialogExtensions(Subtype.Image)));
                    filters.Add(new FileFilter(AppResources.TextAll, Filetypes.AllExtensions));
                    break;
                case FileDialogPurpose.ImportTrRtWp:

                    // On the IsERX platform, a single fixed filter replaces the list and the case
                    // ends early, without an all-files entry.
                    if (PlatformDependant.IsERX)
                    {
                        filters.Add(new FileFilter("Routes + Wisi", new[] { "*.\0\0\0\0", "*.\x1\0\0\0" }));
                        break;
                    }

                    filters.Add(new FileFilter("Easy Routes X", Filetypes.DialogExtensions(Subtype.Qvroutes)));
                    filters.Add(new FileFilter(AppResources.TextAll, Filetypes.AllExtensions));
                    break;

                case FileDialogPurpose.ImportGpsData:
                    // Each entry is built by Filter from the extension at the end of its text. The
                    // label shown comes from Filetypes, not from this text.
                    filters.Add(Filter("GPX routes & tracks (*.gpx)"));
                    filters.Add(Filter("Locus track & waypionts (*.gpx)"));
                    filters.Add(Filter("Routes from ORUX, Rituals, ZUMO or similar (*.itn)"));
                    filters.Add(Filter("TomTom (*.ov2)"));
                    filters.Add(Filter("CoPilot waypoints (*.lmx)"));

                    break;

                case FileDialogPurpose.ImportIcons:
                    filters.Add(new FileFilter("PNG or BMP (*.png/*.bmp)", Filetypes.DialogExtensions(Subtype.IconPngBmp)));
                    break;



                case FileDialogPurpose.ImportDbs:
                    {
                        // Depending on this version feature check, the list holds three filters
                        // ending with all files, or just the SQLite one.
                        if (QvxApp.ActualVersion.tBxI(kG.Feature.OnlyQvNotEr))
                        {
                            filters.Add(new FileFilter("QVP or SQLite " + AppResources.DatabasesText, Filetypes.DialogExtensions(Subtype.QvDatabase)));
                            filters.Add(new FileFilter("SQLite " + AppResources.DatabasesText, Filetypes.DialogExtensions(Subtype.SqliteDatabase)));
                            filters.Add(new FileFilter(AppResources.TextAll, Filetypes.AllExtensions));
                        }
                        else
                            filters.Add(new FileFilter("SQLite " + AppResources.DatabasesText, Filetypes.DialogExtensions(Subtype.SqliteDatabase)));
                        break;
                    }




            }
        }

        /// <summary>
        /// Takes the display name and extension from Filetypes.Find by the extension that ends the
        /// name ("GPX routes & tracks (*.gpx)").
        /// </summary>
        static FileFilter Filter(string name)
        {
            // For example, "GPX routes & tracks (*.gpx)" trims to "GPX routes & tracks (*.gpx",
            // whose extension is ".gpx", and that is the key passed to Filetypes.Find.
            var fl = Filetypes.Find(Path.GetExtension(name.TrimEnd(')')));
            var ext = fl.Extension;
            return new FileFilter(fl.Name, new[] { ext });
        }
    }



}
