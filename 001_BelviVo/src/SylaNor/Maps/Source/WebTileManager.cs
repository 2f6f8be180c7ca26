using System;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Db;
using LanraVia.Tiles;
using SQLite;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Web tiles of an online map, kept in the map's tile cache where it has one. The map's Url
    /// is the tile address with {0} the zoom, {1} x, {2} y, {3} one of the servers listed in
    /// Params (comma separated, taken in turn), {4} the quadkey and {5} the culture name; the
    /// spellings {z}, {x}, {y} and {s} stand for the first four. Opened on a tile cache database
    /// alone, it serves the cached tiles only.
    /// </summary>
    public class WebTileManager : ITileLoader
    {
        private readonly ViewModel _cache;
        private readonly bool _ownsCache;
        private readonly string[] _servers;
        private int _nextServer;

        public WebTileManager(MapItem map, ViewModel cache, ReportProgressDelegate reportProgress)
        {
            MapInfo = map;
            _cache = cache;
            ReportProgress = reportProgress;
            _servers = string.IsNullOrEmpty(map.Params) ? new string[0] : map.Params.Split(',');
        }

        public WebTileManager(SQLiteConnectionEx connection)
        {
            _cache = new ViewModel(connection);
            _ownsCache = true;
            _servers = new string[0];
        }

        public MapItem MapInfo { get; private set; }

        public ReportProgressDelegate ReportProgress { get; private set; }

        public string LastError { get; private set; }

        public string LastTileInfo { get; private set; }

        /// <summary>
        /// The cached tile, else the downloaded one, which the cache then keeps; null when neither
        /// has it (LastError tells why the download failed).
        /// </summary>
        public async Task<byte[]> GetTile(int x, int y, int zoom, CancellationToken cancellationtoken, bool fillcachemode = false)
        {
            LastError = null;
            LastTileInfo = zoom + "/" + x + "/" + y;

            var cached = _cache?.GetMapTile(zoom, x, y);
            if (cached != null)
                return cached.Tile;

            if (MapInfo == null || string.IsNullOrEmpty(MapInfo.Url) || !MapInfo.Url.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
                return null;

            var url = TileUrl(x, y, zoom);
            var bytes = await HelperWeb.DownloadFile(url, cancellationtoken).ConfigureAwait(false);
            if (bytes == null)
            {
                if (!cancellationtoken.IsCancellationRequested)
                    LastError = HelperWeb.DownloadFileError;
                return null;
            }
            LastTileInfo = url;
            _cache?.SaveMapTile(zoom, x, y, bytes);
            return bytes;
        }

        public byte[] GetTileBlocking(int x, int y, int zoom, CancellationToken cancellationtoken, bool fillcachemode = false)
        {
            return GetTile(x, y, zoom, cancellationtoken, fillcachemode).GetAwaiter().GetResult();
        }

        /// <summary>
        /// A map's tile cache belongs to the database factory and stays open.
        /// </summary>
        public void Dispose()
        {
            if (_ownsCache)
                _cache.Dispose();
        }

        private string TileUrl(int x, int y, int zoom)
        {
            string server = "";
            if (_servers.Length > 0)
            {
                int i = Interlocked.Increment(ref _nextServer);
                server = _servers[(i & int.MaxValue) % _servers.Length].Trim();
            }
            var url = MapInfo.Url
                .Replace("{z}", "{0}").Replace("{x}", "{1}").Replace("{y}", "{2}").Replace("{s}", "{3}");
            return string.Format(CultureInfo.InvariantCulture, url, zoom, x, y, server, QuadKey(x, y, zoom), CultureInfo.CurrentUICulture.Name);
        }

        /// <summary>
        /// One digit per level from the top: bit 1 from x, bit 2 from y.
        /// </summary>
        private static string QuadKey(int x, int y, int zoom)
        {
            var key = new StringBuilder();
            for (int i = zoom; i > 0; i--)
            {
                int mask = 1 << (i - 1);
                int digit = 0;
                if ((x & mask) != 0)
                    digit += 1;
                if ((y & mask) != 0)
                    digit += 2;
                key.Append(digit);
            }
            return key.ToString();
        }
    }
}
