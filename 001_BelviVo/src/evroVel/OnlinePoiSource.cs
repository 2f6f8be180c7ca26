using System;
using System.Collections.Generic;
using LanraVia.Pois;
using LanraVia.Portal;
using LanraVia.Cyterix;
using LanraVia.Db;
using SylaNor.Maps.Source;

namespace evroVel
{
    /// <summary>
    /// The POI source of an online POI map: its categories are those of the search portal that
    /// the map names in its Source (OSM Overpass, Brateto), whose POIs the map's layer loads per
    /// tile. It keeps no POI database of its own.
    /// </summary>
    public class OnlinePoiSource : IPoiSource
    {
        readonly IOnlinePortal _portal;
        List<Category> _poiCategories;

        public OnlinePoiSource(MapItem map)
        {
            Enum.TryParse(map.Source, out eSearchWhere where);
            _portal = MultiSearch.CreateServer(new SearchJob(where));
        }

        public Dictionary<PoiGroup, string> PoiGroupKeys { get; } = new Dictionary<PoiGroup, string>();

        public List<Category> PoiCategories
        {
            get
            {
                if (_poiCategories == null)
                    _poiCategories = _portal?.Categories;
                return _poiCategories;
            }
        }

        public bool DefaultPoiCategories => true;

        /// <summary>
        /// The portal gave the POI its name, symbol and info already.
        /// </summary>
        public IMark ToWp(IMark poimark)
        {
            return poimark;
        }

        public ViewModel Viewmodel => null;

        public RenderThemeEx RenderthemeEx { get; set; }

        public object GetListIcon(string iconname)
        {
            return MapsforgeHelpers.GetImageForList(iconname, RenderthemeEx, 16);
        }

        public byte[] GetCatImage(string iconname)
        {
            throw new NotSupportedException();
        }

        public void GetQueryParams(string filter, out string tablename, out string where, out string sql)
        {
            throw new NotSupportedException("An online POI map has no POI database to query.");
        }

        public string GetMapQuery(string categorielistcomma, object[] args)
        {
            throw new NotSupportedException("An online POI map has no POI database to query.");
        }
    }
}
