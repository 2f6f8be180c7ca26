using System;
using System.Collections.Generic;
using LanraVia.Cyterix;
using LanraVia.Db;
using evroVel;
using SQLite;

namespace LanraVia.Pois
{
    /// <summary>
    /// Opens the POI sources of offline POI maps and their POI databases, one of each per file,
    /// and hands the same one out again.
    /// </summary>
    public static class PoiManager
    {
        static readonly Dictionary<string, IPoiSource> _sources = new Dictionary<string, IPoiSource>();
        static readonly Dictionary<string, ViewModel> _poiDbs = new Dictionary<string, ViewModel>();

        /// <summary>
        /// Whether the mark is a map of POIs (an offline POI file or an online POI layer).
        /// </summary>
        public static bool IsPoi(IMark mark)
        {
            return mark is MapItem map && map.IsPoiLayer;
        }

        /// <summary>
        /// The POI source of an offline or online POI map, with the render theme when one is given;
        /// null for other maps and for a file that cannot be opened, whose reason goes to
        /// reportprogress.
        /// </summary>
        public static IPoiSource Create(MapItem map, RenderThemeEx renderTheme = null, ReportProgressDelegate reportprogress = null)
        {
            if (map != null && map.IsOnlinePoiLayer)
                return new OnlinePoiSource(map) { RenderthemeEx = renderTheme };
            if (map == null || !map.IsOfflinePoiLayer)
                return null;
            var file = map.GetLocalFilename(out var error);
            if (file == null)
            {
                reportprogress?.Invoke(error, eReportStatus.Error);
                return null;
            }
            lock (_sources)
            {
                if (!_sources.TryGetValue(file, out var source))
                {
                    try
                    {
                        source = new MapsforgePoiSource(map, file);
                    }
                    catch (Exception ex)
                    {
                        reportprogress?.Invoke(ex.Message, eReportStatus.Error);
                        return null;
                    }
                    _sources.Add(file, source);
                }
                if (renderTheme != null)
                    source.RenderthemeEx = renderTheme;
                return source;
            }
        }

        /// <summary>
        /// The view model of the POI database in the file, opened on first use.
        /// </summary>
        public static ViewModel GetOrCreatePoiDb(string path)
        {
            lock (_poiDbs)
            {
                if (!_poiDbs.TryGetValue(path, out var viewmodel))
                {
                    viewmodel = new ViewModel(new SQLiteConnectionEx(path, true));
                    _poiDbs.Add(path, viewmodel);
                }
                return viewmodel;
            }
        }
    }
}
