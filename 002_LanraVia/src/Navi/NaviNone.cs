/*
 * Serves as the navigation engine for when no route is wanted. It never plans anything and only
 * turns each position fix into a compass-style status showing speed, altitude with inclination,
 * and course. Route calculation, alternative routes and disposal do nothing, and the supported
 * profile and option lists are empty. One NaviStatus instance is kept for the object's lifetime.
 * It is changed in place on every fix and then either returned or passed to the caller's callback,
 * so all callers share the same object.
 */
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Navi.Profiles;
using LanraVia.Localization;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System;

namespace LanraVia.Navi
{
    public class NaviNone : INavi, IDisposable
    {
        /// <summary>
        /// Starts with placeholder text so a status read before the first fix has something to
        /// show. This same instance is reused and changed by every location update.
        /// </summary>
        NaviStatus _status = new NaviStatus { NextInfo1 = "No info currently" };
        Action<NaviStatus> _action;
        List<RouteWaypoint> _resultDirectons;
        readonly Segments _results;

        public Action<NaviStatus> StatusAction
        {
            get { return _action; }
            set { _action = value; }
        }

        public OptionFlags Engine
        {
            get { return OptionFlags.EngineNone; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NaviStatus ProcessNewLocation(Coordinate newlocation)
        {
            // Updates the shared status in place instead of creating a new one. Arrived is set to
            // true on every fix.
            if (_status != null)
            {
                _status.Symbol = eManeuver.CompassGrey;
                _status.SymbolRotation = newlocation.Course;
                _status.NextInfo1 = Units.ToStringSpeed (newlocation.Speed, false, false);
                // NextInfo2 joins the altitude text with the inclination text taken from the
                // coordinate's More data.
                _status.NextInfo2 = Units.ToStringAlt(newlocation.Altitude, false, true) + Units.ToStringInclination(newlocation.More.Inclination, true);
                _status.NextInfo3 = Units.ToStringCourse(newlocation.Course);
                _status.NextDirectionText = "";
                _status.Arrived = true;
            }

            return _status;
        }

        /// <summary>
        /// Performs the same update as ProcessNewLocation, but hands the status to the given
        /// callback instead of returning it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NewLocation(Coordinate newlocation, Action<NaviStatus> locationaction)
        {
            if (_status != null)
            {
                _status.Symbol = eManeuver.CompassGrey;
                _status.SymbolRotation = newlocation.Course;
                _status.NextInfo1 = Units.ToStringSpeed(newlocation.Speed, false, false);
                _status.NextInfo2 = Units.ToStringAlt(newlocation.Altitude, false, true) + Units.ToStringInclination(newlocation.More.Inclination, true);
                _status.NextInfo3 = Units.ToStringCourse(newlocation.Course);
                _status.NextDirectionText = "";
                _status.Arrived = true;

                // The callback runs only while a status object exists, and locationaction must not
                // be null.
                locationaction(_status);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Profile> GetSupportedProfiles()
        {
            return new List<Profile>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<MoreOptionFlags> GetSupportedOptions(Profile profile)
        {
            return new List<MoreOptionFlags>();
        }

        public NaviStatus Status
        {
            get { return _status; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CalcRoute(List<RouteWaypoint> rwps, Profile profile)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<NaviStatus> CalcRouteAsync(List<RouteWaypoint> rwps, Profile profile, ReportProgressDelegate progress)
        {
            // Completes without awaiting anything and returns NaviStatus.Empty, so callers get no
            // length, points or summary from this engine.
            return NaviStatus.Empty;
        }

        public List<RouteWaypoint> ResultDirectons
        {
            get { return _resultDirectons; }
            set { _resultDirectons = value; }
        }

        public Segment ResultTrack
        {
            // No track is produced, so readers of ResultTrack must handle null.
            get { return null; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetAlternativeRoute(int index)
        {
        }

        public Segments AlternativeSegments
        {
            get { return _results; }
        }
    }
}
