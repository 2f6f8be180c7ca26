using LanraVia.Localization;

namespace LanraVia.Gps
{
	/// <summary>
	/// Limits of a GPS device for routes sent to it.
	/// </summary>
	public class GpsDeviceLimits
	{
		/// <summary>
		/// Most points a route may have on the device.
		/// </summary>
		public int MaxRoutePts { get; set; }

		/// <summary>
		/// Most shaping points the device keeps between two via points.
		/// </summary>
		public int MaxShapingPtsBetweenVias { get; set; }

		public override string ToString()
		{
			return AppResources.TextMaxRoutepoints + " " + MaxRoutePts + ", " + AppResources.TextMaxShapingPoints + " " + MaxShapingPtsBetweenVias;
		}
	}
}
