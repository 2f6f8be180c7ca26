using System;
using System.Collections.Generic;
using System.Diagnostics;
using LanraVia.Maps.Projection;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Maps projected coordinates to map pixels and back through the map's calibration points:
    /// an affine fit (least squares) from three points on, a scale and shift per axis from two,
    /// and below that the pixels with their rows counted up from the bottom, as the area of an
    /// uncalibrated map counts them (MapItem.Area). The projected pair is handed over
    /// Y first (northing, easting), as the map sources do in both directions.
    /// </summary>
    public class CalibrationPointInterpolation
    {
        // pixelX = _fx[0] * a + _fx[1] * b + _fx[2], pixelY likewise with _fy; a, b the projected pair.
        private readonly double[] _fx;
        private readonly double[] _fy;
        // The inverse: a and b from pixel x and y.
        private readonly double[] _ia;
        private readonly double[] _ib;

        public CalibrationPointInterpolation(CalibrationInfo calibration, IMapProjection projection, string name)
        {
            var a = new List<double>();
            var b = new List<double>();
            var x = new List<double>();
            var y = new List<double>();

            foreach (var cp in calibration.CalibrationPoints ?? new List<CalibrationInfo.CalibrationPoint>())
            {
                if (!cp.IsOk || cp.GeoPoint.DontUse || cp.MapPoint.DontUse)
                    continue;

                double px, py;
                if (calibration.CalPointsAreLatLon)
                    projection.LatLon2XY(cp.GeoPoint.Y.Value, cp.GeoPoint.X.Value, out px, out py);
                else
                {
                    px = cp.GeoPoint.X.Value;
                    py = cp.GeoPoint.Y.Value;
                }
                a.Add(py);
                b.Add(px);
                x.Add(cp.MapPoint.X.Value);
                y.Add(cp.MapPoint.Y.Value);
            }

            if (!(Fit(a, b, x, out _fx) && Fit(a, b, y, out _fy) && Fit(x, y, a, out _ia) && Fit(x, y, b, out _ib)))
            {
                if (!(FitAxis(b, x, out var kx) && FitAxis(a, y, out var ky)))
                {
                    Debug.WriteLine($"Map {name}: calibration points do not span the map, pixels taken as projected coordinates");
                    kx = new[] { 1.0, 0.0 };
                    ky = new[] { -1.0, calibration.PixelHeight };
                }
                _fx = new[] { 0, kx[0], kx[1] };
                _fy = new[] { ky[0], 0, ky[1] };
                _ia = new[] { 0, 1 / ky[0], -ky[1] / ky[0] };
                _ib = new[] { 1 / kx[0], 0, -kx[1] / kx[0] };
            }
        }

        /// <summary>
        /// Projected pair (northing first) to map pixel.
        /// </summary>
        public void ProjectionXY2MappixelXY(double a, double b, out double x, out double y)
        {
            x = _fx[0] * a + _fx[1] * b + _fx[2];
            y = _fy[0] * a + _fy[1] * b + _fy[2];
        }

        /// <summary>
        /// Map pixel to the projected pair, northing first.
        /// </summary>
        public void MappixelXY2ProjectionXY(double x, double y, out double a, out double b)
        {
            a = _ia[0] * x + _ia[1] * y + _ia[2];
            b = _ib[0] * x + _ib[1] * y + _ib[2];
        }

        /// <summary>
        /// Least squares plane t = c0 * u + c1 * v + c2 through three or more points; false when
        /// they lie on one line.
        /// </summary>
        private static bool Fit(List<double> u, List<double> v, List<double> t, out double[] c)
        {
            c = null;
            int n = u.Count;
            if (n < 3)
                return false;

            double suu = 0, suv = 0, su = 0, svv = 0, sv = 0, sut = 0, svt = 0, st = 0;
            for (int i = 0; i < n; i++)
            {
                suu += u[i] * u[i]; suv += u[i] * v[i]; su += u[i];
                svv += v[i] * v[i]; sv += v[i];
                sut += u[i] * t[i]; svt += v[i] * t[i]; st += t[i];
            }

            // Normal equations [suu suv su; suv svv sv; su sv n] c = [sut; svt; st], by Cramer's rule.
            double det = Det(suu, suv, su, suv, svv, sv, su, sv, n);
            double scale = Math.Max(1, Math.Abs(suu * svv * n));
            if (Math.Abs(det) <= 1e-12 * scale)
                return false;

            c = new[]
            {
                Det(sut, suv, su, svt, svv, sv, st, sv, n) / det,
                Det(suu, sut, su, suv, svt, sv, su, st, n) / det,
                Det(suu, suv, sut, suv, svv, svt, su, sv, st) / det,
            };
            return true;
        }

        /// <summary>
        /// Least squares line t = k0 * u + k1 through two or more points; false when all u are equal.
        /// </summary>
        private static bool FitAxis(List<double> u, List<double> t, out double[] k)
        {
            k = null;
            int n = u.Count;
            if (n < 2)
                return false;

            double su = 0, st = 0, suu = 0, sut = 0;
            for (int i = 0; i < n; i++)
            {
                su += u[i]; st += t[i]; suu += u[i] * u[i]; sut += u[i] * t[i];
            }
            double d = n * suu - su * su;
            if (Math.Abs(d) <= 1e-12 * Math.Max(1, n * suu))
                return false;

            double slope = (n * sut - su * st) / d;
            if (slope == 0)
                return false;
            k = new[] { slope, (st - slope * su) / n };
            return true;
        }

        private static double Det(double a, double b, double c, double d, double e, double f, double g, double h, double i)
        {
            return a * (e * i - f * h) - b * (d * i - f * g) + c * (d * h - e * g);
        }
    }
}
