/*
 * Finds, loads and installs map render themes and tag mappings kept under a root folder.
 * Initialise stores the root and the default name, then scans the folder to fill the public file
 * and name lists. Name resolution and the installed-package check both read those lists.
 * GetRenderTheme turns a name into a RenderThemeEx, looking first among embedded resources and
 * then among scanned files, and gives it a delegate that fetches symbol images from the same
 * place. Import methods unpack zip packages into a subfolder of the root and rescan;
 * GetCyterixShapefiles downloads and unpacks shape files after asking the user.
 */
namespace BelviVo.Renderthemes
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System;
    using LanraVia.Cyterix;
    using LanraVia.Localization;
    using LanraVia.Packages;
    using BelviVo.Skia;
    using System.IO;
    using LanraVia.Db;
    using LanraVia.Files;
    using static BelviVo.QvxApp;
    using LanraVia;
    using System.Linq;
    using System.IO.Compression;
    using SkiaSharp;

    public class RenderThemeFactory
    {
        /// <summary>
        /// Holds the value "default" until Initialise replaces it. It stays a bare name, not a
        /// path; DefaultRenderThemeName resolves it against the scanned files.
        /// </summary>
        static string _defaultRenderThemeName = "default";

        static string _renderThemeRoot;

        /// <summary>
        /// Created on the first GetRenderTheme call, so that call skips the lookup and goes
        /// straight to loading.
        /// </summary>
        static Dictionary<string, RenderThemeEx> _cache;

        /// <summary>
        /// only call after app has started and paths are set correctly.
        /// </summary>
        public static void Initialise(string defaultrendertheme, string renderthemeroot)
        {
            _defaultRenderThemeName = defaultrendertheme;
            _renderThemeRoot = renderthemeroot;
            // Scanning fills FilesRt and the other lists. They stay null until this runs, so
            // GetRenderThemeName and IsCyterixRtTmInstalled cannot be used before Initialise.
            ReScan(true);
        }

        public static List<string> FilesRt { get; private set; }
        public static List<string> NamesRt { get; private set; }
        public static List<string> FilesTm { get; private set; }
        public static List<string> NamesTm { get; private set; }
        /// <summary>
        /// Yields a full file path, or null when no scanned theme file matches the stored name.
        /// </summary>
        public static string DefaultRenderThemeName => GetRenderThemeName(_defaultRenderThemeName);

        /// <summary>
        /// Every file under the root is read as text and sorted by content, not by extension. A
        /// file that passes IsValidRendertheme is never also listed as a tag mapping.
        /// </summary>
        static async Task ReScan(bool isapplicationstartup)
        {
            // The lists are replaced rather than cleared, so a caller still holding an old list
            // keeps its old contents.
            FilesRt = new List<string>();
            NamesRt = new List<string>();
            FilesTm = new List<string>();
            NamesTm = new List<string>();

            foreach (var file in Directory.GetFiles(_renderThemeRoot, "*", SearchOption.AllDirectories).ToList())
            {
                // A file that cannot be read or checked is skipped without any report, and the
                // scan goes on.
                try
                {
                    var text = File.ReadAllText(file);
                    if (RenderThemeEx.IsValidRendertheme(text))
                    {
                        FilesRt.Add(file);
                        // Names are proper-cased for display. IsCyterixRtTmInstalled therefore
                        // compares case-insensitively.
                        NamesRt.Add(Path.GetFileNameWithoutExtension(file).ToProperCase(true));
                    }
                    else if (RenderThemeEx.IsValidTagmapping(text))
                    {
                        FilesTm.Add(file);
                        NamesTm.Add(Path.GetFileNameWithoutExtension(file).ToProperCase(true));
                    }
                }
                catch (Exception)
                {
                }              
            }
        }

        /// <summary>
        /// Both names must be present: the render theme in NamesRt and the tag mapping in NamesTm.
        /// Find returns null for no match, and the null-or-empty test turns that into false.
        /// </summary>
        static bool IsCyterixRtTmInstalled => !string.IsNullOrEmpty(NamesRt.Find((n) => n.EqualCaseInvariant("m-atlas-1.0.6.4")))
                && !string.IsNullOrEmpty(NamesTm.Find((n) => n.EqualCaseInvariant("openstreetmap")));

        public static async Task<bool> GetCyterixRtTm(ReportProgressDelegate progress)
        {
            // Rescanning first lets themes that are already on disk satisfy the check without an
            // import.
            await ReScan(false);
            if (!IsCyterixRtTmInstalled)
            {
                await Task.Run(async () =>
                {
                    // The check is repeated inside the task so that a package installed meanwhile
                    // is not imported twice.
                    if (!IsCyterixRtTmInstalled)
                    {
                        // The package is opened by a bare file name, so it resolves against the
                        // current directory. Its contents are extracted to a root subfolder named
                        // after the file minus its extension.
                        await ImportPackageCyterix("m-atlas-1.0.6.4.easyROUTESextension", progress);
                    }
                });
            }
            // ImportPackageCyterix rescans after extracting, so this check sees the newly
            // installed files.
            return IsCyterixRtTmInstalled;
        }

        public static async Task<List<string>> GetCyterixShapefiles(bool simpleonly, ReportProgressDelegate progress)
        {
            // The simple shape file is always requested; the detailed one is added only when
            // simpleonly is false.
            var simple = Path.Combine(_renderThemeRoot, "cyterix", "shapes", "simple.shp");
            var detailed = Path.Combine(_renderThemeRoot, "cyterix", "shapes", "detailed.shp");
            var files = new List<string> { simple };
            if (!simpleonly)
            {
                files.Add(detailed);
            }
            // When every requested file is present, nothing is downloaded and the user is not
            // asked.
            if (files.TrueForAll((f) => File.Exists(f)))
            {
                return files;
            }

            var url = "https://downloads.example/cyterix-shapes.zip";
            // If the user declines, the method returns null and the caller gets no file list.
            if (!Helper.AskYesNo(AppResources.CyterixShpnotfoundDownload, null, Eto.Forms.MessageBoxDefaultButton.OK))
            {
                return null;
            }

            var packagefile = Path.Combine(_renderThemeRoot, Path.Combine("cyterix", "shapes", "shapes.zip"));
            Directory.CreateDirectory(Path.GetDirectoryName(packagefile));
            using (var stream = File.OpenWrite(packagefile))
            {
                await HelperWeb.DownloadFile(url, stream, progress, true);
            }
            if (File.Exists(packagefile))
            {
                var folder = Path.GetDirectoryName(packagefile);
                // The archive is unpacked beside itself, into cyterix/shapes, where the expected .shp
                // paths point.
                if (await PackageManager.UnpackAll(packagefile, folder, progress))
                {
                    // Returns the expected paths as soon as unpacking reports success, without
                    // checking that the archive held those files.
                    return files;
                }
            }
            return null;
        }

        public static RenderThemeEx GetRenderTheme()
        {
            return GetRenderTheme(DefaultRenderThemeName);
        }

        /// <summary>
        /// Returns null when the name matches neither an embedded resource nor a scanned file, or
        /// when loading throws. Only themes loaded from a file are stored in _cache.
        /// </summary>
        public static RenderThemeEx GetRenderTheme(string renderthemename)
        {
            if (_cache == null)
            {
                _cache = new Dictionary<string, RenderThemeEx>();
            }
            else
            {
                if (_cache.TryGetValue(renderthemename, out RenderThemeEx theme))
                {
                    return theme;
                }
            }
            try
            {
                // The render-theme extension is appended when missing, so "default" and "default"
                // plus the extension resolve the same way.
                if (!renderthemename.EndsWithCaseInvariant(Filetypes.RenderTheme))
                {
                    renderthemename += Filetypes.RenderTheme;
                }
                // trying source
                var rtresourcename = HelperX.FindResourceName(renderthemename);

                if (!string.IsNullOrEmpty(rtresourcename))
                {
                    // Removing the theme name from the full resource name leaves its prefix.
                    // Symbol references in the XML are appended to that prefix, so images are
                    // looked up beside the theme.
                    var path = rtresourcename.ReplaceCaseInvariant(renderthemename, "");
                    var imageprovider = new Func<string, byte[]>((symbolfromxml) =>
                    {
                        var res = HelperX.FindResourceName(path + symbolfromxml);
                        if (!string.IsNullOrEmpty(res))
                        {
                            // PNG and JPG bytes are returned as stored. SVG bytes go through
                            // SkiaConversions first, and any other type yields null.
                            if (res.MatchExtension(Filetypes.Png, Filetypes.Jpg))
                            {
                                return res.ReadImageFromResource();
                            }
                            else if (res.MatchExtension(Filetypes.Svg))
                            {
                                return SkiaConversions.LoadSvgBytes(res.ReadImageFromResource(), 40, 1);
                            }
                        }
                        return null;
                    });

                    var xml = HelperX.ReadTextFromResource(HelperX.FindResourceName(rtresourcename));
                    var rt = new RenderTheme()
                    {
                        Xml = xml,
                        Name = rtresourcename,
                        Icons = null,
                    };

                    var result = new RenderThemeEx(new List<StyleTags>());
                    result.SetRenderTheme(rt, imageprovider);
                    return result;
                }
                else
                {
                    // trying alternatives href
                    var filename = GetRenderThemeName(renderthemename);
                    if (File.Exists(filename))
                    {
                        var path = Path.GetDirectoryName(filename);
                        var imageprovider = new Func<string, byte[]>((symbolfromxml) =>
                        {
                            // Only the symbol's file name is used, so a folder part in the XML
                            // reference is ignored. The first file with that name found under the
                            // theme's folder is taken.
                            var name = Path.GetFileName(symbolfromxml);
                            var f = FileOperations.GetFiles(path, name, false, true).FirstOrDefault();
                            var res = f?.LocalPathFile;
                            if (!string.IsNullOrEmpty(res))
                            {
                                if (res.MatchExtension(Filetypes.Png, Filetypes.Jpg))
                                {
                                    return File.ReadAllBytes(res);
                                }
                                else if (res.MatchExtension(Filetypes.Svg))
                                {
                                    return SkiaConversions.ReadSvgBytes(res, 40);
                                }
                            }
                            return null;
                        });

                        var xxx = File.ReadAllText(filename);
                        var rt = new RenderTheme()
                        {
                            Xml = xxx,
                            Name = renderthemename,
                            Icons = null,
                        };

                        var result = new RenderThemeEx(new List<StyleTags>());
                        result.SetRenderTheme(rt, imageprovider);
                        _cache[renderthemename] = result;
                        return result;
                    }
                }
            }
            catch (Exception)
            { }
            return null;
        }

        public static RenderThemeEx GetRenderTheme(MapItem map)
        {
            // Writes to the map item: missing settings are created, and an empty theme is set to
            // the default name, so the choice stays recorded on the map.
            map.Vecmapsettings ??= new VecmapSettings();

            if(string.IsNullOrEmpty( map.Vecmapsettings.RenderTheme))
            {
                map.Vecmapsettings.RenderTheme = _defaultRenderThemeName;
            }

            return GetRenderTheme(map.Vecmapsettings.RenderTheme);
        }

        /// <summary>
        /// Checks the archive without extracting anything. It returns true as soon as one line of a
        /// render-theme entry passes IsValidRendertheme. A bad archive or any read error gives
        /// false.
        /// </summary>
        public static async Task<bool> ImportZipFileCyterix(Stream zipfile)
        {
            return await Task.Run(() => // return a task thread as we are going to do an expensive operation.
            {
                try
                {
                    using var zip = new ZipArchive(zipfile, ZipArchiveMode.Read, false);
                    foreach (var entry in zip.Entries)
                    {
                        if (entry.FullName.EndsWithCaseInvariant(Filetypes.RenderTheme))
                        {
                            using var readStream = entry.Open();
                            foreach (var line in HelperX.ReadLinesStream(readStream)) // loop through the entire file.
                            {
                                if (RenderThemeEx.IsValidRendertheme(line))
                                {
                                    // found valid render theme xml, presently can't check that it's for here
                                    return true;
                                }
                            }
                        }                        
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                return false;
            });
        }

        public static async Task<bool> ImportZipFileCyterix(string zipfile)
        {
            // Anything DbHelper does not recognise as a zip file is rejected before the file is
            // opened.
            if (!DbHelper.IsZipfile(zipfile))
            {
                return false;
            }
            using FileStream zipFileStream = File.OpenRead(zipfile);
            return await ImportZipFileCyterix(zipFileStream);
        }

        #region normal methods

        public static async Task<bool> ImportPackageCyterix(string zipfile, ReportProgressDelegate reportprogress)
        {
            using FileStream zipFileStream = File.OpenRead(zipfile);
            // The using declaration keeps the stream open until the awaited import has finished.
            return await ImportPackageCyterix(zipFileStream, zipfile, reportprogress);
        }

        private static async Task<bool> ImportPackageCyterix(Stream zipfile, string file, ReportProgressDelegate reportprogress)
        {
            try
            {
                return await Task.Run(async () =>
                {
                    reportprogress?.Invoke(string.Format(AppResources.Importing, Path.GetFileName(file)), eReportStatus.Working);
                    var rtheme = Path.GetFileNameWithoutExtension(file);
                    // The target folder is named after the package file without its extension.
                    // Extracting the same package again overwrites files in place.
                    var folder = Path.Combine(_renderThemeRoot, rtheme);
                    Directory.CreateDirectory(folder);

                    using (var zip = new ZipArchive(zipfile, ZipArchiveMode.Read, false))
                    {
                        foreach (var entry in zip.Entries)
                        {
                            // Entries whose path would land outside the target folder are skipped.
                            var target = GetEntryPath(folder, entry.FullName);
                            if (target == null)
                            {
                                continue;
                            }
                            // A directory entry has an empty Name, because its full name ends in a
                            // slash. It only creates the folder.
                            if (string.IsNullOrEmpty(entry.Name))
                            {
                                Directory.CreateDirectory(target);
                            }
                            else
                            {
                                entry.ExtractToFile(target, true);
                            }
                        }
                    }
                    
                    await ReScan(false);
                    
                    reportprogress?.Invoke(string.Format(AppResources.ImportSuccessful, rtheme), eReportStatus.Finished);
                    return true;
                });
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user. Progress is then closed with an empty Finished
                // report so the caller's progress display ends, and the method returns false.
                Helper.ShowMessageBox(HelperX.CreateExeptionMessage(ex), Eto.Forms.MessageBoxType.Information);
                reportprogress?.Invoke("", eReportStatus.Finished);
            }
            return false;
        }

        private static string GetEntryPath(string folder, string entryname)
        {
            var root = Path.GetFullPath(folder);
            // The trailing separator stops a sibling folder from passing the prefix test. For
            // example, with a root of "/rt/atlas/", the entry "../atlas2/x" resolves to
            // "/rt/atlas2/x", which does not match and so yields null.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            var full = Path.GetFullPath(Path.Combine(root, entryname));
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? full : null;
        }

        #endregion normal methods  
    
        public static string GetRenderThemeName(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                // An existing path is returned unchanged. Otherwise "dir/Name.xyz" becomes "Name"
                // plus the render-theme extension, which is matched case-insensitively against the
                // end of each scanned file name.
                if (File.Exists(path))
                {
                    return path;
                }
                var filename = Path.GetFileNameWithoutExtension(path) + Filetypes.RenderTheme;
                return FilesRt.Find((f) => Path.GetFileName(f).EndsWithCaseInvariant(filename));
            }
            // Empty or null input gives an empty string, while an unmatched name gives null from
            // Find.
            return string.Empty;
        }
    }
}
