/*
 * Formats for sharing, numbered by position, so Gpx is 0 and the default.
 */
namespace LanraVia.Declares
{
	public enum ShareFormat
	{
		Gpx,
		Qmp,
		Netdrop
	}
}
