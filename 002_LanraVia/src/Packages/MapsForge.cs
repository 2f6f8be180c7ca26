using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace LanraVia.Packages
{
    /// <summary>
    /// Mapsforge maps as download packages.
    /// </summary>
    public static class MapsForge
    {
        const string OpenAndroMapsUrl = "https://ftp.gwdg.de/pub/misc/openstreetmap/openandromaps/mapsV5/europe/";

        /// <summary>
        /// The OpenAndroMaps maps of Europe: the folder listing of their download mirror, one zip
        /// archive (map and its theme) a map.
        /// </summary>
        public static QvFiles.Server OpenAndroMapsServer { get; } = new QvFiles.Server
        {
            Name = "OpenAndroMaps",
            Type = QvFiles.Server.Types.Started,
            Url = OpenAndroMapsUrl,
            DeserialiseFunc = DeserialiseFolderListing,
        };

        /// <summary>
        /// Every link to a zip archive of the listing is a file, named after the archive, in the
        /// category of the folder it stands in.
        /// </summary>
        static QvFiles.FileList DeserialiseFolderListing(string text, out Exception error)
        {
            error = null;
            try
            {
                var baseuri = new Uri(OpenAndroMapsUrl);
                var files = new List<QvFiles.File>();
                foreach (Match match in Regex.Matches(text, "href=\"([^\"?#]+\\.zip)\"", RegexOptions.IgnoreCase))
                {
                    var url = new Uri(baseuri, match.Groups[1].Value).AbsoluteUri;
                    if (files.Any(f => f.Url == url))
                        continue;
                    var segments = new Uri(url).Segments;
                    var folder = segments.Length > 1 ? segments[segments.Length - 2].Trim('/') : string.Empty;
                    files.Add(new QvFiles.File
                    {
                        Name = Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(url)),
                        Url = url,
                        Categories = new List<string> { Uri.UnescapeDataString(folder) },
                    });
                }
                return new QvFiles.FileList
                {
                    Name = OpenAndroMapsServer.Name,
                    OriginalUrl = OpenAndroMapsUrl,
                    Files = files,
                };
            }
            catch (Exception ex)
            {
                error = ex;
                return null;
            }
        }
    }
}
