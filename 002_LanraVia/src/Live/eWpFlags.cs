using LanraVia.Db;

namespace LanraVia.Live
{
	/// <summary>
	/// The same bits of Waypoint.Flags as eWaypoint, as the InReach server names them: the
	/// waypoint is replaced by the server's next position (a shared location), and its raw report
	/// is kept in Tag with each logged position.
	/// </summary>
	public static class eWpFlags
	{
		public const int GetsDeleted = (int)EnumsConsts.eFlags.SharedLocation;
		public const int HasTag = (int)EnumsConsts.eFlags.SaveTracklog;
	}
}
