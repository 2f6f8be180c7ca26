// Placeholder belonging with the hidden string table (see lyn): the table is not in the sources,
// so KLDsXz has nothing to prepare.
namespace kG
{
	public static class pya
	{
		public static void KLDsXz()
		{
		}
	}
}
