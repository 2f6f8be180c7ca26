using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
namespace LanraVia.Cyterix
{
    public partial class VectorMap : IDisposable, LanraVia.Portal.IOnlinePortal
    {
        /// <summary>
        /// Owned by this instance and disposed in Dispose.
        /// </summary>
        private SQLiteConnectionEx _connection;
        private Db.MapItem _map;
        ConcurrentList<Poi> _visiblePois;
        float _optimalZoomLines;
        float _optimalZoomPois;
        /// <summary>
        /// Cached result of MaxLevel; null until the first read computes it from Tiles_bb.
        /// </summary>
        double? _maxLevel;


        long _id;
        int _styleId;
        /// <summary>
        /// Next style id for simplified lines; each Simplify call takes one and increments it.
        /// GetUrlItem uses the same 10000000 bound to give no link to lines with such style ids.
        /// </summary>
        int new_styleid = 10000000;

        /// <summary>
        /// _styleTags, _rules, _renderTheme and _icons are the builder state. CreateNewWithMarkex
        /// sets it up, the Add and CreateRule methods fill it, and FinalizeNewMapWithMarkex writes
        /// it out.
        /// </summary>
        List<StyleTags> _styleTags;
        List<Cyterix.Xml.MapsForge.renderthemeRule> _rules;
        RenderTheme _renderTheme;
        Dictionary<string, byte[]> _icons;

        /// <summary>
        /// Lazy cache behind RenderThemeForPois.
        /// </summary>
        RenderThemeEx _rt;

        string cmd1 = "CREATE TABLE templines (Id  INT PRIMARY KEY, Z   INT, )";
        /// <summary>
        /// Styles whose tags contain any of these strings are left out of every POI filter built by
        /// GetStylePoiFilter(string).
        /// </summary>
        string[] _poiFilerMustNotContain = { "l_roads=" };
        /// <summary>
        /// Maps a comma-separated tag string to its style ids. It is filled on first use and
        /// nothing in this class clears it, so styles added later are not seen for a key that is
        /// already cached.
        /// </summary>
        Dictionary<string, HashSet<int>> _poiFilterIdsCache = new Dictionary<string, HashSet<int>>();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public VectorMap(SQLiteConnectionEx connection)
        {
            _connection = connection;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // The null check lets a second Dispose return without touching the already disposed
            // connection.
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
            // Removing a handler that was never added has no effect, so this also runs when
            // OpenForRead took the branch that does not subscribe.
            QvxGeneralEventNotifier.OnQvxGeneralEvent -= LanraviaGeneralEventNotifier_OnLanraviaGeneralEvent;
        }

        public SQLiteConnectionEx Connection
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _connection;
            }
        }
        public Db.MapItem Map
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _map;
            }
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OpenForRead(Db.MapItem mapitem_overide_from_db=null, ReportProgressDelegate reportprogress=null)
        {

            try
            {
                CheckVersion(reportprogress);
                SetReadonlyPragmas();
                string cmd = "SELECT * FROM MapInfo";
                var mapitems_from_db = _connection.QueryVec<Db.MapItem>(cmd);
                // Only the first MapInfo row is used; with an empty table mapitem_internal is
                // null.
                var mapitem_internal = mapitems_from_db.FirstOrDefault();

                if (mapitem_overide_from_db!=null) //overide name,source & description with extern info
                {
                    // The caller's record replaces the stored one except for Source, which still
                    // comes from the file. Only this branch subscribes the event handler that
                    // Dispose removes.
                    _map = mapitem_overide_from_db;
                    _map.Source = mapitem_internal.Source;
                    QvxGeneralEventNotifier.OnQvxGeneralEvent += LanraviaGeneralEventNotifier_OnLanraviaGeneralEvent;
                }
                else
                {
                    _map = mapitem_internal;
                }
            }
            catch (Exception ex)
            {
                throw;

            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void LanraviaGeneralEventNotifier_OnLanraviaGeneralEvent(QvxGeneralEvent whatchanged, object data)
        {
            switch (whatchanged)
            {
                // On a memory warning ReleaseMemory is called on the connection; every other event
                // is ignored.
                case QvxGeneralEvent.IosMemoryWarningReceived:
                    _connection.ReleaseMemory();
                    break;
                default:
                    break;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetReadonlyPragmas()
        {
            // Settings for reading: no sync waits, a page cache of 1000 pages where IsQVM is true
            // and 5000 elsewhere, and temporary tables kept in memory.
            _connection.Execute("PRAGMA synchronous = OFF");
            var cachesize = PlatformDependant.IsQVM ? "PRAGMA cache_size = 1000" : "PRAGMA cache_size = 5000";
            _connection.Execute(cachesize);
            _connection.Execute("PRAGMA temp_store = MEMORY");
            _connection.ExecuteScalar<int>("PRAGMA threads=8");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetUrlItem(IVectorMapItem item)
        {
            string url = string.Empty;
            // Without a Source no link can be built. The same empty string is returned when no
            // rule below matches.
            if (_map.Source == null) return url;
            // Checks run in this order and the first match wins: the map name test, the Source
            // test in IsT4A, then the two host tests on Source. In the first two branches only
            // POIs get a link, ending in "w" plus the item id.
            if (_map.Name.ToLower().Contains("tracks4africa"))
            {
                if (item.GetType() == typeof(Poi))
                {
                    url = "https://tracks4africa.co.za/listings/item/w" + item.Id.ToString();
                }
            }
            else if (IsT4A())
            {
                if (item.GetType() == typeof(Poi))
                {
                    url = _map.Source + "/w" + item.Id.ToString();
                }
            }
            else if (_map.Source.ToLower().Contains("openstreetmap.org"))
            {
                if (item.GetType() == typeof(Line))
                {
                    // Lines with a style id of 10000000 or more come from Simplify. Their ids are
                    // assigned by this code and not taken from the source data, so they get no
                    // link.
                    if (item.StyleId < 10000000)
                    {
                        url = _map.Source + "/way/" + item.Id.ToString();
                    }
                }
                else if (item.GetType() == typeof(Poi))
                {
                    url = _map.Source + "/node/" + item.Id.ToString();
                }
            }
            else if (_map.Source.ToLower().Contains("geonames.org"))
            {
                // Any item type gets a link here, e.g. Source plus "/" plus 4711 for item 4711.
                url = _map.Source + "/" + item.Id.ToString();
            }
            return url;

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsT4A()
        {
            // Substring test on Source through the ContainsCaseInvariant helper.
            return _map.Source.ContainsCaseInvariant("tracks4africa");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string MakeInfoT4A(string info, string source)
        {
            // Turns the website= and email= entries into links, appends a blank line and a "More:"
            // link to source, then converts the whole text to HTML.
            string s = info;
            HelperX.ReplaceLinkHtml(ref s, "website=");
            HelperX.ReplaceLinkHtml(ref s, "email=");
            s = s + System.Environment.NewLine + System.Environment.NewLine + "More: " + HelperX.HtmlLink(source);
            return s.ToHtml(true);
        }
        public ConcurrentList<Poi> VisiblePois
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _visiblePois;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _visiblePois = value;
            }
        }
        public float OptimalZoomLines
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _optimalZoomLines;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _optimalZoomLines = value;
            }
        }
        public float OptimalZoomPois
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _optimalZoomPois;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _optimalZoomPois = value;
            }
        }
    }
}
