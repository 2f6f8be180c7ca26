/*
 * Extensions over FloatPoint collections, used as polygons or point clouds. They provide an
 * even-odd inside test, the axis-aligned bounds, the mean point, a four-corner rectangle check and
 * greedy thinning of close points. IsRectangle builds on GetBounds and compares corners exactly,
 * so it only recognises axis-aligned rectangles whose corners match the bounds exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace kG
{


	public static class FloatPointListExtensions

	{
		/// <summary>
		/// Walks each edge from the previous vertex to the current one, starting with the last
		/// vertex so the polygon closes. The result flips for every edge that spans x with the
		/// point below it. Example: square (0,0),(2,0),(2,2),(0,2) with point (1,1) flips only on
		/// the top edge and returns true. Fewer than three vertices return false.
		/// </summary>
		public static bool ContainsPoint(this IList<FloatPoint> points, float x, float y)
		{
			FloatPoint left;
			FloatPoint right;
			bool result = false;
			if (points.Count < 3)
			{
				return result;
			}
			FloatPoint previous = new FloatPoint(points[points.Count - 1].X, points[points.Count - 1].Y);
			for (int i = 0; i < points.Count; i++)
			{
				FloatPoint current = new FloatPoint(points[i].X, points[i].Y);
				if (current.X > previous.X)
				{
					left = previous;
					right = current;
				}
				else
				{
					left = current;
					right = previous;
				}
				// The == of the two comparisons is true when x lies in the half-open X range of
				// the edge in either direction. Vertical edges therefore never count, and a vertex
				// shared by two edges is counted once. Because right.X - left.X is positive here,
				// the cross-multiplied slope test compares without dividing.
				if (current.X < x == x <= previous.X && (y - (double)left.Y) * (right.X - left.X) < (right.Y - (double)left.Y) * (x - left.X))
				{
					result = !result;
				}
				previous = current;
			}
			return result;
		}

		/// <summary>
		/// An empty sequence returns FloatRectangle.Empty. The sequence is enumerated twice.
		/// </summary>
		public static FloatRectangle GetBounds(this IEnumerable<FloatPoint> points)
		{
			if (!points.Any<FloatPoint>())
			{
				return FloatRectangle.Empty;
			}
			float minX = float.MaxValue;
			float maxX = float.MinValue;
			float minY = float.MaxValue;
			float maxY = float.MinValue;
			foreach (FloatPoint point in points)
			{
				if (point.X < minX)
				{
					minX = point.X;
				}
				if (point.X > maxX)
				{
					maxX = point.X;
				}
				if (point.Y < minY)
				{
					minY = point.Y;
				}
				if (point.Y > maxY)
				{
					maxY = point.Y;
				}
			}
			// Width and height are max minus min, so a single point gives a zero-size rectangle at
			// that point.
			return new FloatRectangle(minX, minY, maxX - minX, maxY - minY);
		}

		/// <summary>
		/// Returns the mean of the points, e.g. (0,0),(4,2) gives (2,1). An empty sequence divides
		/// 0 by 0 and yields (NaN, NaN).
		/// </summary>
		public static FloatPoint GetCentroid(this IEnumerable<FloatPoint> points)
		{
			FloatPoint centroid = default(FloatPoint);
			int count = 0;
			foreach (FloatPoint point in points)
			{
				centroid.X += point.X;
				centroid.Y += point.Y;
				count++;
			}
			centroid.X /= (float)count;
			centroid.Y /= (float)count;
			return centroid;
		}

		public static bool IsRectangle(this IEnumerable<FloatPoint> points)
		{
			if (points.Count<FloatPoint>() != 4)
			{
				return false;
			}
			// The four points must hit all four corners of their own bounding box.
			// (0,0),(3,0),(3,1),(0,1) passes, while a rotated square or a repeated point fails.
			FloatRectangle r = points.GetBounds();
			bool hasTopLeft = false;
			bool hasTopRight = false;
			bool hasBottomLeft = false;
			bool hasBottomRight = false;
			foreach (FloatPoint point in points)
			{
				if ((double)r.GetTop() == (double)point.Y)
				{
					if ((double)r.X == (double)point.X)
					{
						hasTopLeft = true;
					}
					if ((double)r.GetRight() == (double)point.X)
					{
						hasTopRight = true;
					}
				}
				if ((double)r.GetBottom() == (double)point.Y)
				{
					if ((double)r.X == (double)point.X)
					{
						hasBottomLeft = true;
					}
					if ((double)r.GetRight() == (double)point.X)
					{
						hasBottomRight = true;
					}
				}
			}
			return hasTopLeft && hasTopRight && hasBottomLeft && hasBottomRight;
		}

		/// <summary>
		/// Greedy thinning: a point is kept only when it lies at least threshold from every point
		/// kept so far, so the result depends on input order. Squared distances avoid sqrt. Example
		/// with threshold 1: (0,0),(0.5,0),(1,0) keeps (0,0) and (1,0).
		/// </summary>
		public static List<FloatPoint> RemoveNearDuplicates(this IEnumerable<FloatPoint> points, float threshold)
		{
			float thresholdSquared = threshold * threshold;
			List<FloatPoint> list = new List<FloatPoint>();
			foreach (FloatPoint point in points)
			{
				bool isDistinct = true;
				foreach (FloatPoint kept in list)
				{
					float dx = point.X - kept.X;
					float dy = point.Y - kept.Y;
					if (dx * dx + dy * dy < thresholdSquared)
					{
						isDistinct = false;
						break;
					}
				}
				if (isDistinct)
				{
					list.Add(point);
				}
			}
			return list;
		}
	}
}
