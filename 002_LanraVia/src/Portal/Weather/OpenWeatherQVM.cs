/*
 * Fetches a weather forecast from OpenWeatherMap for a coordinate and turns the provider's XML
 * into a RequestedWeather. GetWeather picks the endpoint from the mode, downloads the reply as XML
 * and hands the root element to Parse. Parse builds one Forecast per time entry, using
 * GetAttributeValue for every attribute it reads and ToGerman to translate wind names when German
 * is active. Failures come back as a RequestedWeather with error set rather than as exceptions.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using static LanraVia.HelperWeb;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LanraVia;
using LanraVia.Localization;

namespace LanraVia.Portal.Weather
{
    public class OpenWeatherQVM : IWeather
    {
        private bool _windspeedMs;
        public string Description => "OpenWeatherMap.org";

        public async Task<RequestedWeather> GetWeather(Geo.Coordinate location, eMode mode, bool windspeedms)
        {
            string url = "";

            // Stored in the instance field on every call, before the mode is checked.
            _windspeedMs = windspeedms;

            // Both five-day modes use the daily endpoint; both today modes use the plain forecast
            // endpoint. Each requests five entries in metric units as XML.
            if (mode == eMode.Five_days_at_mapcorsor || mode == eMode.Five_days_at_my_location)
            {
                url = string.Format("https://api.openweathermap.org/data/2.5/forecast/daily?lat={0}&lon={1}&cnt=5&units=metric&mode=xml&APPID={2}",
                                LanraVia.Geo.Units.FormatDouble5US(location.Latitude), LanraVia.Geo.Units.FormatDouble5US(location.Longitude), "YOUR_OPENWEATHERMAP_APPID");
            }
            else if (mode == eMode.Today_at_mapcursor || mode == eMode.Today_at_my_location)
            {
                url = string.Format("https://api.openweathermap.org/data/2.5/forecast?lat={0}&lon={1}&cnt=5&units=metric&mode=xml&APPID={2}",
                                LanraVia.Geo.Units.FormatDouble5US(location.Latitude), LanraVia.Geo.Units.FormatDouble5US(location.Longitude), "YOUR_OPENWEATHERMAP_APPID");
            }
            else
            {
                // An unrecognised mode returns before any download is attempted.
                return new RequestedWeather { error = "unknown mode " + mode};
            }

            // Only the request language is switched here; the wind translations in Parse depend on
            // HelperX.IsGerman instead.
            if (LanraVia.Localization.AppResources.ResourceLanguage == "de")
                url += "&lang=de";

            DownloadResult r = await HelperWeb.DownloadAsyncResult(url, HelperWeb.eWhat.xml);
            // A successful download without parsed XML is handled like a failure, and its
            // ErrorMessage is returned.
            if (r.IsOk && r.ResultAsXml != null)
            {
                RequestedWeather w = Parse(r.ResultAsXml);
                // The requested coordinate is attached after parsing; Parse itself never sets
                // location.
                w.location = location;
                return w;

            }
            return new RequestedWeather { error = r.ErrorMessage };
        }

        private static RequestedWeather Parse(XElement allData)
        {

            var rw = new RequestedWeather();
            var ns = allData.GetDefaultNamespace();
            // The location element is looked up without a namespace, while time entries below use
            // the document's default namespace.
            var e0 = allData.Element("location");
            if (e0 != null)
            {
                // Missing name or country become empty strings and the result is trimmed, so a
                // name alone gives just the name with no trailing space.
                rw.place = ((e0.Element("name")?.Value ?? "") + " " + (e0.Element("country")?.Value ?? "")).Trim();
            }

            // The first item of DescendantsAndSelf is the root itself, so this walks every time
            // element anywhere below the root.
            foreach (var data in allData.DescendantsAndSelf().Select(e => new { Forecasts = e.Descendants(ns + "time") }).FirstOrDefault().Forecasts)
            {
                var forecast = new RequestedWeather.Forecast();
                forecast.datetime = GetAttributeValue(data, "day");
                // Entries without a day attribute fall back to from, and only then is the forecast
                // marked hourly.
                if (string.IsNullOrEmpty(forecast.datetime))
                {
                    forecast.datetime = GetAttributeValue(data, "from");
                    if (!string.IsNullOrEmpty(forecast.datetime))
                        forecast.hourly = true;
                }

                string ws = null, wd = null;

                foreach (var e in data.Elements())
                {
                    switch (e.Name.LocalName)
                    {
                        case "symbol":
                            {
                                var v = GetAttributeValue(e, @"var");
                                if (!string.IsNullOrEmpty(v))
                                {
                                    forecast.iconname = @"https://openweathermap.org/img/w/" + v.Trim() + @".png";
                                }
                                forecast.condition = GetAttributeValue(e, "name");
                            }
                            break;
                        case "precipitation":
                            {
                                // The value is cut at its first decimal point, so 2.4 becomes 2mm.
                                var v = GetAttributeValue(e, "value");
                                if (!string.IsNullOrEmpty(v))
                                {
                                    forecast.rain = v + "mm";
                                }
                            }
                            break;
                        case "windSpeed":
                            {
                                ws = GetAttributeValue(e, @"name");
                                // E is swapped for O, so ENE becomes ONO.
                                if (HelperX.IsGerman)
                                {
                                    ws = ToGerman(ws);
                                }
                                break;
                            }
                        case "windDirection":
                            {
                                wd = GetAttributeValue(e, @"code");
                                if (HelperX.IsGerman)
                                {
                                    wd = wd.Replace("E", "O");
                                }

                                break;
                            }
                        case "temperature":
                            // Minimum and maximum are truncated, so 12.7 is stored as 12.
                            forecast.temp_low = GetAttributeValue(e, "min");
                            forecast.temp_high = GetAttributeValue(e, "max");
                            break;
                        case "humidity":
                            // Value and unit are joined without a space, so 81 and % give 81%.
                            forecast.humidity = GetAttributeValue(e, "value") + GetAttributeValue(e, "unit");
                            break;
                        case "pressure":
                            forecast.press = GetAttributeValue(e, "value") + GetAttributeValue(e, "unit");
                            break;
                        case "clouds":
                            break;
                    }



                }
                // Wind is set only when both speed name and direction are present, giving for
                // example Light breeze SW.
                if (!string.IsNullOrEmpty(ws) && !string.IsNullOrEmpty(wd))
                    forecast.wind = ws + " " + wd;

                rw.forecasts.Add(forecast);
            }

            // Set even when no time entries were found, leaving forecasts empty.
            rw.ok = true;
            return rw;
        }

        /// <summary>
        /// Returns the attribute text cut at its first dot, or an empty string if the attribute is
        /// missing or reading it throws. A dot in the first position is kept, so .5 stays .5, while
        /// 1013.25 becomes 1013.
        /// </summary>
        private static string GetAttributeValue(XElement xe, string attribute)
        {
            string v = null;
            try
            {
                v = "";
                var e = xe.Attribute(attribute);
                if (e != null)
                {
                    // cut off decimals
                    var v2 = e.Value;
                    var p = v2.IndexOf(".");
                    if (p > 0)
                        return v2.Substring(0, p);
                    else
                        return v2;
                }
            }
            catch (Exception)
            { }

            return v;
        }


        /// <summary>
        /// Matching is exact and case-sensitive, so Light Breeze with a capital B falls through to
        /// the default and is returned unchanged, as is any other unlisted name.
        /// </summary>
        private static string ToGerman(string w)
        {

            switch (w)
            {
                case "Calm": return "Windstille";
                case "Light breeze": return "leichte Brise";
                case "Gentle Breeze": return "schwache Brise";
                case "Moderate breeze": return "mäßige Brise";
                case "Fresh Breeze": return "frische Brise";
                case "Strong breeze": return "Starke Brise";
                case "High wind, near gale": return "starker Wind";
                case "Gale": return "Sturm";
                case "Severe Gale": return "schwerer Sturm";
                case "Storm": return "Sturm";
                case "Violent Storm": return "gewaltiger Sturm";
                case "Hurricane": return "Hurrikan";
                case "Setting": return "Einstellung";
                default:
                    return w;
            }
        }



    }
}
