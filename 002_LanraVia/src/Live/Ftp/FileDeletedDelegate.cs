/*
 * Handler for a file-deleted event, given the file as a string.
 */
namespace LanraVia.Live.Ftp
{
	public delegate void FileDeletedDelegate(string file);
}
