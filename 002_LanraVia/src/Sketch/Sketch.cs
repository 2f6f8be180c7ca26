namespace LanraVia.Sketch
{
	/// <summary>
	/// A sketch that an ISketchRenderer draws over its background image.
	/// </summary>
	public class Sketch
	{
	}
}
