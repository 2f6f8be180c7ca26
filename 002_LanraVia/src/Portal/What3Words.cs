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
    /// what3words addresses: three words to the place (forward), or the words of the search
    /// center (reverse).
    /// </summary>
    public class What3Words : IOnlinePortal
    {
        const string Server = "https://api.what3words.com/v3/";

        static readonly Regex ThreeWords = new Regex(@"^(///)?\p{L}+\.\p{L}+\.\p{L}+$");

        readonly bool _reverse;

        public What3Words(bool reverse)
        {
            _reverse = reverse;
        }

        /// <summary>
        /// Whether the text is a what3words address: three words of letters joined by dots, as
        /// "index.home.raft" or "///index.home.raft"; numbers like "12.22.33" are not.
        /// </summary>
        public static bool IsWhat3Word(string text)
        {
            return !string.IsNullOrEmpty(text) && ThreeWords.IsMatch(text.Trim());
        }

        public string Description => "what3words";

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
                url = Server + "convert-to-3wa?coordinates=" + Units.FormatDouble5US(thissearch.Center.Latitude) + ","
                    + Units.FormatDouble5US(thissearch.Center.Longitude) + "&language=" + AppResources.ResourceLanguage;
            }
            else
            {
                if (!IsWhat3Word(thissearch.Phrase))
                {
                    return new SearchResults() { ErrorMessage = "" };
                }
                url = Server + "convert-to-coordinates?words=" + Uri.EscapeDataString(thissearch.Phrase.Trim().TrimStart('/'));
            }
            thissearch.Url = url + "&key=YOUR_API_KEY";

            var result = await HelperWeb.DownloadAsyncResult(thissearch.Url, HelperWeb.eWhat.text);
            SearchResults r = new SearchResults();
            if (!result.IsOk)
            {
                r.ErrorMessage = result.ErrorMessage;
            }
            else
            {
                try
                {
                    var json = JObject.Parse(result.ResultAsString);
                    if (json["error"] != null)
                    {
                        r.ErrorMessage = (string)json["error"]["message"];
                    }
                    else
                    {
                        var words = (string)json["words"];
                        var wp = new Waypoint
                        {
                            Name = "///" + words,
                            Info = (string)json["nearestPlace"],
                            Lat = (double)json["coordinates"]["lat"],
                            Lon = (double)json["coordinates"]["lng"],
                            Symbol = "w3w",
                            Source = "@what3words/" + words
                        };
                        r.Marks.Add(new WaypointEx(wp, null));
                    }
                }
                catch (Exception ex)
                {
                    r.ErrorMessage = HelperX.CreateExeptionMessage(ex, true, null);
                }
            }
            r.Tag = thissearch.Tag;
            return r;
        }
    }
}
