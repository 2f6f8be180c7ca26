using System;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Packages
{
    /// <summary>
    /// Download servers and the lists of files they offer.
    /// </summary>
    public class QvFiles
    {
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
            /// Turns the server's answer into a file list.
            /// </summary>
            public Deserialiser DeserialiseFunc { get; set; }

            /// <summary>
            /// Builds the file list on this machine instead of asking Url.
            /// </summary>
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
            /// Every category of the listed files, each once, in the order first met.
            /// </summary>
            public List<string> GetCategories()
            {
                if (Files == null)
                    return new List<string>();
                return Files.Where(f => f.Categories != null).SelectMany(f => f.Categories).Distinct().ToList();
            }
        }

        public class File
        {
            public string Name { get; set; }

            public string ModuleID { get; set; }

            public int SizeMB { get; set; }

            public string Url { get; set; }

            public DateTime Date { get; set; }

            public List<string> Categories { get; set; }

            public string Status { get; set; }

            /// <summary>
            /// Days the download stays valid.
            /// </summary>
            public int Expires { get; set; }
        }
    }
}
