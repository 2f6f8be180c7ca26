/*
 * Handler for a text message raised by the FTP server.
 */
namespace LanraVia.Live.Ftp
{
	public delegate void MessageDelegate(string message);
}
