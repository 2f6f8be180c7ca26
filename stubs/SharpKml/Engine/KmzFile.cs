// Replacement for SharpKml: a KMZ archive (a zip holding doc.kml and the files it refers to), read
// and written with System.IO.Compression.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace SharpKml.Engine
{
    public class KmzFile
    {
        private readonly List<KeyValuePair<string, byte[]>> _files = new List<KeyValuePair<string, byte[]>>();

        private KmzFile()
        {
        }

        /// <summary>
        /// The names of the files in the archive, in archive order.
        /// </summary>
        public IEnumerable<string> Files => _files.Select(f => f.Key);

        public static KmzFile Create(KmlFile kml)
        {
            KmzFile kmz = new KmzFile();
            using (MemoryStream ms = new MemoryStream())
            {
                kml.Save(ms);
                kmz.AddFile("doc.kml", ms.ToArray());
            }
            return kmz;
        }

        /// <summary>
        /// Reads the whole archive into memory.
        /// </summary>
        public static KmzFile Open(Stream stream)
        {
            KmzFile kmz = new KmzFile();
            using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    if (entry.FullName.EndsWith("/"))
                    {
                        continue;
                    }
                    using (Stream s = entry.Open())
                    using (MemoryStream ms = new MemoryStream())
                    {
                        s.CopyTo(ms);
                        kmz.AddFile(entry.FullName, ms.ToArray());
                    }
                }
            }
            return kmz;
        }

        public void AddFile(string path, byte[] data)
        {
            _files.Add(new KeyValuePair<string, byte[]>(path, data));
        }

        public byte[] ReadFile(string path)
        {
            return _files.FirstOrDefault(f => f.Key == path).Value;
        }

        /// <summary>
        /// The text of doc.kml, or of the first .kml file when there is none; null without any.
        /// </summary>
        public string ReadKml()
        {
            string name = _files.Select(f => f.Key).FirstOrDefault(n => n.Equals("doc.kml", StringComparison.OrdinalIgnoreCase))
                ?? _files.Select(f => f.Key).FirstOrDefault(n => n.EndsWith(".kml", StringComparison.OrdinalIgnoreCase));
            if (name == null)
            {
                return null;
            }
            using (StreamReader reader = new StreamReader(new MemoryStream(ReadFile(name)), true))
            {
                return reader.ReadToEnd();
            }
        }

        public void Save(Stream stream)
        {
            using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                foreach (KeyValuePair<string, byte[]> file in _files)
                {
                    using (Stream s = zip.CreateEntry(file.Key).Open())
                    {
                        s.Write(file.Value, 0, file.Value.Length);
                    }
                }
            }
        }
    }
}
