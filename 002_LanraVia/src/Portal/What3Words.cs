/*
 * Converts between a place and its what3words address through the v3 REST API, with the direction
 * chosen once in the constructor. Search checks the input, builds the URL, stores it on the job
 * and downloads it. ParseData turns the single answered square into one WaypointEx mark. After any
 * download the job's Tag is copied onto the result. IsWhat3Word is public and static, so text can
 * be tested without an instance.
 */
using Lang = LanraVia.Localization.AppResources;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace LanraVia.Portal
{
    /// <summary>
    /// The what3words service: the place of three words (forward) or the three words of a place
    /// (reverse).
    /// </summary>
    public class What3Words : IOnlinePortal
    {
        const string Server = "https://api.what3words.com/v3/";

        // Three words of letters only, joined by dots, optionally led by "///".
        static readonly Regex Words = new Regex(@"^(///)?[^\d\s.,;:/]+\.[^\d\s.,;:/]+\.[^\d\s.,;:/]+$");

        readonly bool _reverse;

        public What3Words(bool reverse)
        {
            _reverse = reverse;
        }

        /// <summary>
        /// Surrounding whitespace is ignored. ' ///index.home.raft ' matches, while 'index.home'
        /// (two words) and 'a1.b.c' (a digit) do not.
        /// </summary>
        public static bool IsWhat3Word(string text)
        {
            return !string.IsNullOrEmpty(text) && Words.IsMatch(text.Trim());
        }

        public string Description => "what3words";

        public List<Category> Categories => new List<Category>()
        {
            new Category() { Key = "what3words", Label = "what3words", Icon = "what3words" },
        };

        public List<Category> Categories2 => null;

        public string Label2 => "";

        async Task<SearchResults> IOnlinePortal.Search(SearchJob thissearch)
        {
            string url;
            if (_reverse)
            {
                if (!Coordinate.IsCoordinateOk(thissearch.Center))
                    return new SearchResults() { ErrorMessage = Lang.SarchErrorNoArea };
                url = string.Format("{0}convert-to-3wa?coordinates={1},{2}&language={3}&key={4}", Server,
                    Units.FormatDouble5US(thissearch.Center.Latitude), Units.FormatDouble5US(thissearch.Center.Longitude),
                    AppResources.ResourceLanguage, "YOUR_API_KEY");
            }
            else
            {
                // Text that is not three words ends the search with an empty ErrorMessage before
                // any request.
                if (!IsWhat3Word(thissearch.Phrase))
                    return new SearchResults() { ErrorMessage = "" };
                // Trim and then TrimStart('/') remove the optional prefix, so '///index.home.raft'
                // is sent as 'index.home.raft'.
                url = string.Format("{0}convert-to-coordinates?words={1}&key={2}", Server,
                    Uri.EscapeDataString(thissearch.Phrase.Trim().TrimStart('/')), "YOUR_API_KEY");
            }
            thissearch.Url = url;

            var result = await HelperWeb.DownloadAsyncResult(thissearch.Url, HelperWeb.eWhat.text);
            var r = result.IsOk ? ParseData(result.ResultAsString) : new SearchResults() { ErrorMessage = result.ErrorMessage };
            r.Tag = thissearch.Tag;
            return r;
        }

        /// <summary>
        /// Both directions answer one square: its words, its center and the nearest place.
        /// </summary>
        SearchResults ParseData(string json)
        {
            var result = new SearchResults() { Marks = new List<IMarkEx>() };
            try
            {
                var root = JObject.Parse(json);
                // An answer with an 'error' object yields that object's message and no marks.
                if (root["error"] != null)
                {
                    result.ErrorMessage = (string)root["error"]["message"];
                    return result;
                }
                // The name gets the '///' prefix back, so it passes IsWhat3Word again. lat and lng
                // are read as JSON numbers. If the coordinates object is missing, indexing it
                // throws, and the catch then leaves ErrorMessage set and Marks empty.
                var wp = new Waypoint
                {
                    Name = "///" + (string)root["words"],
                    Lat = (double)root["coordinates"]["lat"],
                    Lon = (double)root["coordinates"]["lng"],
                    Symbol = "what3words",
                    Source = "https://what3words.com/" + (string)root["words"],
                    Info = (string)root["nearestPlace"]
                };
                result.Marks.Add(new WaypointEx(wp, null));
            }
            catch (Exception ex)
            {
                result.ErrorMessage = HelperX.CreateExeptionMessage(ex);
            }
            return result;
        }
    }
}
