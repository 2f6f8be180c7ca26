using LanraVia.Geo;
using LanraVia.Portal;

namespace BelviVo.Search
{
	/// <summary>
	/// A search has been finished
	/// </summary>
	/// <param name="sender">The sender object, e. g. the form</param>
	/// <param name="results">The search results to be added to the selection list</param>
	public delegate void SearchFinishedDelegate(object sender, SearchResults results);
}
