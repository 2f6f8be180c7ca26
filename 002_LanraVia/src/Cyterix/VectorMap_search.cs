/*
 * Answers portal search jobs from the map file and builds POI style filters. Search runs up to
 * four independent sections, chosen by substrings in the job's Key, and collects waypoint marks
 * until MaxResults is reached. The style filter methods map POI groups, categories or
 * comma-separated tag strings to a set of style ids. GetPoisInArea reads a null set as no
 * restriction and an empty set as no results. The set for each tag string is cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using static LanraVia.Cyterix.VectorMap;
using LanraVia.Portal;
using LanraVia.Geo;
using LanraVia.Pois;
namespace LanraVia.Cyterix
{
    public partial class VectorMap : IDisposable, LanraVia.Portal.IOnlinePortal
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async Task<LanraVia.Portal.SearchResults> Search(SearchJob search)
        {
            var searchresults = new SearchResults();
            LocationArea locationArea = null;

            // An area is used only when both a center and a positive radius are given. Otherwise
            // the label and info searches cover the whole file and key_value covers the whole
            // world.
            if (search.Center!=null && search.Radius_meter>0)
            {
                locationArea = new LocationArea(search.Center, search.Radius_meter);
            }
            // Key is tested by substring, so one key can enable several sections, e.g.
            // "pois_name,ways" runs the name and way searches.
            if (search.Key.Contains("pois_name"))
            {
                var cpois = GetPoisByLabelAsync(search.Phrase, locationArea);
                foreach(var poi in await cpois)
                {
                    var waypoint = poi.ToWP(GetUrlItem(poi), RenderThemeForPois);
                    searchresults.Marks.Add(new Db.WaypointEx(waypoint) { ID = poi.Id });
                    // The limit is checked after each addition and stops the current section.
                    if (searchresults.Marks.Count>=search.MaxResults)
                    {
                        break;
                    }
                }
            }

            if (search.Key.Contains("pois_info"))
            {
                var cpois = GetPoisByInfoAsync(search.Phrase, locationArea);
                foreach (var poi in await cpois)
                {
                    // Skips POIs already found by name, so a POI matching in both label and info
                    // appears once.
                    if (searchresults.Marks.Find(s => s.ID == poi.Id) == null)
                    {
                        var waypoint = poi.ToWP(GetUrlItem(poi), RenderThemeForPois);
                        searchresults.Marks.Add(new Db.WaypointEx(waypoint) { ID = poi.Id });
                        if (searchresults.Marks.Count >= search.MaxResults)
                        {
                            break;
                        }
                    }
                }
            }

            if (search.Key.Contains("ways"))
            {
                var clines = GetLinesByLabelAsync(search.Phrase, locationArea);
                foreach (var way in await clines)
                {
                    // Assumes the line's style id exists in Styles, because Tags is read directly
                    // from the returned record.
                    var waypoint = way.ToWP(GetStyle(way.StyleId).Tags, GetUrlItem(way));
                    searchresults.Marks.Add(new Db.WaypointEx(waypoint) { ID = way.Id });
                    if (searchresults.Marks.Count >= search.MaxResults)
                    {
                        break;
                    }
                }
            }

            if (search.Key.Contains("key_value"))
            {
                // In this section Phrase is a comma-separated tag list and Where is the label
                // text. The duplicate check compares ids against all marks so far.
                HashSet<int> poistyles = GetStylePoiFilter(search.Phrase);
                foreach (var poi in GetPoisByStyleId(poistyles, search.Where, locationArea))
                {
                    if (searchresults.Marks.Find(s => s.ID == poi.Id) == null)
                    {
                        var waypoint = poi.ToWP(GetUrlItem(poi), RenderThemeForPois);
                        searchresults.Marks.Add(new Db.WaypointEx(waypoint) { ID = poi.Id });
                        if (searchresults.Marks.Count >= search.MaxResults)
                        {
                            break;
                        }
                    }
                }
            }

            foreach(var m in searchresults.Marks)
            { 
                // Each mark's Source becomes "@" followed by the map name.
                m.Mark.Source = "@" + Map.Name;
            }
            searchresults.Tag = search.Tag;
            return searchresults;
        }

 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public HashSet<int> GetStylePoiFilter(PoiGroup poigroup, LanraVia.Pois.IPoiSource poisource = null, PoiGroup secondpoigroup = PoiGroup.None)
        {
            // All yields null, which the queries read as no style filter.
            if (poigroup == PoiGroup.All)
            {
                return null;
            }
            // The key comes from the POI source when it defines one for the group, otherwise from
            // the enum name. A second group adds its key after a comma, e.g. groups X and Y
            // without source keys give "X,Y".
            var tagstring = poisource != null && poisource.PoiGroupKeys.ContainsKey(poigroup) ? poisource.PoiGroupKeys[poigroup] : poigroup.ToString();
            if (secondpoigroup!=PoiGroup.None)
            {
                tagstring +=  "," + (poisource != null && poisource.PoiGroupKeys.ContainsKey(secondpoigroup) ? poisource.PoiGroupKeys[secondpoigroup] : secondpoigroup.ToString());
            }

            // AllOthers inverts the tag match, selecting styles that contain none of the tags.
            var invert = poigroup == PoiGroup.AllOthers;
            return GetStylePoiFilter(tagstring, invert);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public HashSet<int> GetStylePoiFilter(Category cat, LanraVia.Pois.IPoiSource poisource)
        {
            // A category key that names a PoiGroup goes through the group mapping; any other key
            // is used directly as a tag string.
            if (Enum.TryParse<PoiGroup>(cat.Key, out PoiGroup poigroup))
            {
                return GetStylePoiFilter(poigroup, poisource,PoiGroup.None);
            }
            else
            {
                return  GetStylePoiFilter(cat.Key);
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public HashSet<int> GetStylePoiFilter(string tagstring, bool invert = false)
        {
            // Null or empty gives an empty set, which matches no POIs.
            if (string.IsNullOrEmpty(tagstring))
            {
                return new HashSet<int>();
            }
            // The set for a tag string is computed once from Styles and then served from the
            // cache.
            if (!_poiFilterIdsCache.ContainsKey(tagstring))
            {
                var filterset = new HashSet<int>();
                var knowntags = tagstring.Split(',');
                foreach (var style in GetStylesContainingTags(knowntags, _poiFilerMustNotContain, invert))
                {
                    filterset.Add(style.Id);
                }
                try
                {
                    _poiFilterIdsCache.Add(tagstring, filterset);
                }
                catch (Exception e)
                {
                    //already by other thread
                }
            }
            return _poiFilterIdsCache[tagstring];
        }

        public List<Category> Categories
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Categories come from the cached POI render theme.
                return RenderThemeForPois.GetPoiCategories();
            }
        }

        public List<Category> Categories2
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }

        public string Label2
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return string.Empty;
            }
        }

        public string Description
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return "Search offline in my qmvs";
            }
        }
        public Pois.CurrentlyVisiblePois CurrentPoiFilter { get; set; }
    }
}
