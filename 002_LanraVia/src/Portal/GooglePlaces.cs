/*
 * Finds places through the Google places service: a text search when a phrase is given, else a
 * nearby search around the center. Whenever the center is usable its location and a radius are
 * added; with neither a phrase nor a center an error result returns without a request. The answer
 * is parsed by Google.Helper.ParseResult, as for GoogleGeocode.
 */
using Lang = LanraVia.Localization.AppResources;
using LanraVia.Geo;
using LanraVia.Localization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Portal
{
    /// <summary>
    /// Places (shops, stations, sights) from the Google places service: by text around the center,
    /// or without a phrase all places near it.
    /// </summary>
    public class GooglePlaces : IOnlinePortal
    {
        const string TextUrl = "https://maps.googleapis.com/maps/api/place/textsearch/json?query={0}&language={1}&key={2}";
        const string NearbyUrl = "https://maps.googleapis.com/maps/api/place/nearbysearch/json?language={0}&key={1}";

        public string Description => "Google Places";

        public List<Category> Categories => new List<Category>()
        {
            new Category() { Key = "googleplaces", Label = "Google Places", Icon = "google" },
        };

        public List<Category> Categories2 => null;

        public string Label2 => "";

        /// <summary>
        /// Unlike the other portals here, Search is public, so it can also be called on the class
        /// itself.
        /// </summary>
        public async Task<SearchResults> Search(SearchJob thissearch)
        {
            var hascenter = Coordinate.IsCoordinateOk(thissearch.Center);
            string url;
            // A phrase selects the text search, even when a center is also known.
            if (!string.IsNullOrWhiteSpace(thissearch.Phrase))
                url = string.Format(TextUrl, Uri.EscapeDataString(thissearch.Phrase), AppResources.ResourceLanguage, "YOUR_API_KEY");
            else if (hascenter)
                url = string.Format(NearbyUrl, AppResources.ResourceLanguage, "YOUR_API_KEY");
            else
                return new SearchResults() { ErrorMessage = Lang.SarchErrorNoArea };
            // A radius of zero or less becomes 5000 m and anything larger than 50000 m is cut down
            // to it, so 80000 gives 50000; the value is then cut to a whole number.
            if (hascenter)
            {
                // The service takes at most 50 km.
                url += string.Format("&location={0},{1}&radius={2}", Units.FormatDouble5US(thissearch.Center.Latitude),
                    Units.FormatDouble5US(thissearch.Center.Longitude), (int)Math.Min(thissearch.Radius_meter > 0 ? thissearch.Radius_meter : 5000, 50000));
            }
            thissearch.Url = url;

            var result = await HelperWeb.DownloadAsyncResult(thissearch.Url, HelperWeb.eWhat.text);
            var r = result.IsOk ? Google.Helper.ParseResult(result.ResultAsString, thissearch) : new SearchResults() { ErrorMessage = result.ErrorMessage };
            r.Tag = thissearch.Tag;
            return r;
        }
    }
}
