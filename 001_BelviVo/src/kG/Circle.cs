/*
 * Holds a circle as centre coordinates plus a radius, built either from those values or from three
 * points on its rim. Area, circumference and diameter are recomputed from Radius on each call, and
 * GetDistance measures how far a point lies from the rim.
 */
using System;



namespace kG
{
	public struct Circle

	{
		public FloatPoint GetLocation()
		{
			return new FloatPoint(this.X, this.Y);
		}

		public void SetLocation(FloatPoint value)
		{
			this.X = value.X;
			this.Y = value.Y;
		}

		public Circle(float x, float y, float radius)
		{
			pya.KLDsXz();
			this.X = x;
			this.Y = y;
			this.Radius = radius;
		}

		public double GetArea()
		{
			return (double)(this.Radius * this.Radius) * 3.141592653589793;
		}

		public double GetCircumference()
		{
			return (double)(2f * this.Radius) * 3.141592653589793;
		}

		public float GetDiameter()
		{
			return 2f * this.Radius;
		}

		/// <summary>
		/// Finds the centre where the perpendicular bisectors of chords p1-p2 and p2-p3 meet, using
		/// the chord slopes, then takes the radius as the distance to p1. Example
		/// (0,1),(1,0),(0,-1): slopes -1 and 1, centerX (-2+1+1)/4 = 0, centerY 0, radius 1.
		/// </summary>
		public Circle(FloatPoint p1, FloatPoint p2, FloatPoint p3)
		{
			pya.KLDsXz();
			double slope1 = (p2.Y - p1.Y) / (p2.X - p1.X);
			double slope2 = (p3.Y - p2.Y) / (p3.X - p2.X);
			double centerX = (slope1 * slope2 * (double)(p1.Y - p3.Y) + slope2 * (double)(p1.X + p2.X) - slope1 * (double)(p2.X + p3.X)) / (2.0 * (slope2 - slope1));
			// When slope1 is zero its bisector is vertical and gives no Y, so centerY comes from
			// the bisector of the second chord instead.
			double centerY = (slope1 != 0.0) ? (-1.0 / slope1 * (centerX - (double)(p1.X + p2.X) / 2.0) + (double)(p1.Y + p2.Y) / 2.0) : (-1.0 / slope2 * (centerX - (double)(p2.X + p3.X) / 2.0) + (double)(p2.Y + p3.Y) / 2.0);
			this.X = (float)centerX;
			this.Y = (float)centerY;
			this.Radius = (float)Math.Sqrt((double)((this.X - p1.X) * (this.X - p1.X) + (this.Y - p1.Y) * (this.Y - p1.Y)));
		}

		public double GetDistance(FloatPoint point)
		{
			// Zero on the rim, and positive both inside and outside: radius 5 with a point 3 from
			// the centre gives 2.
			return Math.Abs(this.GetLocation().DistanceTo(point) - (double)this.Radius);
		}

		public float X;

		public float Y;

		public float Radius;
	}
}
