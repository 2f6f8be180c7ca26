/*
 * Common members of a vector map item: numeric id, label, integer flags and style id.
 */
namespace LanraVia.Cyterix
{
	public interface IVectorMapItem
	{
		long Id { get; set; }
		string Label { get; set; }
		int Flags { get; set; }
		int StyleId { get; set; }
	}
}
