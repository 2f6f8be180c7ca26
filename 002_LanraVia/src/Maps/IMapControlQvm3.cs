/*
 * Map view contract: events for heading and centre changes and for clicks on the map or on marks,
 * camera properties such as height, zoom, direction and centre, and calls that add, update, hide
 * and remove waypoints, tracks, routes, maps and selections. It also has scale and offset helpers,
 * pause, resume and close, and a generic command hook.
 */
using LanraVia.Db;
using LanraVia.Geo;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia.Maps
{
	/// <summary>
	/// Flat is 0, so default(Worldmodes) is Flat.
	/// </summary>
	public enum Worldmodes
	{
		Flat = 0,
		Globe = 1
	}

	public delegate void MapHeadingChangedDelegate(double heading);
	public delegate void MapCenterChangedDelegate();
	public delegate void MapClickedDelegate(Coordinate coordinate);
	/// <summary>
	/// One click may hit several marks, so all of them come as a list, together with the hit
	/// coordinate, segment index, pixel x and y, the hit object and trp_idx.
	/// </summary>
	public delegate void MarkClickedDelegate(
		List<IMarkEx> markex, 
		Coordinate coo, 
		int segment_index, 
		double px, 
		double py,
		object mark, 
		int trp_idx
	);

	public interface IMapControlQvm3
	{
		event MapHeadingChangedDelegate OnMapHeadingChanged;
		event MapCenterChangedDelegate OnMapCenterChanged;
		event MapClickedDelegate OnMapClicked;
		event MarkClickedDelegate OnMarkClicked;

		// Position and rotation:
		float AltWorld { get; set; }
		float Zoom { get; set; }
		float ViewDirection { get; set; }
		Coordinate Center { get; set; }
		List<IMarkEx> GetLoadedMarks(EnumsConsts.eDatatypes datatype);
		/// <summary>
		/// Set-only: the position can be pushed in but not read back through this property.
		/// </summary>
		Coordinate MyLocation { set; }
		IMark MyLocationMark { get; set; }
		Coordinate CursorLocation { get; set; }

		// Adding and removing objects etc
		Task AddWaypoint(WaypointEx wpex);
		/// <summary>
		/// AddTrack and AddRoute return an object synchronously, while AddWaypoint, AddMark,
		/// AddSelection and AddMap return tasks that callers await.
		/// </summary>
		object AddTrack(TrackEx trackex);
		void AddOnlineTrackPoint(Coordinate newpoint);
		void RemoveActiveRoutePoints(RouteEx activeroute, int pointstogo);
		object AddRoute(RouteEx routeex);
		void AddRouteWpDrag(RouteEx routeex, Coordinate start_coo, int insert_at, bool isvia);
		Task<bool> AddSelection(Selection selection);
		Task<bool> AddMap(MapEx mapex);
		Task AddMark(IMarkEx markex);
		void UpdateMark(IMarkEx markex, WhatsChanging whatschanging);
		/// <summary>
		/// UpdateMarks takes a whole selection with one WhatsChanging value.
		/// </summary>
		void UpdateMarks(Selection selection, WhatsChanging whatschanging);
		/// <summary>
		/// The progress argument may be omitted, in which case it is null.
		/// </summary>
		Task UpdateRoute(RouteEx routeex, ReportProgressDelegate progress = null);
		void RemoveMark(IMarkEx markex);
		Task RemoveSelection(Selection selection);
		void HideMark(IMarkEx markex);
		bool ContainsMark(IMarkEx markex);

		// Misc
		Geo.LocationArea CurrentVisibleMapDetail { get; set; }
		// from pixel for simple gps xy-maps:
		Coordinate OffsetCoordinate(Coordinate coo, double pixel_dx, double pixel_dy);
		double ResolutionMeterPixel { get; }

		/// <summary>
		/// Call to trigger all most possible scale params
		/// </summary>
		void UpdateMapParams();

		/// <summary>
		/// During gps simulation, fast resizing window etc suspends the mapment
		/// </summary>
		void Pause();
		void Resume();
		void Close();

		Worldmodes Worldmode { get; set; }

		/// <summary>
		/// Generic command hook: the args are untyped, and the caller must cast the object result.
		/// </summary>
		object PerformCommand(MapHelpers.Commands command, params object[] args);
		ReportProgressDelegate ReportProgress { get; }
	}
}
