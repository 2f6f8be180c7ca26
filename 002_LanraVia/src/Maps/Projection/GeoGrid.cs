using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace LanraVia.Maps.Projection
{
	/// <summary>
	/// A map grid: projection with its datum and parameters.
	/// </summary>
	public class GeoGrid
	{
		public GeoGrid()
		{
		}

		/// <summary>
		/// A grid known by its name and its datum's name, as calibration files name them: the
		/// projection and its parameters are those of proj4's projection of that name ("tmerc" or
		/// "Transverse Mercator (Gauss-Krueger)"), none when proj4 has no such projection.
		/// </summary>
		public GeoGrid(string name, string datum)
		{
			Name = name;
			Datum = new GeoDatum(datum);
			var projdef = Proj4CSharp.Parameters.AllProjections.FirstOrDefault(p => Same(p.Proj, name) || Same(p.Name, name));
			if (projdef == null)
				return;
			Proj = projdef.Proj;
			var pars = Proj4CSharp.Proj4CSharp.SplitParametersValues(projdef.ProjParams);
			K = Value(pars, "+k", Value(pars, "+k_0", 1));
			Lon_0 = Value(pars, "+lon_0", 0);
			Lat_0 = Value(pars, "+lat_0", 0);
			Lat_1 = Value(pars, "+lat_1", 0);
			Lat_2 = Value(pars, "+lat_2", 0);
			X0 = Value(pars, "+x_0", 0);
			Y0 = Value(pars, "+y_0", 0);
		}

		public string Name { get; set; }
		public string Prefix { get; set; }
		public string Proj { get; set; }
		public GeoDatum Datum { get; set; }
		/// <summary>Scale factor.</summary>
		public double K { get; set; }
		/// <summary>Central meridian.</summary>
		public double Lon_0 { get; set; }
		/// <summary>Latitude of origin.</summary>
		public double Lat_0 { get; set; }
		/// <summary>Standard parallels.</summary>
		public double Lat_1 { get; set; }
		public double Lat_2 { get; set; }
		/// <summary>False easting and northing.</summary>
		public double X0 { get; set; }
		public double Y0 { get; set; }

		/// <summary>
		/// The grid as proj4 parameters: projection, origin, scale, false easting and northing,
		/// standard parallels where set, and the datum (its ellipsoid and shift when known, else
		/// its name where proj4 knows it). Null without a projection.
		/// </summary>
		public string ProjParams
		{
			get
			{
				if (string.IsNullOrEmpty(Proj))
					return null;
				var c = CultureInfo.InvariantCulture;
				var s = "+proj=" + Proj + " +lat_0=" + Lat_0.ToString("R", c) + " +lon_0=" + Lon_0.ToString("R", c);
				if (Lat_1 != 0 || Lat_2 != 0)
					s += " +lat_1=" + Lat_1.ToString("R", c) + " +lat_2=" + Lat_2.ToString("R", c);
				s += " +k=" + K.ToString("R", c) + " +x_0=" + X0.ToString("R", c) + " +y_0=" + Y0.ToString("R", c);
				if (Datum != null && Datum.Er > 0)
				{
					s += " +a=" + Datum.Er.ToString("R", c) + " +b=" + Datum.B.ToString("R", c);
					s += " +towgs84=" + string.Join(",", new[] { Datum.Dx, Datum.Dy, Datum.Dz, Datum.Rx, Datum.Ry, Datum.Rz, Datum.M }.Select(v => v.ToString("R", c)));
				}
				else if (Datum?.Name != null)
				{
					var known = Proj4CSharp.Parameters.ParameterValuesList(Proj4CSharp.Parameters.sDatum).FirstOrDefault(d => Same(d, Datum.Name));
					if (known != null)
						s += " +datum=" + known;
				}
				return s + " +units=m +no_defs";
			}
		}

		/// <summary>
		/// Names compared without case, blanks, dashes and underscores ("WGS 84" is "wgs84").
		/// </summary>
		private static bool Same(string a, string b)
		{
			if (a == null || b == null)
				return false;
			Func<string, string> norm = x => new string(x.Where(ch => !char.IsWhiteSpace(ch) && ch != '-' && ch != '_').ToArray()).ToLowerInvariant();
			return norm(a) == norm(b);
		}

		private static double Value(Dictionary<string, string> pars, string key, double fallback)
		{
			return pars.TryGetValue(key, out var v) && double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : fallback;
		}
	}
}
