namespace SylaNor.Maps.World
{
	/// <summary>
	/// The visible part of the map in screen pixels, handed to render objects when the view changes.
	/// </summary>
	public class ViewportRect
	{
		public ViewportRect(double x, double y, double width, double height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public double X { get; }
		public double Y { get; }
		public double Width { get; }
		public double Height { get; }
	}
}
