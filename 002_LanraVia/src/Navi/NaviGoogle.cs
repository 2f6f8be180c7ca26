/*
 * Computes on-road routes with the Google Directions web service and turns the XML reply into a
 * point track and a list of turn-by-turn waypoints for guidance. CalcRoute or CalcRouteAsync
 * clears all cached results and reduces the input to stations. DoCalcRoute then builds the request
 * URL, downloads and deserializes the reply into _googleResult, and reports through _status and
 * StatusAction. ResultTrack and ResultDirectons are built lazily from the route selected by
 * _alternativeRoute and cached until SetAlternativeRoute or a new calculation clears them.
 * Location updates need ResultOk set, by a calculation or by the constructor, before they create
 * the DirectionsOnroad tracker from those two results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Navi.Profiles;

namespace LanraVia.Navi
{
	/// <summary>
	/// Implements INavi for the Google engine; one instance holds one calculated route at a time.
	/// </summary>
	public class NaviGoogle : INavi, IDisposable
	{
		/// <summary>
		/// Deserialized reply of the last successful download; while it is null the lazy properties
		/// build empty results.
		/// </summary>
		private DirectionsResponse _googleResult;
		/// <summary>
		/// Stations of the last request; ResultDirectons uses each leg index directly as an index
		/// into this list and takes its last entry as the destination.
		/// </summary>
		private List<RouteWaypoint> _stations;
		private List<RouteWaypoint> _resultDirectons;
		private Segment _resultTrack;
		private IDirections _directions;
		/// <summary>
		/// Index into _googleResult.routes that ResultTrack and ResultDirectons read; 0 is the
		/// first route.
		/// </summary>
		private int _alternativeRoute;
		/// <summary>
		/// Cache of the tracks of every route except the selected one, filled by
		/// AlternativeSegments.
		/// </summary>
		private Segments _alternativeSegments;

		public Action<NaviStatus> StatusAction { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
		public NaviStatus Status {[MethodImpl(MethodImplOptions.NoInlining)] get { return _status; } }
		public OptionFlags Engine { [MethodImpl(MethodImplOptions.NoInlining)] get {return OptionFlags.EngineOnroadGoogle;} }
		/// <summary>
		/// Replaced by a new instance on each calculation, so a reference obtained before CalcRoute
		/// does not see later results.
		/// </summary>
		private NaviStatus _status = new NaviStatus();

		/// <summary>
		/// Restores a stored route: with a route and its Navitrack, marks the result OK, copies the
		/// summary, injects rwps as directions and wraps the stored track so tracking can start
		/// without a request.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public NaviGoogle(Route route, List<RouteWaypoint> rwps)
		{
			if (route != null && route.Navitrack != null)
			{
				_status.ResultOk = true;
				_status.ResultSummary = route.Summary;
				this.ResultDirectons = rwps;
				_resultTrack = new Segment(route.Navitrack);
			}
		}

		/// <summary>
		/// Each profile combines this engine's flag with one vehicle type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<Profile> GetSupportedProfiles()
		{
			var lst = new List<Profile>
			{
				new Profile(Engine | OptionFlags.VehicleCar | OptionFlags.VehicleFastest),
				new Profile(Engine | OptionFlags.VehicleWalking),
				new Profile(Engine | OptionFlags.VehicleBicycle),
			};
			return lst;
		}

		/// <summary>
		/// Returns the same four options whatever profile is passed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<MoreOptionFlags> GetSupportedOptions(Profile profile)
		{
			var lst = new List<MoreOptionFlags>
			{
				MoreOptionFlags.OptionAvoidFerries,
				MoreOptionFlags.OptionAvoidToll,
				MoreOptionFlags.OptionAvoidHighway,
				MoreOptionFlags.OptionAvoidTraffic
			};
			return lst;
		}



		/// <summary>
		/// The tracker is created on the first call after a successful result and is handed
		/// _status, which is returned after each update; before that the status is returned
		/// unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public NaviStatus ProcessNewLocation(Coordinate newlocation)
		{
			if (_status.ResultOk) // start tracking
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
		/// Callback form of ProcessNewLocation; locationaction is invoked even when no route is
		/// ready.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void NewLocation(Coordinate newlocation, Action<NaviStatus> locationaction)
		{
			if (_status.ResultOk) // start tracking
			{
				if (_directions == null)
				{
					_directions = new DirectionsOnroad(
						this.ResultTrack, this.ResultDirectons, _status);
				}
				_directions.NewLocation(newlocation);
			}
			locationaction.Invoke(_status);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public async Task<NaviStatus> CalcRouteAsync(List<RouteWaypoint> rwps, Profile profile, ReportProgressDelegate progress)
		{
			// Clears every cached result so the lazy properties rebuild from the new reply instead
			// of returning the previous route.
			_resultDirectons = null;
			_resultTrack = null;
			_directions = null;
			_googleResult = null;
			_alternativeRoute = 0;
			_alternativeSegments = null;
			_status = new NaviStatus { ResultOk = false };
			_stations = RouteEx.JustStations(rwps);

			// Upper limit of stations per request; 24 or more return with ResultOk false and only
			// a message.
			var maxrantext = 23;
			// Zero or one station needs no request: the result is OK with empty text or a
			// record-count summary.
			if (_stations.Count == 0)
			{
				_status.ResultSummary = AppResources.TextEmpty;
				_status.ResultOk = true;
				return _status;
			}
			if (_stations.Count == 1)
			{
				_status.ResultSummary = DbHelper.CountRecords(EnumsConsts.eDatatypes.RouteWP, _stations.Count);
				_status.ResultOk = true;
				_status.CountPoints = 1;
				return _status;
			}

			if (_stations.Count > maxrantext)
			{
				_status.ResultSummary = string.Format("not more than {0} stations.", maxrantext);
				return _status;
			}

			_status.IsBusy = true;
			progress?.Invoke(string.Format(AppResources.NaviCalculating, _stations.Count.ToString(), "Google"), eReportStatus.Busy, 0);

			// QuickCalc passes the full rwps list, not just the stations, to
			// NaviOffroad.QuickCalc, which fills status, directions and track by ref; otherwise
			// the Google request is awaited.
			if (profile.QuickCalc)
			{
				NaviOffroad.QuickCalc(rwps, profile, progress, ref _status, ref _resultDirectons, ref _resultTrack);
			}
			else
			{
				await DoCalcRoute(_stations, profile);
			}
			return _status;
		}

		/// <summary>
		/// Reports every outcome through StatusAction instead of a return value; the busy status is
		/// sent first, and DoCalcRoute is started without waiting, so the final status arrives
		/// later from its finally block.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CalcRoute(List<RouteWaypoint> rwps, Profile profile)
		{
			_resultDirectons = null;
			_resultTrack = null;
			_directions = null;
			_googleResult = null;
			_alternativeRoute = 0;
			_alternativeSegments = null;
			_status = new NaviStatus { ResultOk = false };
			_stations = RouteEx.JustStations(rwps);

			var maxrantext = 23;
			if (_stations.Count == 0)
			{
				_status.ResultSummary = AppResources.TextEmpty;
				_status.ResultOk = true;
				StatusAction(_status);
				return;
			}
			if (_stations.Count == 1)
			{
				_status.ResultSummary = DbHelper.CountRecords(EnumsConsts.eDatatypes.RouteWP, _stations.Count);
				_status.ResultOk = true;
				_status.CountPoints = 1;
				StatusAction(_status);
				return;
			}

			if (_stations.Count > maxrantext)
			{
				_status.ResultSummary = string.Format("not more than {0} stations.", maxrantext);
				StatusAction(_status);
				return;
			}

			_status.IsBusy = true;
			_status.ResultSummary = string.Format(AppResources.NaviCalculating, _stations.Count.ToString(), "Google");
			StatusAction(_status);
			DoCalcRoute(_stations, profile);
		}

		/// <summary>
		/// Fills the URL placeholders step by step; each Replace targets a placeholder including
		/// its trailing or leading ampersand so an unused parameter disappears completely.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private async Task DoCalcRoute(List<RouteWaypoint> rwps, Profile profile)
		{
			//https://maps.googleapis.com/maps/api/directions/xml?origin=
			//%lat1,%lon1&destination=%lat2,%lon2&%mode&%avoid&%more&language=%lang&key=xxxxxxx
			string asUrl =
				"https://maps.googleapis.com/maps/api/directions/xml?origin=" +
				"%lat1,%lon1&destination=%lat2,%lon2&%waypoints&%mode&%avoid&%more&language=%lang&key=YOUR_GOOGLE_API_KEY";

			try
			{
				asUrl = asUrl.Replace("%lang", AppResources.ResourceLanguage);
				// The first station becomes the origin and the last the destination, both
				// formatted with Units.FormatDouble5US.
				var last = rwps.Count - 1;
				asUrl = asUrl.Replace("%lat1", Units.FormatDouble5US(rwps[0].Lat));
				asUrl = asUrl.Replace("%lon1", Units.FormatDouble5US(rwps[0].Lon));
				asUrl = asUrl.Replace("%lat2", Units.FormatDouble5US(rwps[last].Lat));
				asUrl = asUrl.Replace("%lon2", Units.FormatDouble5US(rwps[last].Lon));


				// The mode comes from the first matching flag in the order walking, car, bicycle,
				// public, so walking wins if both walking and car are set; with none the mode
				// parameter is left out.
				if (profile.HasFlag(OptionFlags.VehicleWalking))
				{
					asUrl = asUrl.Replace("%mode&", "mode=walking&");
				}
				else
					if (profile.HasFlag(OptionFlags.VehicleCar))
				{
					asUrl = asUrl.Replace("%mode&", "mode=driving&");
				}
				else
						if (profile.HasFlag(OptionFlags.VehicleBicycle))
				{
					asUrl = asUrl.Replace("%mode&", "mode=bicycling&");
				}
				else if (profile.HasFlag(OptionFlags.VehiclePublic))
				{
					asUrl = asUrl.Replace("%mode&", "mode=transit&");
				}
				else
				{
					asUrl = asUrl.Replace("%mode&", "&");
				}


				// Toll, ferry and highway avoidance are collected with "|" as separator; with none
				// of them set, the avoid placeholder is removed.
				var strOpts = "";
				if (profile.HasOption(MoreOptionFlags.OptionAvoidToll))
					HelperX.AddToString(ref strOpts, "|", "tolls");
				if (profile.HasOption(MoreOptionFlags.OptionAvoidFerries))
					HelperX.AddToString(ref strOpts, "|", "ferries");
				if (profile.HasOption(MoreOptionFlags.OptionAvoidHighway))
					HelperX.AddToString(ref strOpts, "|", "highways");

				if (strOpts != "")
					strOpts = "avoid=" + strOpts + "&";
				asUrl = asUrl.Replace("%avoid&", strOpts);

				// Traffic avoidance asks for a departure time of now, which lets the reply carry
				// duration_in_traffic; alternatives are requested only when there are exactly two
				// stations.
				var strMore = "";
				if (profile.HasOption(MoreOptionFlags.OptionAvoidTraffic))
					strMore += "departure_time=now&";
				if (profile.HasOption(MoreOptionFlags.AlternativeRoutes) && rwps.Count == 2)
					strMore += "alternatives=true&";
				asUrl = asUrl.Replace("%more&", strMore);

				// Stations between the first and last become waypoints, e.g. four stations give
				// "&waypoints=" with indexes 1 and 2 joined by "|"; with two stations the loop
				// does not run and the placeholder is removed.
				var strOps = "";
				for (var i = 1; i <= last - 1; i++)
				{
					var lat = Units.FormatDouble5US(rwps[i].Lat);
					var lon = Units.FormatDouble5US(rwps[i].Lon);
					var str = lat + "," + lon;
					if (string.IsNullOrEmpty(strOps))
						strOps = "&waypoints=" + str;
					else
						strOps += "|" + str;
				}
				asUrl = asUrl.Replace("&%waypoints", strOps);

				var asResult = await HelperWeb.DownloadAsyncResult(asUrl, HelperWeb.eWhat.text);
				if (asResult.IsOk)
				{
					var xs = new XmlSerializer(typeof(DirectionsResponse));
					var sr = new StringReader(asResult.ResultAsString);
					_googleResult = (DirectionsResponse)xs.Deserialize(sr);

					// Only the service status "OK" counts as success; any other status text, or
					// the download error, becomes the summary with ResultOk still false.
					if (_googleResult.status == "OK")
					{
						var strResultSum = new List<string>();
						// One summary per returned route; Summary(0) also writes the first route's
						// totals into _status.
						for (var i = 0; i < _googleResult.routes.Count(); i++)
						{
							strResultSum.Add(this.Summary(i));
						}
						_status.ResultSummaries = strResultSum;
						_status.ResultOk = true;
					}
					else
						_status.ResultSummary = _googleResult.status;
				}
				else
					_status.ResultSummary = asResult.ErrorMessage;
			}
			catch (Exception e)
			{
				// Any exception, including a malformed XML reply, is stored in _status.Error and
				// leaves ResultOk false.
				_status.Error = e;
			}
			finally
			{
				// Runs on every path, so StatusAction fires once per request with IsBusy cleared.
				_status.IsBusy = false;
				StatusAction?.Invoke(_status);
			}
		}

		/// <summary>
		/// Selects another returned route and clears the cached track, directions and tracker so
		/// the next access rebuilds them from that route.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetAlternativeRoute(int index)
		{
			_resultDirectons = null;
			_resultTrack = null;
			_directions = null;
			_alternativeRoute = index;
			_alternativeSegments = null;
		}

		/// <summary>
		/// Builds the tracks of all other routes by moving _alternativeRoute through every index
		/// and clearing _resultTrack before each ResultTrack read. The index is then restored and
		/// the cache cleared. For example, three routes with route 1 selected yield the tracks of
		/// routes 0 and 2. It reads _googleResult.routes directly, so it needs a completed reply.
		/// </summary>
		public Segments AlternativeSegments
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (_alternativeSegments == null)
				{
					var o = _alternativeRoute;
					_alternativeSegments = new Segments();
					for (_alternativeRoute = 0; _alternativeRoute < _googleResult.routes.Count(); _alternativeRoute++)
					{
						_resultTrack = null;
						if (_alternativeRoute != o)
							_alternativeSegments.Add(this.ResultTrack);
					}
					_alternativeRoute = o;
					_resultTrack = null;
				}
				return _alternativeSegments;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string Summary(int routeindex = 0)
		{
			// Only route 0 writes its length, duration and step count into _status, so those
			// fields always describe the first route.
			var route = _googleResult.routes[routeindex];
			if (routeindex == 0)
			{
				_status.LengthMeters = route.legs.Sum(l => l.distance.meter);
				_status.DurationSeconds = route.legs.Sum(l => l.duration_in_traffic != null ? l.duration_in_traffic.seconds : l.duration.seconds);
				_status.CountPoints = route.legs.Sum(l => l.steps.Length);
			}
			// Arguments are distance, duration (per leg, duration_in_traffic when present), stop
			// count as legs plus one, e.g. 3 for 2 legs, and the step count appended in
			// parentheses.
			return string.Format(
				AppResources.TextRouteSummary + " ({3})",
				Units.ToStringDist(route.legs.Sum(l => l.distance.meter), false, false, false, false),
				Units.ToStringDuration(TimeSpan.FromSeconds(route.legs.Sum(l => l.duration_in_traffic != null ? l.duration_in_traffic.seconds : l.duration.seconds))),
				route.legs.Length + 1,
				route.legs.Sum(l => l.steps.Length));
		}

		/// <summary>
		/// Decodes every step polyline of the selected route into points carrying speed, course and
		/// running totals; the result is cached until cleared.
		/// </summary>
		public Segment ResultTrack
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (_resultTrack != null) return _resultTrack;
				if (_googleResult is null || _googleResult.routes is null) return new Segment();

				_resultTrack = new Segment();
				var strPoints = new StringBuilder();

				double lastspeed = 0d;
				double course = 0d;
				double totalmeter = 0d;
				var totaltime = new TimeSpan();
				IMarkPoint lastpoint = null;
				foreach (var leg in _googleResult.routes[_alternativeRoute].legs)
				{
					foreach (var step in leg.steps)
					{
						// Speed in km/h from the step's metres per second, e.g. 500 m in 60 s
						// gives 30 km/h; a zero-duration step keeps the previous speed.
						if (step.duration.seconds > 0)
							lastspeed = ((double)step.distance.meter / step.duration.seconds) * 3.6;

						strPoints.Append(step.polyline.points + "\n");
						foreach (IMarkPoint p in GooglePoly.DecodePolyline(step.polyline.points))
						{
							var add = true;
							// The first decoded point has no predecessor and is kept with zero
							// totals and course.
							if (lastpoint != null)
							{
								var dist = Calculations.CalcDistanceMeter(lastpoint.Coordinate, p.Coordinate);
								totalmeter += dist;
								// Time is shared out by the distance fraction of the step, e.g. 20
								// m of a 500 m step lasting 60 s adds 2.4 s.
								if (step.distance.meter > 0)
									totaltime += TimeSpan.FromSeconds(dist / step.distance.meter * step.duration.seconds);
								course = Calculations.CalcCourse(lastpoint.Coordinate, p.Coordinate);
								// Points within 1 m of the last kept point are not added to the
								// track.
								add = dist > 1d;
							}
							if (add)
							{
								p.Speed = lastspeed;
								p.Course = course;
								p.TotalMeters = totalmeter;
								p.TotalSeconds = totaltime.TotalSeconds;
								// Marks which returned route the point belongs to.
								p.IdParent = _alternativeRoute;
								_resultTrack.Add(p);
								lastpoint = p;
							}
						}
					}
				}
				return _resultTrack ?? new Segment();
			}
		}

		/// <summary>
		/// The first step of leg 0 reuses station 0 with its maneuver. The first step of every
		/// later leg reuses the station at that leg's index as an intermediate destination. Other
		/// steps become new waypoints at their start location. Station objects are modified in
		/// place, not copied. For example, legs of 3 and 2 steps give station 0, two new points,
		/// station 1, one new point and station 2.
		/// </summary>
		public List<RouteWaypoint> ResultDirectons
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (_resultDirectons == null)
				{
					var totalmeter = 0d;
					int totalsecondss = 0;
					_resultDirectons = new List<RouteWaypoint>();
					RouteWaypoint newrwp = null;

					if (_googleResult != null && _googleResult.routes != null)
					{
						var lastleg = _googleResult.routes[_alternativeRoute].legs.Length - 1;
						var stationindex = 0;

						for (var l = 0; l <= lastleg; l++)
						{
							var lastpoint = _googleResult.routes[_alternativeRoute].legs[l].steps.Length - 1;
							for (var p = 0; p <= lastpoint; p++)
							{
								// this normally is the current point
								var item = _googleResult.routes[_alternativeRoute].legs[l].steps[p];
								// One-based position in the list, used to name new waypoints.
								var number = _resultDirectons.Count + 1;
								if (l == 0 && p == 0) // first point = ultimate
								{
									stationindex = 0;
									newrwp = _stations[stationindex];
									newrwp.Info = GetInstruction(item.html_instructions);
									newrwp.ManeuverType = GetManeuverSymbol(item.maneuver, "");
								}
								else
								if (p == 0)// every other leg
								{
									stationindex++;
									newrwp = _stations[stationindex];
									newrwp.Info = GetInstruction(item.html_instructions);
									newrwp.ManeuverType = eManeuver.IntermidiateDest;
								}
								else
								{
									newrwp = new RouteWaypoint()
									{
										Name = "rwp_" + number.ToString(),
										Lat = item.start_location.lat,
										Lon = item.start_location.lng,
										Flags = 262144
									};
									newrwp.Info = GetInstruction(item.html_instructions);
									newrwp.ManeuverType = GetManeuverSymbol(item.maneuver, newrwp.Info);
									newrwp.ManeuverRoundaboutExit = GetRoundaboutExit(item.maneuver, newrwp.Info);
								}
								// Totals are taken before the step is added, so each entry holds
								// distance and time up to where its step starts.
								newrwp.TotalMeters = totalmeter;
								newrwp.TotalSeconds = totalsecondss;
								_resultDirectons.Add(newrwp);

								totalmeter += item.distance.meter;
								totalsecondss += item.duration.seconds;

								// After the very last step the final station is appended as the
								// destination with the complete totals.
								if (l == lastleg && p == lastpoint) // last point = ultimate
								{
									stationindex = _stations.Count - 1;
									newrwp = _stations[stationindex];
									newrwp.Info = AppResources.NaviTextDest;
									newrwp.TotalMeters = totalmeter;
									newrwp.TotalSeconds = totalsecondss;
									newrwp.ManeuverType = eManeuver.Destination;
									_resultDirectons.Add(newrwp);
								}
							}
						}
					}
					else
						if (_stations is object && 1 == _stations.Count)
					{
						_resultDirectons.Add(_stations[0]);
					}
				}
				return _resultDirectons;
			}
			// Lets the constructor inject stored directions; setting null makes the getter
			// rebuild.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _resultDirectons = value; }
		}

		/// <summary>
		/// Strips tags by dropping everything from '&lt;' to '&gt;'. Each "&lt;div " first gets ",
		/// " in front so its text stays separated, e.g. "Turn
		/// &lt;b&gt;left&lt;/b&gt;&lt;div&gt;Toll road&lt;/div&gt;" becomes "Turn left, Toll road".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetInstruction(string html_instruction)
		{
			if (html_instruction.Contains("<div "))
				html_instruction = html_instruction.Replace("<div ", ", <div ");

			var resultinstruction = "";
			var good = true;
			foreach (var c in html_instruction)
			{
				if (c == '<') good = false;
				else if (c == '>') good = true;
				else if (good) resultinstruction += c;
			}

			return resultinstruction;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private eManeuver GetManeuverSymbol(string maneuver, string instruction)
		{
			// Without a maneuver code, left or right is guessed from German or English words in
			// the instruction, with left checked first.
			if (maneuver == null)
			{
				if (instruction.Contains("links") || instruction.Contains("left"))
					maneuver = "turn-left";
				else if (instruction.Contains("rechts") || instruction.Contains("right"))
					maneuver = "turn-right";
			}

			// Roundabout exits are read from ordinal words, with "straight" checked before any
			// ordinal; unmatched codes, including a null that stayed null, give Straight.
			switch (maneuver)
			{
				case "turn-sharp-left":
					return eManeuver.SharpLeft;
				case "turn-left":
					return eManeuver.Left;
				case "turn-sharp-right":
					return eManeuver.SharpRight;
				case "turn-right":
					return eManeuver.Right;
				case "uturn-right":
					return eManeuver.UTurnRight;
				case "uturn-left":
					return eManeuver.UTurnLeft;
				case "turn-slight-right":
					return eManeuver.HalfRight;
				case "turn-slight-left":
					return eManeuver.HalfLeft;
				case "ramp-right":
					return eManeuver.RampRight;
				case "ramp-left":
					return eManeuver.RampLeft;
				case "merge":
					return eManeuver.Merge;
				case "roundabout-right":
					if ((instruction.Contains("geradeaus ") || instruction.Contains("straight ")))
						return eManeuver.RoundAboutRight1200;
					if (instruction.Contains("erste ") || instruction.Contains("first "))
						return eManeuver.RoundAboutRight1;
					if (instruction.Contains("zweite ") || instruction.Contains("second "))
						return eManeuver.RoundAboutRight2;
					if (instruction.Contains("dritte ") || instruction.Contains("third "))
						return eManeuver.RoundAboutRight3;
					if (instruction.Contains("vierte ") || instruction.Contains("forth "))
						return eManeuver.RoundAboutRight4;
					if (instruction.Contains("fünfte ") || instruction.Contains("fifth "))
						return eManeuver.RoundAboutRight5;
					return eManeuver.RoundAbout;
				case "roundabout-left":
					if ((instruction.Contains("geradeaus ") || instruction.Contains("straight ")))
						return eManeuver.RoundAboutLeft1200;
					if (instruction.Contains("erste ") || instruction.Contains("first "))
						return eManeuver.RoundAboutLeft1;
					if (instruction.Contains("zweite ") || instruction.Contains("second "))
						return eManeuver.RoundAboutLeft2;
					if (instruction.Contains("dritte ") || instruction.Contains("third "))
						return eManeuver.RoundAboutLeft3;
					if (instruction.Contains("vierte ") || instruction.Contains("forth "))
						return eManeuver.RoundAboutLeft4;
					if (instruction.Contains("fünfte ") || instruction.Contains("fifth "))
						return eManeuver.RoundAboutLeft5;
					return eManeuver.RoundAbout;
				case "fork-right":
					return eManeuver.ForkRight;
				case "fork-left":
					return eManeuver.ForkLeft;
				case "ferry-train":
					return eManeuver.FerryTrain;
				case "ferry":
					return eManeuver.Ferry;
				case "keep-left":
					return eManeuver.KeepLeft;
				case "keep-right":
					return eManeuver.KeepRight;
			}
			return eManeuver.Straight;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetRoundaboutExit(string maneuver, string instruction)
		{
			if (maneuver == null)
				return 0;

			if (maneuver == "roundabout-left" || maneuver == "roundabout-right")
			{
				if (instruction.Contains("erste ") || instruction.Contains("first "))
					return 1;
				if (instruction.Contains("zweite ") || instruction.Contains("second "))
					return 2;
				if (instruction.Contains("dritte ") || instruction.Contains("third "))
					return 3;
				if (instruction.Contains("vierte ") || instruction.Contains("forth "))
					return 4;
				if (instruction.Contains("fünfte ") || instruction.Contains("fifth "))
					return 5;
			}
			return 0;
		}

		/// <summary>
		/// XmlSerializer maps each public field to a child element of the same name; repeated route
		/// elements fill the array, and the root name defaults to the class name.
		/// </summary>
		[XmlType(AnonymousType = true)]
		public class DirectionsResponse
		{
			public string status;
			[XmlElement("route")]
			public gmRoute[] routes;
		}

		[XmlType(AnonymousType = true)]
		public class gmRoute
		{
			public string summary;
			public string copyrights;
			[XmlElement("leg")]
			public gmLeg[] legs;
		}

		[XmlType(AnonymousType = true)]
		public class gmLeg
		{
			public gmDistance distance;
			public gmDuration duration;
			/// <summary>
			/// Stays null when the reply has no such element; Summary falls back to duration then.
			/// </summary>
			public gmDuration duration_in_traffic;
			public string end_address;
			public gmLocation end_location;
			public string start_address;
			public gmLocation start_location;
			[XmlElement("step")]
			public gmStep[] steps;
		}

		[XmlType(AnonymousType = true)]
		public class gmStep
		{
			public string html_instructions;
			public string maneuver;
			public gmPolyline polyline;
			public gmDistance distance;
			public gmDuration duration;
			public gmLocation start_location;
			public gmLocation end_location;
			public string travel_mode;
		}

		[XmlType(AnonymousType = true)]
		public class gmDistance
		{
			/// <summary>
			/// Maps the numeric value element, so distances are whole metres.
			/// </summary>
			[XmlElement("value")]
			public int meter;
		}

		[XmlType(AnonymousType = true)]
		public class gmDuration
		{
			/// <summary>
			/// Maps the numeric value element, so durations are whole seconds.
			/// </summary>
			[XmlElement("value")]
			public int seconds;
		}

		[XmlType(AnonymousType = true)]
		public class gmLocation
		{
			public double lat;
			public double lng;
		}

		[XmlType(AnonymousType = true)]
		public class gmPolyline
		{
			/// <summary>
			/// Encoded polyline string, decoded by GooglePoly.DecodePolyline in ResultTrack.
			/// </summary>
			public string points;
			public string levels;
		}

		/// <summary>
		/// Holds nothing that needs releasing, so the body is empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
		}
	}
}
