using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Db;
using LanraVia.Tiles;
using Newtonsoft.Json.Linq;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// A QMZ package: a zip archive of web tiles, each as the entry "zoom/x/y" (rows from the
    /// north), and the map's description as "mapinfo.json". A package made with a key holds its
    /// tiles encrypted (TileSimpleCrypter), is marked Crypted_1 and keeps the key's check sum in
    /// Params; it is read only with the same key. Opened with a map item it writes a new package,
    /// else it reads one.
    /// </summary>
    public class QmzManager : ITileLoader
    {
        private const string InfoEntry = "mapinfo.json";

        private readonly ZipArchive _archive;
        private readonly string _key;
        private readonly bool _writing;
        private readonly object _lock = new object();
        private bool _keyOk = true;

        /// <summary>
        /// Writes a new package of the map into the stream; the description is written when the
        /// manager is disposed.
        /// </summary>
        public QmzManager(Stream stream, string key, MapItem item, ReportProgressDelegate reportProgress)
        {
            _writing = true;
            _key = key;
            MapInfo = item;
            ReportProgress = reportProgress;
            _archive = new ZipArchive(stream, ZipArchiveMode.Create, false);
        }

        /// <summary>
        /// Reads a package from the stream with the key the user has set (may be empty). The map
        /// item argument is not used for reading; MapInfo comes from the package.
        /// </summary>
        public QmzManager(Stream stream, MapItem item, string key, ReportProgressDelegate reportProgress)
        {
            _key = key;
            ReportProgress = reportProgress;
            _archive = new ZipArchive(stream, ZipArchiveMode.Read, false);
            MapInfo = ReadInfo();
            if (MapInfo.Crypted_1 && (string.IsNullOrEmpty(key) || TileSimpleCrypter.CheckSum(key) != MapInfo.Params))
            {
                _keyOk = false;
                LastError = "The map package needs its key.";
                reportProgress?.Invoke(LastError, eReportStatus.Error);
            }
        }

        public MapItem MapInfo { get; private set; }

        public ReportProgressDelegate ReportProgress { get; private set; }

        public string LastError { get; private set; }

        public string LastTileInfo { get; private set; }

        /// <summary>
        /// Adds the image of a tile; encrypted when the package has a key.
        /// </summary>
        public void AddTile(byte[] image, WebTile tile)
        {
            var data = string.IsNullOrEmpty(_key) ? image : TileSimpleCrypter.Crypt(image, _key, tile.X, tile.Y, tile.Z);
            lock (_lock)
            {
                var entry = _archive.CreateEntry(EntryName(tile.X, tile.Y, tile.Z), CompressionLevel.NoCompression);
                using (var s = entry.Open())
                    s.Write(data, 0, data.Length);
            }
        }

        public Task<byte[]> GetTile(int x, int y, int zoom, CancellationToken cancellationtoken, bool fillcachemode = false)
        {
            return Task.Run(() => GetTileBlocking(x, y, zoom, cancellationtoken, fillcachemode), cancellationtoken);
        }

        public byte[] GetTileBlocking(int x, int y, int zoom, CancellationToken cancellationtoken, bool fillcachemode = false)
        {
            if (cancellationtoken.IsCancellationRequested || _writing || !_keyOk)
                return null;
            var name = EntryName(x, y, zoom);
            LastTileInfo = name;
            byte[] data;
            lock (_lock)
            {
                var entry = _archive.GetEntry(name);
                if (entry == null)
                    return null;
                using (var s = entry.Open())
                using (var ms = new MemoryStream())
                {
                    s.CopyTo(ms);
                    data = ms.ToArray();
                }
            }
            return MapInfo.Crypted_1 ? TileSimpleCrypter.Crypt(data, _key, x, y, zoom) : data;
        }

        public void Dispose()
        {
            if (_writing)
            {
                lock (_lock)
                {
                    var entry = _archive.CreateEntry(InfoEntry);
                    using (var w = new StreamWriter(entry.Open()))
                        w.Write(WriteInfo(MapInfo).ToString());
                }
            }
            _archive.Dispose();
        }

        private static string EntryName(int x, int y, int z)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}", z, x, y);
        }

        private static JObject WriteInfo(MapItem item)
        {
            return new JObject
            {
                ["Name"] = item.Name,
                ["Info"] = item.Info,
                ["Url"] = item.Url,
                ["Scale"] = item.Scale,
                ["Flags"] = item.Flags,
                ["Params"] = item.Params,
                ["ModuleId"] = item.ModuleId == null ? null : Convert.ToBase64String(item.ModuleId),
                ["MinZoomLevel"] = item.MinZoomLevel,
                ["MaxZoomLevel"] = item.MaxZoomLevel,
                ["AreaNorth"] = item.AreaNorth,
                ["AreaSouth"] = item.AreaSouth,
                ["AreaWest"] = item.AreaWest,
                ["AreaEast"] = item.AreaEast
            };
        }

        private MapItem ReadInfo()
        {
            var entry = _archive.GetEntry(InfoEntry) ?? throw new InvalidDataException("No map package: " + InfoEntry + " is missing.");
            JObject o;
            using (var r = new StreamReader(entry.Open()))
                o = JObject.Parse(r.ReadToEnd());
            var moduleId = (string)o["ModuleId"];
            return new MapItem
            {
                Name = (string)o["Name"],
                Info = (string)o["Info"],
                Url = (string)o["Url"],
                Scale = (int)o["Scale"],
                Flags = (int)o["Flags"],
                Params = (string)o["Params"],
                ModuleId = moduleId == null ? null : Convert.FromBase64String(moduleId),
                MinZoomLevel = (int)o["MinZoomLevel"],
                MaxZoomLevel = (int)o["MaxZoomLevel"],
                AreaNorth = (double)o["AreaNorth"],
                AreaSouth = (double)o["AreaSouth"],
                AreaWest = (double)o["AreaWest"],
                AreaEast = (double)o["AreaEast"]
            };
        }
    }
}
