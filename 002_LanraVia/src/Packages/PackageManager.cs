using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using LanraVia.Db;
using LanraVia.Declares;
using LanraVia.Xml;

namespace LanraVia.Packages
{
    /// <summary>
    /// Packages: zip archives of maps, themes and data that are unpacked into the program's folders.
    /// </summary>
    public class PackageManager
    {
        /// <summary>
        /// The file in an installed package's folder that tells what the package installed.
        /// </summary>
        const string InstalledFile = "package.xml";

        /// <summary>
        /// Endings of the files the program installs: archives (unpacked), routing files, maps and
        /// GPX files; a server's file of another ending is offered on a web page.
        /// </summary>
        static readonly List<string> InstallableExtensions = new List<string> { Constants.DOT_ZIP, Constants.DOT_QMP, Constants.DOT_QMR, Constants.DOT_GPX, ".map" }
            .Concat(Constants.MAP_DOT_EXTENSIONS).ToList();

        readonly AllMyData _data;
        readonly ReportProgressDelegate _progress;

        public PackageManager(AllMyData data, ReportProgressDelegate progress)
        {
            _data = data;
            _progress = progress;
        }

        /// <summary>
        /// What an installed package brought: the server's file as it was installed, the server,
        /// the marks it put into the databases (their UIDs) and the files it put outside its
        /// folder.
        /// </summary>
        public class Installed
        {
            public QvFiles.File File { get; set; }

            public string Server { get; set; }

            public DateTime Date { get; set; }

            public List<string> Marks { get; set; } = new List<string>();

            public List<string> Files { get; set; } = new List<string>();
        }

        /// <summary>
        /// The files of the server's list as shown; their names go into the messages.
        /// </summary>
        public List<QvFiles.File> AllFiles { get; set; }

        /// <summary>
        /// The folder a package is unpacked into: named after the last segment of its url without
        /// the ending, for example ".../maps/alps.qmp" gives PackageRoot/alps.
        /// </summary>
        public string GetPackageFolder(string url)
        {
            var name = Path.GetFileNameWithoutExtension(url.Split('/', '\\').Last());
            foreach (var c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return Path.Combine(_data.PackageRoot, name);
        }

        /// <summary>
        /// What the package of this url installed; null when it is not installed (or its folder
        /// holds a package of another url).
        /// </summary>
        public Installed GetInstalled(string url)
        {
            if (string.IsNullOrEmpty(url))
                return null;
            var file = Path.Combine(GetPackageFolder(url), InstalledFile);
            if (!_data.FileOperations.FileExists(file))
                return null;
            var installed = System.IO.File.ReadAllText(file).DeserialiseXmlString<Installed>(out Exception error);
            if (installed == null)
                _progress?.Invoke(file + ": " + error?.Message, eReportStatus.Error);
            return installed?.File?.Url == url ? installed : null;
        }

        /// <summary>
        /// Writes what the package installed into its folder.
        /// </summary>
        public void SaveInstalled(Installed installed)
        {
            var folder = GetPackageFolder(installed.File.Url);
            Directory.CreateDirectory(folder);
            var xml = installed.SerialiseXmlString(out Exception error);
            if (error != null)
                _progress?.Invoke(installed.File.Name + ": " + error?.Message, eReportStatus.Error);
            else
                System.IO.File.WriteAllText(Path.Combine(folder, InstalledFile), xml);
        }

        /// <summary>
        /// Sets the file's VersionInfo from what is installed here: installed (newer when the
        /// server's date is later than that of the installed one), not installed, offered on a web
        /// page only, or a mere note without url. The status of an installed package stands among
        /// its categories too, so the category picker shows those packages alone.
        /// </summary>
        public Task CheckPackageStatus(QvFiles.File file)
        {
            eNewPackageStatus status;
            if (string.IsNullOrEmpty(file.Url))
            {
                status = eNewPackageStatus.info;
            }
            else
            {
                var installed = GetInstalled(file.Url);
                if (installed != null)
                    status = file.Date > installed.File.Date ? eNewPackageStatus.newer : eNewPackageStatus.mydevice;
                else if (InstallableExtensions.Contains(Path.GetExtension(file.Url.Split('?').First()).ToLowerInvariant()))
                    status = eNewPackageStatus.notinstalled;
                else
                    status = eNewPackageStatus.downloadable;
            }
            file.VersionInfo = status;

            if (file.Categories == null)
                file.Categories = new List<string>();
            file.Categories.Remove(eNewPackageStatus.newer.ToString());
            file.Categories.Remove(eNewPackageStatus.mydevice.ToString());
            if (status == eNewPackageStatus.newer || status == eNewPackageStatus.mydevice)
                file.Categories.Add(status.ToString());
            return Task.CompletedTask;
        }

        /// <summary>
        /// The marks the package of this url put into the databases, as far as they are still
        /// there and not in the trash bin.
        /// </summary>
        public Task<List<IMarkEx>> GetInstalledMarkex(string url)
        {
            return Task.Run(() =>
            {
                var marks = new List<IMarkEx>();
                var installed = GetInstalled(url);
                if (installed?.Marks == null)
                    return marks;
                foreach (var uid in installed.Marks)
                {
                    var markex = _data.Databases.CreateFromUid(UID.Create(uid), out string error);
                    if (markex != null && !markex.Mark.Deleted)
                        marks.Add(markex);
                    else if (!string.IsNullOrEmpty(error))
                        _progress?.Invoke(error, eReportStatus.Info);
                }
                return marks;
            });
        }

        /// <summary>
        /// Moves the package's folder and the files it put elsewhere to the trash bin; what the
        /// trash bin does not take is deleted. Returns the paths that could not be removed, with
        /// the reason, or an empty text.
        /// </summary>
        public string DeleteFiles(string url)
        {
            var paths = new List<string>();
            var installed = GetInstalled(url);
            if (installed?.Files != null)
                paths.AddRange(installed.Files);
            paths.Add(GetPackageFolder(url));

            var errors = new List<string>();
            foreach (var path in paths.Where(p => _data.FileOperations.FileExists(p) || _data.FileOperations.DirectoryExists(p)))
            {
                try
                {
                    _data.FileOperations.DeleteToTrashbin(path);
                    if (Directory.Exists(path))
                        Directory.Delete(path, true);
                    else if (System.IO.File.Exists(path))
                        System.IO.File.Delete(path);
                }
                catch (Exception ex)
                {
                    errors.Add(path + ": " + ex.Message);
                }
            }

            if (errors.Count == 0)
                return string.Empty;
            var name = AllFiles?.Find(f => f.Url == url)?.Name ?? installed?.File?.Name ?? url;
            return name + Environment.NewLine + string.Join(Environment.NewLine, errors);
        }

        /// <summary>
        /// Writes the marks of the selection into a package: a zip archive that holds them as one
        /// GPX file named after the package, for example trip.qmp holds trip.gpx.
        /// </summary>
        public static void Export(Selection selection, string packagefile)
        {
            using (var zip = new ZipOutputStream(File.Create(packagefile)))
            using (var gpx = new MemoryStream())
            {
                new GpxManager().Export(gpx, selection, PlatformDependant.ApplicationTitle, true);
                zip.PutNextEntry(new ZipEntry(Path.GetFileNameWithoutExtension(packagefile) + ".gpx") { DateTime = DateTime.Now });
                gpx.Position = 0;
                gpx.CopyTo(zip);
                zip.CloseEntry();
            }
        }

        /// <summary>
        /// Unpacks every entry of the package into the folder, keeping the package's subfolders.
        /// False when the package cannot be read or an entry would land outside the folder.
        /// </summary>
        public static Task<bool> UnpackAll(string packagefile, string folder, ReportProgressDelegate progress)
        {
            return Task.Run(() =>
            {
                try
                {
                    var root = Path.GetFullPath(folder);
                    using (var zip = new ZipFile(packagefile))
                    {
                        long done = 0;
                        foreach (ZipEntry entry in zip)
                        {
                            var target = Path.GetFullPath(Path.Combine(root, entry.Name));
                            if (!target.StartsWith(root, StringComparison.Ordinal))
                                return false;
                            if (entry.IsDirectory)
                            {
                                Directory.CreateDirectory(target);
                            }
                            else if (entry.IsFile)
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(target));
                                using (var input = zip.GetInputStream(entry))
                                using (var output = File.Create(target))
                                {
                                    input.CopyTo(output);
                                }
                            }
                            done++;
                            progress?.Invoke(entry.Name, eReportStatus.Working, (int)(done * 100 / zip.Count));
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    progress?.Invoke(ex.Message, eReportStatus.Error, 0);
                    return false;
                }
            });
        }
    }
}
