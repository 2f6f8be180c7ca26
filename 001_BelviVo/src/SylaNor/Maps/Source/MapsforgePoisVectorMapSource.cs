using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Eto.Forms;
using Eto.Drawing;
using LanraVia.Db;
using LanraVia.Cyterix;
using LanraVia;
using LanraVia.Geo;
using SkiaSharp;
using System.Diagnostics.Eventing.Reader;
using OpenTK;
using LanraVia.Pois;
using SylaNor.Maps.World;
using SylaNor.Maps.Scene;
using SylaNor.Maps.Source.Sqlite;
using LanraVia.Portal;
using SQLite;
using MapsforgeSharp.Reader;
using MapsforgeSharp.Core.Model;
using MapsforgeSharp.Core.Datastore;
#if MAC
#endif

namespace SylaNor.Maps.Source
{
    public class MapsforgePoisVectorMapSource : VectorMapSource, ISqliteMapType
    {
        public SQLiteConnectionEx Connection { private get; set; }
        public MapItem MapInfo { get; private set; }

        MapItem _mapItem;
        MapEx _mapex;

        RenderThemeEx _renderThemeEx;

        IPoiSource _poiSource;

        MapmarksRendererWorld _poisRenderer;

        public class metadata
        {
            public string name { get; set; }
            public string value { get; set; }
            public static string CreateTableCommand => @"
CREATE TABLE IF NOT EXISTS metadata
(
	name text,
	value text,
	CONSTRAINT met_name_unique UNIQUE (name)
)";
        }

        public class poi_data
        {
            public int id { get; set; }
            public string data { get; set; }
            public int category { get; set; }

            public static string CreateTableCommand => @"
CREATE TABLE IF NOT EXISTS poi_data
(
	id int,
	data text,
	category int,
	CONSTRAINT poi_pk PRIMARY KEY (id)
)";
            public static string CreateIndexCommand => "CREATE INDEX poi_index ON poi_data (category)";
        }

        public class poi_data_ll
        {
            public int id { get; set; }
            public string data { get; set; }
            public int category { get; set; }
            public double maxLon { get; set; }

            public double maxLat { get; set; }
        }

        public class poi_categories
        {
            public int id { get; set; }
            public string name { get; set; }
            public int parent { get; set; }
            public static string CreateTableCommand => @"
CREATE TABLE IF NOT EXISTS poi_categories
(
	id int,
	name text,
	parent int,
	CONSTRAINT poi_cat_pk PRIMARY KEY (id)
)";
        }

        ObjectCache<int, bool> _cache;

        public void LoadMapInfo()
        {
            var metadatas = Connection.Query<metadata>("SELECT * FROM metadata", false);
            MapInfo = new MapItem()
            {
                Name = System.IO.Path.GetFileNameWithoutExtension(Connection.DatabasePath).ToProperCase(true) + " Facilities",
                Info = metadatas.FirstOrDefault(m => (m.name == "profile description"))?.value,
                Url = Connection.DatabasePath,
                Vecmapsettings = new VecmapSettings()
                {
                    ZoomOffsetPois = 0,
                }
            };
            PoiManager.Create(MapInfo);
        }

        public bool ParseTablenames(List<TableItem> tables)
        {
            var tp = tables.FirstOrDefault(t => t.name == "poi_categories");
            if (tp != null)
            {
                var tc = tables.FirstOrDefault(t => t.name == "poi_data");
                if (tc != null)
                {
                    var td = tables.FirstOrDefault(t => t.name == "metadata");
                    if (td != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override void Init(IMarkEx markEx, IMapControlQvx1 mapControl, ReportProgressDelegate reportprogress)
        {
            _poisRenderer = new MapmarksRendererWorld(mapControl, markEx.Mark.Name);
            RenderObjectTools.AddUnique(RenderObjectsWorld, _poisRenderer);

            _mapItem = (MapItem)markEx.Mark;
            _mapex = markEx as MapEx;

            _renderThemeEx = BelviVo.Renderthemes.RenderThemeFactory.GetRenderTheme(_mapItem);
            _vmapSettings = _mapItem.Vecmapsettings;

            _cache = new ObjectCache<int, bool>(10000, _mapItem.Name);
            _poiSource = PoiManager.Create(_mapItem, _renderThemeEx);
            _mapex.PoiSource = _poiSource;

            base.Init(markEx, mapControl, reportprogress);
            Refresh();
        }

        public override void MarkChanged(IMarkEx markEx, WhatsChanging whatschanging)
        {
            base.MarkChanged(markEx, whatschanging);

            _mapItem = (MapItem)markEx.Mark;
            _vmapSettings = _mapItem.Vecmapsettings;

            if (whatschanging == WhatsChanging.Pois)
            {
                Clear();
            }
            else if (whatschanging == WhatsChanging.Render)
            {
                Clear();
                if (_renderThemeEx?.Name != _mapItem.Vecmapsettings.RenderTheme)
                {
                    _renderThemeEx = BelviVo.Renderthemes.RenderThemeFactory.GetRenderTheme(_mapItem);
                    _poiSource.RenderthemeEx = _renderThemeEx;
                }
            }
        }

        public override void Refresh()
        {
            RenderStatistic = "(" + _poisRenderer.Count + " POI)";
        }

        void Clear()
        {
            RenderStatistic = "";
            _cache.Clear();
            _poisRenderer.ClearAll();
        }

        protected override void OnZoomChanged()
        {
            base.OnZoomChanged();
            Clear();
        }

        public override async Task UpdateMarksAsync(object parameter, List<IMarkEx> hits)
        {
            _poisRenderer.CollectMarksAtPoint(parameter, hits);
        }

        protected override async Task PrepareZoomAsync(CancellationToken cancellationtoken, IGraphicsRendererImg32 graphics)
        {
            await base.PrepareZoomAsync(cancellationtoken, graphics);

            var zoom = _currentZoom + _vmapSettings.ZoomOffsetPois;
            foreach (var category in _mapex.VisiblePoiCategories)
            {
                var pois = GetDataForCategory(_tile.North, _tile.South, _tile.East, _tile.West, category.Key);

                foreach (var poi in pois)
                {
                    if (!_cache.ContainsKey(poi.id) && MapsforgeHelpers.RenderFeature(
                        BuildPointOfInterest(poi),
                        zoom,
                        _vmapSettings.IconFactor,
                        _vmapSettings.FontFactor,
                        null,
                        _renderThemeEx,
                        _mapControl,
                        _poisRenderer,
                        poi.data
                        )
                    )
                    {
                        _cache.AddItem(poi.id, true);
                    }

                    if (cancellationtoken.IsCancellationRequested)
                    {
                        return;
                    }

                }
                if (graphics.IsPrinting)
                {
                    _scene.UpdateVectorSettings(_tile.Level, _vmapSettings);
                    _poisRenderer?.ExportMarks(_scene, _tile, graphics.ExportParameter);
                }
            }
        }

        PointOfInterest BuildPointOfInterest(poi_data_ll frdata)
        {
            var taglist = MapsforgeHelpers.GetTaglist(frdata.data);
            var poi = new PointOfInterest(0, taglist, new LatLong(frdata.maxLat, frdata.maxLon));
            return poi;
        }


        IEnumerable<poi_data_ll> GetDataForCategory(double north, double south, double east, double west, string category)
        {
            var sql = _poiSource.GetMapQuery(category, new object[] { north, south, east, west, category });
            var connection = _poiSource.Viewmodel.GetConenction();
            return connection.QueryVec<poi_data_ll>(sql);
        }

        
    }
}
