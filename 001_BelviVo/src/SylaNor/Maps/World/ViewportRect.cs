namespace SylaNor.Maps.World
{
	/// <summary>
	/// The visible part of the map in screen pixels, handed to render objects when the view changes.
	/// </summary>
	public class ViewportRect
	{
		public ViewportRect(int x, int y, int width, int height)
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
	}
}
