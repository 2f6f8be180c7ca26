using NetTopologySuite.Geometries;
using NetTopologySuite.Index.Strtree;
using System.Collections.Generic;

namespace LanraVia.Geo.RTree
{
	/// <summary>
	/// Spatial index of points by id, asked for the ids inside a rectangle. All points are added
	/// before the first query; the tree is built then.
	/// </summary>
	public class RTreePointInsideRect
	{
		private readonly STRtree<string> _tree = new STRtree<string>();

		public void AddPoint(double x, double y, string id)
		{
			_tree.Insert(new Envelope(x, x, y, y), id);
		}

		/// <summary>
		/// Ids of the points inside the area, edges included.
		/// </summary>
		public List<string> PointsInside(LocationArea area)
		{
			var ids = _tree.Query(new Envelope(area.West, area.East, area.South, area.North));
			return new List<string>(ids);
		}
	}
}
