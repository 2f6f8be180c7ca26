/*
 * Finds places for an address typed as the phrase through the Google geocoding service. Without a
 * phrase no request is made; with a usable center and a radius the area's bounds are added to the
 * request. The answer is parsed by Google.Helper.ParseResult, which also gets the job.
 */
using LanraVia.Geo;
using LanraVia.Localization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Portal
{
    /// <summary>
    /// Places by address from the Google geocoding service; near the center first when one is
    /// given.
    /// </summary>
    public class GoogleGeocode : IOnlinePortal
    {
        const string Url = "https://maps.googleapis.com/maps/api/geocode/json?address={0}&language={1}&key={2}";

        public string Description => "Google Geocoding";

        public List<Category> Categories => new List<Category>()
        {
            new Category() { Key = "googlegeocode", Label = "Google", Icon = "google" },
        };

        public List<Category> Categories2 => null;

        public string Label2 => "";

        async Task<SearchResults> IOnlinePortal.Search(SearchJob thissearch)
        {
            // Geocoding needs an address, so an empty phrase returns an empty error message
            // without a request.
            if (string.IsNullOrWhiteSpace(thissearch.Phrase))
                return new SearchResults() { ErrorMessage = "" };

            var url = string.Format(Url, Uri.EscapeDataString(thissearch.Phrase), AppResources.ResourceLanguage, "YOUR_API_KEY");
            if (thissearch.Radius_meter > 0 && Coordinate.IsCoordinateOk(thissearch.Center))
            {
                var la = new LocationArea(thissearch.Center, thissearch.Radius_meter);
                // The bounds are given as the south-west corner, then the north-east corner, each
                // as latitude and longitude.
                url += string.Format("&bounds={0},{1}|{2},{3}", Units.FormatDouble5US(la.South), Units.FormatDouble5US(la.West),
                    Units.FormatDouble5US(la.North), Units.FormatDouble5US(la.East));
            }
            thissearch.Url = url;

            var result = await HelperWeb.DownloadAsyncResult(thissearch.Url, HelperWeb.eWhat.text);
            var r = result.IsOk ? Google.Helper.ParseResult(result.ResultAsString, thissearch) : new SearchResults() { ErrorMessage = result.ErrorMessage };
            // The job's Tag is copied so the results carry the tag of the job that made them.
            r.Tag = thissearch.Tag;
            return r;
        }
    }
}
