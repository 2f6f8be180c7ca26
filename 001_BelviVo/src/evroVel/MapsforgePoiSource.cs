/*
 * Reads points of interest from a POI SQLite database for the IPoiSource interface. The
 * constructor opens the database through PoiManager and reads its format version, and that version
 * then decides which SQL fragments GetQueryParams and GetMapQuery build. Categories are read once
 * from poi_categories and cached. ToWp styles marks with a render theme fetched lazily for the map
 * item, while GetListIcon uses the theme assigned through the RenderthemeEx property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanraVia;
using LanraVia.Pois;
using LanraVia.Portal;
using LanraVia.Cyterix;
using LanraVia.Db;
using System.Data;
using LanraVia.Geo;
using SylaNor.Maps.Source;

namespace evroVel
{
    public class MapsforgePoiSource : IPoiSource
    {
        MapItem mapitem;
        string _poiVersion = "";
        RenderThemeEx _renderThemeEx = null;
        readonly bool plain = true;
        ViewModel _Viewmodel;
        private List<Category> _PoiCategories = null;

        readonly Dictionary<PoiGroup, string> _PoiGroupKeys;

        RenderThemeEx _renderthemeExValue;

        public MapsforgePoiSource(MapItem m, string viewmodelConnection)
        {
            Viewmodel = PoiManager.GetOrCreatePoiDb(viewmodelConnection);
            mapitem = m;

           

            // This must run before any query method is used, because _poiVersion decides the table
            // joins and the bounding-box clause.
            ReadPoiVersion();
        }

        private void ReadPoiVersion()
        {
            try
            {
                var metadata = Viewmodel.GetConenction().Query<poimetadata>("select * from poimetadata");

                // First throws if no metadata row is named Version, and the catch below reports
                // that as an initialization failure.
                _poiVersion = metadata.First(m => m.name == "Version").value;
                // Only versions 3.0 and 4.0 pass, so any other value stops construction with the
                // wrapped message.
                if ((_poiVersion != "3.0") && (_poiVersion != "4.0"))
                    throw new Exception("wrong poi map version: " + _poiVersion);
            }
            catch (Exception e)
            {
                throw new Exception("MFS failed to initialize!" + Environment.NewLine + e.Message);
            }
        }


        /// <summary>
        /// The first access asks the factory for the map item's theme, and later calls reuse the
        /// cached instance.
        /// </summary>
        private RenderThemeEx _RenderthemeEx
            {
                get
                {
                    if (_renderThemeEx == null)
                        _renderThemeEx = BelviVo.Renderthemes.RenderThemeFactory.GetRenderTheme(mapitem);
                    return _renderThemeEx;
                }
            }

        public object GetListIcon(string symbol)
        {
            return MapsforgeHelpers.GetImageForList(symbol, RenderthemeEx, 16);
        
        }

        /// <summary>
        /// plain is set only at its declaration, so this always returns true.
        /// </summary>
        public bool DefaultPoiCategories { get { return plain; } }

        public class poimetadata
        {
            public string name { get; set; }
            public string value { get; set; }
        }

        public List<Category> PoiCategories
        {
            get
            {
                if (_PoiCategories == null)
                {
                    var w = "poi_categories";
                    var cats = Viewmodel.GetConenction().QueryVec<MapsforgePoisVectorMapSource.poi_categories>($@"SELECT * FROM {w}").ToList();
                    // The row with parent 0 is the root, and its direct children become the listed
                    // groups. Each group's Key joins the ids of its own children: a group
                    // "Essen/Food" with children 5 and 6 gets Key "5,6".
                    var a = cats.Find(c => c.parent == 0);
                    var b = cats.Where(c => c.parent == a.id).ToList();
                    // Names are split on '/', taking the first part when HelperX.IsGerman and the
                    // second otherwise; a name without '/' is only trimmed.
                    Func<string, string> trim = (s) =>
                    {
                        var arr = s.Split('/');
                        if (arr.Length < 2)
                            return s.Trim();
                        return HelperX.IsGerman ? arr[0].Trim() : arr[1].Trim();
                    };

                    _PoiCategories = b.Select(c => new Category()
                     {
                         Key = string.Join(",", cats.Where(p => p.parent == c.id).Select(p => p.id.ToString())),
                         Icon = "1:map",
                         Label = trim(c.name)
                     }).ToList();
                }
                return _PoiCategories;
            }
        }

        public Dictionary<PoiGroup, string> PoiGroupKeys { get => _PoiGroupKeys; }
        public RenderThemeEx RenderthemeEx { get => _renderthemeExValue; set => _renderthemeExValue = value; }
        public ViewModel Viewmodel { get => _Viewmodel; private set => _Viewmodel = value; }

        public IMark ToWp(IMark m)
        {
            IMark mark = m;
            SingleStyle style;
            SingleStyle selectedStyle;
            string name;
            // The tags parsed from m.Info pick the theme's render item, and the mark is changed in
            // place and returned. The name is always set, but the symbol and flag style are set
            // only when a style matched.
            MapsforgeHelpers.GetTagRenderItem(MapsforgeHelpers.GetTaglist(m.Info), _RenderthemeEx, out style, out selectedStyle, out name, 0);
            mark.Name = name;

            if (style != null)
            {
                (mark as IMarkStyle).Symbol = style.Image.ArrayToBase64String();
                (mark as IMarkStyle).Flagstyle = 1;
            }

            return mark;
        }

        public void GetQueryParams(string key, out string fields, out string condition, out string sqlwhat)
        {
            fields = "poi_index._id, poi_index.lat*" + Units.conv_fact + " as loni, poi_index.lon*" + Units.conv_fact + " as lati, tags";
            // Only entries that parse as long are kept, so "3, x,7" becomes "3,7". An empty key
            // adds no category condition.
            var ids = string.IsNullOrEmpty(key) ? key : string.Join(",", key.Split(',').Select(k => k.Trim()).Where(k => long.TryParse(k, out _)));
            condition = !string.IsNullOrEmpty(key) ? $@"where category in ({"SELECT id FROM poi_categories WHERE id in (" + ids + ")"})" : "";

            // Version 3.0 also joins the tag tables, while 4.0 reads only poi_index and poi_data.
            if (_poiVersion == "3.0")
                sqlwhat = "FROM poi_index INNER JOIN poi_data USING (_id) " + @"INNER JOIN tag USING (tag_id)
            LEFT OUTER JOIN poi_tags USING (_id)";
            else if (_poiVersion == "4.0")
                sqlwhat = "FROM poi_index INNER JOIN poi_data USING (_id)";
            else
                sqlwhat = $@"SELECT {_poiVersion} FROM poi_index INNER JOIN poi_data USING (_id)";
        }

        public string GetMapQuery(string sqlwhat, object[] param)
        {
            string q="";
            // In both layouts param[0] and param[1] bound longitude from above and below, param[2]
            // and param[3] bound latitude the same way, and param[4] is the zoom. The bounds are
            // formatted by Units.FormatDouble5US.
            if (_poiVersion == "3.0")
                q = string.Format(@"{0} WHERE lon*" + Units.conv_fact + "<={1} AND lon*" + Units.conv_fact + ">={2} AND lat*" + Units.conv_fact + "<={3} AND lat*" + Units.conv_fact + ">={4} AND poi_index.zoom_appear>={5}",
                              sqlwhat, Units.FormatDouble5US((double)param[0]), Units.FormatDouble5US((double)param[1]), Units.FormatDouble5US((double)param[2]), Units.FormatDouble5US((double)param[3]), param[4]);
            else if (_poiVersion == "4.0")
                q = string.Format(@"WHERE max_lon*" + Units.conv_fact + ">={0} AND min_lon*" + Units.conv_fact + "<={1} AND max_lat*" + Units.conv_fact + ">={2} AND min_lat*" + Units.conv_fact + "<= {3} AND zoom_min<={4} AND lat*" + Units.conv_fact + " BETWEEN min_lat*" + Units.conv_fact + " AND max_lat*" + Units.conv_fact + " AND lon*" + Units.conv_fact + " BETWEEN min_lon*" + Units.conv_fact + " AND max_lon*" + Units.conv_fact + "",
                          Units.FormatDouble5US((double)param[1]), Units.FormatDouble5US((double)param[0]), Units.FormatDouble5US((double)param[3]), Units.FormatDouble5US((double)param[2]), param[4]);
            // Only the 3.0 query includes sqlwhat; the 4.0 query is a WHERE clause alone, and any
            // other version returns an empty string.
            return q;

        }

        public byte[] GetCatImage(string v)
        {
            // Category images are not provided here, so every call throws.
            throw new NotSupportedException();
        }
    }
}
