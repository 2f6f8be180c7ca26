using LanraVia.Geo;

namespace SylaNor.Maps.World.Shape
{
	/// <summary>
	/// Where the camera looks at the world: the geo point in the middle of the view, its height
	/// above the world in world units, the zoom and the heading (degrees clockwise from north).
	/// IWorldShape.Set returns a changed copy and leaves the position passed in as it was.
	/// </summary>
	public class CameraPosition
	{
		public Coordinate Center { get; set; }
		public float AltWorld { get; set; }
		public float Zoom { get; set; }
		public float ViewDirection { get; set; }

		public CameraPosition Clone()
		{
			var copy = (CameraPosition)MemberwiseClone();
			copy.Center = Center?.Clone();
			return copy;
		}
	}
}
