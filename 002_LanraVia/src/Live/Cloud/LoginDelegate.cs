/*
 * Outcome of a login window, and an async callback that is given the login URL and the redirect
 * URL.
 */
using System.Threading.Tasks;

namespace LanraVia.Live.Cloud
{
	public enum LoginStatus
	{
		KeepOpen,
		OkClose,
		ErrorClose
	}

	public delegate Task LoginDelegate(string url, string redirecturl);
}
