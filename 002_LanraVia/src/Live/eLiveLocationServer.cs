/*
 * Live location services; Azure is another name for QVM_Azure, value 1.
 */
namespace LanraVia.Live
{
	public enum eLiveLocationServer
	{
		None,
		QVM_Azure,
		Spot,
		QV_TrackingGateway,
		InReach,
		GPS_Server,
		Flightradar24,
		Traccar,
		Azure = QVM_Azure
	}
}
