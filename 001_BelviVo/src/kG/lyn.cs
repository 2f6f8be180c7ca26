using System.Globalization;

// Placeholder for the program's hidden string table, which is not in the sources: QeBC answers
// the key's own number as text ("141812"). There is no table and nothing is decoded.
namespace kG
{
	public static class lyn
	{
		public static string QeBC(int key)
		{
			return key.ToString(CultureInfo.InvariantCulture);
		}
	}
}
