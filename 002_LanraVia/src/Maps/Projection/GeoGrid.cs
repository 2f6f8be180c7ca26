namespace LanraVia.Maps.Projection
{
	/// <summary>
	/// A map grid: projection with its datum and parameters.
	/// </summary>
	public class GeoGrid
	{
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
	}
}
