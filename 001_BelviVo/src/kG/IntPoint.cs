/*
 * Stores a point as two ints and makes it from FloatPoint by ceiling, rounding or truncation, or
 * from a packed int. It adds SdK sizes and other points, converts explicitly to SdK and implicitly
 * to FloatPoint, and compares componentwise. The float conversions use checked casts, so values
 * outside int range, and NaN, throw OverflowException instead of wrapping.
 */
using System;



namespace kG
{
	public struct IntPoint
	{
		public static IntPoint Ceiling(FloatPoint ipt)
		{
			// Rounds up toward +∞, so (-1.5, 1.2) gives (-1, 2).
			int x = checked((int)Math.Ceiling((double)ipt.X));
			int y = checked((int)Math.Ceiling((double)ipt.Y));
			return new IntPoint(x, y);
		}

		public static IntPoint Round(FloatPoint pt)
		{
			// Math.Round defaults to half-to-even, so 0.5 becomes 0 and 1.5 becomes 2.
			int x = checked((int)Math.Round((double)pt.X));
			int y = checked((int)Math.Round((double)pt.Y));
			return new IntPoint(x, y);
		}

		public static IntPoint Truncate(FloatPoint pt)
		{
			// Truncates toward zero, so -1.9 becomes -1.
			int x = checked((int)pt.X);
			int y = checked((int)pt.Y);
			return new IntPoint(x, y);
		}

		public static IntPoint Add(IntPoint loc, SdK size)
		{
			return new IntPoint(loc.X + size.Width, loc.Y + size.GetHeight());
		}

		public static IntPoint Add(IntPoint loc1, IntPoint loc2)
		{
			return new IntPoint(loc1.X + loc2.X, loc1.Y + loc2.Y);
		}

		public static IntPoint Subtract(IntPoint loc, SdK size)
		{
			return new IntPoint(loc.X - size.Width, loc.Y - size.GetHeight());
		}

		public static IntPoint operator +(IntPoint point, SdK size)
		{
			return IntPoint.Add(point, size);
		}

		public static IntPoint operator +(IntPoint point1, IntPoint point2)
		{
			return IntPoint.Add(point1, point2);
		}

		public static IntPoint operator -(IntPoint point, SdK size)
		{
			return IntPoint.Subtract(point, size);
		}

		public static bool operator ==(IntPoint point1, IntPoint point2)
		{
			return point1.X == point2.X && point1.Y == point2.Y;
		}

		public static bool operator !=(IntPoint point1, IntPoint point2)
		{
			return point1.X != point2.X || point1.Y != point2.Y;
		}

		public static explicit operator SdK(IntPoint p)
		{
			return new SdK(p.X, p.Y);
		}

		/// <summary>
		/// Because the conversion is implicit, an IntPoint can be passed wherever a FloatPoint is
		/// expected. Ints beyond 2^24 can lose precision as float.
		/// </summary>
		public static implicit operator FloatPoint(IntPoint p)
		{
			return new FloatPoint((float)p.X, (float)p.Y);
		}

		/// <summary>
		/// X takes the low 16 bits (0..65535, never negative), and the arithmetic shift gives Y the
		/// high 16 bits with their sign. Example 0x00030005 gives X 5 and Y 3, and -1 gives X 65535
		/// and Y -1.
		/// </summary>
		public IntPoint(int packedValue)
		{
			pya.KLDsXz();
			this.y = packedValue >> 16;
			this.x = (packedValue & 65535);
		}

		public IntPoint(SdK sz)
		{
			pya.KLDsXz();
			this.x = sz.Width;
			this.y = sz.GetHeight();
		}

		public IntPoint(int x, int y)
		{
			pya.KLDsXz();
			this.x = x;
			this.y = y;
		}

		public bool IsEmpty()
		{
			return this.x == 0 && this.y == 0;
		}

		public int X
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

		public int Y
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
			return obj is IntPoint && this == (IntPoint)obj;
		}

		public override int GetHashCode()
		{
			// Equal points always hash alike; (1,2) and (2,1) both hash to 3.
			return this.x ^ this.y;
		}

		/// <summary>
		/// Mutates this value in place, so calling it on a copy, such as a property result or a
		/// list element, changes only the copy.
		/// </summary>
		public void Offset(int dx, int dy)
		{
			this.x += dx;
			this.y += dy;
		}

		public override string ToString()
		{
			return string.Format("({0}, {1})", this.x, this.y);
		}

		private int x;

		private int y;

		public static readonly IntPoint Empty;
	}
}
