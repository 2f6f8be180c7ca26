using NetTopologySuite.Geometries;

namespace QvShape
{
	/// <summary>
	/// One record of a shapefile.
	/// </summary>
	public class Feature
	{
		public int RecordNumber { get; set; }
		public Geometry Geometry { get; set; }
	}
}
