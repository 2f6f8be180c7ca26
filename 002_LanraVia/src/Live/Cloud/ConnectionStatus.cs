/*
 * Cloud connection state; Disconnected is 0 and therefore the default.
 */
namespace LanraVia.Live.Cloud
{
	public enum ConnectionStatus
	{
		Disconnected,
		Connected,
		Error
	}
}
