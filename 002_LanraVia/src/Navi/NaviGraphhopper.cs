/*
 * Computes routes through the GraphHopper web routing API and turns the JSON answer into a track
 * and a list of turn-by-turn waypoints for live navigation. CalcRoute or CalcRouteAsync first
 * filters the stations. DoCalcRoute then builds a request from the Profile's vehicle and option
 * flags, downloads the answer, parses it into _routingResult and reports through _status and
 * StatusAction. ResultTrack and ResultDirectons lazily build and cache the track and the
 * directions for the path chosen by _alternativeRoute. ProcessNewLocation or NewLocation feeds
 * positions to a DirectionsOnroad built from both, and every new calculation or
 * SetAlternativeRoute clears those caches so they rebuild. The API key, app name and
 * limited-options switch are static and shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Linq;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Helper;
using LanraVia.Localization;
using LanraVia.Navi.Profiles;

namespace LanraVia.Navi
{
    public class NaviGraphhopper : INavi, IDisposable
    {
        #region current user properties...
        /// <summary>
        /// When set through SetApiKey, this trims the lists returned by GetSupportedOptions and
        /// GetSupportedProfiles; being static, it applies to every instance at once.
        /// </summary>
        static bool _limitedOptions = false;
        /// <summary>
        /// Sent as the key query parameter on every request, GET or POST; SetApiKey replaces it.
        /// </summary>
        static string APIKEY = "GRAPHHOPPER_API_KEY_OLDQVM";// https://graphhopper.com/dashboard/#/api
        /// <summary>
        /// Inserted as app.type into the vehicle parameter, and only for the curvy motorcycle
        /// profile.
        /// </summary>
        static string APPNAME = "QVX";
        #endregion
        /// <summary>
        /// Parsed answer of the last successful download; null before a calculation finishes, after
        /// a reset, and when the request failed.
        /// </summary>
        private GraphhopperRoutingResult _routingResult;
        /// <summary>
        /// Stations from the last request; ResultDirectons uses them as start, via and end points,
        /// and DirectionsRWP matches instructions against them.
        /// </summary>
        private List<RouteWaypoint> _stations;
        /// <summary>
        /// Lazy cache behind ResultDirectons; null means it is rebuilt on the next read.
        /// </summary>
        private List<RouteWaypoint> _resultDirectons;
        /// <summary>
        /// Lazy cache behind ResultTrack; null means it is rebuilt on the next read.
        /// </summary>
        private Segment _resultTrack;
        /// <summary>
        /// Replaced by a new object at the start of every calculation, so status objects handed out
        /// earlier keep their old values.
        /// </summary>
        private NaviStatus _status = new NaviStatus();
        /// <summary>
        /// Created on the first location update and dropped whenever the result or the selected
        /// alternative changes, so it is rebuilt against the current track and status.
        /// </summary>
        private IDirections _directions;
        /// <summary>
        /// Station count of the last request, printed in every summary line.
        /// </summary>
        private int _rwpCount;

        //------------------Some preferences-------------------
        private static int MAXSTATIONS = 150; // limit host calcs within possible values
        //-----------------------------------------------------

        public Action<NaviStatus> StatusAction { get; set; }
        /// <summary>
        /// Returns the current status object, which each calculation replaces rather than resets.
        /// </summary>
        public NaviStatus Status { get => _status; }

        public OptionFlags Engine { get { return OptionFlags.EngineGraphhopper; } }


        /// <summary>
        /// Picks the key that SetApiKey installs; any value other than erx, newqvx or qvxm falls
        /// back to the oldqvm key.
        /// </summary>
        public enum eApiKey { oldqvm, newqvx, erx, qvxm }

        /// <summary>
        /// Restores a ready navigator from a stored Route without contacting the service. If the
        /// route carries a Navitrack, its summary, the given directions and a track built from it
        /// are installed and the result is marked OK, so location updates work at once. Otherwise
        /// nothing is set and no routing result exists.
        /// </summary>
        public NaviGraphhopper(Route route, List<RouteWaypoint> rwps)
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
        /// App-wide setup: chooses the API key, the limited-options mode and the app name used by
        /// every later request of every instance.
        /// </summary>
        public static void SetApiKey(eApiKey key, bool limitedoptions, string appname)
        {
            _limitedOptions = limitedoptions;

            switch (key)
            {
                case eApiKey.erx:
                    APIKEY = "GRAPHHOPPER_API_KEY_ERX";
                    break;
                case eApiKey.newqvx:
                    APIKEY = "GRAPHHOPPER_API_KEY_NEWQVX";
                    break;
                case eApiKey.qvxm:
                    APIKEY = "GRAPHHOPPER_API_KEY_QVXM";
                    break;
                default:
                    APIKEY = "GRAPHHOPPER_API_KEY_OLDQVM";
                    break;
            }
            APPNAME = appname;
        }

        /// <summary>
        /// Builds a new list each call: car and curvy motorcycle get their avoid options, every
        /// other profile starts empty. The limited-options switch then removes or adds entries.
        /// Example: a car profile with limited options ends with ferries, toll and highway; without
        /// it, all four car options plus PrefereUnpaved.
        /// </summary>
        public List<MoreOptionFlags> GetSupportedOptions(Profile profile)
        {
            List<MoreOptionFlags> opts;

            if (profile.HasFlag(OptionFlags.VehicleCar))
            {
                opts = new List<MoreOptionFlags>()
                            {
                                MoreOptionFlags.OptionAvoidFerries, MoreOptionFlags.OptionAvoidToll,
                                MoreOptionFlags.OptionAvoidHighway, MoreOptionFlags.OptionAvoidUTurns
                            };
            }
            else if (profile.HasFlag(OptionFlags.VehicleMotorcycleCurvy))
            {
                opts = new List<MoreOptionFlags>()
                            {
                                MoreOptionFlags.OptionAvoidFerries, MoreOptionFlags.OptionAvoidToll,
                                MoreOptionFlags.OptionAvoidHighway, MoreOptionFlags.OptionAvoidUTurns,
                                MoreOptionFlags.OptionAvoidNarrowRoads, MoreOptionFlags.OptionAvoidSameRoadTwice
                            };
            }
            else
            {
                opts = new List<MoreOptionFlags>();
            }

            // Remove on an entry that is not in the list does nothing, so this block is harmless
            // for profiles that lack these options.
            if (_limitedOptions)
            {
                opts.Remove(MoreOptionFlags.AlternativeRoutes);
                opts.Remove(MoreOptionFlags.OptionAvoidNarrowRoads);
                opts.Remove(MoreOptionFlags.OptionAvoidSameRoadTwice);
                opts.Remove(MoreOptionFlags.OptionAvoidUTurns);
            }
            else
            {
                // Without limited options, every profile, even one that started empty, offers
                // PrefereUnpaved.
                opts.Add(MoreOptionFlags.OptionPrefereUnpaved);
            }

            return opts;
        }

        /// <summary>
        /// Each profile combines this engine's flag with the vehicle flags. Limited mode offers
        /// three profiles with the curvy motorcycle first; otherwise eleven are offered, with
        /// fastest car first.
        /// </summary>
        public List<Profile> GetSupportedProfiles()
        {
            List<Profile> list = new List<Profile>();
            if (_limitedOptions)
            {
                list.Add(new Profile(Engine | OptionFlags.VehicleMotorcycleCurvy));
                list.Add(new Profile(Engine | OptionFlags.VehicleCar | OptionFlags.VehicleFastest));
                list.Add(new Profile(Engine | OptionFlags.VehicleCar | OptionFlags.VehicleShortest));
            }
            else
            {
                list.Add(new Profile(Engine | OptionFlags.VehicleCar | OptionFlags.VehicleFastest));
                list.Add(new Profile(Engine | OptionFlags.VehicleCar | OptionFlags.VehicleShortest));
                list.Add(new Profile(Engine | OptionFlags.VehicleMotorcycleCurvy));
                list.Add(new Profile(Engine | OptionFlags.VehicleWalking));
                list.Add(new Profile(Engine | OptionFlags.VehicleHiking));
                list.Add(new Profile(Engine | OptionFlags.VehicleBicycle));
                list.Add(new Profile(Engine | OptionFlags.VehicleMoutainbike));
                list.Add(new Profile(Engine | OptionFlags.VehicleRacebike));
                list.Add(new Profile(Engine | OptionFlags.VehicleScooter));
                list.Add(new Profile(Engine | OptionFlags.VehicleTruck));
                list.Add(new Profile(Engine | OptionFlags.VehicleSmallTruck));
            }
            return list;
        }


        /// <summary>
        /// Response classes whose lower-case property names mirror the JSON field names, so
        /// Newtonsoft can fill them directly.
        /// </summary>
        public class GraphhopperRoutingResult
        {
            public Hints hints { get; set; }
            /// <summary>
            /// One entry per route found; index 0 is the main route and the rest are alternatives
            /// chosen via _alternativeRoute.
            /// </summary>
            public Path[] paths { get; set; }
            public Info info { get; set; }
        }

        public class Hints
        {
            public string visited_nodesaverage { get; set; }
            public string visited_nodessum { get; set; }
        }

        public class Info
        {
            public int took { get; set; }
            public string[] copyrights { get; set; }
        }

        public class Path
        {
            public Instruction[] instructions { get; set; }
            public float descend { get; set; }
            public float ascend { get; set; }
            public float distance { get; set; }
            /// <summary>
            /// Four numbers from the JSON bounding box, stored as received.
            /// </summary>
            public float[] bbox { get; set; }
            public float weight { get; set; }
            public bool points_encoded { get; set; }
            public Points points { get; set; }
            public int transfers { get; set; }
            public object[] legs { get; set; }
            public Details details { get; set; }
            /// <summary>
            /// Travel time in milliseconds; Summary divides it by 1000 to get seconds.
            /// </summary>
            public long time { get; set; }
            public Snapped_Waypoints snapped_waypoints { get; set; }
        }

        public class Points
        {
            /// <summary>
            /// Each point is [lon, lat] or [lon, lat, alt]; plain arrays arrive because the request
            /// sets points_encoded=false.
            /// </summary>
            public float[][] coordinates { get; set; }
            public string type { get; set; }
        }

        public class Details
        {
            /// <summary>
            /// Each entry is [fromIndex, toIndex, value], with both indices inclusive into
            /// points.coordinates; ResultTrack expands them onto the trackpoints.
            /// </summary>
            public object[][] surface { get; set; }
            public object[][] road_class { get; set; }
            public object[][] unpaved { get; set; }
        }

        public class Snapped_Waypoints
        {
            public float[][] coordinates { get; set; }
            public string type { get; set; }
        }

        public class Instruction
        {
            public float distance { get; set; }
            public float heading { get; set; }
            /// <summary>
            /// Maneuver code: GetManeuverSymbol maps it to an eManeuver, and ResultDirectons treats
            /// 5 as a reached via station and 4 as the destination.
            /// </summary>
            public int sign { get; set; }
            /// <summary>
            /// Index range into points.coordinates covered by the instruction; element 0 gives its
            /// position.
            /// </summary>
            public int[] interval { get; set; }
            public string text { get; set; }
            /// <summary>
            /// Milliseconds, summed in whole seconds by ResultDirectons.
            /// </summary>
            public int time { get; set; }
            public string street_name { get; set; }
            public int exit_number { get; set; }
            public bool exited { get; set; }
            /// <summary>
            /// Radians; only roundabout instructions use it, converted to degrees.
            /// </summary>
            public float turn_angle { get; set; }
            public float last_heading { get; set; }
        }

        /// <summary>
        /// The DirectionsOnroad object is built lazily from ResultTrack and ResultDirectons and is
        /// handed the same _status object, so it updates the status returned here. Without a valid
        /// result the status is returned unchanged.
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
        /// Same as ProcessNewLocation but reports through the callback; locationaction must not be
        /// null, since it is invoked even when no result exists.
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
        /// Starts a calculation and returns at once; the outcome arrives through StatusAction. The
        /// early exits call StatusAction without a null check, so it must be set before calling.
        /// </summary>
        public void CalcRoute(List<RouteWaypoint> rwps, Profile profile)
        {
            //init sentences
            _resultDirectons = null;
            // Every cache and the alternative index are cleared first, so nothing from a previous
            // route can leak into this one.
            _resultTrack = null;
            _directions = null;
            _routingResult = null;
            _alternativeRoute = 0;
            _alternativeSegments = null;
            // A fresh status object; anything still holding the old one no longer sees updates.
            _status = new NaviStatus() { ResultOk = false };

            _stations = RouteEx.JustStations(rwps);
            // A single station counts as a valid route only when it is flagged as the start of a
            // round trip.
            bool roundtrip = _stations.Count == 1 && _stations[0].IsStartpointRoundtrip;
            // No stations: nothing to route, but the result still counts as OK with an empty-text
            // summary.
            if (_stations.Count == 0)
            {
                _status.ResultSummary = AppResources.TextEmpty;
                _status.ResultOk = true;
                StatusAction(_status);
                return;
            }
            // A lone station that is not a round trip needs no request; its count becomes the
            // summary.
            if (_stations.Count == 1 && !roundtrip)
            {
                _status.ResultSummary = DbHelper.CountRecords(EnumsConsts.eDatatypes.RouteWP, _stations.Count);
                _status.CountPoints = 1;
                _status.ResultOk = true;
                StatusAction(_status);
                return;
            }
            // Too many stations: ResultOk stays false and no request is sent.
            if (_stations.Count > MAXSTATIONS)
            {
                _status.ResultSummary = string.Format("not more than {0} stations.", MAXSTATIONS);
                StatusAction(_status);
                return;
            }

            _status.IsBusy = true;
            _status.ResultSummary = string.Format(AppResources.NaviCalculating, _stations.Count.ToString(), "Graphhopper");
            StatusAction(_status);
            // Fire and forget: DoCalcRoute catches its own exceptions and reports through
            // StatusAction in its finally block.
            _ = DoCalcRoute(_stations, profile);
        }

        /// <summary>
        /// Awaitable counterpart of CalcRoute, with the same resets and early exits, reporting
        /// progress through the delegate and returning the final status instead of raising
        /// StatusAction on the early paths.
        /// </summary>
        public async Task<NaviStatus> CalcRouteAsync(List<RouteWaypoint> rwps, Profile profile, ReportProgressDelegate progress)
        {
            //init sentences
            _resultDirectons = null;
            _resultTrack = null;
            _directions = null;
            _routingResult = null;
            _alternativeRoute = 0;
            _alternativeSegments = null;
            _status = new NaviStatus() { ResultOk = false };

            _stations = RouteEx.JustStations(rwps);
            bool roundtrip = _stations.Count == 1 && _stations[0].IsStartpointRoundtrip;
            if (_stations.Count == 0) { _status.ResultSummary = AppResources.TextEmpty; _status.ResultOk = true; return _status; }
            if ((_stations.Count == 1) & !roundtrip) { _status.ResultSummary = DbHelper.CountRecords(EnumsConsts.eDatatypes.RouteWP, _stations.Count); _status.CountPoints = 1; _status.ResultOk = true; return _status; }
            if (_stations.Count > MAXSTATIONS) { _status.ResultSummary = string.Format(AppResources.RtTooMuchStations, MAXSTATIONS); return _status; }

            _status.IsBusy = true;
            progress?.Invoke(string.Format(AppResources.NaviCalculating, _stations.Count.ToString(), "Graphhopper"), eReportStatus.Busy);

            // QuickCalc skips the web request entirely; NaviOffroad fills status, directions and
            // track through the ref fields, and it is given the raw waypoints rather than the
            // filtered stations.
            if (profile.QuickCalc)
            {
                // kind of heavy to load.. use workaround for now..
                NaviOffroad.QuickCalc(rwps, profile, progress, ref _status, ref _resultDirectons, ref _resultTrack);
                return _status;
            }
            // DoCalcRoute also raises StatusAction?.Invoke when it finishes, so subscribers are
            // told even on this awaited path.
            await DoCalcRoute(_stations, profile);
            return _status;
        }

        /// <summary>
        /// Builds the request URL from the profile, sends it as GET or as a custom JSON POST, and
        /// fills _routingResult and _status. Whatever happens, the finally block clears IsBusy and
        /// notifies StatusAction.
        /// </summary>
        private async Task DoCalcRoute(List<RouteWaypoint> rwps, Profile profile)
        {
            try
            {
                _rwpCount = rwps.Count;
                // Placeholders: {0} point list, {1} vehicle and its extras, {2} language, {3}
                // elevation, {4} further options, {5} key.
                string url = @"https://graphhopper.com/api/1/route?{0}&vehicle={1}&locale={2}&points_encoded=false&elevation={3}{4}&key={5}";
                // Latitude comes before longitude here, each with five decimals in US format, e.g.
                // point=48.12345,11.54321.
                var points = (from r in rwps select string.Format("point={0},{1}", r.Lat.FormatDouble5US(), r.Lon.FormatDouble5US()));
                var kurviger = profile.HasFlag(OptionFlags.VehicleMotorcycleCurvy);
                // The round-trip flag is read only from the first station.
                var roundtrip = rwps[0].IsStartpointRoundtrip;
                // The first matching flag wins in this order, and car is both checked early and
                // the fallback; the curvy motorcycle string carries its own app.type and weighting
                // parameters.
                string vehicle = (kurviger) ? $"motorcycle.kurviger.de&app.type={APPNAME}&weighting=curvature" :
                                 (profile.HasFlag(OptionFlags.VehicleCar) ? "car" : profile.HasFlag(OptionFlags.VehicleSmallTruck) ? "small_truck" : profile.HasFlag(OptionFlags.VehicleTruck) ? "truck" :
                                 (profile.HasFlag(OptionFlags.VehicleWalking) ? "foot" : profile.HasFlag(OptionFlags.VehicleHiking) ? "hike" :
                                 (profile.HasFlag(OptionFlags.VehicleBicycle) ? "bike" : profile.HasFlag(OptionFlags.VehicleMoutainbike) ? "mtb" :
                                 (profile.HasFlag(OptionFlags.VehicleScooter) ? "scooter" : (profile.HasFlag(OptionFlags.VehicleRacebike) ? "racingbike" : "car")))));
                // Set by every option below that needs ch.disable=true appended at the end.
                bool spoil_cache = false; // alternative routes also require all points in RWP
                // These profiles ask for turn_costs=true further down.
                bool ondecisions = profile.HasFlag(OptionFlags.VehicleFastest) || profile.HasFlag(OptionFlags.VehicleSmallTruck) || profile.HasFlag(OptionFlags.VehicleMotorcycleCurvy) || profile.HasFlag(OptionFlags.VehicleTruck) || profile.HasFlag(OptionFlags.VehicleScooter);
                if (profile.HasFlag(OptionFlags.VehicleShortest)) { vehicle += "&weighting=shortest"; spoil_cache = true; }
                if (profile.HasOption(MoreOptionFlags.OptionOptimize)) vehicle += "&optimize=true";
                string moreArgs = "";
                // The curvy motorcycle profile takes one boolean parameter per avoid option and
                // asks for unpaved details; all other vehicles share one avoid list and ask for
                // surface details.
                if (kurviger)
                {
                    if (profile.HasOption(MoreOptionFlags.OptionAvoidFerries)) moreArgs += "&avoid_ferries=true";
                    if (profile.HasOption(MoreOptionFlags.OptionAvoidToll)) moreArgs += "&avoid_toll_roads=true";
                    if (profile.HasOption(MoreOptionFlags.OptionAvoidHighway)) moreArgs += "&avoid_motorways=true";
                    if (profile.HasOption(MoreOptionFlags.OptionAvoidNarrowRoads)) moreArgs += "&avoid_small_roads=true";
                    if (profile.HasOption(MoreOptionFlags.OptionAvoidSameRoadTwice)) { moreArgs += "&additional_weighting=avoid_edges"; spoil_cache = true; }
                    moreArgs += "&details=unpaved";
                }
                else
                {
                    // AddToString joins items with ";", e.g. toll and motorway give
                    // "&avoid=toll;motorway".
                    if (profile.HasOption(MoreOptionFlags.OptionAvoidToll)) HelperX.AddToString(ref moreArgs, ";", "toll");
                    if (profile.HasOption(MoreOptionFlags.OptionAvoidFerries)) HelperX.AddToString(ref moreArgs, ";", "ferry");
                    if (profile.HasOption(MoreOptionFlags.OptionAvoidHighway)) HelperX.AddToString(ref moreArgs, ";", "motorway");
                    if (!string.IsNullOrEmpty(moreArgs)) { moreArgs = $"&avoid={moreArgs}"; spoil_cache = true; }
                    moreArgs += "&details=surface";
                }

                // The current course is sent as heading so the route starts in the direction of
                // travel; round trips set their own heading below.
                if (!kurviger && !roundtrip && profile.HasOption(MoreOptionFlags.OptionAvoidUTurns))
                {
                    spoil_cache = true;
                    moreArgs += $"&heading={profile.CurrentCourse.ToString("0")}";
                }

                // The round-trip length comes from the first station's TotalMeters, and a heading
                // is added only for a positive course.
                if (roundtrip == true)
                {
                    spoil_cache = true;
                    moreArgs += "&algorithm=round_trip";
                    moreArgs += $"&round_trip.distance={rwps[0].TotalMeters.ToString("0")}";
                    if (rwps[0].Course > 0) moreArgs += $"&heading={rwps[0].Course.ToString("0")}";
                }
                else if (profile.HasOption(MoreOptionFlags.AlternativeRoutes) && rwps.Count == 2)
                {
                    // Alternative routes are requested only for exactly two points and never for
                    // round trips.
                    vehicle += "&algorithm=alternative_route";
                }

                if (profile.Blocked?.Count > 0)
                {   // not working in QuickCalc and not working with custom model
                    // Every blocked value is formatted in US style and the values are joined by
                    // commas into one block_area parameter.
                    var bl = from b in profile.Blocked select b.FormatDoubleUS();
                    string blocked = string.Join(",", bl);

                    moreArgs += "&block_area=" + blocked;
                    spoil_cache = true;
                }

                if (spoil_cache) moreArgs += "&ch.disable=true"; // spoil the response cache
                if (ondecisions) moreArgs += "&turn_costs=true";

                // Matches only when motorway is the sole avoid item, since the text after it must
                // be "&"; vehicle must be plain "car", so a shortest or optimised car is excluded.
                // Example: "&avoid=motorway&details=surface&ch.disable=true&turn_costs=true"
                // becomes "&details=surface" with profile=car_avoid_motorway.
                if (moreArgs.Contains("&avoid=motorway&") && vehicle == "car")
                {
                    // A null Blocked list does not equal zero, so this branch also needs a
                    // non-null, empty list.
                    if (profile.Blocked?.Count == 0)
                    {
                        // better use prepared profile with custom properties for motorway avoiding cars
                        vehicle = "";
                        // The {1} placeholder stays in the URL but is filled with the now empty
                        // vehicle string.
                        url = url.Replace("&vehicle=", "&profile=car_avoid_motorway");
                        moreArgs = moreArgs.Replace("&avoid=motorway", "");
                        moreArgs = moreArgs.Replace("&ch.disable=true", "");
                        moreArgs = moreArgs.Replace("&turn_costs=true", "");
                    }
                }

                // EscapeUriString encodes characters such as spaces but leaves &, = and ; intact,
                // so the query structure survives.
                string routeUrl = Uri.EscapeUriString(string.Format(url, string.Join("&", points), vehicle, AppResources.ResourceLanguage, "true", moreArgs, APIKEY));

                MeasureElapsedTime mmm = new MeasureElapsedTime();
                HelperWeb.DownloadResult result = null;

                // A non-empty JSON body from GraphhopperCustom is posted instead of the GET URL,
                // with the key as the only query parameter.
                string customurl = GraphhopperCustom.GetJson(rwps, profile);
                if (!string.IsNullOrEmpty(customurl))
                {
                    result = await HelperWeb.DownloadAsyncPost("https://graphhopper.com/api/1/route?key=" + APIKEY, customurl, "application/json");
                }
                else
                {
                    result = await HelperWeb.DownloadAsyncResult(routeUrl, HelperWeb.eWhat.text);
                }

                mmm.PrintElapsed("Graphhopper response after ");

                if (result.IsOk)
                {
                    // Summaries are built for every path; Summary(0) also writes length, duration
                    // and point count of the main route into _status.
                    _routingResult = HelperX.DeserialiseJsonString<GraphhopperRoutingResult>(result.ResultAsString);
                    if (_routingResult.paths?.Count() > 0)
                    {
                        List<string> ss = new List<string>();
                        for (int i = 0; i < _routingResult.paths.Count(); i++) ss.Add(Summary(i));
                        _status.ResultSummaries = ss;
                        _status.ResultOk = true;
                    }
                    else
                        _status.ResultSummary = "no route found";
                }
                else
                {
                    // The error body is parsed for its message and hints and appended to the
                    // download error text.
                    string msg = HelperX.DeserialiseJsonString<GraphhopperError>(result.ResultAsString)?.ToString();
                    _status.ResultSummary = (result.ErrorMessage + " " + msg).Trim();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown while parsing, is stored on the status
                // instead of propagating out of the fire-and-forget task.
                _status.Error = ex;
            }
            finally
            {
                _status.IsBusy = false;
                StatusAction?.Invoke(_status);
            }
        }

        /// <summary>
        /// Index into _routingResult.paths used by ResultTrack, ResultDirectons and DirectionsRWP.
        /// </summary>
        private int _alternativeRoute = 0;

        /// <summary>
        /// Clears the cached track, directions and alternative segments so that the next reads
        /// rebuild them from the chosen path. The index is stored without checking it against the
        /// number of paths.
        /// </summary>
        public void SetAlternativeRoute(int index)
        {
            _resultDirectons = null;
            _resultTrack = null;
            _directions = null;
            _alternativeRoute = index;
            _alternativeSegments = null;
        }

        private Segments _alternativeSegments;
        /// <summary>
        /// Tracks of every path except the selected one, e.g. with three paths and path 1 selected
        /// it holds paths 0 and 2. The value is cached until a new calculation or
        /// SetAlternativeRoute clears it.
        /// </summary>
        public Segments AlternativeSegments
        {
            get
            {
                if (_alternativeSegments == null)
                {
                    int idx = _alternativeRoute;
                    _alternativeSegments = new Segments();
                    // The field itself serves as loop variable, so ResultTrack builds each path in
                    // turn; _resultTrack is nulled on every pass to force that rebuild. With no
                    // result the comparison against null is false and an empty set is cached.
                    for (_alternativeRoute = 0; _alternativeRoute < _routingResult?.paths.Count(); _alternativeRoute++)
                    {
                        _resultTrack = null;
                        if (_alternativeRoute != idx)
                            _alternativeSegments.Add(ResultTrack);
                    }
                    // Restores the selection and drops the last built track, so the next
                    // ResultTrack read rebuilds the selected path.
                    _alternativeRoute = idx;
                    _resultTrack = null;
                }
                return _alternativeSegments;
            }
        }

        /// <summary>
        /// Formats one line per path. The path's time in milliseconds is divided by 1000, e.g.
        /// 125000 ms gives 125 seconds. The point count is the number of instructions plus one, so
        /// 12 instructions give 13.
        /// </summary>
        private string Summary(int routeindex = 0)
        {
            Path path = _routingResult.paths[routeindex];
            // Only the main route fills the numeric status fields.
            if (routeindex == 0)
            {
                _status.LengthMeters = (int)path.distance;
                _status.DurationSeconds = path.time / 1000;
                _status.CountPoints = path.instructions.Length + 1;
            }
            // The " ({3})" suffix appends the instruction-based point count after the localized
            // summary, which receives distance, duration and station count.
            return string.Format(AppResources.TextRouteSummary + " ({3})", Units.ToStringDist((int)path.distance, false, false, false), Units.ToStringDuration(TimeSpan.FromSeconds(path.time / 1000)), _rwpCount, path.instructions.Length + 1);
        }

        /// <summary>
        /// Error reply from the service, used only to build a readable message.
        /// </summary>
        public class GraphhopperError
        {
            public string message { get; set; }
            public Hint[] hints { get; set; }

            /// <summary>
            /// Starts from message and appends each hint's message and details with ", ", skipping
            /// any text already contained, so repeated hints appear once.
            /// </summary>
            public override string ToString()
            {
                string msg = message;
                if (hints != null)
                    foreach (Hint hint in hints)
                    {
                        if (!msg.Contains(hint.message)) HelperX.AddToString(ref msg, ", ", hint.message);
                        if (!msg.Contains(hint.details)) HelperX.AddToString(ref msg, ", ", hint.details);
                    }

                return msg;
            }
        }

        public class Hint
        {
            public string message { get; set; }
            public string details { get; set; }
        }

        /// <summary>
        /// Lazily turns the selected path into a Segment of trackpoints, then stamps surface
        /// details onto them. Without a result it returns a new empty Segment that is not cached.
        /// </summary>
        public Segment ResultTrack
        {
            get
            {
                if (_resultTrack == null)
                {
                    if (_routingResult != null)
                    {
                        _resultTrack = new Segment();
                        foreach (var t in _routingResult.paths[_alternativeRoute].points.coordinates)
                        {
                            // Coordinates arrive as [lon, lat, alt?], so index 0 is longitude; a
                            // missing altitude becomes 0, and IdParent records which path the
                            // point came from.
                            Trackpoint trackpoint = new Trackpoint() { Lon = t[0], Lat = t[1], Alt = (t.Length == 3 ? t[2] : 0), IdParent = _alternativeRoute };
                            _resultTrack.Add(trackpoint);
                        }
                        if (_routingResult.paths[_alternativeRoute].details?.surface != null)
                        {
                            foreach (object[] sur in _routingResult.paths[_alternativeRoute].details?.surface)
                            {
                                // Both bounds are inclusive, e.g. [0, 12, "asphalt"] marks
                                // trackpoints 0 to 12.
                                for (int i = Convert.ToInt32(sur[0]); i <= Convert.ToInt32(sur[1]); i++)
                                {
                                    (_resultTrack[i] as Trackpoint).Surface = (string)sur[2];
                                }
                            }
                        }
                        // The unpaved detail is applied after surface, so where both exist it
                        // overwrites the surface text with "unpaved" or "paved".
                        if (_routingResult.paths[_alternativeRoute].details?.unpaved != null)
                        {
                            foreach (object[] sur in _routingResult.paths[_alternativeRoute].details?.unpaved)
                            {
                                for (int i = Convert.ToInt32(sur[0]); i <= Convert.ToInt32(sur[1]); i++)
                                {
                                    (_resultTrack[i] as Trackpoint).Surface = ((bool)sur[2] == true ? "unpaved" : "paved");
                                }
                            }
                        }

                    }
                }
                return _resultTrack ?? new Segment();
            }
            set
            {
                _resultTrack = value;
            }
        }

        /// <summary>
        /// Lazily turns the selected path's instructions into waypoints with running distance and
        /// time. The first becomes the start station, sign 5 becomes the matched via station, sign
        /// 4 the last station, and all others become new direction points.
        /// </summary>
        public List<RouteWaypoint> ResultDirectons
        {
            get
            {
                if (_resultDirectons == null)
                {
                    // Totals are assigned before the instruction's own distance is added, so every
                    // waypoint carries the distance from the start to itself: with distances 100
                    // and 250, the totals are 0, 100 and 350.
                    double totalMeters = 0;
                    int totalSeconds = 0;

                    _resultDirectons = new List<RouteWaypoint>(); ;
                    RouteWaypoint rwp = null;
                    if (_routingResult != null)
                    {
                        int nInst = _routingResult.paths[_alternativeRoute].instructions.Length;
                        int iStation = 0, l = 0;
                        foreach (Instruction inst in _routingResult.paths[_alternativeRoute].instructions)
                        {
                            eManeuver maneuver = GetManeuverSymbol(inst.sign, inst.text, inst.turn_angle);
                            l++;
                            if (_resultDirectons.Count == 0)
                            {
                                // Station waypoints are the objects held in _stations, so the
                                // totals and maneuver set below are written onto those objects.
                                rwp = _stations[0];
                                maneuver = eManeuver.Start;
                            }
                            else if (inst.sign == 5)
                            {
                                iStation++;
                                rwp = DirectionsRWP(iStation, inst);
                                maneuver = eManeuver.IntermidiateDest;
                            }
                            else if (inst.sign == 4)
                            {
                                // The destination is always the last station, whatever iStation
                                // was before.
                                iStation = _stations.Count - 1;
                                rwp = DirectionsRWP(iStation, inst);
                                maneuver = eManeuver.Destination;
                            }
                            else
                            { // normal routing instruction
                                // The running instruction number gives an interned name such as
                                // "rwp_7"; the position is the first point of the instruction's
                                // interval.
                                rwp = new RouteWaypoint()
                                {
                                    Name = string.Intern("rwp_" + (l).ToString()),
                                    Lat = _routingResult.paths[_alternativeRoute].points.coordinates[inst.interval[0]][1],
                                    Lon = _routingResult.paths[_alternativeRoute].points.coordinates[inst.interval[0]][0],
                                    Flags = (int)EnumsConsts.eFlags.IsNaviDirection
                                };
                            }
                            rwp.TotalMeters = totalMeters;
                            rwp.TotalSeconds = totalSeconds;
                            rwp.Info = inst.text;
                            // Only the prefix text changes; the rest of the instruction text is
                            // kept.
                            if (inst.text.StartsWith("Waypoint "))
                            {
                                rwp.Info = inst.text.Replace("Waypoint ", "Point ");
                            }
                            rwp.ManeuverType = maneuver;
                            rwp.ManeuverRoundaboutExit = inst.exit_number;

                            _resultDirectons.Add(rwp);

                            totalMeters += inst.distance;
                            // Integer division drops the sub-second part of each instruction's
                            // time before summing.
                            totalSeconds += inst.time / 1000;

                        }
                    }
                    else if (_stations?.Count == 1)
                    {
                        // A lone station with no routing result still yields a one-entry list.
                        _resultDirectons.Add(_stations[0]);
                    }

                }
                return _resultDirectons;
            }
            set { _resultDirectons = value; }
        }

        /// <summary>
        /// With a single station, as in a round trip, a new waypoint is made at the instruction's
        /// point and named by its text. Otherwise the station nearest to that point is returned.
        /// </summary>
        private RouteWaypoint DirectionsRWP(int zstation, Instruction instruction)
        {
            if (_stations.Count == 1)
                return new RouteWaypoint() { Name = instruction.text, Lat = _routingResult.paths[_alternativeRoute].points.coordinates[instruction.interval[0]][1], Lon = _routingResult.paths[_alternativeRoute].points.coordinates[instruction.interval[0]][0] };
            // get closest user rwp as reference 
            Calculations.FindClosestPoint(new Coordinate(_routingResult.paths[_alternativeRoute].points.coordinates[instruction.interval[0]][1], _routingResult.paths[_alternativeRoute].points.coordinates[instruction.interval[0]][0]), out int index, _stations.Select(s => s.Coordinate).ToArray());
            // FindClosestPoint takes the instruction's first point as latitude then longitude,
            // matching the [lon, lat] array order read above.
            return _stations[index];
        }
        private string GetInstruction(string html_instruction)
        {
            //dirty solution to add new line a java script engen should be used instead
            //this is a lazy and incomplete solution (any angle bracket in content?)
            if (html_instruction.Contains("<div "))
            {
                html_instruction = html_instruction.Replace("<div ", ", <div ");
            }
            string instruction = "";
            bool insideAngleBracket = true;
            foreach (char letter in html_instruction)
            {
                switch (letter)
                {
                    case '<':
                        insideAngleBracket = false;
                        break;
                    case '>':
                        insideAngleBracket = true;
                        break;
                    default:
                        if (insideAngleBracket)
                        {
                            instruction += letter;
                        }
                        break;
                }
            }
            return instruction;
        }


        /// <summary>
        /// String to eManeuver
        /// </summary>
        private eManeuver GetManeuverSymbol(int maneuver, string instruction, float turn_angle)
        {
            // Maps an instruction sign to an eManeuver. Roundabouts (6) are split into compass
            // sectors by exit angle, falling back to exit numbers in the text. Unknown signs
            // become Straight.
            switch (maneuver)
            {
                case -99:
                    return eManeuver.Straight;
                case -7:
                    return eManeuver.KeepLeft;
                case -98:
                case -8:
                    return eManeuver.UTurnLeft;
                case -1:
                    return eManeuver.HalfLeft;
                case 0:
                    return eManeuver.Straight;
                case 1:
                    return eManeuver.HalfRight;
                case 2:
                    return eManeuver.Right;
                case 3:
                    return eManeuver.SharpRight;
                case 4:
                    return eManeuver.Destination;
                case 5:
                    return eManeuver.IntermidiateDest;
                case 6: //RoundabaoutNonRight
                    // turn_angle is in radians; e.g. -1.57 gives about 90 degrees.
                    double deg = Math.Abs(turn_angle * (180 / 3.14159265358979));
                    // 22.5-degree sectors; the first bound is 3 × 22.5 = 67.5 degrees.
                    double ssector = (360.0) / 16;
                    if (turn_angle < 0)
                    {
                        // A negative angle maps to the right-hand set, e.g. 90 degrees lies
                        // between 67.5 and 112.5 and gives RoundAboutRight0300.
                        if (deg < (3 * ssector)) //order(above->below) must be inverted below
                        {
                            return eManeuver.RoundAboutRight0430;
                        }
                        if (deg < (5 * ssector))
                        {
                            return eManeuver.RoundAboutRight0300;
                        }
                        if (deg < (7 * ssector))
                        {
                            return eManeuver.RoundAboutRight0130;
                        }
                        if (deg < (9 * ssector))
                        {
                            return eManeuver.RoundAboutRight1200;
                        }
                        if (deg < (11 * ssector))
                        {
                            return eManeuver.RoundAboutRight1030;
                        }
                        if (deg < (13 * ssector))
                        {
                            return eManeuver.RoundAboutRight0900;
                        }
                        if (deg < (15 * ssector))
                        {
                            return eManeuver.RoundAboutRight0730;
                        }

                    }
                    else if (turn_angle > 0)
                    {
                        // A positive angle maps to the left-hand set in mirrored order, e.g. 90
                        // degrees gives RoundAboutLeft0900.
                        if (deg < (3 * ssector)) //order (below->above)
                        {
                            return eManeuver.RoundAboutLeft0730;
                        }
                        if (deg < (5 * ssector))
                        {
                            return eManeuver.RoundAboutLeft0900;
                        }
                        if (deg < (7 * ssector))
                        {
                            return eManeuver.RoundAboutLeft1030;
                        }
                        if (deg < (9 * ssector))
                        {
                            return eManeuver.RoundAboutLeft1200; //North
                        }
                        if (deg < (11 * ssector))
                        {
                            return eManeuver.RoundAboutLeft0130;
                        }
                        if (deg < (13 * ssector))
                        {
                            return eManeuver.RoundAboutLeft0300;
                        }
                        if (deg < (15 * ssector))
                        {
                            return eManeuver.RoundAboutLeft0430;
                        }
                    }
                    else
                    {
                        // An angle of exactly zero gives no direction, so the generic roundabout
                        // is used.
                        return eManeuver.RoundAbout;
                    }


                    //try to catch NONE compass exits ..... should not happen ;) if graphhopper behaves well
                    if (instruction.Contains("usfahrt 1") || instruction.Contains("exit 1"))
                    {
                        return eManeuver.RoundAboutRight1;
                    }
                    if (instruction.Contains("usfahrt 2") || instruction.Contains("exit 2"))
                    {
                        return eManeuver.RoundAboutRight2;
                    }
                    if (instruction.Contains("usfahrt 3") || instruction.Contains("exit 3"))
                    {
                        return eManeuver.RoundAboutRight3;
                    }
                    if (instruction.Contains("usfahrt 4") || instruction.Contains("exit 4 "))
                    {
                        return eManeuver.RoundAboutRight4;
                    }
                    if (instruction.Contains("usfahrt 5") || instruction.Contains("exit 5 "))
                    {
                        return eManeuver.RoundAboutRight5;
                    }

                    // Reached when the angle is 337.5 degrees or more and the text names no exit
                    // from 1 to 5.
                    return eManeuver.RoundAbout;

                case 7:
                    return eManeuver.KeepRight;
                case -3:
                    return eManeuver.SharpLeft;
                case -2:
                    return eManeuver.Left;
            }
            return eManeuver.Straight;
        }


        #region IDisposable Support

        public void Dispose()
        {
        }
        #endregion
    }
}
