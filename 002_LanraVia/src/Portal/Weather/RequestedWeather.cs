/*
 * Holds a weather result (success flag, place, error text, location and a list of forecasts) and
 * renders it as text. Each Forecast formats itself as an optional date line, then temperature,
 * pressure and humidity, then rain, condition and wind. The outer ToString joins the text of every
 * forecast.
 */
using LanraVia.Geo;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace LanraVia.Portal.Weather
{
    public class RequestedWeather
    {
        public bool ok;

        public string place;
        public string datum;
        public string error;
        public Coordinate location;

        public class Forecast
        {
            public string condition;
            public string humidity;
            public byte[] icon;
            public string iconname;
            public string wind;
            public string datetime;
            public bool hourly;
            public string temp_low;
            public string temp_high;
            public String press;
            public string rain;

            private string _full;

            /// <summary>
            /// A null or empty stored value falls back to ToString, so assigning "" restores the
            /// computed text.
            /// </summary>
            public string Full
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    if (String.IsNullOrEmpty(_full))
                    {
                        return ToString();
                    }
                    return _full;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    _full = value;
                }
            }

            /// <summary>
            /// Returns iconname unchanged; the icon bytes are not consulted.
            /// </summary>
            public string ImageUrl
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return iconname;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string ToString()
            {
                string d = string.Empty;
                if (!String.IsNullOrEmpty(datetime))
                {
                    DateTime dt = new DateTime();
                    if (DateTime.TryParse(datetime, out dt))
                    {
                        // The cast truncates toward zero. Yesterday at 18:00 gives -0.25 days,
                        // which becomes 0 and so reads as "Today". Tomorrow at 09:00 gives 1.375,
                        // which becomes 1.
                        var days = (int)(dt - DateTime.Today).TotalDays;
                        switch (days)
                        {
                            case 0:
                                d = Localization.AppResources.TextToday + ", " + dt.ToString("dddd");
                                break;
                            case 1:
                                d = Localization.AppResources.TextTomorrow + ", " + dt.ToString("dddd");
                                break;
                            default:
                                // Day and month names follow the current culture.
                                d = dt.ToString("dddd, dd. MMM");
                                break;
                        }
                        if (hourly)
                        {
                            d += ", " + dt.Hour.ToString("00") + ":00";
                        }
                    }
                    else
                    {
                        // Text that does not parse as a date is shown verbatim.
                        d = datetime;
                    }
                    // The date line and its line break appear only when datetime is non-empty.
                    d += "\n";
                }

                // Equal values print once: 12 and 12 give "12°C", while 8 and 12 give "8/12°C".
                string t = (temp_low != temp_high ? temp_low + "/" + temp_high : temp_low) + "°C";
                // Trim drops the joining space when rain or condition is empty, and the wind is
                // appended only when present.
                string r = (rain + " " + condition).Trim() + (string.IsNullOrEmpty(wind) ? "" : ", " + wind);
                return d + t + ", " + press + ", " + humidity + "\n" + r;
            }
        }

        public List<Forecast> forecasts = new List<Forecast>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var f in forecasts)
                sb.AppendLine(f.ToString());
            return sb.ToString();
        }
    }
}
