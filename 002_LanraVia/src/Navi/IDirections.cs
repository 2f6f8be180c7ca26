/*
 * Receiver of location updates through one method, NewLocation.
 */
using LanraVia.Geo;

namespace LanraVia.Navi
{
	public interface IDirections
	{
		void NewLocation(Coordinate newlocation);
	}
}
