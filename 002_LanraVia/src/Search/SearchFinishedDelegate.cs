/*
 * Handler called with the sender and the SearchResults of a finished search.
 */
using LanraVia.Portal;

namespace LanraVia.Search
{
	public delegate void SearchFinishedDelegate(object sender, SearchResults results);
}
