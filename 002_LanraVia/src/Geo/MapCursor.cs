/*
 * Holds the map cursor position and enriches it with online data. SetLocation records the new
 * coordinate, bumps a version counter and raises the static OnCursorChanged event at once.
 * UpdateOnline then fetches an address, a distance from the user's own position and an elevation,
 * and raises the event again as each one succeeds. A version number taken before an address lookup
 * lets results for an older cursor position be dropped. Pausing defers these lookups until resume,
 * and the LocationText and ToWaypoint getters turn the gathered state into display text and a
 * stored waypoint.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading;
using LanraVia.Db;
using LanraVia.Portal;

namespace LanraVia.Geo
{
    /// <summary>
    /// Tap on map will move this cursor
    /// </summary>
    public class MapCursor
    {
        public MapCursor() { }

        /// <summary>
        /// Subscribers receive the cursor coordinate and a width in degrees; ReportCursorChanged
        /// always passes 0 for the width, while InvokeOnCursorChanged passes whatever its caller
        /// supplies.
        /// </summary>
        public delegate void CursorChangedDelegate(Coordinate location, double cursor_width_degree);

        /// <summary>
        /// cursor coordinate changed
        /// </summary>
        public static event CursorChangedDelegate OnCursorChanged;

        /// <summary>
        /// request cursor address
        /// </summary>
        public bool RequestCursorAddress { [MethodImpl(MethodImplOptions.NoInlining)] private get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// Engine for the reverse lookup run by the private SearchAddress; it is read each time a
        /// search job is built, so a change applies to the next lookup.
        /// </summary>
        public eSearchWhere RequestCursorAddressSearchEngine = eSearchWhere.NominatimReverse;

        /// <summary>
        /// request cursor elevation
        /// </summary>
        public bool RequestCursorElevation { [MethodImpl(MethodImplOptions.NoInlining)] private get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// request timezone
        /// </summary>
        public bool RequestTimezone { [MethodImpl(MethodImplOptions.NoInlining)] private get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// request distance from current location
        /// </summary>
        public bool RequestDistFromMe { [MethodImpl(MethodImplOptions.NoInlining)] private get; [MethodImpl(MethodImplOptions.NoInlining)] set; } = true;

        /// <summary>
        /// line info text 
        /// </summary>
        public string LineInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _lineInfo;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Only a real change raises the event, so assigning the same text repeatedly does
                // not notify subscribers again.
                if (_lineInfo != value)
                {
                    _lineInfo = value;
                    ReportCursorChanged();
                }
            }
        }
        private string _lineInfo;

        /// <summary>
        /// refresh info
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Refresh()
        {
            // The location is copied before the field is cleared, so SetLocation then stores
            // Coordinate.Empty as the previous position and DistCourseFromPrevious no longer
            // measures from the old spot. The returned task is not awaited, so the online updates
            // finish after Refresh returns.
            var l = _cursorLocation.Clone();
            _cursorLocation = Coordinate.Empty;
            SetLocation(l, _zoom);
        }

        /// <summary>
        /// cursor as waypoint
        /// </summary>
        public IMarkEx WaypointEx
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_wpex == null)
                {
                    // Created once on first read and reused; every later read only rewrites its
                    // coordinate with the current cursor location.
                    _wpex = new WaypointEx(new Waypoint { Name = "cursor" }, null);
                }
                ((_wpex.Mark as IMarkPoint)).Coordinate = _cursorLocation;
                return _wpex;
            }
        }

        private IMarkEx _wpex;
        /// <summary>
        /// Last zoom passed in, cast to int for the search job's zoom level.
        /// </summary>
        private float _zoom;

        /// <summary>
        /// setup distance value from"my coordinate" to cursot (navi options etc)
        /// </summary>
        /// <param name="navioptions"></param>
        /// <param name="moreoptions"></param>
        /// <param name="currentlocation"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetNaviOption(int navioptions, int moreoptions, Coordinate currentlocation)
        {
            // Only stores the options and clears the distance text; no lookup runs until the next
            // SetLocation, Refresh or resume calls UpdateOnline.
            _naviOptions    = navioptions;
            _moreOptions    = moreoptions;
            _currentLocation = currentlocation;
            _distText       = "";
        }

        private int _naviOptions;
        private int _moreOptions;
        private Coordinate _currentLocation;

        /// <summary>
        /// get distance and course from the previous cursor location
        /// </summary>
        public string DistCourseFromPrevious
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get

            {
                if ((_previousCursorLocation.IsOk))
                {
                    var gcdist = Calculations.CalcDistanceMeter(_previousCursorLocation, _cursorLocation);
                    // Moves of 5 or less are ignored: with previous and current positions 3 apart,
                    // the getter yields the single space instead of distance and course.
                    if (gcdist > 5)
                    {
                        var course = Calculations.CalcCourse(_previousCursorLocation, _cursorLocation);
                        return Units.ToStringDistCourse(gcdist, course, false);
                    }
                }
                // A single space rather than an empty string is returned when there is nothing to
                // show.
                return " ";
            }
        }

        /// <summary>
        /// pause and resume
        /// </summary>
        /// <param name="pause"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetOnlinePaused(bool pause)
        {
            _paused = pause;
            // Resuming reruns the lookups only if one was skipped while paused; pausing itself
            // cancels nothing already running.
            if (!this._paused && this._needResume)
            {
                UpdateOnline();
            }
        }

        private bool _paused;
        /// <summary>
        /// Set by UpdateOnline when it is called while paused, and cleared when it actually runs.
        /// </summary>
        private bool _needResume;

        /// <summary>
        /// Async cursor location set; sync part set fast coordinate, work part are slow
        /// </summary>
        /// <param name="location"></param>
        /// <param name="zoom"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task SetLocation(Coordinate location, float zoom)
        {
            // Invalid coordinates are ignored entirely, leaving the cursor, the previous position
            // and the address unchanged.
            if (!Coordinate.IsCoordinateOk(location))
            {
                return;
            }
            // The old address is dropped and the version bumped before anything awaits, so a
            // lookup still running for the previous position cannot write its result over the new
            // one.
            _address = new Address();
            _locationVersion++;
            _previousCursorLocation = _cursorLocation;
            _cursorLocation = location;
            _zoom = zoom;
            // Subscribers get the new coordinate immediately, before any online data arrives.
            ReportCursorChanged();      
            await UpdateOnline();
            return;
        }

        /// <summary>
        /// update online data unless paused
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task UpdateOnline()
        {
            if (_paused)
            {
                _needResume = true;
                return;
            }
            _needResume = false;

            if (RequestCursorAddress)
            {
                // The address lookup runs in the background and is not awaited. It can finish
                // before or after the distance and elevation steps, and it raises its own event
                // when it succeeds.
                _ = Task.Run(async () =>
                {          
                    if (await SearchAddress())
                    {
                        ReportCursorChanged();
                    }
                });
            }

            if (RequestDistFromMe)
            {
                // A zero navi option or an unusable own position clears the distance text.
                if ((!Coordinate.IsCoordinateOk(_currentLocation)) || (_naviOptions == 0))
                {
                    _distText = "";
                }
                else
                {
                    var gcdist = await RouteEx.Distance(_naviOptions, _moreOptions, "Distfromme", _currentLocation, _cursorLocation);
                    // Values of 1000000 and up switch to the "more than" wording; for example,
                    // 1500000 yields "Distance from me more than " followed by the formatted
                    // 1500000.
                    if (gcdist < 1000000)
                    {
                        _distText = "Distance from me " + Units.ToStringDist(gcdist);
                    }
                    else
                    {
                        _distText = "Distance from me more than " + Units.ToStringDist(gcdist);
                    }
                    // Reported only after a distance was computed; clearing the text raises no
                    // event of its own.
                    ReportCursorChanged();
                }
            }

            if (RequestCursorElevation)
            {
                // The event is raised only when the elevation call returns true.
                if ((await Dems.DemTools.GetElevation(_cursorLocation)))
                {
                    ReportCursorChanged();
                }
            }

            RequestTimezone = false; // provided by dem servuce
            if (RequestTimezone)
            {
                if ((await Portal.Geonames.GeoNamesTimezones.GetTimezone(_cursorLocation)))
                {
                    ReportCursorChanged();
                }
            }
            return;
        }

        /// <summary>
        /// search for cursor address
        /// </summary>
        /// <param name="location"></param>
        /// <param name="zoom"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Address> SearchAddress(Coordinate location, float zoom)
        {
            // Unlike SetLocation, this moves the cursor without bumping the version, updating the
            // previous position or raising the event. The address is returned only if the lookup
            // succeeds and the version did not change meanwhile; otherwise the result is null.
            _cursorLocation = location;
            _zoom = zoom;

            if (await SearchAddress())
            { 
                return _address;
            }
            return null;
        }

        public Coordinate Location => _cursorLocation;

        /// <summary>
        /// search current cursor location in web
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async Task<bool> SearchAddress()
        {
            // Snapshot of the version; if SetLocation runs while the search awaits, the counter
            // moves on and the result is discarded.
            var version = _locationVersion;
            var res = await MultiSearch.AsyncSearchJob(new SearchJob(RequestCursorAddressSearchEngine)
            {
                Center = _cursorLocation,
                Phrase = null,
                ZoomLevel = (int)_zoom
            }, null);
            if (res.HasResult && version == _locationVersion)
            {
                _address = res.Address;
                return true;

            }
            return false;
        }

        /// <summary>
        /// convert cursor to waypoint
        /// </summary>
        /// <returns></returns>
        public Waypoint ToWaypoint
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The short address names the waypoint when present, otherwise "Cursor" is used;
                // the long address becomes its info, and the time is taken in UTC.
                var wp = new Waypoint { Name = (!string.IsNullOrEmpty(_address?.Short) ? _address.Short : "Cursor"), Info = _address?.Long, Coordinate = Location, Datetime = DateTime.UtcNow };
                Db.Style.DefaultStyles.ApplyDefaultStyle(wp);
                return wp;
            }
        }

        /// <summary>
        /// string with cursor data info
        /// </summary>
        public string LocationText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var s = "";
                if (Location.IsOk)
                {
                    // Altitude and timezone offset are appended only when non-zero, so an altitude
                    // of exactly 0 is not shown.
                    s = Coordinatesystems.ToStringCoo(Location) + ((Location.Altitude != 0) ? (" " + Units.ToStringAlt(Location.Altitude, false, false)) : "")
                        + ((Location.More.CurrentTimezomeOffset != 0) ? (" " + Units.ToStringTimeOffset(Location.More.CurrentTimezomeOffset)) : "");
                }
                else
                {
                    s = Localization.AppResources.MessageSetCursor1;
                }
                if (_address != null)
                {
                    if (!string.IsNullOrEmpty(_address.Long))
                    {
                        // The long address goes on its own line above the coordinate text.
                        s = _address.Long + "\n" + s;
                    }
                }
                if (!string.IsNullOrEmpty(_distText))
                {
                    HelperX.AddLine(ref s, _distText);
                }
                // LineInfo is joined with a comma separator after the distance line.
                HelperX.AddToString(ref s, ", ", LineInfo);
                return s;
            }
        }

        private Address _address = new();
        private Coordinate _cursorLocation = new();
        private Coordinate _previousCursorLocation = new();
        private string _distText = "";
        /// <summary>
        /// Incremented by each SetLocation and only compared for equality, so its exact value
        /// carries no meaning.
        /// </summary>
        private int _locationVersion;

        /// <summary>
        /// fire cursor changed event
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportCursorChanged()
        {
            // TryEnter does not wait: if another thread is already reporting for this cursor, this
            // report is dropped rather than queued. The same thread can re-enter, since Monitor
            // locks are reentrant.
            if (Monitor.TryEnter(_lock))
            {
                try
                {
                    // The current address is attached to the coordinate before subscribers see it.
                    Location.More.Address = _address;
                    // An exception from a subscriber stops the remaining handlers on the
                    // invocation list, and the empty catch keeps it from reaching the caller.
                    OnCursorChanged?.Invoke(Location, 0);
                }
                catch (Exception)
                {
                }
                finally
                {
                    Monitor.Exit(_lock);
                }
            }
        }

        /// <summary>
        /// let some other class disturb the cursor map event
        /// </summary>
        /// <param name="location"></param>
        /// <param name="cursor_width_degree"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InvokeOnCursorChanged(Coordinate location, double cursor_width_degree)
        {
            // Raises the static event directly, bypassing the lock and the address assignment, so
            // subscribers see exactly the supplied location and width.
            OnCursorChanged?.Invoke(location, cursor_width_degree);
        }

        /// <summary>
        /// Per-instance lock guarding only ReportCursorChanged, while the event it raises is static
        /// and shared by all instances.
        /// </summary>
        private object _lock = new object();
    }
}
