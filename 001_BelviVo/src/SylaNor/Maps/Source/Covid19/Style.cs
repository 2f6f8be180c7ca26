using LanraVia.Db;

namespace SylaNor.Maps.Source.Covid19
{
	/// <summary>
	/// The style new entities of a layer's drawing take: one colour, areas filled or only
	/// outlined.
	/// </summary>
	public class Style : MarkStyle
	{
		public Style(int color, bool filled)
		{
			Color1 = color;
			Flagstyle = filled ? 1 : 0;
		}
	}
}
