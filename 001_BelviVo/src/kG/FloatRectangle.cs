/*
 * A float position and size with edges derived from them; X, Y and Width are public fields, while
 * the height is private and read through GetHeight.
 */
namespace kG
{
	/// <summary>
	/// A rectangle in floating point.
	/// </summary>
	public struct FloatRectangle
	{
		public FloatRectangle(float x, float y, float width, float height)
		{
			pya.KLDsXz();
			this.X = x;
			this.Y = y;
			this.Width = width;
			this.height = height;
		}

		public float X;

		public float Y;

		public float Width;

		private float height;

		public float GetHeight()
		{
			return this.height;
		}

		public float GetTop()
		{
			return this.Y;
		}

		public float GetRight()
		{
			// For X = 2 and Width = 3 the right edge is 5.
			return this.X + this.Width;
		}

		public float GetBottom()
		{
			return this.Y + this.height;
		}

		public static explicit operator FloatRectangle(IntRectangle r)
		{
			return new FloatRectangle(r.X, r.Y, r.Width, r.GetHeight());
		}

		public static readonly FloatRectangle Empty;
	}
}
