/*
 * Stores an integer axis-aligned rectangle as x, y, width and height, with right and bottom
 * derived as x+width and y+height. Contains includes the left and top edges but not the right and
 * bottom ones, and IntersectsWith needs positive overlap. Intersect also accepts rectangles that
 * only touch and then gives a zero-width or zero-height result. Inflate, Intersect and Offset
 * change the value in place, while their static forms return new rectangles.
 */
using System;



namespace kG

{
	public struct IntRectangle

	{
		public static IntRectangle FromLTRB(int x, int y, int right, int bottom)
		{
			return new IntRectangle(x, y, right - x, bottom - y);
		}

		public static IntRectangle Inflate(IntRectangle rect, int cxInflateSz, int cyInflateSz)
		{
			// Inflates a copy, so the caller's rectangle is unchanged.
			IntRectangle result = new IntRectangle(rect.Location, rect.GetSize());
			result.Inflate(cxInflateSz, cyInflateSz);
			return result;
		}

		public void Inflate(int cxInflateSz, int cyInflateSz)
		{
			this.Inflate(new SdK(cxInflateSz, cyInflateSz));
		}

		/// <summary>
		/// Grows every side by size: x and y move out by it, and width and height grow by twice it.
		/// Example: (10,10,4,4) inflated by (2,1) gives (8,9,8,6). A negative size shrinks the
		/// rectangle and can drive width or height negative.
		/// </summary>
		public void Inflate(SdK size)
		{
			this.x -= size.Width;
			this.y -= size.GetHeight();
			this.Width += size.Width * 2;
			this.SetHeight(this.GetHeight() + size.GetHeight() * 2);
		}

		public static IntRectangle Intersect(IntRectangle r1, IntRectangle r2)
		{
			// Rectangles that only share an edge still pass: (0,0,5,5) with (5,0,5,5) gives
			// (5,0,0,5). Separate rectangles give Empty.
			if (!r1.IntersectsOrTouches(r2))
			{
				return IntRectangle.Empty;
			}
			return IntRectangle.FromLTRB(Math.Max(r1.GetLeft(), r2.GetLeft()), Math.Max(r1.GetTop(), r2.GetTop()), Math.Min(r1.GetRight(), r2.GetRight()), Math.Min(r1.GetBottom(), r2.GetBottom()));
		}

		public void Intersect(IntRectangle r)
		{
			// Replaces this value with the intersection, which is Empty when the two do not meet.
			this = IntRectangle.Intersect(this, r);
		}

		public bool IntersectsWith(IntRectangle rect)
		{
			// Uses strict comparisons, so touching rectangles do not count as intersecting here.
			return this.GetLeft() < rect.GetRight() && this.GetRight() > rect.GetLeft() && this.GetTop() < rect.GetBottom() && this.GetBottom() > rect.GetTop();
		}

		private bool IntersectsOrTouches(IntRectangle r)
		{
			return this.GetLeft() <= r.GetRight() && this.GetRight() >= r.GetLeft() && this.GetTop() <= r.GetBottom() && this.GetBottom() >= r.GetTop();
		}

		public static IntRectangle Union(IntRectangle r1, IntRectangle r2)
		{
			// Returns the smallest rectangle covering both. Empty takes part like any other
			// rectangle, so a union with it stretches to include the origin.
			return IntRectangle.FromLTRB(Math.Min(r1.GetLeft(), r2.GetLeft()), Math.Min(r1.GetTop(), r2.GetTop()), Math.Max(r1.GetRight(), r2.GetRight()), Math.Max(r1.GetBottom(), r2.GetBottom()));
		}

		/// <summary>
		/// Rounds each field up separately, so right and bottom can exceed the ceiling of the float
		/// edges. Example: x 0.2 with width 1.2 has a float right of 1.4, but becomes x 1, width 2,
		/// right 3.
		/// </summary>
		public static IntRectangle Ceiling(FloatRectangle rf)
		{
			int x = checked((int)Math.Ceiling((double)rf.X));
			int y = checked((int)Math.Ceiling((double)rf.Y));
			int width = checked((int)Math.Ceiling((double)rf.Width));
			int height = checked((int)Math.Ceiling((double)rf.GetHeight()));
			return new IntRectangle(x, y, width, height);
		}

		/// <summary>
		/// Each field is rounded half-to-even on its own, and checked casts throw for values
		/// outside int range.
		/// </summary>
		public static IntRectangle Round(FloatRectangle rf)
		{
			int x = checked((int)Math.Round((double)rf.X));
			int y = checked((int)Math.Round((double)rf.Y));
			int width = checked((int)Math.Round((double)rf.Width));
			int height = checked((int)Math.Round((double)rf.GetHeight()));
			return new IntRectangle(x, y, width, height);
		}

		public static IntRectangle Truncate(FloatRectangle rf)
		{
			int x = checked((int)rf.X);
			int y = checked((int)rf.Y);
			int width = checked((int)rf.Width);
			int height = checked((int)rf.GetHeight());
			return new IntRectangle(x, y, width, height);
		}

		public static bool operator ==(IntRectangle r1, IntRectangle r2)
		{
			// Compares Location with IntPoint's == and the sizes with SdK's ==.
			return r1.Location == r2.Location && r1.GetSize() == r2.GetSize();
		}

		public static bool operator !=(IntRectangle r1, IntRectangle r2)
		{
			return r1.Location != r2.Location || r1.GetSize() != r2.GetSize();
		}

		public IntRectangle(IntPoint location, SdK size)
		{
			pya.KLDsXz();
			this.x = location.X;
			this.y = location.Y;
			this.width = size.Width;
			this.height = size.GetHeight();
		}

		public IntRectangle(int x, int y, int width, int height)
		{
			pya.KLDsXz();
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// True only when all four fields are zero. A zero-size rectangle away from the origin is
		/// not empty here; HasNoArea checks size alone.
		/// </summary>
		public bool IsEmpty()
		{
			return this.x == 0 && this.y == 0 && this.width == 0 && this.height == 0;
		}

		public int GetLeft()
		{
			return this.X;
		}

		public int GetRight()
		{
			return this.X + this.Width;
		}

		public int GetTop()
		{
			return this.y;
		}

		public int GetBottom()
		{
			return this.y + this.height;
		}

		public int GetHeight()
		{
			return this.height;
		}

		public void SetHeight(int value)
		{
			this.height = value;
		}

		public IntPoint Location
		{
			get
			{
				return new IntPoint(this.x, this.y);
			}
			set
			{
				this.x = value.X;
				this.y = value.Y;
			}
		}

		public SdK GetSize()
		{
			return new SdK(this.Width, this.GetHeight());
		}

		public void SetSize(SdK value)
		{
			this.Width = value.Width;
			this.SetHeight(value.GetHeight());
		}

		public int Width
		{
			get
			{
				return this.width;
			}
			set
			{
				this.width = value;
			}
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

		public bool Contains(int x, int y)
		{
			// Half-open: with (0,0,10,10), point (0,0) is inside and (10,5) is not.
			return x >= this.GetLeft() && x < this.GetRight() && y >= this.GetTop() && y < this.GetBottom();
		}

		public bool Contains(IntPoint p)
		{
			return this.Contains(p.X, p.Y);
		}

		public bool Contains(IntRectangle r)
		{
			// r counts as inside when clipping it to this rectangle leaves it unchanged. Because
			// Intersect accepts touching edges, a zero-size r such as (10,0,0,0) on the right edge
			// of (0,0,10,10) returns true, even though Contains(10,0) is false.
			return r == IntRectangle.Intersect(this, r);
		}

		/// <summary>
		/// Mutates in place, like IntPoint.Offset.
		/// </summary>
		public void Offset(int dx, int dy)
		{
			this.x += dx;
			this.y += dy;
		}

		public void Offset(IntPoint delta)
		{
			this.x += delta.X;
			this.y += delta.Y;
		}

		public override bool Equals(object obj)
		{
			return obj is IntRectangle && this == (IntRectangle)obj;
		}

		public override int GetHashCode()
		{
			// + binds tighter than ^, so this is (height + width) ^ (x + y); (1,2,3,4) hashes to 7
			// ^ 3 = 4.
			return this.height + this.width ^ this.x + this.y;
		}

		public override string ToString()
		{
			// Doubled braces print literal braces, e.g. {X=1,Y=2,Width=3,Height=4}.
			return string.Format("{{X={0},Y={1},Width={2},Height={3}}}", new object[]
			{
				this.x,
				this.y,
				this.width,
				this.height
			});
		}

		private int x;

		private int y;

		private int width;

		private int height;

		public static readonly IntRectangle Empty;
	}
}
