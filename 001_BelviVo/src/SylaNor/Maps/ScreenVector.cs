namespace SylaNor.Maps
{
	/// <summary>
	/// The visible part of the map in screen pixels, handed to render objects and dashboard
	/// panels when the view changes.
	/// </summary>
	public struct ScreenVector
	{
		public ScreenVector(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public int X { get; }
		public int Y { get; }
		public int Width { get; }
		public int Height { get; }

		public static bool operator ==(ScreenVector a, ScreenVector b)
		{
			return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
		}

		public static bool operator !=(ScreenVector a, ScreenVector b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is ScreenVector other && this == other;
		}

		public override int GetHashCode()
		{
			return (X, Y, Width, Height).GetHashCode();
		}
	}
}
