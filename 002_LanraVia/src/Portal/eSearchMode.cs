/*
 * Kinds of search, numbered by position with Address at 0.
 */
namespace LanraVia.Portal
{
	public enum eSearchMode
	{
		Address,
		Database,
		Map,
		Portal
	}
}
