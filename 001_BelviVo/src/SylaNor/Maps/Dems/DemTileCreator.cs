/*
 * Serves tiles of an elevation model as PNG bytes. The constructor opens a reader and a per-model
 * cache of elevation grids, and OnMapVersionChanged picks the colour shader from the map settings
 * plus a hillshade overlay. GetTile turns the tile area into a sample grid with a one-cell border,
 * takes the elevations from the cache or computes and stores them, colours them, blends the
 * hillshade on top and encodes the result.
 */
using System;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Search;
using LanraVia.Dems;
using LanraVia.Db;
using LanraVia.Files;
using LanraVia.Portal;
using SylaNor.Maps;
using SylaNor.Maps.Dems;
using BelviVo;
using System.Xml.Serialization;




namespace SylaNor.Maps.Dems
{
    internal class DemTileCreator : LanraVia.Tiles.ITileLoader, IDisposable
    {
        /// <summary>
        /// Caches elevation grids by zoom, x and y; because it holds elevations rather than images,
        /// cached grids stay valid when the shader changes.
        /// </summary>
        LanraVia.Db.ViewModel _sqlitecache;


        internal LanraVia.Dems.IDemReader _demReader;
        ColorShader _shader;
        ColorShader _hillShader;
        bool _useElevsChache;



        public DemTileCreator(LanraVia.Db.MapItem mapinfo, LanraVia.ReportProgressDelegate ReportProgress)
        {
            MapInfo = mapinfo;
            this.ReportProgress = ReportProgress;
            _demReader = DemTools.CreateDemReader(mapinfo.Url);
            // Runs after the reader exists, so the shaders are set before any tile is requested.
            OnMapVersionChanged(mapinfo, LanraVia.Db.WhatsChanging.AllFormat);
            _useElevsChache = true;    // this enables caching of the elevation values of a tile
            if (_useElevsChache)
            {
                if (_sqlitecache != null)
                    _sqlitecache.Dispose();
                var item = new LanraVia.Db.MapItem
                {
                    Name = mapinfo.Name + "-demtilecache",
                    Flags = 32768
                };
                _sqlitecache = BelviVo.QvxApp.DatabaseFactory.GetTileCache(item);
            }
        }

        public void OnMapVersionChanged(LanraVia.Db.MapItem newmapinfo, LanraVia.Db.WhatsChanging whats)
        {
            MapInfo = newmapinfo;
            // The setting is a number cast to ShaderType; FromShaderType returns null for a number
            // outside the enum.
            var s = (ColorShader.ShaderType)MapInfo.Vecmapsettings.DemShaderType;
            _shader = ColorShader.FromShaderType(s);
            // A hillshade overlay is created for every type except Hillshading; from the
            // constructor's call, _hillShader stays null for Hillshading.
            if (s != ColorShader.ShaderType.Hillshading)
                _hillShader = ColorShader.FromShaderType(ColorShader.ShaderType.Hillshading);
        }

        public void Dispose()
        {
            _demReader.Dispose();
        }

        public LanraVia.Db.MapItem MapInfo { get; private set; }

        public LanraVia.ReportProgressDelegate ReportProgress { get; set; }

        public string LastError
        { get; private set; }

        public string LastTileInfo { get; private set; }

        public async Task<byte[]> GetTile(int x, int y, int zoom, System.Threading.CancellationToken token, bool forceOverlay = false)
        {
            var b = new LanraVia.Tiles.WebTile(zoom, x, y).ToArea();
            var isDef = b.IsDef;
            int tilesize = 256;
            // Number of DEM samples the tile spans on each axis.
            var stepY = b.Height / _demReader.RowHeight;
            var stepX = b.Width / _demReader.ColumnWidth;

            // Halves both counts together until neither exceeds 256, so 1000 becomes 500 and then
            // 250.
            while (stepX > tilesize ||  stepY > tilesize)
            {
                stepX = stepX / 2;
                stepY = stepY / 2;
            }

            // One sample cell in degrees; the area grows by this much, so the grid gains the
            // border ring that GetDemTileZoom consumes.
            var extStepX = b.Width / stepX;
            var extStepY = b.Height / stepY;
            b.ExpandDegree(extStepX, extStepY);
            // Two extra samples per axis, matching the two pixels GetDemTileZoom trims.
            stepX += 2;
            stepY += 2;
            // A fractional part above 0.5 adds a sample and extends the east or north edge by one
            // cell; GetDemTileZoom truncates, so 252.7 becomes 253.7 and is used as 253.
            if (stepX - (int)stepX > 0.5)
            {
                stepX++;
                b.East += extStepX;
            }
            if (stepY - (int)stepY > 0.5)
            {
                stepY++;
                b.North += extStepY;
            }
            float[] values = null;

            if(_useElevsChache)
            {
                var sqlite = _sqlitecache.GetMapTile(zoom, x, y);
                if (sqlite != null)
                    values = sqlite.Tile.ToFloatArray();
            }
            if(values == null)
            {
                // Below level 9 the Mercator variant computes the elevations; otherwise the plain
                // one does.
                values = b.Level < 9 ? DemTools.CalcElevationsMercator(b, stepX, stepY, _demReader) : DemTools.CalcElevations(b, stepX, stepY, _demReader);
                if (_useElevsChache)
                {
                    var bytes = values.ToByteArray();
                    _sqlitecache.SaveMapTile(zoom, x, y, bytes);
                }
            }

            var img = _shader.GetDemTileZoom(values, stepX, stepY, b, _demReader.NO_ELEVATION_VALUE, this.MapInfo.Vecmapsettings.HillShadeSunAngle, (float)this.MapInfo.Vecmapsettings.HillShadeZFactor);
            // An empty image yields null instead of tile bytes.
            if(img.Width == 0)
                return null;
            if (_hillShader != null)
            {
                var h = _hillShader.GetDemTileZoom(values, stepX, stepY, b, _demReader.NO_ELEVATION_VALUE, this.MapInfo.Vecmapsettings.HillShadeSunAngle, (float)this.MapInfo.Vecmapsettings.HillShadeZFactor);
                // The main image is made half transparent with 128 before the hillshade is blended
                // into it.
                img.SetTransparency(128);
                img.Blend(h);
            }
            return img.ToImageByteArray("png");
        }

        /// <summary>
        /// Only the asynchronous GetTile is supported; this method always throws.
        /// </summary>
        public byte[] GetTileBlocking(int x, int y, int zoom, System.Threading.CancellationToken token, bool forceOverlay = false)
        {
            throw new NotSupportedException();
        }


    }
}
