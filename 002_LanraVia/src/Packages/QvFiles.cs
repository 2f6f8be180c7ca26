using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using LanraVia.Localization;

namespace LanraVia.Packages
{
    /// <summary>
    /// Download servers and the lists of files they offer.
    /// </summary>
    public class QvFiles
    {
        /// <summary>
        /// The list of the download servers, as XML of a list of Server.
        /// </summary>
        public const string DefaultServerListQvx2022 = "https://server.example/packages/servers2022.xml";

        /// <summary>
        /// The program's own download server, offered whether the server list can be read or not.
        /// </summary>
        public static Server DefaultServerQvx => new Server
        {
            Name = AppResources.TextPackages,
            Type = Server.Types.Started,
            Url = "https://server.example/packages/files.xml",
        };

        public class Server
        {
            public enum Types
            {
                Started,
                Separator
            }

            public delegate FileList Deserialiser(string text, out Exception error);

            public string Name { get; set; }

            public Types Type { get; set; }

            public string Url { get; set; }

            /// <summary>
            /// Sent as the body of a POST to Url; null for a plain download.
            /// </summary>
            public string PostContent { get; set; }

            /// <summary>
            /// Turns the server's answer into a file list; without it the answer is read as XML of
            /// a FileList.
            /// </summary>
            [XmlIgnore]
            public Deserialiser DeserialiseFunc { get; set; }

            /// <summary>
            /// Builds the file list on this machine instead of asking Url.
            /// </summary>
            [XmlIgnore]
            public Func<Server, FileList> GetFilesLocal { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }

        public class FileList
        {
            public string Name { get; set; }

            public string Info { get; set; }

            public string OriginalUrl { get; set; }

            public List<File> Files { get; set; }

            /// <summary>
            /// The entry for all files first, then every category of the listed files, each once,
            /// in the order first met.
            /// </summary>
            public List<string> GetCategories()
            {
                var categories = new List<string> { AppResources.TextAll };
                if (Files != null)
                    categories.AddRange(Files.Where(f => f.Categories != null).SelectMany(f => f.Categories).Distinct());
                return categories;
            }
        }

        public class File
        {
            public string Name { get; set; }

            public string ModuleID { get; set; }

            /// <summary>
            /// What the server tells about the file.
            /// </summary>
            public string Info { get; set; }

            public int SizeMB { get; set; }

            public string Url { get; set; }

            public DateTime Date { get; set; }

            public List<string> Categories { get; set; }

            public string Status { get; set; }

            /// <summary>
            /// Days the download stays valid.
            /// </summary>
            public int Expires { get; set; }

            /// <summary>
            /// Where the file stands on this computer (PackageManager.CheckPackageStatus).
            /// </summary>
            [XmlIgnore]
            public eNewPackageStatus VersionInfo { get; set; }

            /// <summary>
            /// Date, categories and size in one line; parts the server does not give are left out.
            /// </summary>
            public string DateCatSize
            {
                get
                {
                    var parts = new List<string>();
                    if (Date != default(DateTime))
                        parts.Add(Date.ToShortDateString());
                    if (Categories?.Count > 0)
                        parts.Add(string.Join(", ", Categories));
                    if (SizeMB > 0)
                        parts.Add(SizeMB + " MB");
                    return string.Join(" | ", parts);
                }
            }
        }

        /// <summary>
        /// The servers of the server list at url; an empty list, with the error reported, when it
        /// cannot be read.
        /// </summary>
        public async Task<List<Server>> GetServers(ReportProgressDelegate progress, string url)
        {
            progress?.Invoke(url, eReportStatus.Busy);
            var result = await HelperWeb.DownloadAsyncResult(url, HelperWeb.eWhat.text);
            if (!result.IsOk)
            {
                progress?.Invoke(url + ": " + result.ErrorMessage, eReportStatus.Error);
                return new List<Server>();
            }

            var servers = result.ResultAsString.DeserialiseXmlString<List<Server>>(out Exception error);
            if (servers == null)
            {
                progress?.Invoke(url + ": " + error?.Message, eReportStatus.Error);
                return new List<Server>();
            }
            progress?.Invoke(string.Empty, eReportStatus.Done);
            return servers;
        }

        /// <summary>
        /// The files the server offers: built here when the server does so, else read from its
        /// Url (posting its PostContent when it has one). Null, with the error reported, when the
        /// server cannot be reached or its answer cannot be read.
        /// </summary>
        public async Task<FileList> GetFiles(Server server, ReportProgressDelegate progress)
        {
            if (server.GetFilesLocal != null)
                return server.GetFilesLocal(server);

            progress?.Invoke(server.Name, eReportStatus.Busy);
            var result = string.IsNullOrEmpty(server.PostContent)
                ? await HelperWeb.DownloadAsyncResult(server.Url, HelperWeb.eWhat.text)
                : await HelperWeb.DownloadAsyncPost(server.Url, server.PostContent);
            if (!result.IsOk)
            {
                progress?.Invoke(server.Name + ": " + result.ErrorMessage, eReportStatus.Error);
                return null;
            }

            Exception error;
            var filelist = server.DeserialiseFunc != null
                ? server.DeserialiseFunc(result.ResultAsString, out error)
                : result.ResultAsString.DeserialiseXmlString<FileList>(out error);
            if (filelist == null)
            {
                progress?.Invoke(server.Name + ": " + error?.Message, eReportStatus.Error);
                return null;
            }

            if (string.IsNullOrEmpty(filelist.Name))
                filelist.Name = server.Name;
            progress?.Invoke(string.Empty, eReportStatus.Done);
            return filelist;
        }
    }
}
