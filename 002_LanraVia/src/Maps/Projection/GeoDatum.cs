using System.Globalization;
using System.Linq;

namespace LanraVia.Maps.Projection
{
	/// <summary>
	/// A geodetic datum: ellipsoid and the seven parameters of its shift to WGS84.
	/// </summary>
	public class GeoDatum
	{
		public static GeoDatum WGS84 => new GeoDatum
		{
			Name = "WGS84",
			Er = 6378137.0,
			B = 6356752.314245,
			Rf = 298.257223563
		};

		public GeoDatum()
		{
		}

		/// <summary>
		/// A datum known only by its name, as calibration files name it; its ellipsoid and shift
		/// stay unset, and GeoGrid hands the name on to proj4 where proj4 knows it.
		/// </summary>
		public GeoDatum(string name)
		{
			Name = name;
		}

		public string Name { get; set; }
		/// <summary>Semi-major axis in metres.</summary>
		public double Er { get; set; }
		/// <summary>Semi-minor axis in metres.</summary>
		public double B { get; set; }
		/// <summary>Inverse flattening.</summary>
		public double Rf { get; set; }
		/// <summary>Second eccentricity.</summary>
		public double F2 { get; set; }
		/// <summary>Translation to WGS84 in metres.</summary>
		public double Dx { get; set; }
		public double Dy { get; set; }
		public double Dz { get; set; }
		/// <summary>Rotation to WGS84 in arc seconds.</summary>
		public double Rx { get; set; }
		public double Ry { get; set; }
		public double Rz { get; set; }
		/// <summary>Scale correction in ppm.</summary>
		public double M { get; set; }
		public string Info { get; set; }

		/// <summary>
		/// Geographic coordinates on this datum as proj4 parameters.
		/// </summary>
		public string ParameterForProj4
		{
			get
			{
				var c = CultureInfo.InvariantCulture;
				var s = "+proj=longlat +a=" + Er.ToString("R", c) + " +b=" + B.ToString("R", c);
				s += " +towgs84=" + string.Join(",", new[] { Dx, Dy, Dz, Rx, Ry, Rz, M }.Select(v => v.ToString("R", c)));
				return s + " +no_defs";
			}
		}

		public static Proj4CSharp.IProjection CreateProj(string proj4parameter)
		{
			return Proj4CSharp.Proj4CSharp.ProjectionFactory(proj4parameter);
		}
	}
}
