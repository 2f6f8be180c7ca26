/*
 * Kinds of sketch element, numbered by position with Point at 0.
 */
namespace LanraVia.Sketch
{
	public enum eSketchType
	{
		Point,
		Line,
		Lines,
		Polyline,
		Labels,
		Image
	}
}
