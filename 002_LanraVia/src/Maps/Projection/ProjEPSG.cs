namespace LanraVia.Maps.Projection
{
	/// <summary>
	/// Proj4 parameters of projections known by their EPSG code.
	/// </summary>
	public static class ProjEPSG
	{
		/// <summary>
		/// EPSG:3857, the spherical (pseudo) Mercator of web tiles.
		/// </summary>
		public const string MercatorPseudo = "+proj=merc +a=6378137 +b=6378137 +lat_ts=0 +lon_0=0 +x_0=0 +y_0=0 +k=1 +units=m +nadgrids=@null +no_defs";
	}
}
