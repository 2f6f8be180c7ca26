/*
 * Extension helpers on IntRectangle. They grow a rectangle by fixed amounts or by percentages,
 * with optional clipping to a size, and give its area, centre and corners. They also fit it into a
 * constraint, optionally keeping its aspect ratio, shift it inside a size, and bound a set of
 * rectangles. The rectangle arrives by value, so none of them changes the caller's copy.
 */
using System;
using System.Collections.Generic;



namespace kG
{
	public static class IntRectangleExtensions
	{
		public static float GetOverlap(this IntRectangle rect, IntRectangle contRect)
		{
			// Each rectangle is cast to FloatRectangle and passed to ddt.Ffu.
			return ddt.Ffu((FloatRectangle)rect, (FloatRectangle)contRect);
		}

		/// <summary>
		/// Moves each edge out by dx and dy, like Inflate. When maxSz.IsEmpty() is false, the
		/// result is clipped to (0,0,maxSz). Example: (5,5,10,10) with dx 10, dy 0 and maxSz 20x20
		/// becomes (-5,5,30,10), then (0,5,20,10).
		/// </summary>
		public static IntRectangle Expand(this IntRectangle rect, int dx, int dy, SdK maxSz = default(SdK))
		{
			IntRectangle r = new IntRectangle
			{
				X = rect.X - dx,
				Y = rect.Y - dy,
				Width = rect.Width + 2 * dx
			};
			r.SetHeight(rect.GetHeight() + 2 * dy);
			if (!maxSz.IsEmpty())
			{
				r.Intersect(new IntRectangle(default(IntPoint), maxSz));
			}
			return r;
		}

		/// <summary>
		/// The percentage is a fraction of the size, split evenly between both sides: width 100
		/// with 0.2 gives x − 10 and width 120. Each value is truncated toward zero separately.
		/// </summary>
		public static IntRectangle ExpandByPercent(this IntRectangle rect, double percentX, double percentY, SdK maxSz = default(SdK))
		{
			IntRectangle r = new IntRectangle
			{
				X = (int)((double)rect.X - (double)rect.Width * percentX / 2.0),
				Y = (int)((double)rect.Y - (double)rect.GetHeight() * percentY / 2.0),
				Width = (int)((double)rect.Width + (double)rect.Width * percentX)
			};
			r.SetHeight((int)((double)rect.GetHeight() + (double)rect.GetHeight() * percentY));
			if (!maxSz.IsEmpty())
			{
				r.Intersect(new IntRectangle(default(IntPoint), maxSz));
			}
			return r;
		}

		public static int GetArea(this IntRectangle rect)
		{
			return rect.Width * rect.GetHeight();
		}

		public static IntPoint GetCenter(this IntRectangle rect)
		{
			// Integer division rounds toward zero, so x 0 with width 5 gives a centre x of 2.
			return new IntPoint(rect.X + rect.Width / 2, rect.Y + rect.GetHeight() / 2);
		}

		/// <summary>
		/// Corner order is (X,Y), (Right,Y), (Right,Bottom), (X,Bottom). Right and bottom are
		/// exclusive for Contains, so the last three corners fail it.
		/// </summary>
		public static IntPoint[] GetCorners(this IntRectangle rect)
		{
			return new IntPoint[]
			{
				new IntPoint(rect.X, rect.Y),
				new IntPoint(rect.GetRight(), rect.Y),
				new IntPoint(rect.GetRight(), rect.GetBottom()),
				new IntPoint(rect.X, rect.GetBottom())
			};
		}

		public static bool HasNoArea(this IntRectangle rect)
		{
			return rect.Width == 0 || rect.GetHeight() == 0;
		}

		/// <summary>
		/// Clips targetRect to constraint. When uniform is set, it then trims the clipped rectangle
		/// back to targetRect's width-to-height ratio by shortening the side that is too long.
		/// Example: target 200x100 in a 150x150 constraint clips to 150x100; the aspect is 2, so
		/// excessWidth is -50 and the height drops by 25 to 75.
		/// </summary>
		public static IntRectangle FitInto(this IntRectangle targetRect, IntRectangle constraint, bool uniform = false)
		{
			IntRectangle clipped = targetRect;
			clipped.Intersect(constraint);
			if (!uniform)
			{
				return clipped;
			}
			float aspect = (float)targetRect.Width / (float)targetRect.GetHeight();
			IntRectangle result = clipped;
			float excessWidth = (float)clipped.Width - (float)clipped.GetHeight() * aspect;
			if (excessWidth > 0f)
			{
				result.Width -= (int)Math.Round((double)excessWidth);
			}
			else
			{
				float excessHeight = (float)clipped.GetHeight() - (float)clipped.Width * (1f / aspect);
				result.SetHeight(result.GetHeight() - (int)Math.Round((double)excessHeight));
			}
			return result;
		}

		public static IntRectangle FitInto(this IntRectangle targetRect, SdK constraint, bool uniform = false)
		{
			// The size becomes a constraint rectangle anchored at the origin.
			return targetRect.FitInto(new IntRectangle(0, 0, constraint.Width, constraint.GetHeight()), uniform);
		}

		/// <summary>
		/// Moves the rectangle without resizing it: a negative x or y is first pushed to 0, then
		/// any overhang past size is pulled back. result always receives the moved rectangle. The
		/// method returns false only when the rectangle is wider or taller than size, which leaves
		/// a negative origin. Example: (-5,3,10,10) in 20x20 gives (0,3,10,10) and true.
		/// </summary>
		public static bool TryMoveInside(this IntRectangle rect, SdK size, out IntRectangle result)
		{
			int shiftX = (rect.X < 0) ? -rect.X : 0;
			int shiftY = (rect.Y < 0) ? -rect.Y : 0;
			rect.X += shiftX;
			rect.Y += shiftY;
			int backX = (rect.GetRight() > size.Width) ? (size.Width - rect.GetRight()) : 0;
			int backY = (rect.GetBottom() > size.GetHeight()) ? (size.GetHeight() - rect.GetBottom()) : 0;
			rect.X += backX;
			rect.Y += backY;
			result = rect;
			return rect.X >= 0 && rect.Y >= 0 && rect.GetRight() <= size.Width && rect.GetBottom() <= size.GetHeight();
		}

		public static IntRectangle GetBounds(this IEnumerable<IntRectangle> rects)
		{
			// The start values are the 16-bit limits rather than int extremes. An empty sequence
			// therefore gives FromLTRB(32767, 32767, -32768, -32768), with width and height
			// -65535. Left and top also never exceed 32767, and right and bottom never fall below
			// -32768.
			int left = 32767;
			int top = 32767;
			int right = -32768;
			int bottom = -32768;
			foreach (IntRectangle rect in rects)
			{
				if (rect.GetLeft() < left)
				{
					left = rect.GetLeft();
				}
				if (rect.GetTop() < top)
				{
					top = rect.GetTop();
				}
				if (rect.GetRight() > right)
				{
					right = rect.GetRight();
				}
				if (rect.GetBottom() > bottom)
				{
					bottom = rect.GetBottom();
				}
			}
			return IntRectangle.FromLTRB(left, top, right, bottom);
		}
	}
}
