/*
 * Input states are numbered 0 to 14. The names after Dragged are aliases of those values, so a
 * switch cannot list an alias and its base as separate cases, and ToString of a shared value may
 * return either name.
 */
namespace LanraVia.Maps
{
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
		Pinch2 = 13,
		Dragged = 14,
		Null = None,
		Moving = Move,
		mousemove = Move,
		Hover = Move,
		MouseDown = LeftButtonDown,
		mousedown = LeftButtonUp,
		MouseDown_Control = RightButtonDown,
		MouseUp = LeftButtonUp,
		Up = LeftButtonUp,
		ButtonLeftUp = LeftButtonUp,
		MouseUp_Control = RightButtonUp,
		Dragging = Dragged,
		MouseWheel = Wheel,
		MagnifyBegin = Pinch2,
		ScrollBegin = DragGesture2
	}
}
