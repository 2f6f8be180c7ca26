/*
 * Weather source that fetches weather for a location and mode, giving wind in m/s when asked.
 */
using LanraVia.Geo;
using System.Threading.Tasks;

namespace LanraVia.Portal.Weather
{
	public interface IWeather
	{
		Task<RequestedWeather> GetWeather(Coordinate location, eMode mode, bool windspeedms);
		string Description { get; }
	}
}
