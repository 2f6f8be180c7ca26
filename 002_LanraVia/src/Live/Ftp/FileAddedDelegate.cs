/*
 * Handler for a file-added event, given the file as a string.
 */
namespace LanraVia.Live.Ftp
{
	public delegate void FileAddedDelegate(string file);
}
