using System;
using System.IO;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using LanraVia.Db;
using LanraVia.Xml;

namespace LanraVia.Packages
{
    /// <summary>
    /// Packages: zip archives of maps, themes and data that are unpacked into the program's folders.
    /// </summary>
    public class PackageManager
    {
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
