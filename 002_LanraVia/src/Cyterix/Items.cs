/*
 * Holds the vector map items read from the database (lines, POIs), conversions from them to
 * waypoints and back, and helpers that pick readable names and values out of labels. A label is a
 * newline-separated list of key=value entries, and BuildNameFromLabel and GetLabelK both parse it.
 * A Line keeps its coordinates as raw bytes and decodes them only on the first read of LatLons, so
 * the Line-to-waypoint conversion triggers that decoding. Pois lists and parses the PoiGroup
 * values used for selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using global::LanraVia.Geo;
using global::LanraVia.Db;
using LanraVia.Localization;
using SQLite;
using static LanraVia.Cyterix.Pois;

namespace LanraVia.Cyterix
{
    /// <summary>
    /// Pairs a vector map item with a distance. ToString reads Line.Id, so Line must be set before
    /// it is called.
    /// </summary>
    public class SortableLine
    {
        public double Distance { get; set; }
        public IVectorMapItem Line { get; set; }

        public override string ToString()
        {
            return $"{Distance} - {Line.Id}";
        }
    }

    public class Line : IVectorMapItem
    {
        public long Id { get; set; }
        public string Label { get; set; }
        public byte[] Coords { get; set; } //old android format: http://wiki.openstreetmap.org/wiki/Mapfile/KeySignature to be used for debugging other vector maps
        public int Flags { get; set; }
        public int StyleId { get; set; }

        /// <summary>
        /// Cache for the decoded Coords. Once filled it is not rebuilt, so assigning Coords after
        /// the first read of LatLons has no effect unless LatLons is also set.
        /// </summary>
        private ListLatLon _latlons = null;
        public ListLatLon LatLons
        {
            get
            {
                if (_latlons == null)
                {
                    _latlons = ListLatLon.CreateFromBytes(Coords);                    
                }
                return _latlons;
            }
            set
            {
                _latlons = value;
            }
        }
    }

    public class Poi : IVectorMapItem
    {
        public long Id { get; set; }
        public string Label { get; set; }
        public string Info { get; set; }

        public float Lat { get; set; }
        public float Lon { get; set; }

        public float Z { get; set; }
        public int Flags { get; set; }
        public int StyleId { get; set; }

        /// <summary>
        /// [Ignore] stops sqlite-net from mapping this property to a column, so Alt and the ignored
        /// members below it are not stored with the row.
        /// </summary>
        [Ignore]//Discription_LatE6,Description_LongE6, Description_Alt, PoiDescription, PoiCategories, PoiIcon2, AdditionalCategories_ID, PoiMode, aszTags, aszTagValues, TagMask,
        public float Alt { get; set; }
        [Ignore]
        public string Symbol { get; set; }
        [Ignore]
        public object More { get; set; } //unused
    }

    public static class CyterixHelper
    {
        /// <summary>
        /// The waypoint's double coordinates are narrowed to float, so some precision is lost on
        /// the way in.
        /// </summary>
        public static Poi ToPoi(this Waypoint wp, long id)
        {
            var poi = new Poi()
            {
                Id = id,
                Label = wp.Name,
                Info = wp.Info,
                Lat = (float)wp.Lat,
                Lon = (float)wp.Lon,
                Alt = (float)wp.Alt,
                Symbol = wp.Symbol,

                // Flags & Sytleid is ignored
            };
            return poi;
        }

        /// <summary>
        /// The label name uses an empty default so that an unnamed POI falls back to its Info tags,
        /// shortened by Ellipse to 20, and to "Poi" only when Info is empty too.
        /// </summary>
        public static Waypoint ToWP(this Poi poi, string url_moreinfo, RenderThemeEx rendertheme = null)
        {
            var wp = new Waypoint()
            {
                Name = BuildNameFromLabel(poi, ""),
                Info = new TagsList(poi.Info).ToInfo(url_moreinfo),
                Lat = (double)poi.Lat,
                Lon = (double)poi.Lon,
                Alt = (double)poi.Alt,
                Symbol = poi.Symbol
            };

            if (wp.Name == "")
            {
                wp.Name = BuildNameFromTags(poi, poi.Info, "Poi");
            }

            // The theme icon bytes replace wp.Symbol as a Base64 string, and Flagstyle is set to 1
            // only when that string is not empty.
            if (rendertheme != null) // set style with support for "referenced icon"
            {
                wp.Symbol = rendertheme.GetStyleIconPoi(poi).ArrayToBase64String();
                if (!string.IsNullOrEmpty(wp.Symbol))
                {
                    wp.Flagstyle = 1;
                }
            }
            return wp;
        }




        /// <summary>
        /// The link is added to the tag list as one more "MoreInfosOnline=url" entry, which is why
        /// ToInfo then gets an empty url. Only the first point of the line is used for the
        /// position, and altitude stays unset.
        /// </summary>
        public static Db.Waypoint ToWP(this Line line, string taglist, string url_moreinfo)
        {
            if(!string.IsNullOrEmpty(url_moreinfo))
            {
                HelperX.AddToString(ref taglist, ",", AppResources.MoreInfosOnline + "=" + url_moreinfo);
            }

            var wp = new Db.Waypoint()
            {
                Name = BuildNameFromLabel(line, "Way"),
                Info = new TagsList(taglist).ToInfo(""),
                Lat = line.LatLons.FirstPoint.Lat,
                Lon = line.LatLons.FirstPoint.Lon
            };
            return wp;
        }

        /// <summary>
        /// Each label line is split on '='. A "key=value" line adds its value, and a line without
        /// '=' adds the whole line, each with a ", " separator. A line with two or more '=' gives
        /// three or more parts and is skipped. For "name=Main St\nref=B1", the values Main St and
        /// B1 are added.
        /// </summary>
        public static string BuildNameFromLabel(this IVectorMapItem item, string default_when_empty = "No Name")
        {
            string name = "";
            if (!string.IsNullOrEmpty(item.Label))
            {
                var names = item.Label.Split('\n');
                foreach (var namepart in names)
                {
                    var labelparts = namepart.Split('=');
                    if (labelparts.Length == 2)
                    {
                        HelperX.AddToString(ref name, ", ", labelparts[1]);
                    }
                    else if (labelparts.Length == 1)
                    {
                        HelperX.AddToString(ref name, ", ", labelparts[0]);
                    }
                }
            }
            if (string.IsNullOrEmpty(name))
            {
                name = default_when_empty;
            }
            return name;
        }

        public static string BuildNameFromTags(this IVectorMapItem item, string tags, string default_when_empty = "No Name")
        {
            string name = "";
            if (!string.IsNullOrEmpty(tags))
            {
                name = tags.Ellipse(20, true, true);
            }
            if (string.IsNullOrEmpty(name))
            {
                name = default_when_empty;
            }
            return name;
        }

        /// <summary>
        /// Example: Label "Cafe" and Info "Cafe,amenity=cafe,x". Removing "Cafe," gives
        /// "amenity=cafe,x", and spacing the commas gives "amenity=cafe, x".
        /// </summary>
        public static void ClearPoiInfo(this Poi poi)
        {
            poi.Info = poi.Info.Replace(poi.Label + ",", "");
            poi.Info = poi.Info.Replace(",", ", ");
            poi.Info = poi.Info.Replace("  ", " ");
        }

        public static string GetLabelK(this IVectorMapItem item, string k)
        {
            return GetLabelK(item.Label, k);
        }

        /// <summary>
        /// A label without '=', or a call without a key, returns the whole label. Otherwise the
        /// keys are matched by prefix, so k "name" on "name=Bahnhof\nname:en=Station" returns
        /// "Bahnhof / Station". A value already contained in the result is skipped. If no line
        /// matches, the result is "".
        /// </summary>
        public static string GetLabelK(string itemlabel, string k)
        {
            if (string.IsNullOrEmpty(itemlabel)) return null;
            if (!itemlabel.Contains("=")) return itemlabel;

            if (string.IsNullOrEmpty(k)) return itemlabel;

            var labelsall = itemlabel.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            var r = "";
            foreach (var l in labelsall)
            {
                if (l.StartsWith(k))
                {
                    var start = l.IndexOf("=") + 1;
                    var newsub = l.Substring(start);
                    if (!r.Contains(newsub))
                    {
                        if (!string.IsNullOrEmpty(r)) r += " / ";
                        r += newsub;
                    }
                }
            }
            return r;
        }
    }
        public class HelperVecQmz
    {
        public static void DebugPrint(IEnumerable<Line> lines)
        {
            if (lines != null)
            {
                int count = 0;
                foreach (var w in lines)
                {
                    count++;
                }
            }
        }
    }
    public class Pois
    {
        /// <summary>
        /// Enum.GetValues orders the values by their underlying number. None is always dropped, and
        /// All is dropped unless including_all is set.
        /// </summary>
        public static List<PoiGroup> GetForSelection(bool including_all)
        {
            var list = new List<PoiGroup>((PoiGroup[])Enum.GetValues(typeof(PoiGroup)));
            list.Remove(PoiGroup.None);
            if (!including_all) list.Remove(PoiGroup.All);
            return list;
        }

        /// <summary>
        /// The localized names keep the order of poigroups, so an index in one list matches the
        /// same index in the other.
        /// </summary>
        public static List<string> GetForSelectionString(List<PoiGroup> poigroups)
        {
            var list = new List<string>();
            foreach (var item in poigroups)
            {
                list.Add(LocalizedStrings.LocalizeEnum(item));
            }
            return list;
        }

        /// <summary>
        /// Enum.TryParse is case-sensitive here and also accepts numeric strings. Any text that
        /// does not parse maps to PoiGroup.None.
        /// </summary>
        public static PoiGroup Parse(string poigroup)
        {
            if (Enum.TryParse(poigroup, out PoiGroup pg))
            {
                return pg;
            }
            return PoiGroup.None;
        }
        public class CurrentlyVisiblePois
        {
            public HashSet<int> StyleIdsFilter { get; set; }

            /// <summary>
            /// A null set gives null?.Count, and null &gt; 0 is false, so a null filter and an
            /// empty filter both mean no filter.
            /// </summary>
            public bool HasPoiFilter
            {
                get
                {
                    return StyleIdsFilter?.Count > 0;
                }
            }

            public float QueryZoom { get; set; }
            public float DisplayZoom { get; set; }
        }
    }
}
