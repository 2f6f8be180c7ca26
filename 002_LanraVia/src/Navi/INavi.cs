using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Navi.Profiles;

namespace LanraVia.Navi
{
    public delegate void LogMessageDelegate(string log);

    /// <summary>
    /// Routing engine interface.
    /// </summary>
    public partial interface INavi : IDisposable
    {
        // Eventhändler für Fehler.
        Action<NaviStatus> StatusAction { get; set; }

        /// <summary>
        /// Holds the outcome of the last calculation or location update; ResultOk, ResultSummary
        /// and IsBusy describe the current state.
        /// </summary>
        NaviStatus Status { get; }

        /// <summary>
        /// The results points of an calculated route.
        /// </summary>
        List<RouteWaypoint> ResultDirectons { get; }

        /// <summary>
        /// The results track of an calculated route.
        /// </summary>
        Segment ResultTrack { get; }

        // Veraltet, Store benutzt neu zum parametrierten Download GetSupportedProfiles()
        OptionFlags Engine { get; }

        /// <summary>
        /// Gets the supported profile of an engine.
        /// </summary>
        List<Profile> GetSupportedProfiles();

        /// <summary>
        /// Gets the supported options of an engine.
        /// </summary>
        List<MoreOptionFlags> GetSupportedOptions(Profile profile);

        /// <summary>
        /// Calculate a route from a IRwps list and a transport mode (profile).
        /// </summary>
        void CalcRoute(List<RouteWaypoint> rwps, Profile transportMode);

        /// <summary>
        /// Asynchron calculate a route from a IRwps list and a transport mode (profile).
        /// </summary>
        Task<NaviStatus> CalcRouteAsync(List<RouteWaypoint> rwps, Profile transportMode, ReportProgressDelegate progress);

        /// <summary>
        /// Navigate with a GPS ticker or a position simulator.
        /// </summary>
        NaviStatus ProcessNewLocation(Coordinate newlocation);

        /// <summary>
        /// Navigate with a GPS ticker or a position simulator.
        /// </summary>
        void NewLocation(Coordinate newlocation, Action<NaviStatus> locationaction);

        /// <summary>
        /// Selects one of AlternativeSegments by index; an engine that produces no alternatives may
        /// leave this empty.
        /// </summary>
        void SetAlternativeRoute(int index);
        // Zusatzrouten, wird vom Engine belegt, vom der Oberfläche abgerufen.
        Segments AlternativeSegments { get; }
    }
}
