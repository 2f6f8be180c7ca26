/*
 * The members start at 1, so the default value 0 matches no member.
 */
namespace LanraVia.Files
{
	public enum FileOperationErrorOption
	{
		OverwriteIfExists = 1,
		ThrowExeption = 2
	}
}
