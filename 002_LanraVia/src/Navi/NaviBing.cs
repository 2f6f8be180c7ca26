/*
 * Computes road routes through the Bing Maps REST Routes service and turns the JSON answer into a
 * track, a list of turn-by-turn waypoints and a status summary for the navigation engine
 * interface. CalcRoute and CalcRouteAsync filter the waypoints to stations, handle zero, one or
 * too many stations directly, and otherwise call DoCalcRoute, which builds the request URL,
 * downloads and parses the response and stores it in _routingResult. The ResultTrack and
 * ResultDirectons getters lazily decode that result into cached fields, and InjectVias then merges
 * via points into the directions list. Every path shares one NaviStatus object, which is passed to
 * StatusAction, returned to callers and handed to DirectionsOnroad for live guidance.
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
using static LanraVia.Db.EnumsConsts;
using static LanraVia.HelperWeb;

namespace LanraVia.Navi
{
    public class NaviBing : INavi
    {
        /// <summary>
        /// Replaced with a new instance at the start of each calculation, so any DirectionsOnroad
        /// built on the old instance stops being updated; that is why _directions is also cleared
        /// then.
        /// </summary>
        private NaviStatus _status = new NaviStatus();

        /// <summary>
        /// Decoded Bing response of the last successful request; ResultTrack and ResultDirectons
        /// rebuild from it whenever their cached fields are null.
        /// </summary>
        private BingJsonData.Resource _routingResult;
        /// <summary>
        /// Stations only (no intermediate items) of the last request; ResultDirectons maps start,
        /// destination and intermediate stops back onto these objects.
        /// </summary>
        private List<RouteWaypoint> _stations;
        /// <summary>
        /// Intermediate points sent as vwp parameters; InjectVias later puts them into the
        /// directions list, and Summary reports their count.
        /// </summary>
        private List<RouteWaypoint> _viapoints;
        private List<RouteWaypoint> _resultDirectons;
        private Segment _resultTrack;
        private IDirections _directions;
        /// <summary>
        /// True only when driving with the avoid-traffic option; it selects the traffic-aware
        /// optimization and the traffic duration in Summary.
        /// </summary>
        private bool _traffic = false;
        /// <summary>
        /// Static, so the setting applies to every instance and is read by GetSupportedProfiles and
        /// GetSupportedOptions.
        /// </summary>
        private static bool _limitedOptions;
        /// <summary>
        /// Set while decoding shaping points and read by GetManeuverSymbol for U-turn and
        /// roundabout symbols; it keeps its value across calculations.
        /// </summary>
        private bool driveleft;
        private readonly Segments _alternativeSegments;

        public Action<NaviStatus> StatusAction { get; set; }

        public NaviStatus Status => _status;

        public OptionFlags Engine => OptionFlags.EngineOnroadBing;

        /// <summary>
        /// Stores the limited-options switch for all instances.
        /// </summary>
        public static void SetApiKey(string apikey, bool limitedoptions)
        {
            _limitedOptions = limitedoptions;
        }

        /// <summary>
        /// Restores a previously stored route without contacting the server; when the route or its
        /// track is null, the status stays not-ok and no track is set.
        /// </summary>
        public NaviBing(Db.Route route, List<RouteWaypoint> rwps)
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
        /// Gets the supported profile of an engine.
        /// </summary>
        public List<Profile> GetSupportedProfiles()
        {
            // In limited mode only a plain car profile is offered; otherwise a fastest-car and a
            // walking profile.
            List<Profile> profiles = new List<Profile>();
            if (_limitedOptions)
                profiles.Add(new Profile(Engine | OptionFlags.VehicleCar));
            else
            {
                profiles.Add(new Profile(Engine | OptionFlags.VehicleCar | OptionFlags.VehicleFastest));
                profiles.Add(new Profile(Engine | OptionFlags.VehicleWalking));
            }
            return profiles;
        }

        public List<MoreOptionFlags> GetSupportedOptions(Profile profile)
        {
            // The profile argument is not consulted; the list depends only on the limited-options
            // switch.
            if (_limitedOptions)
                return new List<MoreOptionFlags>() { MoreOptionFlags.OptionAvoidHighway, };
            else
                return new List<MoreOptionFlags>() { MoreOptionFlags.OptionAvoidFerries, MoreOptionFlags.OptionAvoidToll,
                                            MoreOptionFlags.OptionAvoidHighway, MoreOptionFlags.OptionAvoidTraffic };
        }

        /// <summary>
        /// Navigate with a GPS ticker or a position simulator.
        /// </summary>
        public NaviStatus ProcessNewLocation(Coordinate newlocation)
        {
            // Guidance starts only after a successful calculation or a restored route; otherwise
            // the unchanged status is returned.
            if (_status.ResultOk)
            {
                // Created lazily on the first position and reused, so it works on the track and
                // directions present at that moment; a new calculation sets it back to null.
                if (_directions == null)
                    _directions = new DirectionsOnroad(ResultTrack, ResultDirectons, _status);
                _directions.NewLocation(newlocation);
            }
            return _status;
        }

        /// <summary>
        /// Same as ProcessNewLocation, but the status is delivered through the callback, which is
        /// invoked even when no route is ready.
        /// </summary>
        public void NewLocation(Coordinate newlocation, Action<NaviStatus> locationaction)
        {
            if (_status.ResultOk)
            {
                if (_directions == null)
                    _directions = new DirectionsOnroad(ResultTrack, ResultDirectons, _status);
                _directions.NewLocation(newlocation);
            }
            locationaction(_status);
        }

        /// <summary>
        /// Calculate a route from a IRwps list and a transport mode (profile).
        /// </summary>
        public void CalcRoute(List<RouteWaypoint> rwps, Profile profile)
        {
            // Starts each calculation from a fresh not-ok status.
            _status = new NaviStatus() { ResultOk = false };
            _stations = rwps.JustStations();

            // Upper limit of stations per request; larger lists are rejected without a request.
            int maxSour = 250;
            // With no stations every cached result is dropped and an empty but ok status is
            // reported.
            if (_stations.Count == 0)
            {
                _resultDirectons = null;
                _resultTrack = null;
                _routingResult = null;
                _directions = null;
                _status.ResultSummary = AppResources.TextEmpty;
                _status.ResultOk = true;
                StatusAction(_status);
                return;
            }
            else if (_stations.Count == 1)
            {
                _resultDirectons = null;
                _resultTrack = null;
                _routingResult = null;
                _directions = null;
                _status.ResultSummary = DbHelper.CountRecords(eDatatypes.RouteWP, _stations.Count);
                _status.ResultOk = true;
                StatusAction(_status);
                return;
            }
            if (_stations.Count <= maxSour)
            {
                // DoCalcRoute is not awaited: the busy status is reported now, and the final
                // result arrives through StatusAction from DoCalcRoute's finally block.
                _status.IsBusy = true;
                _status.ResultSummary = string.Format(AppResources.NaviCalculating, _stations.Count.ToString(), "Bing");
                StatusAction(_status);
                _ = DoCalcRoute(_stations, profile);
                return;
            }
            else
                _status.ResultSummary = string.Format(AppResources.RtTooMuchStations, maxSour);
            // Reached only for too many stations; ResultOk stays false.
            StatusAction(_status);
        }

        /// <summary>
        /// Asynchron calculate a route from a IRwps list and a transport mode (profile).
        /// </summary>
        public async Task<NaviStatus> CalcRouteAsync(List<RouteWaypoint> rwps, Profile profile, ReportProgressDelegate progress)
        {
            // Same station handling as CalcRoute, but the result is returned instead of reported,
            // and progress goes through the optional delegate.
            _status = new NaviStatus() { ResultOk = false };
            _stations = rwps.JustStations();
            int maxSour = 250; // 25x10 Vias

            if (_stations.Count == 0)
            {
                _resultDirectons = null;
                _resultTrack = null;
                _routingResult = null;
                _directions = null;
                _status.ResultSummary = AppResources.TextEmpty;
                _status.ResultOk = true;
            }
            else if (_stations.Count == 1)
            {
                _resultDirectons = null;
                _resultTrack = null;
                _routingResult = null;
                _directions = null;
                _status.ResultSummary = DbHelper.CountRecords(eDatatypes.RouteWP, _stations.Count);
                _status.ResultOk = true;
            }
            else if (_stations.Count <= maxSour)
            {
                _status.IsBusy = true;
                progress?.Invoke(string.Format(AppResources.NaviCalculating, _stations.Count.ToString(), "Bing"), eReportStatus.Busy, 0);
                // A quick-calculation profile skips the server and lets NaviOffroad fill status,
                // directions and track by reference.
                if (profile.QuickCalc)
                    NaviOffroad.QuickCalc(rwps, profile, progress, ref _status, ref _resultDirectons, ref _resultTrack);
                else
                    await DoCalcRoute(_stations, profile);
            }
            else
                _status.ResultSummary = $"not more than {maxSour} stations.";
            return _status;
        }

        /// <summary>
        /// Runs the web request; every outcome, including exceptions, ends in the finally block
        /// that clears IsBusy and notifies StatusAction.
        /// </summary>
        private async Task DoCalcRoute(List<RouteWaypoint> rwps, Profile profile)
        {
            try
            {
                // Placeholders: {0} waypoint parameters, {1} optimization, {2} travel mode, {3}
                // avoid parameter.
                string URL = "https://dev.virtualearth.net/REST/V1/Routes/{2}?o=json{0}&rpo=Points&optmz={1}{3}" +
                    "&key=YOUR_BING_MAPS_KEY";
                URL += "&c=" + AppResources.ResourceLanguage;
                string format = "&wp.{0}={1},{2}";
                string vFormat = "&vwp.{0}={1},{2}";
                // One counter numbers both wp and vwp parameters, so three points with an
                // intermediate middle one give "&wp.1=…&vwp.2=…&wp.3=…".
                int n = 0;
                string dataString = "";
                _viapoints = new List<RouteWaypoint>();
                for (int i = 0; i < rwps.Count; i++)
                {
                    RouteWaypoint rwp = rwps[i];
                    // The first and last points are always sent as real waypoints even if flagged
                    // intermediate, since a route has to start and end at a stop.
                    if (i == 0 || i == rwps.Count - 1 || !rwp.IsIntermediatePoint)
                        dataString += string.Format(format, ++n, rwp.Lat.FormatDouble5US(), rwp.Lon.FormatDouble5US());
                    else
                    {
                        _viapoints.Add(rwp);
                        dataString += string.Format(vFormat, ++n, rwp.Lat.FormatDouble5US(), rwp.Lon.FormatDouble5US());
                    }
                }

                // Defaults to fastest; a shortest-route profile asks for distance, and the traffic
                // option below overrides both.
                string optmz = "time";
                if (profile.HasFlag(OptionFlags.VehicleShortest))
                    optmz = "distance";

                string travelMode = "Driving";
                if (profile.HasFlag(OptionFlags.VehicleWalking))
                    travelMode = "Walking";

                // Traffic only applies to driving, so a walking profile ignores the option.
                _traffic = travelMode == "Driving" && profile.HasOption(MoreOptionFlags.OptionAvoidTraffic);
                if(_traffic)
                    optmz = "timeWithTraffic";

                // Collects the avoid values with "," as separator, then prefixes the parameter
                // name only when at least one was chosen.
                string avoidString = "";
                if (profile.HasOption(MoreOptionFlags.OptionAvoidToll))
                    HelperX.AddToString(ref avoidString, ",", "tolls");
                if (profile.HasOption(MoreOptionFlags.OptionAvoidFerries))
                    HelperX.AddToString(ref avoidString, ",", "ferry");
                if (profile.HasOption(MoreOptionFlags.OptionAvoidHighway))
                    HelperX.AddToString(ref avoidString, ",", "highways");
                if (avoidString != "")
                    avoidString = "&avoid=" + avoidString;

                // The response is requested as text and parsed as JSON below.
                DownloadResult dlr = await HelperWeb.DownloadAsyncResult(string.Format(URL, dataString, optmz, travelMode, avoidString), eWhat.text);
                if (dlr.IsOk)
                {
                    var routingResponse = dlr.ResultAsString.DeserialiseJsonString<BingJsonData.RootObject>();
                    if (routingResponse == null)
                        _status.ResultSummary = "routingResponse==null";
                    else if (routingResponse.statusCode == 200)
                    {
                        // Clears the caches so the getters below rebuild them from the new result.
                        _directions = null;
                        _resultDirectons = null;
                        _resultTrack = null;
                        _routingResult = routingResponse.resourceSets[0].resources[0];
                        _status.ResultOk = true;
                        // Summary must run after _routingResult is set because it reads distance,
                        // duration and legs from it.
                        _status.ResultSummary = Summary;
                        // Reading the properties forces the lazy decoding now, so InjectVias can
                        // work on the filled _resultTrack and _resultDirectons fields.
                        _ = ResultTrack;
                        _ = ResultDirectons;
                        if (_viapoints.Count > 0)
                            InjectVias();
                    }
                    else
                        _status.ResultSummary = routingResponse.statusDescription;
                }
                else
                {
                    // The download error text is checked for a leading HTTP 400 code to give a
                    // more specific hint.
                    if(dlr.ErrorMessage.StartsWith("400"))       // Bad Request
                        _status.ResultSummary = "Bing-server responds 'bad request'. Maybe too much stations? 25 with 10 vias each is maximum.";
                    else
                        _status.ResultSummary = "Route couldn't be calculated. Bing-server response was: " + dlr.ErrorMessage;
                }
            }
            catch (Exception ex)
            {
                // An exception leaves ResultOk false and is stored on the status for the receiver.
                _status.Error = ex;
            }
            finally
            {
                _status.IsBusy = false;
                StatusAction?.Invoke(_status);
            }
        }

        /// <summary>
        /// Puts the viapoints Passed flaged in.
        /// </summary>
        private void InjectVias()
        {
            // Refreshes the track-to-directions index mapping before vias are located, so
            // GetNextRwpIdx gives positions in the current directions list.
            _resultTrack.RecalcTrpIdx2RwpIdx();
            _resultTrack.RecalcTrpIdx2RwpIdx(_resultDirectons);

            // Each via is matched to its closest track point; when one is found it becomes a
            // via-point maneuver whose Pos is the following directions index.
            foreach (RouteWaypoint vp in _viapoints)
            {
                double d;
                int i = _resultTrack.ClosestPoint(vp.Coordinate, out d);
                if(i >= 0)
                {
                    vp.Pos = _resultTrack.GetNextRwpIdx(i);      // Damit nach den stop-points einsortiert (gerechnet) wird. Aber vor shaping-points.
                    vp.Info = "Via " + vp.Name;
                    vp.ManeuverType = eManeuver.ViaPoint;
                }
            }
            // Inserting from the last via to the first keeps the positions of earlier vias valid,
            // since each insert only shifts entries behind it; only vias with a positive Pos are
            // inserted.
            for (int i = _viapoints.Count - 1; i >= 0; i--)     // sorted insert, desc.
                if(_viapoints[i].Pos > 0)                       // Via, die auf Straße lagen.
                    _resultDirectons.Insert(_viapoints[i].Pos, _viapoints[i]);       // Pos (RwpIdx) einsortieren.
            // Rebuilt again because the insertions shifted the directions indices.
            _resultTrack.RecalcTrpIdx2RwpIdx();
        }

        /// <summary>
        /// Also fills length, duration and point count on the status as a side effect. Example:
        /// travelDistance 12.3456 km gives 12345 meters after truncation.
        /// </summary>
        private string Summary                          // Nach dem Directions dekodieren. Der Track und die Richtungsanweisungen sind immer gleich lang.
        {
            get
            {
                _status.LengthMeters = (int)((_routingResult.travelDistance * 1000.0));
                _status.DurationSeconds = _traffic ? _routingResult.travelDurationTraffic : _routingResult.travelDuration;
                // Counts all itinerary items over all legs, which matches the number of decoded
                // directions before vias are inserted.
                _status.CountPoints = _routingResult.routeLegs.Sum(l => l.itineraryItems.Count);
                // Two legs give 3 as the station count, since legs lie between stations; the
                // fourth argument appends the via count to the point count.
                return string.Format(AppResources.TextRouteSummary + " ({3})", new object[] {
                        _status.LengthMeters.ToStringDist(),
                        TimeSpan.FromSeconds(_status.DurationSeconds).ToStringDuration() + (_traffic ? " (" + AppResources.TextTraffic + ")" : ""),
                        _routingResult.routeLegs.Count+1, _status.CountPoints.ToString()  + ", Vias " + _viapoints.Count.ToString()});
            }
        }

        /// <summary>
        /// Staionlist in calculated order.
        /// </summary>
        public List<RouteWaypoint> ResultDirectons
        {
            get
            {
                // Decoded once and cached; the setter or a new calculation resets it.
                if (_resultDirectons == null)
                {
                    double dist = 0;
                    int dur = 0;
                    RouteWaypoint rwp = null;
                    double d;
                    _resultDirectons = new List<RouteWaypoint>();
                    if (_routingResult != null)
                    {
                        // The stations are wrapped in a segment so ClosestPoint can find which
                        // station an intermediate stop belongs to by index.
                        Segment track = new Segment(_stations);
                        foreach (var leg in _routingResult.routeLegs)
                        {
                            foreach ( var item in leg.itineraryItems)
                            {
                                eManeuver type = GetManeuverSymbol(item.instruction.maneuverType, item.instruction.text);
                                if (type == eManeuver.Start)
                                    rwp = _stations[0];
                                else if (type == eManeuver.Destination)
                                    rwp = _stations[_stations.Count-1];
                                else if (type == eManeuver.IntermidiateDest)
                                {
                                    // Bing coordinates are ordered latitude then longitude.
                                    int i = track.ClosestPoint(new Coordinate(item.maneuverPoint.coordinates[0], item.maneuverPoint.coordinates[1]), out d);
                                    if (i >= 0)
                                        rwp = _stations[i];
                                }
                                else    // "shapingpoint"
                                {
                                    // Every other maneuver becomes a new shaping-point waypoint at
                                    // the maneuver coordinates.
                                    rwp = new RouteWaypoint();
                                    rwp.Lat = item.maneuverPoint.coordinates[0];
                                    rwp.Lon = item.maneuverPoint.coordinates[1];
                                    rwp.Flags = (int)RouteWaypoint.eFlags.ShapingPoint;
                                    // Southern latitude combined with a longitude range of 110 to
                                    // 180 is taken as left-hand traffic; it affects symbols of
                                    // items after this one, since the current item's symbol is
                                    // already chosen.
                                    driveleft = rwp.Lat < 0 && rwp.Lon.IsBetween( 110, 180 );         // AU, NZ
                                }
                                // Totals are stored before this item's own distance is added, so
                                // each waypoint holds the distance up to its maneuver. Example:
                                // items of 2.5 km and 1.0 km give totals 0, 2500 and 3500 meters.
                                rwp.TotalMeters = dist;
                                rwp.TotalSeconds = dur;
                                rwp.Info = item.instruction.text;
                                rwp.ManeuverType = type;
                                _resultDirectons.Add(rwp);

                                dist += item.travelDistance * 1000.0;       // von Km
                                dur += item.travelDuration;
                            }
                        }
                    }
                    else if (_stations?.Count == 1)
                        _resultDirectons.Add(_stations[0]);
                }
                return _resultDirectons;
            }
            set
            {
                _resultDirectons = value;
            }
        }

        /// <summary>
        /// Segment in calculated order.
        /// </summary>
        public Segment ResultTrack
        {
            get
            {
                // Built lazily from the route path coordinates, latitude first; the result is
                // cached only when a route exists.
                if (_resultTrack == null && _routingResult != null)
                {
                    _resultTrack = new Segment();
                    foreach (double[] c in _routingResult.RoutePath.Line.Coordinates)
                    {
                        Trackpoint tp = new Trackpoint() { Lat = c[0], Lon = c[1] };
                        _resultTrack.Add(tp);
                    }
                }
                // Returns a new empty segment instead of null when there is no route, so callers
                // can iterate without a null check.
                return _resultTrack ?? new Segment();
            }
            set
            {
                _resultTrack = value;
            }
        }

        /// <summary>
        /// Maps Bing maneuver type names to symbols; names not listed fall through to Straight.
        /// </summary>
        private eManeuver GetManeuverSymbol(string maneuver, string instruction)
        {
            // For a missing maneuver type the instruction text is searched for left or right in
            // German and English.
            if (maneuver == null)                           // wird nicht vom Bing geliefert, wenn es geradeaus weiter geht.
            {
                if (instruction.Contains("links") || instruction.Contains("left"))         // bei UTurn immer "13TurnLeft". D.h. höchstwahrscheinlich falsch popietiert. Könnte man im Ggs.test austesten.
                    maneuver = "turn-left";
                else if (instruction.Contains("rechts") || instruction.Contains("right"))
                    maneuver = "turn-right";
            }

            switch (maneuver)
            {
                case "DepartStart":
                    return eManeuver.Start;
                case "ArriveFinish":
                    return eManeuver.Destination;
                case "ArriveIntermediateStop":
                    return eManeuver.IntermidiateDest;
                case "DepartIntermediateStop":
                    return eManeuver.Straight;

                case "TurnLeft":
                case "KeepLeft":
                case "BearLeft":
                    return eManeuver.Left;

                case "TurnRight":
                case "KeepRight":
                case "BearRight":
                    return eManeuver.Right;

                // With left-hand traffic a U-turn goes to the right, otherwise to the left.
                case "UTurn":
                    if (driveleft)
                        return eManeuver.UTurnRight;
                    else
                        return eManeuver.UTurnLeft;

                // The exit number is found by digit or ordinal word in the instruction, and the
                // first matching check wins; left-hand traffic handles exits 1 to 3, right-hand
                // traffic 1 to 5, and anything else gets the generic roundabout symbol.
                case "EnterThenExitRoundabout":
                    if (driveleft)
                    {
                        if (instruction.Contains("1") || instruction.Contains("first "))
                            return eManeuver.RoundAboutLeft1;
                        else if (instruction.Contains("2") || instruction.Contains("second "))
                            return eManeuver.RoundAboutLeft2;
                        else if (instruction.Contains("3") || instruction.Contains("third "))
                            return eManeuver.RoundAboutLeft3;
                    }
                    else
                    {
                        if (instruction.Contains("1") || instruction.Contains("first "))
                            return eManeuver.RoundAboutRight1;
                        else if (instruction.Contains("2") || instruction.Contains("second "))
                            return eManeuver.RoundAboutRight2;
                        else if (instruction.Contains("3") || instruction.Contains("third "))
                            return eManeuver.RoundAboutRight3;
                        else if (instruction.Contains("4") || instruction.Contains("fourth "))
                            return eManeuver.RoundAboutRight4;
                        else if (instruction.Contains("5") || instruction.Contains("fifth "))
                            return eManeuver.RoundAboutRight5;
                    }
                    return eManeuver.RoundAbout;
            }
            return eManeuver.Straight;
        }

        public void Dispose()
        {
        }

        public void SetAlternativeRoute(int index)
        {
        }

        public Segments AlternativeSegments => _alternativeSegments;
    }
}
