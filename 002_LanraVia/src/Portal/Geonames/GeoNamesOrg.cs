/*
 * Finds place names inside the area around the search center through the geonames.org searchJSON
 * service and turns each place into a WaypointEx. Search checks the area, fills the URL with the
 * bounds, the job's MaxResults, the resource language and an optional name prefix, downloads the
 * answer and passes it to ParseData. ParseData reads the JSON, turns a status object into an error
 * result and builds one PoiMark per place.
 */
using Lang = LanraVia.Localization.AppResources;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Portal.Geonames
{
    /// <summary>
    /// Place names around a point from the geonames.org web service.
    /// </summary>
    public class GeoNamesOrg : IOnlinePortal
    {
        /// <summary>
        /// The bounds go in the order north, south, east, west, then maxRows, the language and the
        /// user name.
        /// </summary>
        const string Url = "http://api.geonames.org/searchJSON?north={0}&south={1}&east={2}&west={3}&maxRows={4}&lang={5}&username={6}";

        public string Description => "GeoNames.org";

        public List<Category> Categories => new List<Category>()
        {
            new Category() { Key = "geonames", Label = "GeoNames", Icon = "geonames" },
        };

        public List<Category> Categories2 => null;

        public string Label2 => "";

        async Task<SearchResults> IOnlinePortal.Search(SearchJob thissearch)
        {
            // Without a radius or a usable center there is no area, so no request is sent.
            if (thissearch.Radius_meter == 0 || Coordinate.IsCoordinateOk(thissearch.Center) == false)
            {
                return new SearchResults() { ErrorMessage = Lang.SarchErrorNoArea };
            }

            var la = new LocationArea(thissearch.Center, thissearch.Radius_meter);
            var url = string.Format(Url, Units.FormatDouble5US(la.North), Units.FormatDouble5US(la.South),
                Units.FormatDouble5US(la.East), Units.FormatDouble5US(la.West),
                thissearch.MaxResults, AppResources.ResourceLanguage, "YOUR_GEONAMES_USERNAME");
            if (!string.IsNullOrEmpty(thissearch.Phrase))
            {
                // The phrase only narrows the places to those whose names start with it.
                url += "&name_startsWith=" + Uri.EscapeDataString(thissearch.Phrase);
            }
            thissearch.Url = url;

            var result = await HelperWeb.DownloadAsyncResult(thissearch.Url, HelperWeb.eWhat.text);
            var r = result.IsOk ? ParseData(result.ResultAsString) : new SearchResults() { ErrorMessage = result.ErrorMessage };
            r.Tag = thissearch.Tag;
            return r;
        }

        /// <summary>
        /// One mark per place; the place's page on geonames.org is its link.
        /// </summary>
        SearchResults ParseData(string json)
        {
            var result = new SearchResults() { Marks = new List<IMarkEx>() };
            try
            {
                // Text that is not a JSON object throws here and ends up as the error message at
                // the catch.
                var root = JObject.Parse(json);
                // Errors come as {"status":{"message":...}}.
                var status = root["status"];
                if (status != null)
                {
                    result.ErrorMessage = (string)status["message"];
                    return result;
                }
                // An answer without a geonames array is read as no places.
                foreach (var g in root["geonames"] ?? new JArray())
                {
                    var id = (string)g["geonameId"];
                    // Missing values join as empty strings, so a place without a region gives e.g.
                    // "city, , France".
                    var info = string.Join(", ", new[] { (string)g["fcodeName"], (string)g["adminName1"], (string)g["countryName"] });
                    var poi = new PoiMark
                    {
                        Coordinate = new Coordinate
                        {
                            Latitude = Units.StringToDouble((string)g["lat"]),
                            Longitude = Units.StringToDouble((string)g["lng"])
                        },
                        Name = (string)g["name"],
                        Symbol = "geonames",
                        Source = "https://www.geonames.org",
                        Info = string.Format("<html>{0}<p>{1}</html>", info, HelperX.HtmlLink("https://www.geonames.org/" + id, "GeoNames", false))
                    };
                    result.Marks.Add(new WaypointEx(poi, null));
                }
                // With totalResultsCount 250 and 100 marks read this is true; a missing count
                // compares as false.
                result.MaybeMoreHits = (int?)root["totalResultsCount"] > result.Marks.Count;
            }
            catch (Exception ex)
            {
                result.ErrorMessage = HelperX.CreateExeptionMessage(ex);
            }
            return result;
        }
    }
}
