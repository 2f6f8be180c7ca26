/*
 * Implements INavi by delegating to two inner navigations. A TomTom-based one calculates routes,
 * while a QMR one, built by the supplied delegate, answers the profile and option queries. The
 * result track and directions come from a route calculation or from the constructor. They can also
 * be merged from the segment navigations when they are first read. ProcessNewLocation builds a
 * DirectionsOnroad on the first fix after a successful result, and later fixes update the same
 * status object through it. The synchronous and callback-based INavi members throw
 * NotSupportedException, so callers must use CalcRouteAsync and ProcessNewLocation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Navi;
using LanraVia.Navi.Profiles;
using LanraVia.Cyterix;

namespace LanraVia.Navlog
{
    public class NaviNavlog : INavi
    {
        /// <summary>
        /// This object is shared by reference with the DirectionsOnroad built later. CalcRouteAsync
        /// replaces it, so _directions must be rebuilt after a new route.
        /// </summary>
        private NaviStatus _status = new NaviStatus();
        private Segment _resultTrack;
        private List<RouteWaypoint> _resultDirectons;
        /// <summary>
        /// The ResultTrack and ResultDirectons getters merge these lazily in list order, and
        /// Dispose disposes each one.
        /// </summary>
        private List<INavi> _segmentNavi = new List<INavi>();

        //The internal navigations used
        private INavi _naviQmr;
        private INavi _naviTomtom;

        
        //current calculated directions
        private IDirections _directions;


        /// <summary>
        /// Optional action that is called when navigation status was somehow updated.
        /// </summary>
        public Action<NaviStatus> StatusAction { get; set; }

        /// <summary>
        /// recent status, updated by ProcessNewLocation
        /// </summary>
        public NaviStatus Status { get { return _status; } }
        public OptionFlags Engine { get { return OptionFlags.EngineOnroadQMR; } }

        /// <summary>
        /// This leaves both inner navigations unset and ResultOk false, so ProcessNewLocation only
        /// returns the status.
        /// </summary>
        public NaviNavlog()
        {
        }

        public NaviNavlog(PlatformDependant.NaviQmrCreateDelegate createqmrnaviproc, Route route, List<RouteWaypoint> rwps, string qmrfile)
        {
            _naviQmr = createqmrnaviproc(route, rwps, qmrfile);
            _naviTomtom = new NaviTomTom(route, rwps);

            // A route counts as a usable result only when it has both a summary and a navigation
            // track. Otherwise ResultOk stays false.
            if (route != null && !string.IsNullOrEmpty(route.Summary) && route.Navitrack != null)
            {
                _status.ResultOk = true;
                _status.ResultSummary = route.Summary;
                ResultDirectons = rwps;
                _resultTrack = new Segment(route.Navitrack);
            }
        }

        public void Dispose()
        {
            foreach (var navi in _segmentNavi)
            {
                navi.Dispose();
            }
        }

        public List<MoreOptionFlags> GetSupportedOptions(Profile profile)
        {
            return _naviQmr.GetSupportedOptions(profile);
        }

        public List<Profile> GetSupportedProfiles()
        {
            return _naviQmr.GetSupportedProfiles();
        }

        public Segment ResultTrack
        {
            get
            {
                // The merged track is built once and cached. Setting the property to null makes
                // the next read rebuild it.
                if (_resultTrack == null)
                {
                    _resultTrack = new Segment();
                    foreach (var navi in _segmentNavi)
                    {
                        _resultTrack.Add(navi.ResultTrack);
                    }
                }
                return _resultTrack ?? (new Segment());
            }
            set { _resultTrack = value; }
        }

        /// <summary>
        /// Built lazily from the segment navigations in list order; after CalcRouteAsync it holds
        /// the calculated directions.
        /// </summary>
        public List<RouteWaypoint> ResultDirectons
        {
            get
            {
                if (_resultDirectons == null)
                {
                    _resultDirectons = new List<RouteWaypoint>();
                    foreach (var navi in _segmentNavi)
                    {
                        _resultDirectons.AddRange(navi.ResultDirectons);
                    }
                }
                return _resultDirectons;
            }
            set { _resultDirectons = value; }
        }

        /// <summary>
        /// Calculates the requested route
        /// </summary>
        public async Task<NaviStatus> CalcRouteAsync(List<RouteWaypoint> rwps, Profile profile, ReportProgressDelegate progress)
        {
            // Clearing the caches, and _directions, keeps a new route from reusing guidance built
            // against the old route and status.
            _resultDirectons = null;
            _resultTrack = null;
            _directions = null;

            // The returned status object replaces _status, so ResultOk now reflects the TomTom
            // calculation.
            _status = await _naviTomtom.CalcRouteAsync(rwps, profile, progress);
            _resultTrack = _naviTomtom.ResultTrack;
            _resultDirectons = _naviTomtom.ResultDirectons;

            return _status;
        }

        /// <summary>
        /// Process incoming, new GPS location
        /// </summary>
        public NaviStatus ProcessNewLocation(Coordinate newlocation)
        {
            // Until a route succeeds, no guidance runs and the unchanged status is returned.
            if (_status.ResultOk)
            {
                if (_directions == null)
                {
                    // The getters are used so that lazily merged results are built before guidance
                    // starts. The directions write into _status.
                    _directions = new DirectionsOnroad(this.ResultTrack, this.ResultDirectons, _status);
                }
                _directions.NewLocation(newlocation);
            }
            return _status;
        }

        public void CalcRoute(List<RouteWaypoint> rwps, Profile profile)
        {
            throw new NotSupportedException();
        }

        public void NewLocation(Coordinate newlocation, Action<NaviStatus> locationaction)
        {
            throw new NotSupportedException();
        }

        public Segments AlternativeSegments
        {
            get { throw new NotSupportedException(); }
        }

        public void SetAlternativeRoute(int index)
        {
            throw new NotSupportedException();
        }
    }
}
