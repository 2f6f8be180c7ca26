/*
 * Online search source with an async Search, a description, two category lists and a second label.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Portal
{
	public interface IOnlinePortal
	{
		Task<SearchResults> Search(SearchJob search);
		string Description { get; }
		List<Category> Categories { get; }
		List<Category> Categories2 { get; }
		string Label2 { get; }
	}
}
