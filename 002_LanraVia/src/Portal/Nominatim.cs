using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Portal
{
    /// <summary>
    /// OpenStreetMap's geocoder: places by name, or (reverse) the address at the search center,
    /// as detailed as the zoom level asks.
    /// </summary>
    public class Nominatim : IOnlinePortal
    {
        const string Server = "https://nominatim.openstreetmap.org/";

        readonly bool _reverse;

        public Nominatim(bool reverse)
        {
            _reverse = reverse;
        }

        public string Description => "OpenStreetMap Nominatim";

        public List<Category> Categories => null;

        public List<Category> Categories2 => null;

        public string Label2 => "";

        public async Task<SearchResults> Search(SearchJob thissearch)
        {
            string url;
            if (_reverse)
            {
                if (!Coordinate.IsCoordinateOk(thissearch.Center))
                {
                    return new SearchResults() { ErrorMessage = AppResources.SarchErrorNoArea };
                }
                // Nominatim's zoom runs from 3 (country) to 18 (building).
                var zoom = Math.Max(3, Math.Min(18, thissearch.ZoomLevel > 0 ? thissearch.ZoomLevel : 18));
                url = Server + "reverse?format=jsonv2&lat=" + Units.FormatDouble5US(thissearch.Center.Latitude)
                    + "&lon=" + Units.FormatDouble5US(thissearch.Center.Longitude) + "&zoom=" + zoom.ToString();
            }
            else
            {
                if (string.IsNullOrWhiteSpace(thissearch.Phrase))
                {
                    return new SearchResults() { ErrorMessage = "" };
                }
                url = Server + "search?format=jsonv2&q=" + Uri.EscapeDataString(thissearch.Phrase) + "&limit=" + thissearch.MaxResults.ToString();
                if (thissearch.Radius_meter > 0 && Coordinate.IsCoordinateOk(thissearch.Center))
                {
                    var la = new LocationArea(thissearch.Center, thissearch.Radius_meter);
                    url += "&viewbox=" + Units.FormatDouble5US(la.West) + "," + Units.FormatDouble5US(la.North)
                        + "," + Units.FormatDouble5US(la.East) + "," + Units.FormatDouble5US(la.South);
                }
            }
            url += "&accept-language=" + AppResources.ResourceLanguage;
            thissearch.Url = url;

            var result = await HelperWeb.DownloadAsyncResult(thissearch.Url, HelperWeb.eWhat.text);
            SearchResults r;
            if (!result.IsOk)
            {
                r = new SearchResults() { ErrorMessage = result.ErrorMessage };
            }
            else
            {
                r = _reverse ? ParseReverse(result.ResultAsString) : ParseSearch(result.ResultAsString);
            }
            r.Tag = thissearch.Tag;
            return r;
        }

        SearchResults ParseSearch(string json)
        {
            var r = new SearchResults();
            try
            {
                foreach (var place in JArray.Parse(json))
                {
                    var wp = ToWaypoint((JObject)place);
                    r.Marks.Add(new WaypointEx(wp, null));
                }
            }
            catch (Exception ex)
            {
                r.ErrorMessage = HelperX.CreateExeptionMessage(ex, true, null);
            }
            return r;
        }

        /// <summary>
        /// The address, and the place it belongs to as a mark.
        /// </summary>
        SearchResults ParseReverse(string json)
        {
            var r = new SearchResults();
            try
            {
                var place = JObject.Parse(json);
                if (place["error"] != null)
                {
                    r.ErrorMessage = (string)place["error"];
                    return r;
                }
                r.Address = ToAddress(place);
                r.Marks.Add(new WaypointEx(ToWaypoint(place), null));
            }
            catch (Exception ex)
            {
                r.ErrorMessage = HelperX.CreateExeptionMessage(ex, true, null);
            }
            return r;
        }

        static Address ToAddress(JObject place)
        {
            var a = place["address"] as JObject;
            return new Address
            {
                Default = (string)place["display_name"],
                City = (string)a?["city"] ?? (string)a?["town"] ?? (string)a?["village"] ?? (string)a?["municipality"],
                Country = (string)a?["country"],
                CountryCode = ((string)a?["country_code"])?.ToUpper()
            };
        }

        static Waypoint ToWaypoint(JObject place)
        {
            var name = (string)place["name"];
            var wp = new Waypoint
            {
                Name = string.IsNullOrEmpty(name) ? (string)place["display_name"] : name,
                Info = (string)place["display_name"],
                Lat = Units.StringToDouble((string)place["lat"]),
                Lon = Units.StringToDouble((string)place["lon"]),
                Symbol = "osm",
                Source = "@nominatim/" + (string)place["osm_type"] + "/" + (string)place["osm_id"]
            };
            var coo = wp.Coordinate;
            coo.More.Address = ToAddress(place);
            wp.Coordinate = coo;
            return wp;
        }
    }
}
