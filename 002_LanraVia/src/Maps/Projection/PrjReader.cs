using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LanraVia.Db;
using ProjNet.CoordinateSystems;

namespace LanraVia.Maps.Projection
{
	/// <summary>
	/// Reads the projection of a map image from the ESRI .prj file beside it (its WKT).
	/// </summary>
	public static class PrjReader
	{
		private static readonly Dictionary<string, string> ProjNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "Transverse_Mercator", "tmerc" },
			{ "Mercator", "merc" },
			{ "Mercator_1SP", "merc" },
			{ "Mercator_2SP", "merc" },
			{ "Lambert_Conformal_Conic", "lcc" },
			{ "Lambert_Conformal_Conic_1SP", "lcc" },
			{ "Lambert_Conformal_Conic_2SP", "lcc" },
			{ "Albers", "aea" },
			{ "Albers_Conic_Equal_Area", "aea" },
			{ "Lambert_Azimuthal_Equal_Area", "laea" },
			{ "Cassini_Soldner", "cass" },
			{ "Polyconic", "poly" },
			{ "Oblique_Stereographic", "sterea" },
			{ "Double_Stereographic", "sterea" },
			{ "Hotine_Oblique_Mercator", "omerc" }
		};

		private static readonly Dictionary<string, string> ParameterNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "latitude_of_origin", "+lat_0" },
			{ "latitude_of_center", "+lat_0" },
			{ "central_meridian", "+lon_0" },
			{ "longitude_of_center", "+lonc" },
			{ "scale_factor", "+k" },
			{ "false_easting", "+x_0" },
			{ "false_northing", "+y_0" },
			{ "standard_parallel_1", "+lat_1" },
			{ "standard_parallel_2", "+lat_2" },
			{ "azimuth", "+alpha" }
		};

		/// <summary>
		/// The .prj file of a map image has the image's name with the extension .prj. Where it
		/// holds a coordinate system that proj4 parameters can describe, the calibration takes
		/// them in Proj4 mode.
		/// </summary>
		public static void ApplyProjFromPrjFile(MapItem map)
		{
			string prjfile = Path.ChangeExtension(map.Url, ".prj");
			if (!File.Exists(prjfile))
				return;
			string projparams = ToProj4(File.ReadAllText(prjfile));
			if (projparams == null || Proj4CSharp.Proj4CSharp.ProjectionFactory(projparams) == null)
				return;
			map.Calibration.CalMode = CalMode.Proj4;
			map.Calibration.ProjParams = projparams;
		}

		/// <summary>
		/// A WKT coordinate system as proj4 parameters; null for one it cannot read or a
		/// projection proj4 is not given here.
		/// </summary>
		public static string ToProj4(string wkt)
		{
			CoordinateSystem cs;
			try
			{
				cs = new CoordinateSystemFactory().CreateFromWkt(wkt.Trim());
			}
			catch (Exception)
			{
				return null;
			}
			var c = CultureInfo.InvariantCulture;
			string s;
			HorizontalDatum datum;
			if (cs is ProjectedCoordinateSystem pcs)
			{
				if (!ProjNames.TryGetValue(pcs.Projection.ClassName, out string proj))
					return null;
				s = "+proj=" + proj;
				for (int i = 0; i < pcs.Projection.NumParameters; i++)
				{
					var p = pcs.Projection.GetParameter(i);
					if (ParameterNames.TryGetValue(p.Name, out string key))
						s += " " + key + "=" + p.Value.ToString("R", c);
				}
				if (pcs.LinearUnit != null && pcs.LinearUnit.MetersPerUnit != 1)
					s += " +to_meter=" + pcs.LinearUnit.MetersPerUnit.ToString("R", c);
				else
					s += " +units=m";
				datum = pcs.GeographicCoordinateSystem.HorizontalDatum;
			}
			else if (cs is GeographicCoordinateSystem gcs)
			{
				s = "+proj=longlat";
				datum = gcs.HorizontalDatum;
			}
			else
			{
				return null;
			}
			var e = datum.Ellipsoid;
			s += " +a=" + e.SemiMajorAxis.ToString("R", c);
			if (e.InverseFlattening > 0)
				s += " +rf=" + e.InverseFlattening.ToString("R", c);
			else
				s += " +b=" + e.SemiMajorAxis.ToString("R", c);
			var w = datum.Wgs84Parameters;
			if (w != null && !w.HasZeroValuesOnly)
				s += " +towgs84=" + string.Join(",", new[] { w.Dx, w.Dy, w.Dz, w.Ex, w.Ey, w.Ez, w.Ppm }.Select(v => v.ToString("R", c)));
			else
				s += " +towgs84=0,0,0";
			return s + " +no_defs";
		}
	}
}
