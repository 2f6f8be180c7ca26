using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Navi.Profiles;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Navi
{
	/// <summary>
	/// Raised when the set of router databases changes.
	/// </summary>
	public delegate void RouterDbsChangedDelegate();
	public delegate void SimulatedLocationDelegate(Coordinate location);

	/// <summary>
	/// Whether the map centers on the position or ahead of it.
	/// </summary>
	public enum MapCenter
	{
		MapCenter,
		HeadingForward
	}

	/// <summary>
	/// How the map is rotated during navigation.
	/// </summary>
	public enum MapOrientation
	{
		NorthUp,
		HeadingUp,
		NextStationUp
	}

	public enum SimulatorMode
	{
		FollowRoute,
		CourseSpeed
	}


	/// <summary>
	/// Routing engine that calculates routes and follows positions along them.
	/// </summary>
	public interface INavi : IDisposable
	{
		/// <summary>
		/// Engine flags; test against OptionFlags.EngineMask.
		/// </summary>
		OptionFlags Engine { get; }
		/// <summary>
		/// Called with each new status.
		/// </summary>
		Action<NaviStatus> StatusAction { get; set; }

		[Obsolete("13.8.23, use ProcessNewLocation")]
		void NewLocation(Coordinate newlocation, Action<NaviStatus> locationaction);
		/// <summary>
		/// Synchronous calculation; CalcRouteAsync reports progress.
		/// </summary>
		void CalcRoute(List<RouteWaypoint> rwps, Profile profile);
		Task<NaviStatus> CalcRouteAsync(List<RouteWaypoint> rwps, Profile profile, ReportProgressDelegate progress);
		/// <summary>
		/// Route points with turn instructions from the last calculation.
		/// </summary>
		List<RouteWaypoint> ResultDirectons { get; set; }
		Segment ResultTrack { get; }
		NaviStatus Status { get; }
		/// <summary>
		/// Makes the route at index in AlternativeSegments the active one.
		/// </summary>
		void SetAlternativeRoute(int index);
		Segments AlternativeSegments { get; }
		/// <summary>
		/// Updates guidance for a new position and returns the resulting status.
		/// </summary>
		NaviStatus ProcessNewLocation(Coordinate newlocation);
		List<Profile> GetSupportedProfiles();
		/// <summary>
		/// Options the given profile supports.
		/// </summary>
		List<MoreOptionFlags> GetSupportedOptions(Profile profile);
	}
}
