/*
 * Builds a Nominatim request from a SearchJob, downloads it and turns the JSON answer into
 * SearchResults. The constructor's flag fixes the direction for the object's lifetime. Search
 * checks the input, builds the URL and stores it on the job, then downloads it. ParseData then
 * builds one WaypointEx mark per place through ToAddress and ToWaypoint. After any download,
 * successful or not, the job's Tag is copied onto the result.
 */
using Lang = LanraVia.Localization.AppResources;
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
    /// Places by name (search) or the address at a point (reverse, detail by ZoomLevel) from the
    /// OpenStreetMap Nominatim service.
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

        public List<Category> Categories => new List<Category>()
        {
            new Category() { Key = "nominatim", Label = "OpenStreetMap", Icon = "osm16_node" },
        };

        public List<Category> Categories2 => null;

        public string Label2 => "";

        async Task<SearchResults> IOnlinePortal.Search(SearchJob thissearch)
        {
            string url;
            if (_reverse)
            {
                // Without a usable center there is nothing to reverse, so no request is made.
                if (!Coordinate.IsCoordinateOk(thissearch.Center))
                    return new SearchResults() { ErrorMessage = Lang.SarchErrorNoArea };
                url = string.Format("{0}reverse?format=jsonv2&addressdetails=1&lat={1}&lon={2}&zoom={3}&accept-language={4}", Server,
                    Units.FormatDouble5US(thissearch.Center.Latitude), Units.FormatDouble5US(thissearch.Center.Longitude),
                    thissearch.ZoomLevel, AppResources.ResourceLanguage);
            }
            else
            {
                // A blank phrase ends the search with an empty ErrorMessage before any request is
                // sent.
                if (string.IsNullOrWhiteSpace(thissearch.Phrase))
                    return new SearchResults() { ErrorMessage = "" };
                // The phrase is escaped so that spaces and '&' stay inside q, and limit caps the
                // answer at MaxResults places.
                url = string.Format("{0}search?format=jsonv2&addressdetails=1&q={1}&limit={2}&accept-language={3}", Server,
                    Uri.EscapeDataString(thissearch.Phrase), thissearch.MaxResults, AppResources.ResourceLanguage);
                // Places around the center come first; others are still found.
                if (thissearch.Radius_meter > 0 && Coordinate.IsCoordinateOk(thissearch.Center))
                {
                    var la = new LocationArea(thissearch.Center, thissearch.Radius_meter);
                    // The viewbox takes the corners of the area of Radius_meter around Center, in
                    // the order west, north, east, south.
                    url += string.Format("&viewbox={0},{1},{2},{3}", Units.FormatDouble5US(la.West), Units.FormatDouble5US(la.North),
                        Units.FormatDouble5US(la.East), Units.FormatDouble5US(la.South));
                }
            }
            // The URL is stored on the job before the download, so it is there even when the
            // download fails.
            thissearch.Url = url;

            var result = await HelperWeb.DownloadAsyncResult(thissearch.Url, HelperWeb.eWhat.text);
            // A failed download becomes its own error message, so ParseData only sees a body that
            // arrived.
            var r = result.IsOk ? ParseData(result.ResultAsString) : new SearchResults() { ErrorMessage = result.ErrorMessage };
            r.Tag = thissearch.Tag;
            return r;
        }

        /// <summary>
        /// A reverse answer is one object and gives the Address; a search answers a list, one mark
        /// per place, each carrying its address.
        /// </summary>
        SearchResults ParseData(string json)
        {
            var result = new SearchResults() { Marks = new List<IMarkEx>() };
            try
            {
                var token = JToken.Parse(json);
                if (token is JObject one)
                {
                    // An object with an 'error' member is taken as a failure: its text becomes
                    // ErrorMessage and Marks stays empty.
                    if (one["error"] != null)
                    {
                        result.ErrorMessage = (string)one["error"];
                        return result;
                    }
                    // The one reverse address goes both onto the results and onto the single mark.
                    result.Address = ToAddress(one);
                    result.Marks.Add(new WaypointEx(ToWaypoint(one, result.Address), null));
                }
                else
                {
                    // Each array element is cast to JObject, and an element of another kind
                    // throws. The catch then keeps the marks added so far along with the error
                    // message. An empty array gives no marks and no error.
                    foreach (JObject place in token)
                        result.Marks.Add(new WaypointEx(ToWaypoint(place, ToAddress(place)), null));
                }
            }
            catch (Exception ex)
            {
                result.ErrorMessage = HelperX.CreateExeptionMessage(ex);
            }
            return result;
        }

        static Address ToAddress(JObject place)
        {
            // A place without 'address' gives null here, so the ?. steps yield null City, Country
            // and CountryCode instead of throwing, while Default still comes from display_name.
            // City takes the first present of city, town, village and municipality. A country_code
            // of 'de' becomes 'DE'.
            var a = place["address"];
            return new Address
            {
                Default = (string)place["display_name"],
                City = (string)a?["city"] ?? (string)a?["town"] ?? (string)a?["village"] ?? (string)a?["municipality"],
                Country = (string)a?["country"],
                CountryCode = ((string)a?["country_code"])?.ToUpperInvariant()
            };
        }

        static Waypoint ToWaypoint(JObject place, Address address)
        {
            // An unnamed place is named by its address's Short form. lat and lon are read as
            // strings and converted by Units.StringToDouble.
            var name = (string)place["name"];
            var wp = new Waypoint
            {
                Name = string.IsNullOrEmpty(name) ? address.Short : name,
                Lat = Units.StringToDouble((string)place["lat"]),
                Lon = Units.StringToDouble((string)place["lon"]),
                Symbol = "osm16_node",
                Source = "https://www.openstreetmap.org",
                Info = address.Long
            };
            // Coordinate is read, changed and assigned back, so the waypoint holds the address
            // whichever way the property stores its value.
            var coo = wp.Coordinate;
            coo.More.Address = address;
            wp.Coordinate = coo;
            return wp;
        }
    }
}
