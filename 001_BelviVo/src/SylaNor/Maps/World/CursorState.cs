namespace SylaNor.Maps.World
{
	/// <summary>
	/// State of the map cursor, passed to a render object's OnCursorChanged.
	/// </summary>
	public enum CursorState
	{
	}
}
