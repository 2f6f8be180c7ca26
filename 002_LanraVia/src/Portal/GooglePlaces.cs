using LanraVia.Geo;
using LanraVia.Localization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Portal
{
    /// <summary>
    /// Places around the search center from the Google places service, by name or type.
    /// </summary>
    public class GooglePlaces : IOnlinePortal
    {
        public string Description => "Google Places";

        public List<Category> Categories => null;

        public List<Category> Categories2 => null;

        public string Label2 => "";

        public async Task<SearchResults> Search(SearchJob thissearch)
        {
            if (!Coordinate.IsCoordinateOk(thissearch.Center))
            {
                return new SearchResults() { ErrorMessage = AppResources.SarchErrorNoArea };
            }

            // The service takes at most 50 km.
            var radius = Math.Min(thissearch.Radius_meter > 0 ? thissearch.Radius_meter : 5000, 50000);
            var url = "https://maps.googleapis.com/maps/api/place/nearbysearch/json?location="
                + Units.FormatDouble5US(thissearch.Center.Latitude) + "," + Units.FormatDouble5US(thissearch.Center.Longitude)
                + "&radius=" + ((int)radius).ToString()
                + "&language=" + AppResources.ResourceLanguage + "&key=YOUR_GOOGLE_API_KEY";
            if (!string.IsNullOrWhiteSpace(thissearch.Phrase))
            {
                url += "&keyword=" + Uri.EscapeDataString(thissearch.Phrase);
            }
            if (!string.IsNullOrWhiteSpace(thissearch.Key))
            {
                url += "&type=" + Uri.EscapeDataString(thissearch.Key);
            }
            thissearch.Url = url;

            var result = await HelperWeb.DownloadAsyncResult(thissearch.Url, HelperWeb.eWhat.text);
            var r = result.IsOk ? Google.Helper.ParseResult(result.ResultAsString, thissearch) : new SearchResults() { ErrorMessage = result.ErrorMessage };
            r.Tag = thissearch.Tag;
            return r;
        }
    }
}
