/*
 * Extensions over IntPoint lists and sequences, used as polylines, polygons or point sets. They
 * give the total path length, the point at a distance along a path with its heading, an even-odd
 * inside test, bounds, the centroid, an axis-aligned rectangle check and greedy thinning.
 * GetPointAlong walks segments the same way GetPathLength sums them, so any distance in [0,
 * GetPathLength()) lands on a segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace kG
{


	public static class IntPointListExtensions


	{
		/// <summary>
		/// Sums the segment lengths; fewer than two points give 0.
		/// </summary>
		public static double GetPathLength(this IList<IntPoint> path)
		{
			double length = 0.0;
			for (int i = 1; i < path.Count; i++)
			{
				length += path[i - 1].DistanceTo(path[i]);
			}
			return length;
		}

		/// <summary>
		/// Finds the first segment that ends beyond distAlong, interpolates within it and truncates
		/// the result to int. angle is that segment's heading in degrees from atan2(dy, dx).
		/// Example: path (0,0),(10,0),(10,10) at distance 15 takes fraction 0.5 of the second
		/// segment, giving (10,5) and angle 90.
		/// </summary>
		public static IntPoint GetPointAlong(this IList<IntPoint> path, double distAlong, out float angle)
		{
			double covered = 0.0;
			for (int i = 1; i < path.Count; i++)
			{
				IntPoint start = path[i - 1];
				IntPoint end = path[i];
				double segmentLength = start.DistanceTo(end);
				// The comparison is strict, so a distance equal to or beyond the total length
				// finds no segment. With a non-negative distAlong, a zero-length segment is never
				// chosen.
				if (covered + segmentLength > distAlong)
				{
					double length = start.DistanceTo(end);
					double fraction = (distAlong - covered) / length;
					double x = (double)start.X + (double)(end.X - start.X) * fraction;
					double y = (double)start.Y + (double)(end.Y - start.Y) * fraction;
					angle = (float)(Math.Atan2((double)(end.Y - start.Y), (double)(end.X - start.X)) * 180.0 / 3.141592653589793);
					return new IntPoint((int)x, (int)y);
				}
				covered += segmentLength;
			}
			// Returned for an empty or single-point path and for distances past the end.
			angle = 0f;
			return IntPoint.Empty;
		}

		/// <summary>
		/// Applies the same even-odd crossing test as the FloatPoint version.
		/// </summary>
		public static bool ContainsPoint(this IList<IntPoint> points, float x, float y)
		{
			IntPoint left;
			IntPoint right;
			bool result = false;
			if (points.Count < 3)
			{
				return result;
			}
			IntPoint previous = new IntPoint(points[points.Count - 1].X, points[points.Count - 1].Y);
			for (int i = 0; i < points.Count; i++)
			{
				IntPoint current = new IntPoint(points[i].X, points[i].Y);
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
				// The long casts make the edge's Y difference exact before it is multiplied.
				// Because x and y are float, both products are then evaluated in float.
				if (current.X < x == x <= previous.X && (y - (long)left.Y) * (right.X - left.X) < ((long)right.Y - (long)left.Y) * (x - left.X))
				{
					result = !result;
				}
				previous = current;
			}
			return result;
		}

		/// <summary>
		/// An empty sequence returns IntRectangle.Empty. The sequence is enumerated twice, and a
		/// single point gives a zero-size rectangle.
		/// </summary>
		public static IntRectangle GetBounds(this IEnumerable<IntPoint> points)
		{
			if (!points.Any<IntPoint>())
			{
				return IntRectangle.Empty;
			}
			int minX = 2147483647;
			int maxX = -2147483648;
			int minY = 2147483647;
			int maxY = -2147483648;
			foreach (IntPoint point in points)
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
			return new IntRectangle(minX, minY, maxX - minX, maxY - minY);
		}

		/// <summary>
		/// Sums the coordinates in float, so large totals lose integer precision. An empty sequence
		/// gives (NaN, NaN).
		/// </summary>
		public static FloatPoint GetCentroid(this IEnumerable<IntPoint> points)
		{
			FloatPoint centroid = default(FloatPoint);
			int count = 0;
			foreach (IntPoint point in points)
			{
				centroid.X += (float)point.X;
				centroid.Y += (float)point.Y;
				count++;
			}
			centroid.X /= (float)count;
			centroid.Y /= (float)count;
			return centroid;
		}

		/// <summary>
		/// Exactly four points must sit on the four corners of their bounds. Count, GetBounds and
		/// the loop each enumerate the sequence.
		/// </summary>
		public static bool IsRectangle(this IEnumerable<IntPoint> points)
		{
			if (points.Count<IntPoint>() != 4)
			{
				return false;
			}
			IntRectangle r = points.GetBounds();
			bool hasTopLeft = false;
			bool hasTopRight = false;
			bool hasBottomLeft = false;
			bool hasBottomRight = false;
			foreach (IntPoint point in points)
			{
				if (r.GetTop() == point.Y)
				{
					if (r.X == point.X)
					{
						hasTopLeft = true;
					}
					if (r.GetRight() == point.X)
					{
						hasTopRight = true;
					}
				}
				if (r.GetBottom() == point.Y)
				{
					if (r.X == point.X)
					{
						hasBottomLeft = true;
					}
					if (r.GetRight() == point.X)
					{
						hasBottomRight = true;
					}
				}
			}
			return hasTopLeft && hasTopRight && hasBottomLeft && hasBottomRight;
		}

		/// <summary>
		/// Same greedy order-dependent thinning as the FloatPoint version.
		/// </summary>
		public static List<IntPoint> RemoveNearDuplicates(this IEnumerable<IntPoint> points, float threshold)
		{
			float thresholdSquared = threshold * threshold;
			List<IntPoint> list = new List<IntPoint>();
			foreach (IntPoint point in points)
			{
				bool isDistinct = true;
				foreach (IntPoint kept in list)
				{
					int dx = point.X - kept.X;
					int dy = point.Y - kept.Y;
					// The squared distance is summed in int and converted to float only for the
					// comparison.
					if ((float)(dx * dx + dy * dy) < thresholdSquared)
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
