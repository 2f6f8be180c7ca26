using LanraVia.Geo;
using LanraVia.Localization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Portal
{
    /// <summary>
    /// Addresses and places by name from the Google geocoding service, preferring the area
    /// around the search center.
    /// </summary>
    public class GoogleGeocode : IOnlinePortal
    {
        public string Description => "Google Geocoding";

        public List<Category> Categories => null;

        public List<Category> Categories2 => null;

        public string Label2 => "";

        public async Task<SearchResults> Search(SearchJob thissearch)
        {
            if (string.IsNullOrWhiteSpace(thissearch.Phrase))
            {
                return new SearchResults() { ErrorMessage = "" };
            }

            var url = "https://maps.googleapis.com/maps/api/geocode/json?address=" + Uri.EscapeDataString(thissearch.Phrase)
                + "&language=" + AppResources.ResourceLanguage + "&key=YOUR_GOOGLE_API_KEY";
            if (thissearch.Radius_meter > 0 && Coordinate.IsCoordinateOk(thissearch.Center))
            {
                var la = new LocationArea(thissearch.Center, thissearch.Radius_meter);
                url += "&bounds=" + Units.FormatDouble5US(la.South) + "," + Units.FormatDouble5US(la.West)
                    + "|" + Units.FormatDouble5US(la.North) + "," + Units.FormatDouble5US(la.East);
            }
            thissearch.Url = url;

            var result = await HelperWeb.DownloadAsyncResult(thissearch.Url, HelperWeb.eWhat.text);
            var r = result.IsOk ? Google.Helper.ParseResult(result.ResultAsString, thissearch) : new SearchResults() { ErrorMessage = result.ErrorMessage };
            r.Tag = thissearch.Tag;
            return r;
        }
    }
}
