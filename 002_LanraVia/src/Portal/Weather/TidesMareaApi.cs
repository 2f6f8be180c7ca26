/*
 * Fetches tide predictions for a coordinate from a tides web service and turns them into forecast
 * entries for the portal's weather display. Instance hands out one shared object, so callers share
 * its response cache. GetWeather asks GetResponse for the parsed JSON. GetResponse returns a
 * cached copy when the same formatted coordinates were already fetched on the current UTC day.
 * GetWeather then builds one forecast line per tide point using StateToString, ToMeter, ToTime and
 * StateToIcon. Download or parse failures become a null response, which GetWeather reports through
 * the result's error field rather than by throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Localization;
using Newtonsoft.Json;
using LanraVia.Geo;
using System.Runtime.CompilerServices;

namespace LanraVia.Portal.Weather
{
    public class TidesMareaApi : IWeather
    {
        /// <summary>
        /// Created on the first Instance call and then reused, so the forecast cache it holds lives
        /// as long as the process.
        /// </summary>
        private static IWeather _instance;
        #region Interface
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IWeather Instance()
        {
            if (_instance == null)
            {
                _instance = new TidesMareaApi();
            }
            return _instance;
        }

        public string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "MAREA Tides https://marea.oo";
            }
        }
        #endregion

        #region data
        /// <summary>
        /// Stays empty, because nothing in this class adds categories.
        /// </summary>
        readonly List<Category> _eventCategories = new List<Category>() { };
        public List<Category> Categories
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _eventCategories;
            }
        }
        public List<Category> Categories2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }
        public string Label2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return String.Empty;
            }
        }
        #endregion

        #region internals
        /// <summary>
        /// Plain classes that Json.NET fills from the service's JSON, with property names matching
        /// the JSON keys.
        /// </summary>
        class Marea_Response
        {
            public class Rootobject
            {
                public string disclaimer { get; set; }
                public int status { get; set; }
                public float latitude { get; set; }
                public float longitude { get; set; }
                public Origin origin { get; set; }
                public Datums datums { get; set; }
                public int timestamp { get; set; }
                public DateTime datetime { get; set; }
                public string unit { get; set; }
                public string timezone { get; set; }
                public string datum { get; set; }
                public Extreme[] extremes { get; set; }
                public Height[] heights { get; set; }
                public string source { get; set; }
                public string copyright { get; set; }
            }
            public class Origin
            {
                public float latitude { get; set; }
                public float longitude { get; set; }
                public float distance { get; set; }
                public string unit { get; set; }
                public Station station { get; set; }
            }

            public class Station
            {
                public string id { get; set; }
                public string name { get; set; }
                public string provider { get; set; }
            }

            public class Datums
            {
                public float LAT { get; set; }
                public float HAT { get; set; }
                public float MLLW { get; set; }
                public float MHHW { get; set; }
                public float MHW { get; set; }
                public float MLW { get; set; }
                public float MTL { get; set; }
                public float DTL { get; set; }
                public float GT { get; set; }
                public float MN { get; set; }
                public float DHQ { get; set; }
                public float DLQ { get; set; }
                public int MSL { get; set; }
            }

            public class Height
            {
                public int timestamp { get; set; }
                public float height { get; set; }
                public string state { get; set; }
                public DateTime datetime { get; set; }
            }

            /// <summary>
            /// Extreme adds nothing to Height, which lets extremes and hourly heights share one
            /// List&lt;Height&gt; in GetWeather.
            /// </summary>
            public class Extreme : Height
            {
            }

        }
        #endregion


        /// <summary>
        /// Keyed by latitude, longitude and the current UTC date, so a location is downloaded at
        /// most once per UTC day while its entry stays in the cache.
        /// </summary>
        private ObjectCache<string, Marea_Response.Rootobject> _cacheForecast = new ObjectCache<string, Marea_Response.Rootobject>();
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Marea_Response.Rootobject> GetResponse(Coordinate location)
        {
            try
            {
                string strLat = Units.FormatDouble2US(location.Latitude);
                string strLng = Units.FormatDouble2US(location.Longitude);

                // Midnight UTC of the current day is both part of the cache key and the start
                // timestamp of the requested series, so every call on the same UTC day asks for
                // the same window.
                DateTime today = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, 0, 0, 0);
                string cacheKey = strLat + "_" + strLng + "_" + today.ToString();
                if (_cacheForecast.TryGetValue(cacheKey, out var cacheEntry))
                {
                    return cacheEntry;
                }
                // Only a successful download is parsed and cached. A failed one falls through to
                // return null, so the next call tries again.
                HelperWeb.DownloadResult res = await HelperWeb.DownloadAsyncResult($"https://api.marea.ooo/v2/tides?duration=4320&interval=60&latitude={strLat}&longitude={strLng}&timestamp={Calculations.ConvertUnixtime(today)}&model=FES2014&datum=MSL&station_radius=10&token=YOUR_API_TOKEN", HelperWeb.eWhat.text);
                if (res.IsOk)
                {
                    string json = res.ResultAsString;
                    // NullValueHandling.Ignore leaves properties at their defaults where the JSON
                    // holds null. TypeNameHandling.None stops any type metadata in the text from
                    // choosing which classes get created.
                    var rootobject = JsonConvert.DeserializeObject<Marea_Response.Rootobject>(json, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.None, NullValueHandling = NullValueHandling.Ignore });
                    _cacheForecast.AddItem(cacheKey, rootobject);
                    return rootobject;
                }
            }
            catch (Exception)
            {
            }
            // Reached on a failed download or on any exception, which the empty catch discards.
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<RequestedWeather> GetWeather(Coordinate location, eMode mode, bool detailedlist)
        {
            try
            {
                var tides = await GetResponse(location);
                if (tides != null)
                {
                    var weather = new RequestedWeather();
                    weather.location = location;
                    // The null-conditional chain leaves place null when the response has no origin
                    // or station.
                    weather.place = tides.origin?.station?.name;
                    List<Marea_Response.Height> list;
                    // The detailed list merges hourly heights with the extremes and sorts them by
                    // timestamp. OrderBy is stable, so when a height and an extreme share a
                    // timestamp, the height comes first. If heights or extremes is missing, the
                    // List constructor throws and its message ends up in the error field.
                    if (detailedlist)
                    {
                        list = new List<Marea_Response.Height>(tides.heights);
                        list.AddRange(tides.extremes);
                        list = list.OrderBy(l => l.timestamp).ToList();
                    }
                    else
                    {
                        list = new List<Marea_Response.Height>(tides.extremes);
                    }
                    foreach (var extreme in list)
                    {
                        // Each entry reads, for example, the localized high-tide label and "1.2m",
                        // then a line break and the local time.
                        var f = new RequestedWeather.Forecast()
                        {
                            Full = $"{StateToString(extreme.state)} {ToMeter(extreme.height)}{System.Environment.NewLine}{ToTime(extreme.datetime)}",
                            iconname = StateToIcon(extreme.state)
                        };

                        weather.forecasts.Add(f);
                    }
                    return weather;
                }
                else
                {
                    // Caught just below, so callers get a result whose error holds this message.
                    throw new Exception("Cant get tides.");
                }
            }
            catch (Exception ex)
            {
                return new RequestedWeather() { error = ex.Message };
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ToMeter(float meter)
        {
            // The "f1" format rounds to one decimal using the current culture. For example, 1.26f
            // gives "1.3m", or "1,3m" under a culture that uses a comma separator.
            return $"{meter.ToString("f1")}m";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ToTime(DateTime datetime)
        {
            string format = "ddd, dd.MM HH:mm";
            // Local values are shown unchanged. Utc and Unspecified values are both treated as UTC
            // and converted to local time, so an Unspecified 12:00 shows as 14:00 on a machine at
            // UTC+2.
            if (datetime.Kind == DateTimeKind.Local)
            {
                return datetime.ToString(format);
            }
            else
            {
                DateTime utc = new DateTime(datetime.Ticks, DateTimeKind.Utc);
                return utc.ToLocalTime().ToString(format);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string StateToIcon(string state)
        {
            // "HIGH TIDE" becomes "LanraVia.Portal.Weather.Icons.hightide.png". A null state
            // throws, which fails the whole request.
            return String.Format("LanraVia.Portal.Weather.Icons.{0}.png", state.Replace(" ", "").ToLower());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string StateToString(string state)
        {
            // Known states map to localized resource strings. Any other state, including null, is
            // returned unchanged.
            switch (state)
            {
                case "HIGH TIDE": return AppResources.tides_hightide;
                case "LOW TIDE": return AppResources.tides_lowtide;
                case "RISING": return AppResources.tides_rising;
                case "FALLING": return AppResources.tides_falling;
                default: return state;
            }
        }
    }
}
