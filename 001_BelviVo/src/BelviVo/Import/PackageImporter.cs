using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using LanraVia;
using LanraVia.Db;
using LanraVia.Xml;

namespace BelviVo.Import
{
    /// <summary>
    /// Reads the marks of a package, a zip archive of GPX files as PackageManager.Export writes it.
    /// </summary>
    public class PackageImporter
    {
        /// <summary>
        /// The marks of every GPX file in the package, in the order of the archive.
        /// </summary>
        public List<IMarkEx> Imported { get; } = new List<IMarkEx>();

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

                    progress?.Invoke("GPX " + entry.Name, eReportStatus.Working);
                    var gpx = new MemoryStream();
                    using (var input = zip.GetInputStream(entry))
                    {
                        input.CopyTo(gpx);
                    }
                    gpx.Position = 0;

                    var manager = new GpxManager();
                    await manager.Read(gpx);
                    if (!string.IsNullOrEmpty(manager.Error))
                        progress?.Invoke(entry.Name + ": " + manager.Error, eReportStatus.Error);
                    if (manager.Marks != null)
                        Imported.AddRange(manager.Marks);
                }
            }
        }
    }
}
