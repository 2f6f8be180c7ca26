using System;
using LanraVia.Db;

namespace LanraVia.Live
{
	/// <summary>
	/// Bits of Waypoint.Flags that a live location server sets on the waypoints it delivers: the
	/// position comes from the server named in Source, and it moves, so its positions are logged.
	/// </summary>
	[Flags]
	public enum eWaypoint
	{
		Source = EnumsConsts.eFlags.SharedLocation,
		Moving = EnumsConsts.eFlags.SaveTracklog
	}
}
