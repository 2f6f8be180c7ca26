/*
 * Receiver of GPS state: an active switch with an async setter, the current location, satellite
 * status, and a simulator that feeds in locations.
 */
using LanraVia.Geo;
using System.Threading.Tasks;

namespace LanraVia.Gps
{
	public interface IGpsListener
	{
		bool GpsActive { get; set; }
		CurrentLocation MyLocation { get; set; }
		string SatStatus { get; set; }
		Task SetGpsActive(bool active);

		bool IsSimulating { get; set; }
		void SimulatorNewLocation(Geo.Coordinate location);
	}
}
