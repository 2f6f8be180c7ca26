/*
 * FTP server started on a port and a root, raising events for added files, deleted files and
 * messages.
 */
namespace LanraVia.Live.Ftp
{
	public interface IFtpServer
	{
		event FileAddedDelegate OnFileAdded;
		event FileDeletedDelegate OnFileDeleted;
		event MessageDelegate OnMessage;
		void Start(int port, string root);
		void Stop();
	}
}
