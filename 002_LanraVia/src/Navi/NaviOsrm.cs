/*
 * Computes a route through the stations of a waypoint list by querying an OSRM HTTP route service
 * and turning its JSON answer into a track and a list of direction waypoints. CalcRoute and
 * CalcRouteAsync clear every cached result, handle empty, single-station and oversized inputs
 * locally, and otherwise call DoCalcRoute. DoCalcRoute builds the query URL, deserialises the
 * response into the nested result classes and fills the shared NaviStatus. ResultTrack and
 * ResultDirectons are built lazily from that result on first read and then cached. Location
 * updates create a DirectionsOnroad from both on first use and pass it the current status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using LanraVia.Db;
using static LanraVia.Db.EnumsConsts;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Navi.Profiles;

namespace LanraVia.Navi
{
	public class NaviOsrm : INavi, IDisposable
	{
		/// <summary>
		/// Reads the first route and, as a side effect, writes its length, duration and point count
		/// into _status. CountPoints is legs + 1, so 3 stations, joined by 2 legs, give 3 points.
		/// Arguments 0 to 2 feed the resource format, and argument 3 is appended in parentheses.
		/// </summary>
		private string Summary
		{
			get
			{
				var route = _routingResult.routes[0];
				_status.LengthMeters = (int)route.distance;
				_status.DurationSeconds = route.duration;
				_status.CountPoints = route.legs.Length + 1;
				return string.Format(AppResources.TextRouteSummary + " ({3})", Units.ToStringDist(_status.LengthMeters), Units.ToStringDuration(TimeSpan.FromSeconds(_status.DurationSeconds)), _rwpCount, _status.CountPoints);
			}
		}
		public Action<NaviStatus> StatusAction { get; set; }
		private NaviStatus _status = new NaviStatus();
		public NaviStatus Status
		{
			get { return _status; }
		}

		private static string SERVER0 = "http://router.project-osrm.org";
		/// <summary>
		/// Base address used for every route query built in DoCalcRoute.
		/// </summary>
		private static string SERVER = "http://localhost:5000";
		/// <summary>
		/// Upper bound on stations per query; larger inputs are rejected before any request is
		/// made.
		/// </summary>
		private static int MAXSTATIONS = 100;

		public Profiles.OptionFlags Engine
		{
			get { return Profiles.OptionFlags.EngineOSRM; }
		}

		private OsrmRoutingResult _routingResult;
		private List<RouteWaypoint> _stations;

		/// <summary>
		/// Restores a stored route without querying the server, and only when it carries a
		/// Navitrack. Setting ResultDirectons and _resultTrack here keeps the lazy getters from
		/// rebuilding them from the absent _routingResult.
		/// </summary>
		public NaviOsrm(Db.Route route, List<RouteWaypoint> rwps)
		{
			if (route != null && route.Navitrack != null)
			{
				_status.ResultOk = true;
				_status.ResultSummary = route.Summary;
				ResultDirectons = rwps;
				_resultTrack = new Segment(route.Navitrack);
			}
		}

		/// <summary>
		/// The profile argument is not read, so every profile gets the same three options; they map
		/// to the toll, ferry and motorway exclusions in DoCalcRoute.
		/// </summary>
		public List<MoreOptionFlags> GetSupportedOptions(Profile profile)
		{
			var result = new List<MoreOptionFlags>();
			result.Add(MoreOptionFlags.OptionAvoidFerries);
			result.Add(MoreOptionFlags.OptionAvoidToll);
			result.Add(MoreOptionFlags.OptionAvoidHighway);
			return result;
		}

		/// <summary>
		/// Each profile combines the OSRM engine flag with one vehicle flag; car comes in fastest
		/// and shortest variants.
		/// </summary>
		public List<Profile> GetSupportedProfiles()
		{
			var profiles = new List<Profile>();
			profiles.Add(new Profile(Engine | Profiles.OptionFlags.VehicleCar | Profiles.OptionFlags.VehicleFastest));
			profiles.Add(new Profile(Engine | Profiles.OptionFlags.VehicleCar | Profiles.OptionFlags.VehicleShortest));
			profiles.Add(new Profile(Engine | Profiles.OptionFlags.VehicleWalking));
			profiles.Add(new Profile(Engine | Profiles.OptionFlags.VehicleBicycle));
			return profiles;
		}

		/// <summary>
		/// Reading ResultTrack and ResultDirectons here is what triggers their lazy construction.
		/// The DirectionsOnroad object is reused for later locations until CalcRoute clears it.
		/// </summary>
		public NaviStatus ProcessNewLocation(Coordinate newlocation)
		{
			if (_status.ResultOk)
			{
				if (_directions == null)
				{
					_directions = new DirectionsOnroad(ResultTrack, ResultDirectons, _status);
				}
				_directions.NewLocation(newlocation);
			}
			return _status;
		}

		/// <summary>
		/// Same as ProcessNewLocation, but reports through the callback, which is invoked even when
		/// there is no valid result and so must not be null.
		/// </summary>
		public void NewLocation(Coordinate newlocation, Action<NaviStatus> locationaction)
		{
			if (_status.ResultOk)
			{
				if (_directions == null)
				{
					_directions = new DirectionsOnroad(ResultTrack, ResultDirectons, _status);
				}
				_directions.NewLocation(newlocation);
			}
			locationaction(_status);
		}


		public void CalcRoute(List<RouteWaypoint> rwps, Profile profile)
		{
			// The result getters cache on first read, so stale fields must be nulled here or they
			// would be returned for the new route.
			_resultDirectons = null;
			_resultTrack = null;
			_directions = null;
			_routingResult = null;

			// A new status object replaces the old one, so nothing holding the previous instance
			// sees later updates.
			_status = new NaviStatus { ResultOk = false };
			_stations = RouteEx.JustStations(rwps);
			// A single station is only routed when it is flagged as the start of a round trip;
			// otherwise it is reported as a one-point route.
			var isroundtrip = _stations.Count == 1 && _stations[0].IsStartpointRoundtrip;
			if (_stations.Count == 0)
			{
				_status.ResultSummary = AppResources.TextEmpty;
				_status.ResultOk = true;
				StatusAction(_status);
			}
			else if (_stations.Count == 1 && !isroundtrip)
			{
				_status.ResultSummary = DbHelper.CountRecords(eDatatypes.RouteWP, _stations.Count);
				_status.CountPoints = 1;
				_status.ResultOk = true;
				StatusAction(_status);
			}
			else if (_stations.Count <= MAXSTATIONS)
			{
				_status.IsBusy = true;
				_status.ResultSummary = string.Format(AppResources.NaviCalculating, _stations.Count.ToString(), "OSRM");
				StatusAction(_status);
				DoCalcRoute(_stations, profile);
			}
			else
			{
				_status.ResultSummary = string.Format("not more than {0} stations.", MAXSTATIONS);
				StatusAction(_status);
			}
		}

		/// <summary>
		/// Unlike CalcRoute, local outcomes are returned instead of sent to StatusAction, although
		/// DoCalcRoute still invokes StatusAction when it finishes.
		/// </summary>
		public async Task<NaviStatus> CalcRouteAsync(List<RouteWaypoint> rwps, Profile profile, ReportProgressDelegate progress)
		{
			_resultDirectons = null;
			_resultTrack = null;
			_directions = null;
			_routingResult = null;
			_status = new NaviStatus { ResultOk = false };

			_stations = RouteEx.JustStations(rwps);
			var isroundtrip = _stations.Count == 1 && _stations[0].IsStartpointRoundtrip;
			if (_stations.Count == 0)
			{
				_status.ResultSummary = AppResources.TextEmpty;
				_status.ResultOk = true;
			}
			else if (_stations.Count == 1 && isroundtrip == false)
			{
				_status.ResultSummary = DbHelper.CountRecords(eDatatypes.RouteWP, _stations.Count);
				_status.CountPoints = 1;
				_status.ResultOk = true;
			}
			else if (_stations.Count <= MAXSTATIONS)
			{
				_status.IsBusy = true;
				progress?.Invoke(string.Format(AppResources.NaviCalculating, _stations.Count.ToString(), "OSRM"), eReportStatus.Busy, 0);
				// Quick calculation hands the unfiltered waypoint list to NaviOffroad, which fills
				// the status, directions and track by reference. _routingResult stays null, so the
				// getters keep those values instead of building from OSRM data.
				if ((profile.QuickCalc))
				{
					NaviOffroad.QuickCalc(rwps,  profile,  progress, ref _status, ref _resultDirectons, ref _resultTrack);
				}
				else
				{
					await DoCalcRoute(_stations, profile);
				}
			}
			else
			{
				_status.ResultSummary = string.Format(AppResources.RtTooMuchStations, MAXSTATIONS);
			}
			return _status;
		}

		private async Task DoCalcRoute(List<RouteWaypoint> rwps, Profile profile)
		{
			try
			{
				// Stored for the summary text built by Summary.
				_rwpCount = rwps.Count;

				var veh = "";
				// Car is tested first, so it wins if several vehicle flags are set. With none of
				// the three set, the profile segment of the URL stays empty.
				if ((profile.HasFlag(OptionFlags.VehicleCar))) veh = "driving";
				else if (profile.HasFlag(OptionFlags.VehicleWalking)) veh = "foot";
				else if ((profile.HasFlag(OptionFlags.VehicleBicycle))) veh = "bike";
				var weighting = profile.HasFlag(OptionFlags.VehicleShortest) ? "&weighting=shortest" : "";

				// Selected avoid options are collected with ';' as separator and become a single
				// exclude parameter, which is omitted when nothing is selected.
				var exclude = "";
				if (profile.HasOption(MoreOptionFlags.OptionAvoidToll)) { HelperX.AddToString(ref exclude, ";", "toll"); }
				if (profile.HasOption((MoreOptionFlags.OptionAvoidFerries))) { HelperX.AddToString(ref exclude, ";", "ferry"); }
				if (profile.HasOption(MoreOptionFlags.OptionAvoidHighway)) { HelperX.AddToString(ref exclude, ";", "motorway"); }
				if (exclude != "") { exclude = "&exclude=" + exclude; }

				// Each station is written longitude first, then latitude, and the pairs are joined
				// with ';' in the URL path.
				var coords = rwps.Select(r => $"{r.Lon.FormatDouble5US()},{r.Lat.FormatDouble5US()}");
				// overview=false skips the whole-route geometry. steps=true with geojson supplies
				// the per-step coordinates, and the distance and duration annotations supply the
				// per-segment values that ResultTrack accumulates.
				var url = $"{SERVER}/route/v1/{veh}/{string.Join(";", coords)}?overview=false&steps=true&geometries=geojson&annotations=duration,distance{weighting}{exclude}";
				
				var result = await HelperWeb.DownloadAsyncResult(url, HelperWeb.eWhat.text);
				if (result.IsOk)
				{
					_routingResult = HelperX.DeserialiseJsonString<OsrmRoutingResult>(result.ResultAsString, false);
					// A null or empty routes array counts as no route, and ResultOk stays false.
					if ((_routingResult.routes?.Count() ?? 0) > 0)
					{
						_status.ResultOk = true;
						_status.ResultSummary = Summary;
					}
					else
					{
						_status.ResultSummary = "no route found";
					}
				}
				else
				{
					// The error body is parsed as an OSRM result so its text can be appended to
					// the download error message.
					var jsonerr = HelperX.DeserialiseJsonString<OsrmRoutingResult>(result.ResultAsString, false)?.ToString();
					_status.ResultSummary = $"{result.ErrorMessage}, {jsonerr}".Trim();
				}
			}
			catch (Exception ex)
			{
				// Exceptions are stored on the status rather than rethrown, so callers must check
				// Error.
				_status.Error = ex;
			}
			finally
			{
				// Runs on every path, so the busy flag is always cleared and listeners are told
				// the outcome.
				_status.IsBusy = false;
				StatusAction?.Invoke(_status);
			}
		}

		/// <summary>
		/// Classes mirroring the OSRM route response; the lower-case property names match the JSON
		/// keys for Newtonsoft binding.
		/// </summary>
		public class OsrmRoutingResult
		{
			public Waypoint[] waypoints { get; set; }
			public Route[] routes { get; set; }
			public string code { get; set; }

		}
		public class Waypoint
		{
			public float[] location { get; set; }
			public string name { get; set; }
			public string hint { get; set; }
		}
		public class Route
		{
			public float distance { get; set; }
			public float duration { get; set; }
			public float weight { get; set; }
			public string weight_name { get; set; }
			public Leg[] legs { get; set; }
		}
		public class Leg
		{
			public float distance { get; set; }
			public float duration { get; set; }
			public float weight { get; set; }
			public string summary { get; set; }
			public Step[] steps { get; set; }
			public Annotation annotation { get; set; }
		}
		public class Annotation
		{
			public float[] speed { get; set; }
			public float[] duration { get; set; }
			public long[] nodes { get; set; }
			public float[] distance { get; set; }
			public int[] datasources { get; set; }
			public float[] weight { get; set; }
		}
		public class Step
		{
			public string mode { get; set; }
			public float distance { get; set; }
			public float duration { get; set; }
			public Intersection[] intersections { get; set; }
			public Geometry geometry { get; set; }
			public float weight { get; set; }
			public string driving_side { get; set; }
			public Maneuver maneuver { get; set; }
			public string name { get; set; }
			public string _ref { get; set; }
			public string destinations { get; set; }
		}
		public class Geometry
		{
			public string type { get; set; }
			/// <summary>
			/// Each inner array is a GeoJSON position, longitude then latitude, with an optional
			/// third value read as altitude by ResultTrack.
			/// </summary>
			public float[][] coordinates { get; set; }
		}
		public class Maneuver
		{
			public string type { get; set; }
			public string modifier { get; set; }
			public float[] location { get; set; }
			public float bearing_before { get; set; }
			public float bearing_after { get; set; }
			public int exit { get; set; }
		}
		public class Intersection
		{
			public float[] location { get; set; }
			public float[] bearings { get; set; }
			public bool[] entry { get; set; }
			public int _out { get; set; }
			public int _in { get; set; }
			public Lane[] lanes { get; set; }
			public string[] classes { get; set; }
		}
		public class Lane
		{
			public string[] indications { get; set; }
			public bool valid { get; set; }
		}


		private Segment _resultTrack;
		public Segment ResultTrack
		{
			get
			{
				// Built once per result and cached. With neither a cached track nor a result, a
				// fresh empty Segment is returned on each read and nothing is cached. idxLegs
				// counts steps within the current leg and is reset for every leg.
				if (_resultTrack == null && _routingResult != null)
				{
					_resultTrack = new Segment();
					float totalMeters = 0, totalSecs = 0;
					foreach (var leg in _routingResult.routes[0].legs)
					{
						int idxLegs = 0;
						int idxAnnotation = 0;
						foreach (var step in leg.steps)
						{
							int idxCoord = 0;
							foreach (var coordinates in step.geometry.coordinates)
							{
								var tp = new Trackpoint { Lon = coordinates[0], Lat = coordinates[1], Alt = coordinates.Length == 3 ? coordinates[2] : 0 };
								// The first step of each leg keeps every point. Later steps skip
								// their first point because it repeats the last point of the step
								// before. Every point after a step's first reads the annotation
								// arrays, advancing idxAnnotation once per such point added. The
								// arrive step repeats the leg's last point and has no annotation
								// left, so it keeps the totals.
								if (idxLegs == 0 && idxCoord == 0)
								{
									tp.TotalMeters = totalMeters;
									tp.TotalSeconds = totalSecs;
									_resultTrack.Add(tp);
								}
								else if (idxCoord > 0)
								{
									// Example: in a leg whose first step has 3 points and second
									// step 2, the first step adds annotation entries 0 and 1 at
									// its second and third points. The second step skips its first
									// point and adds entry 2, giving 4 track points from 3
									// entries.
									if (idxAnnotation < leg.annotation.distance.Length)
									{
										totalMeters += leg.annotation.distance[idxAnnotation];
										totalSecs += leg.annotation.duration[idxAnnotation];
										idxAnnotation++;
									}
									tp.TotalMeters = totalMeters;
									tp.TotalSeconds = totalSecs;
									_resultTrack.Add(tp);
								}
								idxCoord++;
							}
							idxLegs++;
						}
					}
				}
				return _resultTrack ?? new Segment();
			}
			set { _resultTrack = value; }
		}

		private List<RouteWaypoint> _resultDirectons;
		public List<RouteWaypoint> ResultDirectons
		{
			get
			{
				// With no routing result and not exactly one station, an empty list is cached, and
				// later reads return it until the field is cleared.
				if (_resultDirectons == null)
				{
					double totalMeters = 0;
					int totalSecs = 0;
					_resultDirectons = new List<RouteWaypoint>();
					RouteWaypoint rwp = null;
					// With a single round-trip station there is no second station to index, so
					// arrive steps get a waypoint built from the step's first coordinate.
					Func<int, Step, RouteWaypoint> CreateNextStation = (z, step) =>
					{
						if (_stations.Count == 1)
						{
							return new RouteWaypoint { Name = step.name, Lat = step.geometry.coordinates[0][1], Lon = step.geometry.coordinates[0][0] };
						}
						return this._stations[z];
					};
					if (_routingResult != null)
					{
						int idxtarget = 0;
						int count = 0;
						var legs = _routingResult.routes[0].legs;
						for (int ileg = 0, maxleg = legs.Count() - 1; ileg <= maxleg; ileg++)
						{
							foreach (var step in legs[ileg].steps)
							{
								var sym = GetManeuverSymbol(step);
								count++;
								// Only the first leg's depart maps to station 0. Departs of later
								// legs fall through to the invisible waypoint branch.
								if (step.maneuver.type == "depart" && ileg == 0)
								{
									rwp = _stations[0];
									sym = eManeuver.Start;
								}
								else if (step.maneuver.type == "arrive")
								{
									// Arrive steps map to stations in leg order. With 3 stations,
									// leg 0's arrive becomes station 1 and the final leg's arrive
									// becomes station 2.
									if (ileg == maxleg)
									{
										idxtarget = _stations.Count - 1;
										rwp = CreateNextStation(idxtarget, step); sym = eManeuver.Destination;
									}
									else
									{
										idxtarget++;
										rwp = CreateNextStation(idxtarget, step);
										sym = eManeuver.IntermidiateDest;
									}
								}
								else
								{
									rwp = new RouteWaypoint { Name = "rwp_" + count.ToString(), Lat = step.geometry.coordinates[0][1], Lon = step.geometry.coordinates[0][0], Flags = (int)RouteWaypoint.eFlags.Notvisible };
								}
								// Totals are assigned before this step's own distance is added, so
								// each waypoint holds the distance and time needed to reach its
								// maneuver.
								rwp.TotalMeters = totalMeters;
								rwp.TotalSeconds = totalSecs;
								rwp.Info = GetInstruction(step);
								rwp.ManeuverType = sym;
								_resultDirectons.Add(rwp);

								totalMeters += step.distance;
								// Each step's duration is truncated before summing, so fractions
								// are lost: two 10.6 s steps add up to 20, not 21.
								totalSecs += (int)step.duration;
							}
						}
					}
					else if (_stations?.Count == 1)
					{
						_resultDirectons.Add(_stations[0]);
					}
				}
				return _resultDirectons;
			}
			set { _resultDirectons = value; }
		}

		int _rwpCount;
		/// <summary>
		/// Joins maneuver type, modifier, street name and destinations with single spaces.
		/// </summary>
		private string GetInstruction(Step step)
		{
			var man = step.maneuver;
			return man.type.ToProperCase(true) + " " + man.modifier.ToProperCase(true) + " " + step.name + " " + step.destinations;
		}

		/// <summary>
		/// Returns Straight for every step; ResultDirectons replaces it for the start and for
		/// intermediate and final destinations.
		/// </summary>
		private eManeuver GetManeuverSymbol(Step step)
		{
			var sym = step.maneuver.type;
			return eManeuver.Straight;
		}

		public void Dispose()
		{
		}

		public void SetAlternativeRoute(int index)
		{

		}

		readonly Segments _resultTracks = new Segments();
		public Segments AlternativeSegments { get { return _resultTracks; } }


		/// <summary>
		/// Created on the first location update after a successful result and cleared by CalcRoute
		/// and CalcRouteAsync.
		/// </summary>
		private IDirections _directions;
	}



}
