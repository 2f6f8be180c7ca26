using System;
using System.Collections.Generic;

namespace LanraVia.Geo.Astro
{
    /// <summary>
    /// Where the sun and the moon stand overhead and the line between day and night, with the
    /// low-precision formulas of the Astronomical Almanac (about a hundredth of a degree for the
    /// sun, a few tenths for the moon).
    /// </summary>
    public static class DayNightTerminator
    {
        private const double Rad = Math.PI / 180;

        /// <summary>
        /// The terminator as points from longitude -180 to 180 (X the longitude, Y the latitude).
        /// sunzenith and moonzenith are the places with the sun and the moon overhead; the moon's
        /// Altitude holds its phase angle in degrees (0 new, 180 full moon).
        /// </summary>
        public static List<Coordinate> CalcTerminator(DateTime utc, out Coordinate sunzenith, out Coordinate moonzenith)
        {
            double n = (utc.ToUniversalTime() - new DateTime(2000, 1, 1, 12, 0, 0, DateTimeKind.Utc)).TotalDays;
            double gmst = Normalize(280.46061837 + 360.98564736629 * n);
            double obliquity = 23.439 - 0.0000004 * n;

            double mean = 280.460 + 0.9856474 * n;
            double anomaly = (357.528 + 0.9856003 * n) * Rad;
            double sunlongitude = mean + 1.915 * Math.Sin(anomaly) + 0.020 * Math.Sin(2 * anomaly);
            ToGround(sunlongitude, 0, obliquity, gmst, out double sunlat, out double sunlon);
            sunzenith = new Coordinate(sunlat, sunlon);

            double t = n / 36525;
            double moonlongitude = 218.32 + 481267.881 * t
                                   + 6.29 * Sin(135.0 + 477198.87 * t) - 1.27 * Sin(259.3 - 413335.36 * t)
                                   + 0.66 * Sin(235.7 + 890534.22 * t) + 0.21 * Sin(269.9 + 954397.74 * t)
                                   - 0.19 * Sin(357.5 + 35999.05 * t) - 0.11 * Sin(186.5 + 966404.03 * t);
            double moonlatitude = 5.13 * Sin(93.3 + 483202.02 * t) + 0.28 * Sin(228.2 + 960400.89 * t)
                                  - 0.28 * Sin(318.3 + 6003.15 * t) - 0.17 * Sin(217.6 - 407332.21 * t);
            ToGround(moonlongitude, moonlatitude, obliquity, gmst, out double moonlat, out double moonlon);
            moonzenith = new Coordinate(moonlat, moonlon) { Altitude = Normalize(moonlongitude - sunlongitude) };

            // Where the sun stands on the horizon: cos(lon - sunlon) cos(lat) cos(decl) + sin(lat) sin(decl) = 0.
            double tandecl = Math.Tan(sunlat * Rad);
            if (Math.Abs(tandecl) < 1e-9)
                tandecl = 1e-9;
            var line = new List<Coordinate>();
            for (int lon = -180; lon <= 180; lon++)
            {
                double lat = Math.Atan(-Math.Cos((lon - sunlon) * Rad) / tandecl) / Rad;
                line.Add(new Coordinate(lat, lon));
            }
            return line;
        }

        /// <summary>
        /// The place on earth under a body at the ecliptic longitude and latitude.
        /// </summary>
        private static void ToGround(double eclipticlon, double eclipticlat, double obliquity, double gmst, out double lat, out double lon)
        {
            double l = eclipticlon * Rad, b = eclipticlat * Rad, e = obliquity * Rad;
            double declination = Math.Asin(Math.Sin(b) * Math.Cos(e) + Math.Cos(b) * Math.Sin(e) * Math.Sin(l));
            double rightascension = Math.Atan2(Math.Sin(l) * Math.Cos(e) - Math.Tan(b) * Math.Sin(e), Math.Cos(l));
            lat = declination / Rad;
            lon = Normalize(rightascension / Rad - gmst);
            if (lon > 180)
                lon -= 360;
        }

        private static double Sin(double degree)
        {
            return Math.Sin(degree * Rad);
        }

        private static double Normalize(double degree)
        {
            degree %= 360;
            return degree < 0 ? degree + 360 : degree;
        }
    }
}
