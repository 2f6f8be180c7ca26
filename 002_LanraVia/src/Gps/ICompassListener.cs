/*
 * Compass source with a write-only Active switch; NorthChanged passes true north, magnetic north,
 * accuracity and an optional status.
 */
namespace LanraVia.Gps
{
	public delegate void CompassNorthChangedDelegate(double true_north, double mag_north, double accuracity, string status = null);

	public interface ICompassListener
	{
		event CompassNorthChangedDelegate NorthChanged;
		bool HasCompass { get; }
		bool Active { set; }
	}
}
