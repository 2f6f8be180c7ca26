using System;
using System.Reflection;

namespace BelviVo.Update
{
	/// <summary>
	/// What the installed program takes from the update server: an update is a version newer than
	/// the one running.
	/// </summary>
	public static class LicenseInfo
	{
		public static bool UpdateAvailable(Version version)
		{
			Version running = (Assembly.GetEntryAssembly() ?? typeof(LicenseInfo).Assembly).GetName().Version;
			return version != null && version > running;
		}
	}
}
