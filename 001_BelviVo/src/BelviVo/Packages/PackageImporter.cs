using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using LanraVia;
using LanraVia.Db;
using LanraVia.Declares;
using LanraVia.Localization;
using LanraVia.Packages;
using LanraVia.Xml;
using BelviVo.Import;
using BelviVo.UI.Xplorer.Dialogs;
using SylaNor.Maps.Source;

namespace BelviVo.Packages
{
    /// <summary>
    /// Reads the marks of a package, a zip archive of GPX files as PackageManager.Export writes it,
    /// and installs the packages of the download servers.
    /// </summary>
    public class PackageImporter
    {
        /// <summary>
        /// The marks read or installed, in the order of the archive.
        /// </summary>
        public Selection Imported { get; } = new Selection();

        /// <summary>
        /// Reads each GPX entry of the package; an entry that cannot be read is reported and
        /// skipped, the other entries are still read.
        /// </summary>
        public async Task ImportPackage(string packagefile, ReportProgressDelegate progress)
        {
            using (var zip = new ZipFile(packagefile))
            {
                foreach (ZipEntry entry in zip)
                {
                    if (!entry.IsFile || !entry.Name.EndsWith(FileFormats.GPX, StringComparison.OrdinalIgnoreCase))
                        continue;

                    using (var input = zip.GetInputStream(entry))
                    {
                        Imported.AddRange(await ReadGpx(input, entry.Name, progress));
                    }
                }
            }
        }

        /// <summary>
        /// Installs a package: an archive is unpacked into the package's folder, another file is
        /// copied there. Its routing files go to the routing folder, its maps and the marks of its
        /// GPX files into a database: a new one named after the package (newdatabase) or the
        /// standard one, under a category of the package's name. The marks of an earlier
        /// installation of the package go to the trash bin first. qvfile is the server's file the
        /// package came from, from the server of that name; without it the package is known by
        /// its file. False, with the error reported, when the package cannot be installed.
        /// </summary>
        public async Task<bool> ImportFile(string packagefile, ReportProgressDelegate progress, QvFiles.File qvfile, string server, bool newdatabase)
        {
            var file = qvfile ?? new QvFiles.File { Name = Path.GetFileNameWithoutExtension(packagefile), Url = packagefile, Date = File.GetLastWriteTime(packagefile) };
            var manager = new PackageManager(new AllMyData(QvxApp.DatabaseFactory, QvxApp.FileOperations, QvxApp.HomeDir), progress);
            var folder = manager.GetPackageFolder(file.Url);
            var installed = new PackageManager.Installed { File = file, Server = server, Date = DateTime.Now };

            try
            {
                var earlier = await manager.GetInstalledMarkex(file.Url);
                if (earlier.Count > 0)
                    await Delete.EditX(earlier, DeleteMode.DeleteDataToRecycler);

                if (DbHelper.IsZipfile(packagefile) || DbHelper.IsPackageFile(packagefile))
                {
                    if (!await PackageManager.UnpackAll(packagefile, folder, progress))
                        return false;
                }
                else
                {
                    Directory.CreateDirectory(folder);
                    File.Copy(packagefile, Path.Combine(folder, Path.GetFileName(packagefile)), true);
                }

                var marks = new List<IMarkEx>();
                foreach (var f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    var extension = Path.GetExtension(f).ToLowerInvariant();
                    if (extension == FileFormats.GPX)
                    {
                        using (var stream = File.OpenRead(f))
                        {
                            marks.AddRange(await ReadGpx(stream, Path.GetFileName(f), progress));
                        }
                    }
                    else if (DbHelper.IsRoutingFile(f))
                    {
                        await RouterDbFactory.Import(f, progress);
                        installed.Files.Add(Path.Combine(QvxApp.RoutingRoot, Path.GetFileName(f)));
                    }
                    else if (extension == ".map" || Constants.MAP_DOT_EXTENSIONS.Contains(extension))
                    {
                        var map = await MapSourceFactory.ImportMapAsync(f, progress);
                        if (map != null)
                            marks.Add(new MapEx(map, null));
                    }
                }

                if (marks.Count > 0)
                {
                    var name = Path.GetFileName(folder);
                    var viewmodel = newdatabase
                        ? QvxApp.DatabaseFactory.OpenDatabase(Path.Combine(QvxApp.DbRoot, name + FileFormats.ERR_FILE_FORMAT), false)
                        : QvxApp.DatabaseFactory.StandardDb();
                    foreach (var m in marks)
                    {
                        m.Viewmodel = viewmodel;
                        m.Mark.IdCat = viewmodel.GetOrCreateCategorieId(file.Name, m.Datatype);
                        await m.Save(true);
                        installed.Marks.Add(UID.Create(m).ToStringRelativePath(QvxApp.DatabaseFactory));
                    }
                }

                Imported.AddRange(marks);
                manager.SaveInstalled(installed);
                progress?.Invoke(string.Format(AppResources.ImportSuccessful, file.Name), eReportStatus.Done);
                return true;
            }
            catch (Exception ex)
            {
                progress?.Invoke(file.Name + ": " + HelperX.CreateExeptionMessage(ex, false), eReportStatus.Error);
                return false;
            }
        }

        /// <summary>
        /// The marks of one GPX file; a file that cannot be read is reported.
        /// </summary>
        private static async Task<List<IMarkEx>> ReadGpx(Stream stream, string name, ReportProgressDelegate progress)
        {
            progress?.Invoke("GPX " + name, eReportStatus.Working);
            var gpx = new MemoryStream();
            stream.CopyTo(gpx);
            gpx.Position = 0;

            var manager = new GpxManager();
            await manager.Read(gpx);
            if (!string.IsNullOrEmpty(manager.Error))
                progress?.Invoke(name + ": " + manager.Error, eReportStatus.Error);
            return manager.Marks ?? new List<IMarkEx>();
        }
    }
}
