namespace LanraVia.Maps
{
	/// <summary>
	/// Pointer and touch state reported to the map.
	/// </summary>
	public enum eMouseStatus
	{
		None = 0,
		Move = 1,
		LeftButtonDown = 2,
		RightButtonDown = 3,
		LeftButtonUp = 4,
		RightButtonUp = 5,
		Drag = 6,
		DragPoint = 7,
		DragGesture2 = 8,
		DragLeftRight = 9,
		DragUpDown = 10,
		Drop = 11,
		Wheel = 12,
		Pinch2 = 13
	}
}
