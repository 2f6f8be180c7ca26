/*
 * Simplifies a polyline with the Douglas–Peucker method, once for Segment trackpoints and once for
 * LatLon lists. Reduce sets aside trailing points equal to the first one, seeds the kept indexes
 * with both ends, and lets the recursive DoReduce add the farthest point of each range while it
 * lies beyond the tolerance. Distances are squared and measured in plain lat/lon degrees, so the
 * tolerance is squared once up front. Kept indexes are sorted to restore the input order, and the
 * elapsed time is reported through milliseconds.
 */
using LanraVia.Db;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace LanraVia.Geo
{
	public class DouglasPeuckerSegment
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Segment Reduce(Segment points, double tolerance, out double milliseconds)
		{
			int min_reducable_count = 5;
			milliseconds = 0;
			if (points == null || points.Count < min_reducable_count)
			{
				return points;
			}
			DateTime start = DateTime.Now;
			int firstPoint = 0;
			int lastPoint = points.Count - 1;
			List<int> pointIndexsToKeep = new List<int>();
			// Closing points equal to the first are kept and left out of the range, so the
			// baseline does not have zero length; each one is kept.
			while (lastPoint > firstPoint && points[firstPoint].Coordinate.Equals(points[lastPoint].Coordinate))
			{
				pointIndexsToKeep.Add(lastPoint);
				lastPoint--;
			}
			// If under 5 points remain between the ends, the input is returned unchanged.
			if (lastPoint - firstPoint < min_reducable_count)
			{
				return points;
			}
			pointIndexsToKeep.Add(lastPoint);
			pointIndexsToKeep.Add(firstPoint);
			// PerpendicularDistance returns squared values, so a tolerance of 0.001 degrees
			// becomes 1e-6 here.
			double tolerance2 = tolerance * tolerance;
			DoReduce(points, firstPoint, lastPoint, tolerance2, ref pointIndexsToKeep);
			Segment returnPoints = new Segment();
			pointIndexsToKeep.Sort();
			foreach (int pointIndexToKeep in pointIndexsToKeep)
			{
				returnPoints.Add(points[pointIndexToKeep]);
			}
			milliseconds = (DateTime.Now - start).TotalMilliseconds;
			return returnPoints;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void DoReduce(Segment points, int firstPoint, int lastPoint, double tolearance_pow2, ref List<int> pointIndexsToKeep)
		{
			double maxDistance = 0;
			int indexFarthest = 0;
			for (int index = firstPoint; index < lastPoint; index++)
			{
				double distance = PerpendicularDistance(points[firstPoint], points[lastPoint], points[index]);
				if (distance > maxDistance)
				{
					maxDistance = distance;
					indexFarthest = index;
				}
			}
			if (maxDistance > tolearance_pow2 && indexFarthest != 0)
			{
				pointIndexsToKeep.Add(indexFarthest);
				DoReduce(points, firstPoint, indexFarthest, tolearance_pow2, ref pointIndexsToKeep);
				DoReduce(points, indexFarthest, lastPoint, tolearance_pow2, ref pointIndexsToKeep);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static double PerpendicularDistance(LanraVia.Db.IMarkPoint point1, IMarkPoint point2, IMarkPoint point)
		{
			double deltaPoint1X = point.Lon - point1.Lon;
			double deltaPoint1Y = point.Lat - point1.Lat;
			double deltaLineX = point2.Lon - point1.Lon;
			double deltaLineY = point2.Lat - point1.Lat;
			double dotProduct = deltaPoint1X * deltaLineX + deltaPoint1Y * deltaLineY;
			double squaredLength = deltaLineX * deltaLineX + deltaLineY * deltaLineY;
			if (squaredLength == 0)
			{
				return 0;
			}
			double factor = dotProduct / squaredLength;
			double closestX, closestY;
			if (factor < 0)
			{
				closestX = point1.Lon;
				closestY = point1.Lat;
			}
			else if (factor > 1)
			{
				closestX = point2.Lon;
				closestY = point2.Lat;
			}
			else
			{
				closestX = point1.Lon + factor * deltaLineX;
				closestY = point1.Lat + factor * deltaLineY;
			}

			double diffY = point.Lat - closestY;
			double diffX = point.Lon - closestX;
			return diffY * diffY + diffX * diffX;
		}
	}

	public class DouglasPeuckerLLL
	{
	    [MethodImpl(MethodImplOptions.NoInlining)]
		public static List<LatLon> Reduce(List<LatLon> points, double tolerance, out double milliseconds)
		{
			int min_reducable_count = 5;
			milliseconds = 0;
			if (points == null || points.Count < min_reducable_count)
			{
				return null;
			}
			DateTime start = DateTime.Now;
			int firstPoint = 0;
			int lastPoint = points.Count - 1;
			List<int> pointIndexsToKeep = new List<int>();
			while (lastPoint > firstPoint && points[firstPoint].Equals(points[lastPoint]))
			{
				pointIndexsToKeep.Add(lastPoint);
				lastPoint--;
			}
			if (lastPoint - firstPoint < min_reducable_count)
			{
				return null;
			}
			pointIndexsToKeep.Add(lastPoint);
			pointIndexsToKeep.Add(firstPoint);
			double tolerance2 = tolerance * tolerance;
			DoReduce(points, firstPoint, lastPoint, tolerance2, ref pointIndexsToKeep);
			List<LatLon> returnPoints = new List<LatLon>();
			pointIndexsToKeep.Sort();
			foreach (int pointIndexToKeep in pointIndexsToKeep)
			{
				returnPoints.Add(points[pointIndexToKeep]);
			}
			milliseconds = (DateTime.Now - start).TotalMilliseconds;
			return returnPoints;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void DoReduce(List<LatLon> points, int firstPoint, int lastPoint, double tolearance_pow2,  ref List<int> pointIndexsToKeep)
		{
			double maxDistance = 0;
			int indexFarthest = 0;
			for (int index = firstPoint; index < lastPoint; index++)
			{
				double distance = PerpendicularDistance(points[firstPoint], points[lastPoint], points[index]);
				if (distance > maxDistance)
				{
					maxDistance = distance;
					indexFarthest = index;
				}
			}
			if (maxDistance > tolearance_pow2 && indexFarthest != 0)
			{
				pointIndexsToKeep.Add(indexFarthest);
				DoReduce(points, firstPoint, indexFarthest, tolearance_pow2, ref pointIndexsToKeep);
				DoReduce(points, indexFarthest, lastPoint, tolearance_pow2, ref pointIndexsToKeep);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static double PerpendicularDistance(LanraVia.Cyterix.LatLon point1, LanraVia.Cyterix.LatLon point2, LanraVia.Cyterix.LatLon point)
		{
			double deltaPoint1X = point.Lon - point1.Lon;
			double deltaPoint1Y = point.Lat - point1.Lat;
			double deltaLineX = point2.Lon - point1.Lon;
			double deltaLineY = point2.Lat - point1.Lat;
			double dotProduct = deltaPoint1X * deltaLineX + deltaPoint1Y * deltaLineY;
			double squaredLength = deltaLineX * deltaLineX + deltaLineY * deltaLineY;
			double factor = dotProduct / squaredLength;
			double closestX, closestY;
			if (factor < 0)
			{
				closestX = point1.Lon;
				closestY = point1.Lat;
			}
			else if (factor > 1)
			{
				closestX = point2.Lon;
				closestY = point2.Lat;
			}
			else
			{
				closestX = point1.Lon + factor * deltaLineX;
				closestY = point1.Lat + factor * deltaLineY;
			}
			double diffY = point.Lat - closestY;
			double diffX = point.Lon - closestX;
			return diffY * diffY + diffX * diffX;
		}
	};
}
