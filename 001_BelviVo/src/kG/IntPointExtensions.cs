/*
 * Extension helpers that clamp an IntPoint to a size or a rectangle, negate it, or measure the
 * Euclidean distance to another point. Each returns a new value.
 */
using System;



namespace kG
{
	public static class IntPointExtensions
	{
		public static IntPoint ClampToSize(this IntPoint p, SdK sz)
		{
			return new IntPoint
			{
				X = Math.Min(Math.Max(0, p.X), sz.Width),
				Y = Math.Min(Math.Max(0, p.Y), sz.GetHeight())
			};
		}

		public static IntPoint ClampToRectangle(this IntPoint p, IntRectangle r)
		{
			return new IntPoint
			{
				X = Math.Min(Math.Max(r.X, p.X), r.GetRight()),
				Y = Math.Min(Math.Max(r.Y, p.Y), r.GetBottom())
			};
		}

		public static IntPoint Negate(this IntPoint p)
		{
			return new IntPoint
			{
				X = -p.X,
				Y = -p.Y
			};
		}

		public static double DistanceTo(this IntPoint point1, IntPoint point2)
		{
			// The squares and their sum are computed in int before the conversion to double, so
			// they must stay within int range.
			return Math.Sqrt((double)((point1.X - point2.X) * (point1.X - point2.X) + (point1.Y - point2.Y) * (point1.Y - point2.Y)));
		}
	}
}
