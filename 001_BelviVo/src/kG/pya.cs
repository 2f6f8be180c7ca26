// Placeholder belonging with the hidden string table (see lyn): the table is not in the sources,
// so KLDsXz has nothing to prepare and reports it ready.
namespace kG
{
	public static class pya
	{
		public static bool KLDsXz()
		{
			return true;
		}
	}
}
