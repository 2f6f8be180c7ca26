/*
 * Petrol price source with a synchronous Init that returns a bool, and a cancellable async
 * GetPrices over an area that returns Poi entries.
 */
using LanraVia.Geo;
using LanraVia.Cyterix;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanraVia.Portal.Petrol
{
	public interface IPetrolprices
	{
		bool Init(ReportProgressDelegate progress);
		Task<List<Poi>> GetPrices(LocationArea area, ReportProgressDelegate progress, CancellationToken cancellationtoken);
	}
}
