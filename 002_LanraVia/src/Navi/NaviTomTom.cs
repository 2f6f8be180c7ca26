/*
 * Requests a road route for a list of stations from the TomTom routing web service and turns the
 * JSON reply into a track, turn-by-turn directions and a status object. CalcRoute or
 * CalcRouteAsync first clears every cached result and reduces the waypoints to stations. The empty
 * and one-station cases are answered directly; otherwise DoCalcRoute builds the request URL from
 * the profile, downloads and deserialises the reply, and fills _status. ResultTrack and
 * ResultDirectons are built lazily from _routingResult for the route chosen by _alternativeRoute,
 * and stay cached until a new calculation or SetAlternativeRoute clears them. GPS positions are
 * passed to a DirectionsOnroad object that is created from those results on first use.
 */
using Newtonsoft.Json;

using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Navi.Profiles;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace LanraVia.Navi
{
	/// <summary>
	/// Calculate route using TomTom routing service.
	/// https://developer.tomtom.com/routing-api/documentation/calculate-route-post
	/// </summary>
	public class NaviTomTom : INavi, IDisposable
	{
		#region fields

		/// <summary>
		/// Parsed reply of the last successful request, and the source of every lazily built
		/// result. It is set to null before each new calculation.
		/// </summary>
		private TomTomRoutingResult.Root _routingResult;
		/// <summary>
		/// Stations of the current request. ResultDirectons indexes this list to map start,
		/// waypoint and arrival instructions back to the user's stations.
		/// </summary>
		private List<RouteWaypoint> _stations;
		/// <summary>
		/// Cache for ResultDirectons; null means it is rebuilt on the next read.
		/// </summary>
		private List<RouteWaypoint> _resultDirectons;
		/// <summary>
		/// Cache for ResultTrack; null means it is rebuilt on the next read.
		/// </summary>
		private Segment _resultTrack;
		/// <summary>
		/// Created on the first position after a result is available. It is reset to null whenever
		/// the track or directions change, so it is rebuilt from the new data.
		/// </summary>
		private IDirections _directions;
		private Action<NaviStatus> flr;
		#endregion

		#region properties
		private static string APIKEY = "YOUR_TOMTOM_API_KEY";
		/// <summary>
		/// Upper bound of stations for one request. With more stations no request is sent and only
		/// an error summary is set.
		/// </summary>
		private static int MAXSTATIONS = 150;
		#endregion

		#region public interface INavi methods
		/// <summary>
		/// Will be called on every new position from GPS, processes positions in route. Return status for MessageBar.
		/// </summary>
		/// <param name="newlocation"></param>
		/// <returns></returns>
		public NaviStatus ProcessNewLocation(Coordinate newlocation)
		{
			// Positions are ignored until a result exists, but the status is still returned so the
			// message bar can be updated.
			if (_status.ResultOk)
			{
				if (_directions == null)
				{
					// Reading ResultTrack and ResultDirectons here triggers their lazy
					// construction for the currently selected route.
					_directions = new DirectionsOnroad(ResultTrack, ResultDirectons, _status);
				}
				_directions.NewLocation(newlocation);
			}
			return _status;
		}

		/// <summary>
		/// Works like ProcessNewLocation but delivers the status through the callback.
		/// locationaction is invoked unconditionally, so it must not be null.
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

		/// <summary>
		/// calculate route with specified profile
		/// </summary>
		/// <param name="rwps">waypoints, stations or destinations</param>
		/// <param name="profile">profile with options and engine specific data</param>
		public void CalcRoute(List<RouteWaypoint> rwps, Profile profile)
		{
			// Every cached result is cleared first, so the lazy properties can never mix data of
			// the previous route with the new one.
			_resultDirectons = null;
			_resultTrack = null;
			_directions = null;
			_routingResult = null;
			_alternativeRoute = 0;
			_alternativeSegments = null;
			_status = new NaviStatus { ResultOk = false };

			_stations = rwps.JustStations();
			// A single station flagged as the start of a round trip is still sent to the service.
			// Any other single station is reported without a request.
			bool returntostart = _stations.Count == 1 && _stations[0].IsStartpointRoundtrip;
			if (_stations.Count == 0)
			{
				// Zero stations count as a valid, empty result rather than an error.
				_status.ResultSummary = AppResources.TextEmpty;
				_status.ResultOk = true;
				StatusAction(_status);
				return;
			}
			if (_stations.Count == 1 && !returntostart) // only for round trip we calculate a one point route
			{
				_status.ResultSummary = DbHelper.CountRecords(EnumsConsts.eDatatypes.RouteWP, _stations.Count);
				_status.CountPoints = 1;
				_status.ResultOk = true;
				StatusAction(_status);
				return;
			}
			// For example, 2 to 150 stations send a request, while 151 stations fall through to
			// the error summary with ResultOk still false from the reset above.
			if (_stations.Count <= MAXSTATIONS)
			{
				_status.IsBusy = true;
				_status.ResultSummary = string.Format(AppResources.NaviCalculating, _stations.Count.ToString(), "TomTom");
				StatusAction(_status);
				// DoCalcRoute is not awaited, so this method returns while the download runs. The
				// final status arrives later through StatusAction, from DoCalcRoute's finally
				// block.
				DoCalcRoute(_stations, profile);
				return;
			}
			_status.ResultSummary = string.Format("not more than {0} stations.", MAXSTATIONS);
			StatusAction(_status);
		}
		
		/// <summary>
		/// Awaitable variant that returns the status instead of calling StatusAction for the cases
		/// without a request. Unlike CalcRoute, it treats every single station as a one-point
		/// result and has no round-trip check.
		/// </summary>
		public async Task<NaviStatus> CalcRouteAsync(List<RouteWaypoint> rwps, Profile profile, ReportProgressDelegate progress)
		{
			_resultDirectons = null;
			_resultTrack = null;
			_directions = null;
			_routingResult = null;
			_alternativeRoute = 0;
			_alternativeSegments = null;
			_status = new NaviStatus { ResultOk = false };

			_stations = rwps.JustStations();
			
			if (_stations.Count == 0)
			{
				_status.ResultSummary = AppResources.TextEmpty;
				_status.ResultOk = true;
			}
			else if (_stations.Count == 1)
			{
				_status.ResultSummary = DbHelper.CountRecords(EnumsConsts.eDatatypes.RouteWP, _stations.Count);
				_status.CountPoints = 1;
				_status.ResultOk = true;
			}
			else if (_stations.Count <= MAXSTATIONS)
			{
				_status.IsBusy = true;
				progress?.Invoke(string.Format(AppResources.NaviCalculating, _stations.Count.ToString(), "TomTom"), eReportStatus.Busy, 0);
				// QuickCalc bypasses the web service and writes status, directions and track
				// directly through its ref parameters. It receives the unfiltered rwps list, not
				// _stations.
				if (profile.QuickCalc)
				{
					NaviOffroad.QuickCalc(rwps, profile, progress, ref _status, ref _resultDirectons, ref _resultTrack);
				}
				else
				{
					// DoCalcRoute also invokes StatusAction in its finally block, so subscribers
					// are notified in addition to the returned status.
					await DoCalcRoute(_stations, profile);
				}
			}
			else
			{
				_status.ResultSummary = string.Format(AppResources.RtTooMuchStations, MAXSTATIONS);
			}
			return _status;
		}
		#endregion

		#region implementation
		/// <summary>
		/// construct url, call the web request and process the result
		/// </summary>
		/// <param name="rwps"></param>
		/// <param name="profile"></param>
		private async Task DoCalcRoute(List<RouteWaypoint> rwps, Profile profile)
		{
			try
			{
				_rwpCount = rwps.Count;
				// Each station becomes "lat,lon" and the pairs are joined with colons. For
				// example, stations A and B give "latA,lonA:latB,lonB" in the URL path.
				IEnumerable<string> querystationsText = rwps.Select(r => $"{r.Lat.FormatDouble5US()},{r.Lon.FormatDouble5US()}");
				string locationdatas = string.Join(":", querystationsText);
				
				// The first matching flag wins, in the order listed; a profile with both car and
				// truck flags yields "car". A profile with no vehicle flag also falls back to
				// "car".
				string vehicle = profile.HasFlag(OptionFlags.VehicleCar)             ? "car" :
								profile.HasFlag(OptionFlags.VehicleTruck)            ? "truck" :
								profile.HasFlag(OptionFlags.VehicleWalking)          ? "pedestrian" :
								profile.HasFlag(OptionFlags.VehicleBicycle)          ? "bicycle" :
								profile.HasFlag(OptionFlags.VehicleMotorcycle)       ? "motorcycle" : "car";
				// The curvy motorcycle flag takes precedence over shortest. Everything else,
				// including VehicleFastest, maps to "fastest".
				string traveltype =profile.HasFlag(OptionFlags.VehicleMotorcycleCurvy) ? "thrilling" :
								profile.HasFlag(OptionFlags.VehicleShortest)          ? "shortest" : "fastest";
				// Each selected option appends its own avoid parameter, so several avoid values
				// appear as repeated query parameters.
				string options = "";
				if (profile.HasOption(MoreOptionFlags.OptionAvoidFerries))			options += "&avoid=ferries";
				if (profile.HasOption(MoreOptionFlags.OptionAvoidToll))             options += "&avoid=tollRoads";
				if (profile.HasOption(MoreOptionFlags.OptionAvoidHighway))          options += "&avoid=motorways";
				if (profile.HasOption(MoreOptionFlags.OptionAvoidSameRoadTwice))	options += "&avoid=alreadyUsedRoads";
				if (profile.HasOption(MoreOptionFlags.OptionAvoidUnpaved))          options += "&avoid=unpavedRoads";
				if (profile.HasOption(MoreOptionFlags.OptionAvoidBorderCrossing))   options += "&avoid=borderCrossings";
				if (profile.HasOption(MoreOptionFlags.OptionAvoidTunnels))			options += "&avoid=tunnels";
				if (profile.HasOption(MoreOptionFlags.OptionAvoidLowEmmisionZones))	options += "&avoid=lowEmissionZones";
				
				// With traffic avoidance, traffic sections are requested too; SetMoreData reads
				// them later. The literal "&traffic=true" is also the text replaced for the second
				// request below, so the two must stay identical.
				if (profile.HasOption(MoreOptionFlags.OptionAvoidTraffic))			options += "&sectionType=traffic&traffic=true"; else options += "&traffic=false";
				if (profile.HasOption(MoreOptionFlags.OptionOptimize))				options += "&computeBestOrder=true";
				// Asks for at most two alternatives besides the main route. All routes are kept in
				// _routingResult.routes, with the main route at index 0.
				if (profile.HasOption(MoreOptionFlags.AlternativeRoutes))			options += "&maxAlternatives=2";
				if (profile.HasFlag(OptionFlags.VehicleTruck) && profile.Truck != null)
				{
					// Weight is multiplied by 1000 and truncated to an integer, so 7.5 becomes
					// 7500. Length, width and height are passed as formatted doubles.
					string truckoptionns = string.Format("&vehicleWeight={0}&vehicleLength={1}&vehicleWidth={2}&vehicleHeight={3}", (int)(profile.Truck.Weight * 1000), profile.Truck.Length.FormatDouble2US(), profile.Truck.Width.FormatDouble2US(), profile.Truck.Height.FormatDouble2US());
					options += truckoptionns;
				}

				// The placeholders are, in order: stations, route type, travel mode, the option
				// string (which starts with '&'), language and key.
				string url0 = @"https://api.tomtom.com/routing/1/calculateRoute/{0}/json?&instructionsType=text&routeType={1}&travelMode={2}{3}&language={4}&key={5}";
				string url = string.Format(url0, locationdatas, traveltype, vehicle, options, AppResources.ResourceLanguage, APIKEY);

				HelperWeb.DownloadResult result = await HelperWeb.DownloadAsyncResult(url, HelperWeb.eWhat.text);
				if (result.IsOk)
				{
					// A malformed reply, or a reply without routes, throws into the catch below,
					// which stores the exception in _status.Error.
					_routingResult = result.ResultAsString.DeserialiseJsonString<TomTomRoutingResult.Root>();
					var summaries = new List<string>();
					// One summary is built per returned route. RouteSummary(0) also fills length,
					// duration and point count from the main route.
					for (int i = 0; i < _routingResult.routes.Count; i++)
					{
						summaries.Add(RouteSummary(i));
					}
					_status.ResultSummaries = summaries;
					_status.ResultOk = true;
					// MoreData must exist before SetMoreData adds sections to it.
					_status.MoreData = new MoreData();
					// Reading ResultTrack here builds and caches the track of route 0, because
					// _alternativeRoute was reset before the request.
					SetMoreData(_routingResult, ResultTrack, false);
					if (profile.HasOption(MoreOptionFlags.OptionAvoidTraffic))
					{
						// Appends the traffic summary to whatever summary text _status already
						// holds.
						_status.ResultSummary += ". " + _status.MoreData.TrafficSummary;
						// calculate again to get more data, this time without SectionType=traffic, so we can compare arrival without traffic influence
						HelperWeb.DownloadResult result1 = await HelperWeb.DownloadAsyncResult(url.Replace("&traffic=true", "&traffic=false"), HelperWeb.eWhat.text);
						if (result1.IsOk)
						{
							var routingresult1 = result1.ResultAsString.DeserialiseJsonString<TomTomRoutingResult.Root>();
							// The traffic-free reply gets its own track with recalculated
							// distances, independent of the cached ResultTrack.
							Segment resulttrack1 = GetSegment(routingresult1, _alternativeRoute);
							resulttrack1.RecalcDistanceCourse();
							// ignorestart is true here, so every section from this second reply is
							// recorded as beginning at meter 0.
							SetMoreData(routingresult1, resulttrack1, true);
						}
					}
				}
				else
				{
					_status.ResultSummary = result.ErrorMessage;
				}
			}
			catch (Exception ex)
			{
				_status.Error = ex;
			}
			finally
			{
				// finally runs on success, error reply and exception alike. This ensures busy is
				// cleared and StatusAction is notified once per request; the null-conditional call
				// allows a missing subscriber.
				_status.IsBusy = false;
				StatusAction?.Invoke(_status);
			}
		}

		/// <summary>
		/// Index into _routingResult.routes of the route whose track and directions are presented.
		/// 0 is the main route.
		/// </summary>
		int _alternativeRoute;
		/// <summary>
		/// Clears the cached track, directions and navigation so they are rebuilt for the chosen
		/// index. It then adds MoreData sections for that route to the existing list without
		/// removing earlier ones. The index must be valid for routes.
		/// </summary>
		public void SetAlternativeRoute(int index)
		{
			_resultDirectons = null;
			_resultTrack = null;
			_directions = null;
			_alternativeRoute = index;
			_alternativeSegments = null;
			SetMoreData(_routingResult, ResultTrack, false);
		}
		/// <summary>
		/// Tracks of all routes except the selected one; null until first read.
		/// </summary>
		Segments _alternativeSegments;
		public Segments AlternativeSegments
		{
			get
			{
				if (_alternativeSegments == null)
				{
					// The getter moves _alternativeRoute over every index and clears _resultTrack
					// each time, so ResultTrack builds that route's track; the selected index is
					// skipped. Afterwards the index is restored and the cache cleared again. For
					// example, with 3 routes and route 1 selected, the collection holds routes 0
					// and 2.
					int saved = _alternativeRoute;
					_alternativeSegments = new Segments();
					// Without a result, the comparison against a null count is false and the loop
					// never runs, which leaves an empty collection.
					for (_alternativeRoute = 0; _alternativeRoute < _routingResult?.routes?.Count(); _alternativeRoute++)
					{
						_resultTrack = null;
						if (_alternativeRoute != saved) _alternativeSegments.Add(ResultTrack);
					}
					_alternativeRoute = saved;
					_resultTrack = null;
				}
				return _alternativeSegments;
			}
		}
		private string RouteSummary(int routeindex = 0)
		{
			// Caller passes an index within routes; an out-of-range index throws. Only the first
			// route, the one calculated, sets the length, duration and instruction count of _status.
			var route = _routingResult.routes[routeindex];
			if (routeindex == 0)
			{
				_status.LengthMeters	= route.summary.lengthInMeters;
				_status.DurationSeconds	= route.summary.travelTimeInSeconds;
				_status.CountPoints		= route.guidance.instructions.Count;
			}
			return $"{AppResources.Length} {Units.ToStringDist(route.summary.lengthInMeters)}, {AppResources.TextDuration2} {Units.ToStringDuration(TimeSpan.FromSeconds(route.summary.travelTimeInSeconds))}";
		}

		/// <summary>
		/// create a detailed status
		/// </summary>
		void SetMoreData(TomTomRoutingResult.Root routingresult, Segment resulttrack, bool ignorestart)
		{
			// A reply without routes adds nothing.
			if (routingresult?.routes == null) return;

			if (routingresult.routes[_alternativeRoute].sections != null)
			{
				foreach (var section in routingresult.routes[_alternativeRoute].sections)
				{
					if (section.sectionType == "TRAFFIC")
					{
						// Only traffic sections delayed more than 150 seconds, or marked as road
						// closures, are kept. A 120-second delay that is not a closure is skipped.
						if (section.delayInSeconds > 150 || section.simpleCategory == "ROAD_CLOSURE")
						{
							// check doublets
							var moredatasection = new MoreData.Section
							{
								BeginInRouteMeter = ignorestart ? 0 : resulttrack[section.startPointIndex].TotalMeters,
								LengthMeter = resulttrack[section.endPointIndex].TotalMeters - resulttrack[section.startPointIndex].TotalMeters,
								DelaySeconds = section.delayInSeconds,
								SectionType = section.sectionType,
								SimpleCategorie = section.simpleCategory
							};
							// A section equal to one already stored is not added again;
							// MoreData.Section.Equals decides what counts as equal.
							if (_status.MoreData.Sections.FirstOrDefault(s => s.Equals(moredatasection)) == null)
							{
								_status.MoreData.Sections.Add(moredatasection);
								// Copies the track points from start to end index inclusive. The
								// indices match the reply because GetSegment adds every point of
								// every leg in order.
								for (int i = section.startPointIndex; i <= section.endPointIndex; i++)
								{
									moredatasection.Segment.Add(resulttrack[i]);
								}
							}
						}
					}
				}
			}
			// add alternative routes as segments
			if (routingresult.routes.Count > 1)
			{
				// Every route except the selected one is added as an ALTERNATIVE section with its
				// own track. Because of this, each call of SetMoreData adds such sections again.
				for (int i = 0; i < routingresult.routes.Count; i++)
				{
					if(i != _alternativeRoute)
					 {
						MoreData.Section section = new MoreData.Section
						{
							SectionType = "ALTERNATIVE",
							Segment = GetSegment(routingresult, i)
						};
						_status.MoreData.Sections.Add(section);
					}
				}
			}
		}

		/// <summary>
		/// Concatenates the points of all legs of route i into one segment and tags each point with
		/// the route index in IdParent. Any exception, such as a bad index or null legs, is
		/// swallowed, and the points collected so far are returned, possibly none.
		/// </summary>
		private Segment GetSegment(TomTomRoutingResult.Root routingresult, int i)
		{
			var track = new Segment(); 
			try
			{
				foreach (var leg in routingresult.routes[i].legs)
				{
					foreach (var p in leg.points)
					{
						var tkp = new Trackpoint { Lon = p.longitude, Lat = p.latitude, IdParent = i };
						track.Add(tkp);
					}
				}
			}
			catch (Exception) { }
			return track;
		}
		public Segment ResultTrack
		{
			get
			{
				// Built lazily from the selected route, with distances recalculated so TotalMeters
				// is available to SetMoreData. Without a result, a fresh uncached empty segment is
				// returned on each read.
				if (_resultTrack == null && _routingResult != null)
				{
					_resultTrack =  GetSegment(_routingResult, _alternativeRoute);
					_resultTrack.RecalcDistanceCourse();
				}
				return _resultTrack ?? new Segment();
			}
            set { _resultTrack = value; }
		}

		/// <summary>
		/// Converts the guidance instructions of the selected route into waypoints, dropping those
		/// mapped to Skip. Instructions that are not starts, waypoints or arrivals become new
		/// direction points named by their position; for example, the fourth entry is "rwp_4".
		/// </summary>
		public List<RouteWaypoint> ResultDirectons
		{
			get
			{
				if (_resultDirectons == null)
				{
					_resultDirectons = new List<RouteWaypoint>();
					if (_routingResult?.routes?[_alternativeRoute] != null)
					{
						var route = _routingResult.routes[_alternativeRoute];
						int stationindex = 0;
						foreach (TomTomRoutingResult.Instruction instruction in route.guidance.instructions)
						{
							eManeuver maneuvertype = GetManeuverSymbol(instruction);
							if (maneuvertype != eManeuver.Skip)
							{
								RouteWaypoint rwp = new RouteWaypoint();
								if (_resultDirectons.Count == 0)
								{
									stationindex = 0;
									// The first kept instruction always becomes the first station,
									// marked Start. The station entry itself is used, and its
									// meters, seconds, text and maneuver are overwritten below.
									rwp = _stations[0];
									maneuvertype = eManeuver.Start;
								}
								else if (instruction.instructionType == "LOCATION_WAYPOINT")
								{
									// Each waypoint instruction moves one station on, so with
									// stations A, B and C the first waypoint instruction maps to
									// B.
									stationindex++;
									rwp = _stations[stationindex];
									maneuvertype = eManeuver.IntermidiateDest;
								}
								else if (instruction.instructionType == "LOCATION_ARRIVAL")
								{
									// Arrival always maps to the last station, whatever
									// stationindex held before.
									stationindex = _stations.Count - 1;
									rwp = _stations[stationindex];
									maneuvertype = eManeuver.Destination;
								}
								else
								{
									rwp = new RouteWaypoint { Name = "rwp_" + (_resultDirectons.Count + 1).ToString(), Lat = instruction.point.latitude, Lon = instruction.point.longitude, Flags = (int)EnumsConsts.eFlags.IsNaviDirection };
								}
								rwp.TotalMeters = instruction.routeOffsetInMeters;
								rwp.TotalSeconds = instruction.travelTimeInSeconds;
								rwp.Info = instruction.message;
								rwp.ManeuverType = maneuvertype;
								if (instruction.roundaboutExitNumber.HasValue) rwp.ManeuverRoundaboutExit = instruction.roundaboutExitNumber.Value;

								_resultDirectons.Add(rwp);
							}
						}
					}
					else if (_stations?.Count == 1)
					{
						// Without a routing result, a single station is returned alone as the only
						// direction.
						_resultDirectons.Add(_stations[0]);
					}
				}
				return _resultDirectons;
			}
			set
			{
				_resultDirectons = value;
			}
		}

		/// <summary>
		/// removes html tags from instruction text
		/// </summary>
		/// <param name="html_instruction"></param>
		/// <returns></returns>
		private string GetInstruction(string html_instruction)
		{
			if (html_instruction.Contains("<div "))
			{
				html_instruction = html_instruction.Replace("<div ", ", <div ");
			}
			string result = "";
			bool flag = true;
			foreach (char c in html_instruction)
			{
				if (c == '<') flag = false;
				else if (c == '>') flag = true;
				else if (flag) result += c.ToString();
			}
			return result;
		}

		/// <summary>
		/// parse TomTom instruction and get maneuver type as enum
		/// </summary>
		/// <param name="instruction"></param>
		/// <returns></returns>
		private eManeuver GetManeuverSymbol(TomTomRoutingResult.Instruction instruction)
		{
			string maneuver = instruction.maneuver;
			switch (maneuver)
			{
				case "ARRIVE": return eManeuver.Destination;
				case "ARRIVE_LEFT": return eManeuver.Destination;
				case "ARRIVE_RIGHT": return eManeuver.Destination;
				case "DEPART":  return eManeuver.Start;
				case "STRAIGHT": return eManeuver.Straight;
				case "KEEP_RIGHT": return eManeuver.KeepRight;
				case "BEAR_RIGHT": return eManeuver.HalfRight;
				case "TURN_RIGHT": return eManeuver.Right;
				case "SHARP_RIGHT": return eManeuver.SharpRight;
				case "KEEP_LEFT": return eManeuver.KeepLeft;
				case "BEAR_LEFT": return eManeuver.HalfLeft;
				case "TURN_LEFT": return eManeuver.Left;
				case "SHARP_LEFT": return eManeuver.SharpLeft;
				case "MAKE_UTURN": 
				case "TRY_MAKE_UTURN": return instruction.RightSideDriving ? eManeuver.UTurnRight : eManeuver.UTurnRight;
				case "ENTER_MOTORWAY":
				case "ENTER_FREEWAY":
				case "ENTER_HIGHWAY":
				case "TAKE_EXIT": return instruction.RightSideDriving ? eManeuver.RampRight : eManeuver.RampLeft;
				case "MOTORWAY_EXIT_LEFT": return eManeuver.RampLeft;
				case "MOTORWAY_EXIT_RIGHT": return eManeuver.RampRight;
				case "TAKE_FERRY": return eManeuver.Ferry;
				case "ROUNDABOUT_CROSS": return instruction.RightSideDriving ? eManeuver.RoundAboutRight1200 : eManeuver.RoundAboutLeft1200;
				case "ROUNDABOUT_BACK": return instruction.RightSideDriving ? eManeuver.UTurnRight : eManeuver.UTurnLeft;
				case "ROUNDABOUT_RIGHT":
				case "ROUNDABOUT_LEFT":
					// The turn angle is divided by 22.5 degrees, a sixteenth of a circle. For
					// example, 90 degrees gives 4, which maps to 0300 for right-side driving; a
					// missing angle counts as 0, which maps to 1200. Tests run in order, so the
					// first match wins. Beyond ±7 (more than 157.5 degrees) the result is a
					// U-turn, and values matching no test fall back to the generic RoundAbout.
					double offset = instruction.turnAngleInDecimalDegrees.GetValueOrDefault() / 22.5;
					if (instruction.RightSideDriving)
					{
						if (offset.IsBetween(-1, 1)) return eManeuver.RoundAboutRight1200;
						if (offset.IsBetween(1, 3)) return eManeuver.RoundAboutRight0130;
						if (offset.IsBetween(3, 5)) return eManeuver.RoundAboutRight0300;
						if (offset.IsBetween(5, 7)) return eManeuver.RoundAboutRight0430;
						if (offset.IsBetween(-1, -3)) return eManeuver.RoundAboutRight1030;
						if (offset.IsBetween(-3, -5)) return eManeuver.RoundAboutRight0900;
						if (offset.IsBetween(-5, -7)) return eManeuver.RoundAboutRight0730;
						if (offset > 7 || offset < -7) return eManeuver.UTurnRight;
					}
					else
					{
						if (offset.IsBetween(-1, 1)) return eManeuver.RoundAboutLeft1200;
						if (offset.IsBetween(1, 3)) return eManeuver.RoundAboutLeft0130;
						if (offset.IsBetween(3, 5)) return eManeuver.RoundAboutLeft0300;
						if (offset.IsBetween(5, 7)) return eManeuver.RoundAboutLeft0430;
						if (offset.IsBetween(-1, -3)) return eManeuver.RoundAboutLeft1030;
						if (offset.IsBetween(-3, -5)) return eManeuver.RoundAboutLeft0900;
						if (offset.IsBetween(-5, -7)) return eManeuver.RoundAboutLeft0730;
						if (offset > 7 || offset < -7) return eManeuver.UTurnLeft;
					}
					return eManeuver.RoundAbout;

				case "WAYPOINT_LEFT":
				case "WAYPOINT_RIGHT":
				case "WAYPOINT_REACHED": return eManeuver.IntermidiateDest;
				// Skip makes ResultDirectons leave this instruction out entirely.
				case "FOLLOW": return eManeuver.Skip;
				case "SWITCH_PARALLEL_ROAD":
				case "SWITCH_MAIN_ROAD":
				case "ENTRANCE_RAMP": return eManeuver.Straight;
				default: return eManeuver.Straight;
			}
		}
		#endregion

		#region INavi implementation
		/// <summary>
		/// dispose: nothing to do here
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// Callback that CalcRoute and DoCalcRoute use to report status.
		/// </summary>
		public Action<NaviStatus> StatusAction { get => flr; set => flr = value; }
		public NaviStatus Status => _status;
		/// <summary>
		/// Initialised here so that Status and the location methods work before any calculation.
		/// Each calculation replaces this instance.
		/// </summary>
		private NaviStatus _status = new NaviStatus();

		public OptionFlags Engine => OptionFlags.EngineTomTom;

		private int _rwpCount;
		/// <summary>
		/// constructor for continue a route after reopen the application
		/// </summary>
		/// <param name="route"></param>
		/// <param name="rwps"></param>
		public NaviTomTom(Route route, List<RouteWaypoint> rwps)
		{
			// Restores a saved route without contacting the service. The given waypoints become
			// the directions and the stored track becomes the result track. _routingResult stays
			// null, so the lazy properties return these restored values; without a saved track the
			// status stays as initialised.
			if (route != null && route.Navitrack != null)
			{
				_status.ResultOk = true;
				_status.ResultSummary = route.Summary;
				ResultDirectons = rwps;
				_resultTrack = new Segment(route.Navitrack);
			}
		}

		/// <summary>
		/// TomTom supported options in this software
		/// </summary>
		/// <returns></returns>
		public List<MoreOptionFlags> GetSupportedOptions(Profile profile)
		{
			// Options offered for this engine. DoCalcRoute also handles OptionAvoidSameRoadTwice
			// and OptionOptimize, which this list does not include.
			var ret = new List<MoreOptionFlags>{ MoreOptionFlags.OptionAvoidFerries, MoreOptionFlags.OptionAvoidToll, MoreOptionFlags.OptionAvoidHighway,
													MoreOptionFlags.OptionAvoidTraffic, MoreOptionFlags.OptionAvoidUnpaved,
													MoreOptionFlags.OptionAvoidBorderCrossing, MoreOptionFlags.OptionAvoidTunnels, MoreOptionFlags.OptionAvoidLowEmmisionZones, 
													MoreOptionFlags.AlternativeRoutes };
			return ret;
		}

		/// <summary>
		/// TomTom profiles supported in this software 
		/// </summary>
		/// <returns></returns>
		public List<Profile> GetSupportedProfiles()
		{
			// Each profile combines this engine's flag with one vehicle. None of them sets
			// VehicleMotorcycleCurvy, the flag DoCalcRoute maps to "thrilling".
			var ret = new List<Profile> {	new Profile(Engine | OptionFlags.VehicleCar | OptionFlags.VehicleFastest),
											new Profile(Engine | OptionFlags.VehicleCar | OptionFlags.VehicleShortest),
											new Profile(Engine | OptionFlags.VehicleWalking),
											new Profile(Engine | OptionFlags.VehicleBicycle),
											new Profile(Engine | OptionFlags.VehicleTruck),
											new Profile(Engine | OptionFlags.VehicleMotorcycle) };
			return ret;
		}
		#endregion
	}
}
