/*
 * Live location sharing: it uploads a waypoint, fetches all waypoints shared under a key, and
 * downloads a track from a date onward, each with progress reporting.
 */
using LanraVia.Db;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Live
{
	public interface ILiveLocation
	{
		Task<bool> UpdateWaypoint(WaypointEx wp, ReportProgressDelegate reportprogress);
		Task<List<Waypoint>> GetAllShared(string key, ReportProgressDelegate reportprogress);
		/// <summary>
		/// This returns no value and takes the destination track as an argument.
		/// </summary>
		Task DownloadTrack(WaypointEx sourcewpex, TrackEx desttrack, DateTime fromdate, ReportProgressDelegate reportprogress);
		string GetLabel(Waypoint wp);
	}
}
