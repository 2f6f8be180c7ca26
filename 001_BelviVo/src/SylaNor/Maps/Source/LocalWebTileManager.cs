/*
 * Reads map tiles from a folder tree laid out as zoom/x/row files and builds map items for such
 * folders. ReadLayout sets the three layout fields: the folder, whether rows count from the south,
 * and the tile extension. The constructor and Import both call it, so after an Import the instance
 * reads tiles from the imported folder. GetTileBlocking turns a north-based y into the folder's
 * row and reads that one file, and GetTile runs it on the thread pool. Import scans the zoom
 * folders for the zoom range and the lowest zoom's tiles for the area, and WriteMbtiles can copy
 * every tile into an MBTiles file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Db;
using LanraVia.Maps.Projection;
using LanraVia.Tiles;
using SQLite;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Web tiles in a local folder, one file per tile as zoom/x/y with the image extension. A
    /// folder holding a tilemapresource.xml counts its rows from the south (TMS), any other from
    /// the north.
    /// </summary>
    public class LocalWebTileManager : ITileLoader
    {
        /// <summary>
        /// The map item flag of a map in a tile folder (MapItem.IsUrlFolder).
        /// </summary>
        private const int UrlFolderFlag = 131072;
        private const string TmsDescription = "tilemapresource.xml";

        /// <summary>
        /// A null _extension means no tile file was found; GetTileBlocking then returns null for
        /// every tile and Import returns null.
        /// </summary>
        private string _folder;
        private bool _tms;
        private string _extension;

        public LocalWebTileManager(MapItem map)
        {
            MapInfo = map;
            // With a null map the layout fields stay unset and _extension stays null, so every
            // tile request returns null.
            if (map != null)
                ReadLayout(map.Url);
        }

        public MapItem MapInfo { get; private set; }

        public ReportProgressDelegate ReportProgress { get; private set; }

        public string LastError { get; private set; }

        public string LastTileInfo { get; private set; }

        public Task<byte[]> GetTile(int x, int y, int zoom, CancellationToken cancellationtoken, bool fillcachemode = false)
        {
            // The token is also given to Task.Run, so a token that is already cancelled cancels
            // the task before the read starts.
            return Task.Run(() => GetTileBlocking(x, y, zoom, cancellationtoken, fillcachemode), cancellationtoken);
        }

        public byte[] GetTileBlocking(int x, int y, int zoom, CancellationToken cancellationtoken, bool fillcachemode = false)
        {
            LastError = null;
            if (cancellationtoken.IsCancellationRequested || _extension == null)
                return null;
            // TMS rows count from the south: at zoom 3 there are 8 rows, so north-based y = 2
            // reads row 8 - 1 - 2 = 5.
            int row = _tms ? (1 << zoom) - 1 - y : y;
            // Path.GetExtension keeps the dot, so this gives a path such as folder/3/4/5.png.
            var path = Path.Combine(_folder, zoom.ToString(CultureInfo.InvariantCulture), x.ToString(CultureInfo.InvariantCulture), row.ToString(CultureInfo.InvariantCulture) + _extension);
            // Set before the existence check, so it names the path that was tried even when no
            // tile was found.
            LastTileInfo = path;
            // A missing tile returns null with LastError left null, which tells it apart from a
            // failed read.
            if (!File.Exists(path))
                return null;
            try
            {
                return File.ReadAllBytes(path);
            }
            catch (IOException ex)
            {
                LastError = ex.Message;
                return null;
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// A new map item for the tile folder: zoom range from the zoom folders, area from the
        /// tiles of the lowest zoom. With toMbtiles the tiles are copied into an MBTiles database
        /// beside the folder, which the item then names. Null when the folder holds no tiles.
        /// </summary>
        public MapItem Import(string folder, bool toMbtiles)
        {
            ReadLayout(folder);
            var zooms = ZoomFolders().ToList();
            if (zooms.Count == 0 || _extension == null)
                return null;

            // Zoom folders that hold no tiles still count toward the range.
            int minZ = zooms.Min();
            int maxZ = zooms.Max();
            // Only the lowest zoom's tiles set the area, because every tile there covers the
            // largest ground.
            var tiles = Tiles(minZ).ToList();
            if (tiles.Count == 0)
                return null;

            // Tiles yields north-based y, so the smallest x and y give the north-west corner. The
            // +1 moves to the far corner of the largest tile: x 2..3 and y 1..2 at zoom 2 give
            // corners from tiles (2,1) and (4,3).
            WebTiles.FromXyToLatLon(tiles.Min(t => t.Item1), tiles.Min(t => t.Item2), minZ, out double north, out double west);
            WebTiles.FromXyToLatLon(tiles.Max(t => t.Item1) + 1, tiles.Max(t => t.Item2) + 1, minZ, out double south, out double east);

            var map = new MapItem
            {
                Name = Path.GetFileName(folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)),
                Url = folder,
                Flags = UrlFolderFlag,
                MinZoomLevel = minZ,
                MaxZoomLevel = maxZ,
                Calibration = CalibrationInfo.CreateDontNeedThis(),
                Layer = 10,
                AreaNorth = north,
                AreaSouth = south,
                AreaEast = east,
                AreaWest = west
            };

            // The item then points at the .mbtiles file and no longer carries the folder flag.
            if (toMbtiles)
            {
                map.Url = WriteMbtiles(folder, map, zooms);
                map.Flags = 0;
            }
            return map;
        }

        private void ReadLayout(string folder)
        {
            _folder = folder;
            _tms = File.Exists(Path.Combine(folder, TmsDescription));
            // Reset first, so a folder without tiles leaves null and not the extension of an
            // earlier folder.
            _extension = null;
            // The first file found in any column of any zoom folder, in enumeration order, sets
            // the extension for every lookup. Tiles with another extension are not found.
            foreach (var z in ZoomFolders())
            {
                var file = Directory.EnumerateDirectories(Path.Combine(folder, z.ToString(CultureInfo.InvariantCulture)))
                    .SelectMany(d => Directory.EnumerateFiles(d))
                    .FirstOrDefault();
                if (file != null)
                {
                    _extension = Path.GetExtension(file);
                    return;
                }
            }
        }

        private IEnumerable<int> ZoomFolders()
        {
            // A missing folder yields no zooms, so Import returns null and ReadLayout finds no
            // extension.
            if (!Directory.Exists(_folder))
                yield break;
            foreach (var d in Directory.EnumerateDirectories(_folder))
            {
                // NumberStyles.None accepts only plain digits, so names such as "-1", " 3" or "3a"
                // are skipped.
                if (int.TryParse(Path.GetFileName(d), NumberStyles.None, CultureInfo.InvariantCulture, out int z))
                    yield return z;
            }
        }

        /// <summary>
        /// x and y (counted from the north) and the file of every tile of a zoom.
        /// </summary>
        private IEnumerable<Tuple<int, int, string>> Tiles(int zoom)
        {
            var zoomFolder = Path.Combine(_folder, zoom.ToString(CultureInfo.InvariantCulture));
            foreach (var column in Directory.EnumerateDirectories(zoomFolder))
            {
                if (!int.TryParse(Path.GetFileName(column), NumberStyles.None, CultureInfo.InvariantCulture, out int x))
                    continue;
                foreach (var file in Directory.EnumerateFiles(column, "*" + _extension))
                {
                    if (!int.TryParse(Path.GetFileNameWithoutExtension(file), NumberStyles.None, CultureInfo.InvariantCulture, out int row))
                        continue;
                    // The same flip as in GetTileBlocking, which undoes itself, so Tiles always
                    // gives y counted from the north.
                    int y = _tms ? (1 << zoom) - 1 - row : row;
                    yield return Tuple.Create(x, y, file);
                }
            }
        }

        private string WriteMbtiles(string folder, MapItem map, List<int> zooms)
        {
            // The file sits beside the folder with the folder's name. An older file is deleted so
            // that the CREATE TABLE statements do not meet existing tables.
            var path = folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + ".mbtiles";
            if (File.Exists(path))
                File.Delete(path);

            using (var db = new SQLiteConnectionEx(path))
            {
                db.Execute("CREATE TABLE metadata (name TEXT, value TEXT)");
                db.Execute("CREATE TABLE tiles (zoom_level INTEGER, tile_column INTEGER, tile_row INTEGER, tile_data BLOB)");
                // The unique index lets INSERT OR REPLACE keep one row per tile.
                db.Execute("CREATE UNIQUE INDEX tile_index ON tiles (zoom_level, tile_column, tile_row)");
                db.RunInTransaction(() =>
                {
                    var metadata = new Dictionary<string, string>
                    {
                        { "name", map.Name },
                        { "type", "baselayer" },
                        { "version", "1.1" },
                        { "format", _extension.TrimStart('.').ToLowerInvariant() },
                        { "minzoom", map.MinZoomLevel.ToString(CultureInfo.InvariantCulture) },
                        { "maxzoom", map.MaxZoomLevel.ToString(CultureInfo.InvariantCulture) },
                        { "bounds", string.Join(",", new[] { map.AreaWest, map.AreaSouth, map.AreaEast, map.AreaNorth }.Select(v => v.ToString(CultureInfo.InvariantCulture))) },
                    };
                    foreach (var m in metadata)
                        db.Execute("INSERT INTO metadata (name, value) VALUES (?, ?)", m.Key, m.Value);

                    foreach (var zoom in zooms)
                    {
                        foreach (var tile in Tiles(zoom))
                        {
                            // MBTiles rows count from the south, so the north-based y is flipped
                            // again: zoom 2, y = 0 is stored as row 3.
                            int row = (1 << zoom) - 1 - tile.Item2;
                            db.Execute("INSERT OR REPLACE INTO tiles (zoom_level, tile_column, tile_row, tile_data) VALUES (?, ?, ?, ?)",
                                zoom, tile.Item1, row, File.ReadAllBytes(tile.Item3));
                        }
                    }
                });
            }
            // Import stores this path as the map's Url.
            return path;
        }
    }
}
