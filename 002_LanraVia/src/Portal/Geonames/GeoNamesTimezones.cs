using LanraVia.Geo;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace LanraVia.Portal.Geonames
{
    /// <summary>
    /// Time zone of a place from the geonames.org web service.
    /// </summary>
    public class GeoNamesTimezones
    {
        const string Url = "http://api.geonames.org/timezoneJSON?lat={0}&lng={1}&username={2}";

        /// <summary>
        /// Sets the GMT and current (daylight saving) offset in hours on the coordinate; true when
        /// the service answered with them.
        /// </summary>
        public static async Task<bool> GetTimezone(Coordinate coordinate)
        {
            if (!Coordinate.IsCoordinateOk(coordinate)) return false;

            var url = string.Format(Url, Units.FormatDouble5US(coordinate.Latitude), Units.FormatDouble5US(coordinate.Longitude), "YOUR_GEONAMES_USERNAME");
            var result = await HelperWeb.DownloadAsyncResult(url, HelperWeb.eWhat.text);
            if (!result.IsOk) return false;

            try
            {
                var json = JObject.Parse(result.ResultAsString);
                if (json["gmtOffset"] == null) return false;
                coordinate.More.GmtTimezomeOffset = json.Value<float>("gmtOffset");
                coordinate.More.CurrentTimezomeOffset = json.Value<float>("dstOffset");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
