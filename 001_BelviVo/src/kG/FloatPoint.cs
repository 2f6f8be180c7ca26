/*
 * Stores a point as two floats and offsets it by fdj and SdK sizes: the size's Width goes to X,
 * and klY or GetHeight goes to Y. The operators only forward to Add and Subtract. Equality
 * compares the components exactly, and ToString formats them in the current culture.
 */
using System.Globalization;



namespace kG
{
	public struct FloatPoint
	{
		public static FloatPoint Add(FloatPoint point, fdj size)
		{
			return new FloatPoint(point.X + size.Width, point.Y + size.klY());
		}

		public static FloatPoint Subtract(FloatPoint point, fdj size)
		{
			return new FloatPoint(point.X - size.Width, point.Y - size.klY());
		}

		public static FloatPoint Add(FloatPoint pt, SdK sz)
		{
			return new FloatPoint(pt.X + (float)sz.Width, pt.Y + (float)sz.GetHeight());
		}

		public static FloatPoint Subtract(FloatPoint pt, SdK sz)
		{
			return new FloatPoint(pt.X - (float)sz.Width, pt.Y - (float)sz.GetHeight());
		}

		public static FloatPoint operator +(FloatPoint point, fdj size)
		{
			return FloatPoint.Add(point, size);
		}

		public static FloatPoint operator -(FloatPoint point, fdj size)
		{
			return FloatPoint.Subtract(point, size);
		}

		public static FloatPoint operator +(FloatPoint pt, SdK sz)
		{
			return FloatPoint.Add(pt, sz);
		}

		public static FloatPoint operator -(FloatPoint pt, SdK sz)
		{
			return FloatPoint.Subtract(pt, sz);
		}

		public static bool operator ==(FloatPoint pt1, FloatPoint pt2)
		{
			// Exact float comparison, so a point with a NaN component is unequal to itself.
			return pt1.X == pt2.X && pt1.Y == pt2.Y;
		}

		public static bool operator !=(FloatPoint pt1, FloatPoint pt2)
		{
			return pt1.X != pt2.X || pt1.Y != pt2.Y;
		}

		public FloatPoint(float x, float y)
		{
			pya.KLDsXz();
			this.x = x;
			this.y = y;
		}

		public bool IsEmpty()
		{
			// True only at (0,0), which is also the value of Empty; -0 counts as zero.
			return (double)this.x == 0.0 && (double)this.y == 0.0;
		}

		public float X
		{
			get
			{
				return this.x;
			}
			set
			{
				this.x = value;
			}
		}

		public float Y
		{
			get
			{
				return this.y;
			}
			set
			{
				this.y = value;
			}
		}

		public override bool Equals(object obj)
		{
			return obj is FloatPoint && this == (FloatPoint)obj;
		}

		public override int GetHashCode()
		{
			// Truncates each component to int before XOR, so (2.7, 5.1) hashes to 2 ^ 5 = 7.
			// Points equal under == always hash the same.
			return (int)this.x ^ (int)this.y;
		}

		public override string ToString()
		{
			// The current culture decides the decimal separator, so the text differs between
			// machines, e.g. "(1,5, 2)" in a culture that uses a decimal comma.
			return string.Format("({0}, {1})", this.x.ToString(CultureInfo.CurrentCulture), this.y.ToString(CultureInfo.CurrentCulture));
		}

		private float x;

		private float y;

		/// <summary>
		/// Never assigned, so it keeps the default (0,0).
		/// </summary>
		public static readonly FloatPoint Empty;
	}
}
