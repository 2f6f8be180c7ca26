/*
 * Searches OpenStreetMap through the Overpass API for points of interest and roads, and turns the
 * XML answer into waypoint marks. Search checks that the job has an area and sends the
 * "wayatpoiont" key to FindWayAtPoint. For any other key, BuildNodeQuery turns the key and phrase
 * into an Overpass tag filter. That filter is repeated for ways, nodes and relations, limited by a
 * radius around a centre or by a bounding box, and sent as one query. Parse then reads the XML
 * into PoiMark objects. The class keeps no instance state, so each call builds its own query and
 * result object; the static members only describe the map layer.
 */
using Newtonsoft.Json;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace LanraVia.Portal
{
    /// <summary>
    /// Search for pois and ways
    /// </summary>
    public class OsmPoisOverpass : IOnlinePortal
    {
        /// <summary>
        /// The categories shown by default on the layer. This field is declared above cgi on
        /// purpose: C# runs static initializers in the order they appear in the text, so moving it
        /// below cgi would make VisiblePoiCategories get null.
        /// </summary>
        public static List<string> DefaultCategories = new List<string> { "Petrol" };

		/// <summary>
		/// Shared layer description for this portal, exposed through Map. It turns on POI rendering
		/// only, with areas, tiles and roads off, and starts with DefaultCategories as the visible
		/// categories.
		/// </summary>
		private static readonly MapItem cgi = new MapItem
        {
            Layer = 1000,
            Name = "OpenStreetMap Pois",
            Info = "https://overpass-turbo.eu" + Environment.NewLine + "OSM-Pois, Tankstellen, Unterkunft, Essen, Medizinische Versorgung etc",
            Url = "https://overpass-turbo.eu",
            Source = eSearchWhere.OsmOverpass.ToString(),
            Flags = 98816,
            Vecmapsettings = new VecmapSettings
            {
                VisiblePoiCategories = DefaultCategories,
                LevelOfDetail = eLevelOfDetail.Full,
                RenderTheme = "osmarender.xml",
                RenderAreas = false,
                RenderTiles = false,
                RenderRoads = false,
                RenderPois = true
            }
        };

		public static MapItem Map => OsmPoisOverpass.cgi;

		public string Description => "Online Osm-Overpass nach Pois durchsuchen";


        public async Task<SearchResults> FindEverythingInArea(SearchJob thissearch)
        {
            return null;
        }

		/// <summary>
		/// Explicit interface implementation, so it can only be called through an IOnlinePortal
		/// reference. The job's Key picks the filter (see BuildNodeQuery), its Phrase narrows it
		/// further, and either Radius_meter with Center or PointsInArea sets where to look.
		/// </summary>
		async Task<SearchResults> IOnlinePortal.Search(SearchJob thissearch)
        {
            SearchResults res = null;
            // The job is rejected only when all three area inputs are missing at once. Any one of
            // a Center, a non-zero radius or a PointsInArea lets the search go on. The error
            // result returned here does not carry the job's Tag.
            if (thissearch.Center == null && thissearch.Radius_meter == 0.0 && thissearch.PointsInArea == null)
            {
                return new SearchResults
                {
                    ErrorMessage = AppResources.SarchErrorNoArea
                };
            }
            else if (thissearch.Key == "wayatpoiont")
            {
                // Road lookup uses its own query and parse mode, and returns before the POI query
                // below is built.
                return await FindWayAtPoint(thissearch);
            }
            else
            {
                res = new SearchResults();
                // The order of this list decides two things: the order of the sub-queries in the
                // union, and the order in which Parse collects results. Marks come back grouped as
                // all ways, then all nodes, then all relations, whatever order the server listed
                // them in.
                List<string> osm_types = new List<string>
                {
                    "way",
                    "node",
                    "relation"
                };
                string tags = BuildNodeQuery(thissearch.Key, thissearch.Phrase);
                string query = "";
                string overpass;
                // The radius form takes priority over the bounding box when both are given. The
                // radius is rounded to whole metres by ToString("0"), so 1234.6 becomes "1235".
                if (thissearch.Radius_meter > 0.0 && thissearch.Center.IsOk)
                {
                    // Overpass "around" filter: radius in metres, then latitude, then longitude.
                    // For key "Petrol" with no phrase and radius 5000, the way part reads
                    // "way[amenity=fuel](around:5000,<lat>,<lon>);", and the node and relation
                    // parts follow the same pattern.
                    overpass = "{0}{1}(around:{2},{3},{4});";
                    foreach (string type in osm_types)
                    {
                        query += string.Format(overpass, type, tags, thissearch.Radius_meter.ToString("0"), Units.FormatDouble5US(thissearch.Center.Latitude), Units.FormatDouble5US(thissearch.Center.Longitude));
                    }
                }
                else if (thissearch.PointsInArea != null)
                {
                    // Overpass bounding box order is south, west, north, east. The arguments below
                    // are passed in exactly that order from PointsInArea.
                    overpass = "{0}{1}({2},{3},{4},{5});";
                    foreach (string type in osm_types)
                    {
                        query += string.Format(overpass, type, tags, Units.FormatDouble5US(thissearch.PointsInArea.South), Units.FormatDouble5US(thissearch.PointsInArea.West), Units.FormatDouble5US(thissearch.PointsInArea.North), Units.FormatDouble5US(thissearch.PointsInArea.East));
                    }
                }
                // The sub-queries are wrapped in "( ... );" so Overpass returns their union. "out
                // center" makes ways and relations carry a center element, which Parse reads as
                // their position. A positive MaxResults adds a count after it, for example "out
                // center 50;", which caps the elements returned. Zero or a negative value leaves
                // the output unlimited.
                string query2 = string.Concat("https://lz4.overpass-api.de/api/interpreter?", string.Format("data=({0});out center{1};", query, (thissearch.MaxResults > 0) ? (" " + thissearch.MaxResults) : ""));
                HelperWeb.DownloadResult dr2 = await HelperWeb.DownloadAsyncResult(query2, HelperWeb.eWhat.xml);
                // Parse fills res in place. On a failed download it copies the error message and
                // adds no marks.
                Parse(dr2, res, osm_types);
            }
            // Copies the job's Tag onto the result on both the radius and the bounding-box path.
            res.Tag = thissearch.Tag;
            return res;
        }
        /// <summary>
        /// A new list is built on every get, so a caller that changes the returned list affects no
        /// other caller. Each Key here has a matching case in BuildNodeQuery, and it is that case,
        /// not Hint, that decides the filter sent to Overpass. For example, Toilet's Hint is
        /// "toilet", while the query uses amenity~'ablutions|abattoir|wc|toilets'. The keys "996",
        /// "997" and "998" are free-text modes that use the search phrase as described in their
        /// hints.
        /// </summary>
        public List<Category> Categories
        {
            get
            {
                List<Category> list = new List<Category>
                {
                    new Category
                    {
                        Key = "Petrol",
                        Label = AppResources.enum_PoiGroup_Petrol,
                        Icon = "amenity=fuel",
                        Hint = "amenity~'fuel'"
                    },
                    new Category
                    {
                        Key = "Camping",
                        Label = AppResources.enum_PoiGroup_Camping,
                        Icon = "tourism=camp_site",
                        Hint = "tourism~'camp_site|chalet'"
                    },
                    new Category
                    {
                        Key = "Caravan",
                        Label = "Caravan",
                        Icon = "tourism=caravan_site",
                        Hint = "tourism~'caravan_site'"
                    },
                    new Category
                    {
                        Key = "Accommodation",
                        Label = AppResources.enum_PoiGroup_Accommodation,
                        Icon = "tourism=hotel",
                        Hint = "tourism~'guest_house|hostel|hotel|motel'"
                    },
                    new Category
                    {
                        Key = "Supermarket",
                        Label = AppResources.enum_PoiGroup_Supermarket,
                        Icon = "shop=supermarket",
                        Hint = "shop=supermarket"
                    },
                    new Category
                    {
                        Key = "Toilet",
                        Label = AppResources.enum_PoiGroup_Toilet,
                        Icon = "amenity=toilets",
                        Hint = "toilet"
                    },
                    new Category
                    {
                        Key = "Health",
                        Label = AppResources.enum_PoiGroup_Health,
                        Icon = "amenity=hospital",
                        Hint = "amenity~'doctors|dentist|hospital|pharmacy|clinic'"
                    },
                    new Category
                    {
                        Key = "ATM",
                        Label = AppResources.enum_PoiGroup_ATM,
                        Icon = "amenity=atm"
                    },
                    new Category
                    {
                        Key = "Bank",
                        Label = AppResources.enum_PoiGroup_Bank,
                        Icon = "amenity=bank"
                    },
                    new Category
                    {
                        Key = "Restaurant",
                        Label = AppResources.enum_PoiGroup_Eating_Drinking,
                        Icon = "amenity=restaurant",
                        Hint = "amenity~'restaurant|fast_food|bar'"
                    },
                    new Category
                    {
                        Key = "Shopping",
                        Label = AppResources.enum_PoiGroup_Shopping,
                        Icon = "shop=shopping",
                        Hint = "shop"
                    },
                    new Category
                    {
                        Key = "E_Charging",
                        Label = AppResources.enum_PoiGroup_E_Charging,
                        Icon = "amenity=charging_station",
                        Hint = "amenity~'charging_station'"
                    },
                    new Category
                    {
                        Key = "Parking",
                        Label = AppResources.enum_PoiGroup_Parking,
                        Icon = "amenity=parking",
                        Hint = "amenity~'parking'"
                    },
                    new Category
                    {
                        Key = "SpeedCamera",
                        Label = "Speed cameras",
                        Icon = "highway=speed_camera"
                    },
                    new Category
                    {
                        Key = "Wikipedia",
                        Label = "Wikipedia",
                        Icon = "amenity=wikipedia",
                        Hint = ""
                    },
                    new Category
                    {
                        Key = "996",
                        Label = "Any Name",
                        Hint="Searches only in Name-field, also substrings, not case-sensitiv"
                    },
                    new Category
                    {
                        Key = "997",
                        Label = "Any Value",
                        Hint="Searches in values of all tags, eg. 'no' finds 'access=no', 'public=no'"
                    },
                    new Category
                    {
                        Key = "998",
                        Label = "Key or Key=Value",
                        Hint="Searches for keys or keys=value.\n'tourism' finds 'tourism=hotel\ntourism='guest_house' etc or 'shop=doityourself' finds all diy-shops\nFor all tags/values see https://taginfo.openstreetmap.org/"
                    }
                };
                return list;
            }
        }

        /// <summary>
        /// An alternative category list with group entries, each followed by numeric sub-entries
        /// (101 to 505) whose labels start with three spaces. Every key in it also has a case in
        /// BuildNodeQuery.
        /// </summary>
        public List<Category> Categories_old
        {
            get
            {
                List<Category> list = new List<Category>
                {
                    new Category
                    {
                        Key = "Accommodation",
                        Label = AppResources.enum_PoiGroup_Accommodation,
                        Icon = "tourism=hotel",
                        Hint = "tourism~'guest_house|hostel|hotel|motel'"
                    },
                    new Category
                    {
                        Key = "103",
                        Label = "   Guesthouse"
                    },
                    new Category
                    {
                        Key = "104",
                        Label = "   Hostel"
                    },
                    new Category
                    {
                        Key = "105",
                        Label = "   Hotel"
                    },
                    new Category
                    {
                        Key = "106",
                        Label = "   Motel"
                    },
                    new Category
                    {
                        Key = "107",
                        Label = "   Information"
                    },
                    new Category
                    {
                        Key = "Camping",
                        Label = AppResources.enum_PoiGroup_Camping,
                        Icon = "tourism=camp_site",
                        Hint = "tourism~'camp_site|chalet'"
                    },
                    new Category
                    {
                        Key = "Caravan",
                        Label = "Caravan",
                        Icon = "tourism=caravan_site",
                        Hint = "tourism~'caravan_site'"
                    },
                    new Category
                    {
                        Key = "101",
                        Label = "   Campsite"
                    },
                    new Category
                    {
                        Key = "102",
                        Label = "   Caravansite"
                    },
                    new Category
                    {
                        Key = "Restaurant",
                        Label = AppResources.enum_PoiGroup_Eating_Drinking,
                        Icon = "amenity=restaurant",
                        Hint = "amenity~'restaurant|fast_food|bar'"
                    },
                    new Category
                    {
                        Key = "201",
                        Label = "   Restaurant"
                    },
                    new Category
                    {
                        Key = "202",
                        Label = "   Fastfood"
                    },
                    new Category
                    {
                        Key = "203",
                        Label = "   Bar"
                    },
                    new Category
                    {
                        Key = "Shopping",
                        Label = AppResources.enum_PoiGroup_Shopping,
                        Icon = "shop=shopping",
                        Hint = "shop"
                    },
                    new Category
                    {
                        Key = "Supermarket",
                        Label = AppResources.enum_PoiGroup_Supermarket,
                        Icon = "shop=supermarket",
                        Hint = "shop=supermarket"
                    },
                    new Category
                    {
                        Key = "301",
                        Label = "   Do it yourself"
                    },
                    new Category
                    {
                        Key = "302",
                        Label = "   Food"
                    },
                    new Category
                    {
                        Key = "Petrol",
                        Label = AppResources.enum_PoiGroup_Petrol,
                        Icon = "amenity=fuel",
                        Hint = "amenity~'fuel'"
                    },
                    new Category
                    {
                        Key = "E_Charging",
                        Label = AppResources.enum_PoiGroup_E_Charging,
                        Icon = "amenity=charging_station",
                        Hint = "amenity~'charging_station'"
                    },
                    new Category
                    {
                        Key = "Parking",
                        Label = AppResources.enum_PoiGroup_Parking,
                        Icon = "amenity=parking",
                        Hint = "amenity~'parking'"
                    },
                    new Category
                    {
                        Key = "Health",
                        Label = AppResources.enum_PoiGroup_Health,
                        Icon = "amenity=hospital",
                        Hint = "amenity~'doctors|dentist|hospital|pharmacy|clinic'"
                    },
                    new Category
                    {
                        Key = "501",
                        Label = "   Doctors"
                    },
                    new Category
                    {
                        Key = "502",
                        Label = "   Dentist"
                    },
                    new Category
                    {
                        Key = "503",
                        Label = "   Hospital"
                    },
                    new Category
                    {
                        Key = "504",
                        Label = "   Pharmacy"
                    },
                    new Category
                    {
                        Key = "505",
                        Label = "   Clinic"
                    },
                    new Category
                    {
                        Key = "Wikipedia",
                        Label = "Wikipedia",
                        Icon = "wikipedia",
                        Hint=""
                    },
                    new Category
                    {
                        Key = "996",
                        Label = "Any Name",
                        Hint="Searches only in Name-field, also substrings, not case-sensitiv"
                    },
                    new Category
                    {
                        Key = "997",
                        Label = "Any Value",
                        Hint="Searches in values of all tags, eg. 'no' finds 'access=no', 'public=no'"
                    },
                    new Category
                    {
                        Key = "998",
                        Label = "Key or Key=Value",
                        Hint="Searches for keys or keys=value.\n'tourism' finds 'tourism=hotel\ntourism='guest_house' etc or 'shop=doityourself' finds all diy-shops\nFor all tags/values see https://taginfo.openstreetmap.org/"
                    }
                };
                return list;
            }
        }

        public List<Category> Categories2 => null;

		public string Label2 => string.Empty;

		/// <summary>
		/// Turns an Overpass XML answer into marks. Elements are read per type name in the order of
		/// osm_types, and each one becomes one PoiMark. With highwaysearch set, the loop also works
		/// out a short road description from selected tags.
		/// </summary>
		private void Parse(HelperWeb.DownloadResult response, SearchResults results, List<string> osm_types, bool highwaysearch = false)
        {
            // A null XML result means the download or XML parse failed. The server's or helper's
            // message is passed on and Marks are left as they were.
            if (response.ResultAsXml == null)
            {
                results.ErrorMessage = response.ErrorMessage;
                return;
            }
            XElement doc = response.ResultAsXml;
            foreach (string type in osm_types)
            {
                foreach (XElement way in doc.Elements(type.ToString()))
                {
                    PoiMark poiMark = new PoiMark();
                    poiMark.Source = "@osmoverpass";
                    poiMark.Info = "";
                    List<string> links = new List<string>();
                    string osm_symbol = "";
                    // Keys whose key=value pairs make up the mark's Symbol, which is built further
                    // down with a comma separator.
                    List<string> list = new List<string>
                    {
                        "highway",
                        "amenity",
                        "tourism",
                        "shop"
                    };
                    string neededTags = "";
                    // Road-describing keys. Their values are proper-cased and collected into
                    // neededTags, separated by ", ", and are used only in highway-search mode.
                    List<string> auto_infos = new List<string>
                    {
                        "highway",
                        "tracktype",
                        "surface",
                        "smoothness"
                    };
                    foreach (XElement tag in way.Elements("tag"))
                    {
                        string key = (string)tag.Attribute("k");
                        string value = (string)tag.Attribute("v");
                        switch (key)
                        {
                            // "name", "ref" and "maxspeed" all write to Name, so whichever of them
                            // comes last in the element's tag order wins. A way tagged
                            // name=Hauptstraße and then maxspeed=50 ends up named "50".
                            case "name":
                            case "ref":
                            case "maxspeed":
                                poiMark.Name = value;
                                break;
                            // Amenity values go into Info with no key prefix and one per line.
                            // They are not treated as links.
                            case "amenity":
                                poiMark.Info = poiMark.Info + value + "\n";
                                break;
                            default:
                                if (key == "wikipedia")
                                {
                                    string[] infos = value.Split(':');
                                    if (infos.Length == 2)
                                    {
                                        links.Add(HelperX.HtmlLink(string.Format("https://{0}.wikipedia.org/wiki/{1}", infos[0], infos[1].Replace(" ", "_")), key + "=" + value, false));
                                    }
                                    else
                                    {
                                        PoiMark poiMark3 = poiMark;
                                        poiMark3.Info += key + "=" + value + "\n";
                                    }
                                }
                                else if (key == "wikidata")
                                {
                                    links.Add(HelperX.HtmlLink(string.Format("https://www.wikidata.org/wiki/{0}", value), key + "=" + value, false));
                                }
                                else
                                {
                                    // Every other value is offered to HtmlLink as a possible link.
                                    // When HtmlLink returns null, the pair is kept as "key=value"
                                    // text in Info instead.
                                    string link = HelperX.HtmlLink(value, null, false);
                                    if (link != null)
                                    {
                                        links.Add(link);
                                    }
                                    else
                                    {
                                        PoiMark poiMark2 = poiMark;
                                        poiMark2.Info += key + "=" + value + "\n";
                                    }
                                }
                                break;
                        }
                        // These two checks run for every tag, including name and amenity, after
                        // the switch has handled it. So amenity=fuel both lands in Info and adds
                        // to the Symbol.
                        if (list.Contains(key))
                        {
                            HelperX.AddToString(ref osm_symbol, ",", key + "=" + value);
                        }
                        if (auto_infos.Contains(key))
                        {
                            HelperX.AddToString(ref neededTags, ", ", value.ToProperCase(true));
                        }
                    }
                    poiMark.Symbol = osm_symbol;
                    // Nodes carry lat and lon on the element itself. Ways and relations only have
                    // a position through the center child that "out center" asks for.
                    if (type == "node")
                    {
                        poiMark.Lat = HelperXml.XeAttributeDouble(way, "lat");
                        poiMark.Lon = HelperXml.XeAttributeDouble(way, "lon");
                    }
                    else
                    {
                        XElement center = way.Element("center");
                        poiMark.Lat = HelperXml.XeAttributeDouble(center, "lat");
                        poiMark.Lon = HelperXml.XeAttributeDouble(center, "lon");
                    }
                    // When an id is present, a link to the object's page on openstreetmap.org is
                    // always added. This makes links non-empty, so Info is turned into HTML below.
                    // If the id does not parse as a number, OriginalId stays 0.
                    string oid = HelperXml.XeAttribute(way, "id");
                    long orignalId = 0L;
                    if (!string.IsNullOrEmpty(oid))
                    {
                        links.Add(HelperX.HtmlLink("https://www.openstreetmap.org/" + type + "/" + oid, null, false));
                        long.TryParse(oid, out orignalId);
                        poiMark.OriginalId = orignalId;
                    }
                    if (links.Count > 0)
                    {
                        // Builds the HTML form of Info. The plain Info text is HTML-encoded and
                        // its newlines become <br>, then the links follow, separated by <p>. The
                        // encoding step stops tag values containing "<" or "&" from breaking the
                        // markup.
                        string linkinfo = string.Join("<p>", links.ToArray());
                        linkinfo = string.Format("<html>{0}<p>{1}</html>", WebUtility.HtmlEncode(poiMark.Info).Replace("\n", "<br>"), linkinfo);
                        poiMark.Info = linkinfo;
                    }
                    if (string.IsNullOrEmpty(poiMark.Name))
                    {
                        // Objects without a name, ref or maxspeed are named after their type and
                        // id, such as "node123456". With no id, the name is just the type.
                        poiMark.Name = type + oid;
                    }
                    // Marks whose coordinate fails the IsOk check are dropped from the results.
                    // This covers a way or relation that came back without a center. Their id is
                    // still used for the mark's fields.
                    if (poiMark.Coordinate.IsOk)
                    {
                        results.Marks.Add(new WaypointEx(poiMark, null, orignalId));
                    }
                    // Everything below runs only for the highway search.
                    if (!highwaysearch)
                    {
                        continue;
                    }
                    // In highway mode, a name shorter than two characters is blanked, and Info is
                    // replaced by the collected road tags, such as "Track, Grade2, Gravel".
                    if (poiMark.Name.Length < 2)
                    {
                        poiMark.Name = "";
                    }
                    poiMark.Info = neededTags;
                }
            }
        }

        /// <summary>
        /// Returns the Overpass tag filter, made of square-bracket clauses that are placed directly
        /// after the element type in the query. Category keys map to fixed filters, and a non-blank
        /// phrase then adds a case-insensitive name regex. For example, "Petrol" with "Shell" gives
        /// "[amenity=fuel][name~'Shell',i]". An unknown key gives only the name filter, or an empty
        /// string with no phrase, which puts no tag limit on the search.
        /// </summary>
        private string BuildNodeQuery(string key, string phrase)
        {
            string tags = "";
            switch (key)
            {
                case "Accommodation":
                    tags = "[tourism~'guest_house|hostel|hotel|motel']";
                    break;
                case "Camping":
                    tags = "[tourism~'camp_site|chalet']";
                    break;
                case "Caravan":
                    tags = "[tourism='caravan_site']";
                    break;
                case "101":
                    tags = "[tourism~'camp_site|chalet']";
                    break;
                case "102":
                    tags = "[tourism='caravan_site']";
                    break;
                case "103":
                    tags = "[tourism='guest_house']";
                    break;
                case "104":
                    tags = "[tourism=hostel]";
                    break;
                case "105":
                    tags = "[tourism=hotel]";
                    break;
                case "106":
                    tags = "[tourism=motel]";
                    break;
                case "107":
                    tags = "[tourism=information]";
                    break;
                case "Restaurant":
                    tags = "[amenity~'restaurant|fast_food|bar']";
                    break;
                case "201":
                    tags = "[amenity=restaurant]";
                    break;
                case "202":
                    tags = "[amenity='fast_food']";
                    break;
                case "203":
                    tags = "[amenity=bar]";
                    break;
                case "400":
                    tags = "[amenity~'fuel|parking|charging_station']";
                    break;
                case "Petrol":
                    tags = "[amenity=fuel]";
                    break;
                case "E_Charging":
                    tags = "[amenity=charging_station]";
                    break;
                case "Parking":
                    tags = "[amenity=parking]";
                    break;
                case "Supermarket":
                    tags = "[shop=supermarket]";
                    break;
                case "Shopping":
                    tags = "[shop]";
                    break;
                case "Toilet":
                    tags = "[amenity~'ablutions|abattoir|wc|toilets']";
                    break;
                case "SpeedCamera":
                    tags = "[highway=speed_camera]";
                    break;
                case "ATM":
                    tags = "[amenity=atm]";
                    break;
                case "Bank":
                    tags = "[amenity~'bank|bureau_de_change']";
                    break;
                case "301":
                    tags = "[shop=food]";
                    break;
                case "302":
                    tags = "[shop=doityourself]";
                    break;
                case "Health":
                    tags = "[amenity~'doctors|dentist|hospital|pharmacy|clinic']";
                    break;
                case "501":
                    tags = "[amenity=doctors]";
                    break;
                case "502":
                    tags = "[amenity=dentist]";
                    break;
                case "503":
                    tags = "[amenity=hospital]";
                    break;
                case "504":
                    tags = "[amenity=pharmacy]";
                    break;
                case "505":
                    tags = "[amenity=clinic]";
                    break;
                case "Wikipedia":
                    tags = "[wikipedia]";
                    break;
                case "601":
                    tags = "[wikipedia~'de:.']";
                    break;
                case "996":
                    // Name-only search. The phrase is used as a case-insensitive regular
                    // expression on the name tag, so partial names match too. The phrase goes in
                    // without escaping, so a quote or regex character in it changes the query's
                    // meaning.
                    return "[name~'" + phrase + "',i]";
                case "997":
                    if (!string.IsNullOrWhiteSpace(phrase))
                    {
                        // Any-key, value-regex filter: "no" gives "[~'.'~'no']", which matches
                        // objects where any tag's value contains "no". A blank phrase returns an
                        // empty filter. The name-filter step below is skipped because of the early
                        // return.
                        tags = "[~'.'~'" + phrase + "']";
                    }
                    phrase = "";
                    return tags;
                case "998":
                    if (!string.IsNullOrWhiteSpace(phrase))
                    {
                        // The phrase is placed inside double quotes as a single clause, so
                        // "tourism" gives ["tourism"]. A blank phrase falls back to "[~'.'~'.']",
                        // which matches any object that has at least one tag.
                        return "[\"" + phrase + "\"]";
                    }
                    return "[~'.'~'.']";
            }
            if (!string.IsNullOrWhiteSpace(phrase))
            {
                tags += string.Format("[name~'{0}',i]", phrase);
            }
            return tags;
        }
        /// <summary>
        /// Finds roads near Center, meaning any way with a highway tag within Radius_meter. Center
        /// must be set, because its coordinates are read directly without a null check. The answer
        /// is parsed in highway mode and, when any marks were found, sorted by distance from
        /// Center.
        /// </summary>
        public async Task<SearchResults> FindWayAtPoint(SearchJob thissearch)
        {
            // The 99 caps the answer at 99 ways. "tags" leaves out node lists and keeps tags and
            // center. The radius is formatted in the same US format used for the coordinates.
            string query = string.Format("data=(way[highway](around:{0},{1},{2}););out center tags {3};", Units.FormatDouble5US(thissearch.Radius_meter), Units.FormatDouble5US(thissearch.Center.Latitude), Units.FormatDouble5US(thissearch.Center.Longitude), 99);
            // The URL is escaped here before download, because the query text contains brackets,
            // commas and spaces.
            HelperWeb.DownloadResult response = await HelperWeb.DownloadAsyncResult(Uri.EscapeUriString("https://lz4.overpass-api.de/api/interpreter?" + query), HelperWeb.eWhat.xml);
            SearchResults results = new SearchResults();
            // Only "way" elements are read, which matches the query, since it asks for ways alone.
            Parse(response, results, new List<string> { "way" }, true);
            if (results.HasResult)
            {
                // Sorting by distance from the search point puts the nearest road first.
                results.SortDistance(thissearch.Center);
            }
            // Unlike an error result from Search, this path always copies the job's Tag onto the
            // results, whether or not anything was found.
            results.Tag = thissearch.Tag;
            return results;
        }
    }
}
