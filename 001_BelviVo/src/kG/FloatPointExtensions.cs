/*
 * Extension helpers for FloatPoint. They scale by a power of a zoom base, convert to IntPoint,
 * clamp, and add, subtract or negate components. They also measure Euclidean distance and rotate
 * about a point. Each helper returns a new point and leaves the receiver unchanged.
 */
using System;



namespace kG
{
	public static class FloatPointExtensions

	{
		public static FloatPoint ScaleUp(this FloatPoint p, int level = 1, double zoomBaseFactor = 2.0)
		{
			// factor = zoomBaseFactor^level. With the defaults, level 1 doubles, level 3
			// multiplies by 8, and a negative level shrinks.
			float factor = (float)Math.Pow(zoomBaseFactor, (double)level);
			return new FloatPoint
			{
				X = p.X * factor,
				Y = p.Y * factor
			};
		}

		public static FloatPoint ScaleDown(this FloatPoint p, int level = 1, double zoomBaseFactor = 2.0)
		{
			// The inverse of ScaleUp for the same arguments, up to float rounding: level 2 with
			// base 2 multiplies by 0.25.
			float factor = (float)(1.0 / Math.Pow(zoomBaseFactor, (double)level));
			return new FloatPoint
			{
				X = p.X * factor,
				Y = p.Y * factor
			};
		}

		/// <summary>
		/// The casts truncate toward zero, so (-1.7, 2.9) becomes (-1, 2); ToRoundedIntPoint rounds
		/// instead.
		/// </summary>
		public static IntPoint ToIntPoint(this FloatPoint p)
		{
			return new IntPoint
			{
				X = (int)p.X,
				Y = (int)p.Y
			};
		}

		/// <summary>
		/// Bounds each component to [0, size], with the far edge included.
		/// </summary>
		public static FloatPoint ClampToSize(this FloatPoint p, fdj sz)
		{
			return new FloatPoint
			{
				X = Math.Min(Math.Max(0f, p.X), sz.Width),
				Y = Math.Min(Math.Max(0f, p.Y), sz.klY())
			};
		}

		public static FloatPoint ClampToRectangle(this FloatPoint p, FloatRectangle r)
		{
			return new FloatPoint
			{
				X = Math.Min(Math.Max(r.X, p.X), r.GetRight()),
				Y = Math.Min(Math.Max(r.Y, p.Y), r.GetBottom())
			};
		}

		public static FloatPoint Negate(this FloatPoint p)
		{
			return new FloatPoint
			{
				X = -p.X,
				Y = -p.Y
			};
		}

		public static FloatPoint AddPoint(this FloatPoint point1, FloatPoint point2)
		{
			return new FloatPoint
			{
				X = point1.X + point2.X,
				Y = point1.Y + point2.Y
			};
		}

		public static FloatPoint SubtractPoint(this FloatPoint point1, FloatPoint point2)
		{
			return new FloatPoint
			{
				X = point1.X - point2.X,
				Y = point1.Y - point2.Y
			};
		}

		public static double DistanceTo(this FloatPoint point1, FloatPoint point2)
		{
			return Math.Sqrt((double)((point1.X - point2.X) * (point1.X - point2.X) + (point1.Y - point2.Y) * (point1.Y - point2.Y)));
		}

		public static FloatPoint Rotate(this FloatPoint p, double angle, FloatPoint aroundPoint)
		{
			// angle is in degrees, multiplied by π/180 and applied as a standard rotation about
			// aroundPoint: (1,0) rotated by 90 about the origin gives (0,1), up to rounding.
			double radians = angle * 0.017453292519943295;
			double cos = Math.Cos(radians);
			double sin = Math.Sin(radians);
			return new FloatPoint
			{
				X = (float)(cos * (double)(p.X - aroundPoint.X) - sin * (double)(p.Y - aroundPoint.Y) + (double)aroundPoint.X),
				Y = (float)(sin * (double)(p.X - aroundPoint.X) + cos * (double)(p.Y - aroundPoint.Y) + (double)aroundPoint.Y)
			};
		}

		public static FloatPoint Rotate(this FloatPoint p, double angle)
		{
			// Empty is (0,0), so this overload rotates about the origin.
			return p.Rotate(angle, FloatPoint.Empty);
		}

		public static IntPoint ToRoundedIntPoint(this FloatPoint point)
		{
			// IntPoint.Round uses Math.Round's default half-to-even rounding, so 2.5 becomes 2 and
			// 3.5 becomes 4; values outside int range throw.
			return IntPoint.Round(point);
		}
	}
}
