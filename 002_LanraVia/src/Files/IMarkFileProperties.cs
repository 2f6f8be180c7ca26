/*
 * Gives an implementing object a FileProperties value that can be read and set.
 */
namespace LanraVia.Files
{
	public interface IMarkFileProperties
	{
		FileProperties Properties { get; set; }
	}
}
