/*
 * Map layer that shows one weather icon for each tile level key. When a zoom is prepared and its
 * key is not cached, it asks OpenWeather for weather at a random point near the tile centre, adds
 * the first mark and records the key. The icon cache and the renderer are cleared on Init, on each
 * zoom change and every hour by a timer, so the icons are fetched again afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps.Projection;
using LanraVia.Portal;
using LanraVia.Portal.Weather;
using LanraVia.Tiles;
using SylaNor.Maps.Scene;
using SylaNor.Maps.World;

namespace SylaNor.Maps.Source
{
    public class WeatherIconsLayer : VectorMapSource
    {
        private Random _rnd;

        /// <summary>
        /// The keys are tile LevelKeys, and only their presence matters.
        /// </summary>
        private ObjectCache<string, bool> _iconCache;
        private Timer _autorefreshTimer;

        private MapmarksRendererWorld _iconsRenderer;

        public override LocationArea Boundingbox => _mainLayer.Boundingbox;

        public override void Init(IMarkEx markEx, IMapControlQvx1 mcrt, ReportProgressDelegate reportProgress)
        {
            _iconsRenderer = new MapmarksRendererWorld(mcrt, markEx.Mark.Name);
            RenderObjectTools.AddUnique(RenderObjectsWorld, _iconsRenderer);
            DrawOrder = 1001;
            _iconCache = new ObjectCache<string, bool>();
            _rnd = new Random();
            // This must follow the creation of the renderer and cache, because StartAutoupdate
            // clears both.
            StartAutoupdate();
            base.Init(markEx, mcrt, reportProgress);
        }

        public override void Dispose()
        {
            base.Dispose();
            _iconsRenderer.ClearAll();
            _iconCache.Clear();
            // The timer is disposed last, so a tick can still run during the base dispose.
            _autorefreshTimer.Dispose();

        }

        protected override void OnZoomChanged()
        {
            base.OnZoomChanged();
            StartAutoupdate();
        }

        private void StartAutoupdate()
        {
            _iconsRenderer.ClearAll();
            _iconCache.Clear();

            // 3,600,000 ms is one hour, used both as the first delay and as the period.
            var refreshTime = 1000 * 3600;
            // The previous timer is disposed, so only one timer is running at a time.
            _autorefreshTimer?.Dispose();
            _autorefreshTimer = new System.Threading.Timer(
                AutorefreshTimerTick,
                null,
                refreshTime,
                refreshTime
            );

        }

        /// <summary>
        /// System.Threading.Timer calls this on a thread-pool thread.
        /// </summary>
        private void AutorefreshTimerTick(object parameter)
        {
            // kill the renderers
            _iconsRenderer.ClearAll();
            _iconCache.Clear();
            // trigger job
            TilePreparer.yB4P();
        }

        protected override async Task PrepareZoomAsync(CancellationToken cancellationtoken, IGraphicsRendererImg32 graphics)
        {
            await base.PrepareZoomAsync(cancellationtoken, graphics);
            var tileCache = _tile.LevelKey;
            if (!_iconCache.ContainsKey(tileCache))
            {
                // The query point lies up to a sixth of the tile width from the centre on each
                // axis; a width of 0.9 gives offsets in [-0.15, 0.15).
                var posrange = _tile.Width / 3d;
                var posLati = _tile.Center.Latitude + posrange * (_rnd.NextDouble() - 0.5);
                var posLong = _tile.Center.Longitude + posrange * (_rnd.NextDouble() - 0.5);

                var job = new SearchJob(eSearchWhere.OpenWeatherMapOrg) {Center = new Coordinate(posLati, posLong)};
                var res = await OpenWeather.Instance().Search(job);
                if (res.HasResult)
                {
                    _iconsRenderer.AddMark(res.Marks.FirstOrDefault(), false, true);
                }

                // The key is recorded even without a result, so the tile is not queried again
                // until the next clear.
                _iconCache.AddItem(tileCache, true);
            }
        }
    }
}
