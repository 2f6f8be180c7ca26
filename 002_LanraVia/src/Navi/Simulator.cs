/*
 * Produces simulated positions, either by following a route over time or by moving straight from a
 * start point on a set course. The constructor builds a track, stamps its points with travel times
 * for a speed chosen from the route profile, and starts a timer that fires every interval. On each
 * tick with IsRunning set, OneShot advances simulated time by the interval times SpeedFactor,
 * clamps it to the track's time span, computes a location and raises OnSimulatedLocation. Position
 * jumps to a track point, and Dispose raises a null location before stopping the timer.
 */
using System;
using System.Linq;
using System.Threading;
using LanraVia.Db;
using LanraVia.Geo;

namespace LanraVia.Navi
{
    public class Simulator : IDisposable
    {
        private Timer? _timer;
        private Segment? _track;
        private DateTime _startTime;
        private DateTime _stopTime;
        private DateTime _currentTime;
        private SimulatorMode _mode;
        private double _speedFactor = 1.0d;
        private double _course = 0.0d;
        private bool _isRunning = false;
        private int _interval_ms = 1000;
        private int _pos = 0;
        private bool _busy;
        private double _speed_ms = 0;
        private Coordinate? currentlocation;


        public event SimulatedLocationDelegate? OnSimulatedLocation;

        public Simulator(RouteEx? markex, Coordinate startpoint)
        {
            // Without a route, a two-point track at the start point gives OneShot its first
            // coordinate, and MaxValue as stop time keeps the clamp from ever halting course-speed
            // movement.
            if (markex == null)
            {
                //
                // simulate at given position
                //
                Mode = SimulatorMode.CourseSpeed;
                _track = new Segment()
                {
                    new Trackpoint() { Coordinate = startpoint },
                    new Trackpoint() { Coordinate = startpoint },
                };
                _startTime = DateTime.UtcNow;
                _stopTime = DateTime.MaxValue;
                _currentTime = _startTime;
            }
            else
            {
                Mode = SimulatorMode.FollowRoute;

                //
                // simulate route
                //
                _track = markex.Track.AllJoined(); 
                //
                // calc time for walking, bicycle, highway
                //
                var speed_kmh = markex.Profile.IsWalking ? 5.0 : markex.Profile.IsBicycle ? 20.0 : 50.0;
                // Must run before reading First and Last, because start and stop times come from
                // the timestamps it writes.
                CalcTimeForSimulation(_track, DateTime.UtcNow, speed_kmh);
                _startTime = _track.First().Datetime;
                _stopTime = _track.Last().Datetime;
                _currentTime = _startTime;
            }
            //
            // simulate timer for route simulation
            //
            _timer = new Timer(TimerCallback, null, _interval_ms, _interval_ms);

        }

        /// <summary>
        /// Accumulates travel time over consecutive point pairs at constant speed and stamps each
        /// point with start plus that running total; for example, 100 m at 50 km/h (13.89 m/s)
        /// takes 7.2 s, so point 1 gets start plus 7.2 s.
        /// </summary>
        private void CalcTimeForSimulation(Segment segment, DateTime start, double speed_kmh)
        {
            // calc time for simulation
            segment[0].Datetime = start;
            var time_sec = 0.0;
            for (int i = 1; i < segment.Count; i++)
            {
                var m = Calculations.CalcDistanceMeter(segment[i].Coordinate, segment[i - 1].Coordinate);
                segment[i].Speed = speed_kmh;
                var course = Calculations.CalcCourse(segment[i - 1].Coordinate, segment[i].Coordinate);
                // Course is stored on the earlier point of each pair, pointing toward the next
                // one.
                segment[i-1].Course = course;
                time_sec += m / (speed_kmh / 3.6d);
                segment[i].Datetime = start.AddSeconds(time_sec);
            }
        }

        public SimulatorMode Mode { get => _mode; set => _mode = value; }
        public double SpeedFactor { get => _speedFactor; set => _speedFactor = value; }
        public double Course { get => _course; set => _course = value; }
        public bool IsRunning { get => _isRunning; set => _isRunning = value; }
        public int CountPoints
        {
            get
            {
                if (_track != null) return _track.Count;
                return 0;
            }
        }

        private void TimerCallback(object? data)
        {
            // The timer keeps firing while paused; ticks are simply skipped.
            if (!IsRunning) return;

            OneShot();
        }

        public int Position
        {
            get
            {
                return _pos;
            }
            set
            {

                //
                // move marker to position
                //
                _pos = value;
                // OneShot then adds one more scaled interval, so the emitted location lies
                // slightly past this point, e.g. 2 s past with SpeedFactor 2.
                _currentTime = _track[_pos].Datetime;
                OneShot();
            }
        }

        public void OneShot()
        {
            if (currentlocation == null)
            {
                currentlocation = _track.First().Coordinate;
            }
            // With a 1000 ms interval and SpeedFactor 3, each tick advances 3 s of track time.
            _currentTime = _currentTime.AddMilliseconds(_interval_ms * SpeedFactor);
            if (_currentTime < _startTime)
            {
                _currentTime = _startTime;
            }
            else if (_currentTime > _stopTime)
            {
                _currentTime = _stopTime;
            }

            if (Mode == SimulatorMode.FollowRoute)
            {
                //
                // point in time interpolation
                //
                currentlocation = _track.PointInTimeOnSegment(_currentTime.ToUniversalTime());
            }
            else
            {
                //
                // straight forward
                //

                // speed/s
                _speed_ms = SpeedFactor * (10d);
                var ms = (double)(_interval_ms / 1000.0d);
                var dist_ms = _speed_ms / ms;
                currentlocation = Calculations.CalcPointDistCourse(currentlocation, dist_ms, Course);
                currentlocation.Course = Course;
                currentlocation.Speed = _speed_ms;
                currentlocation.Datetime = _currentTime;
            }

            // A notification still in progress causes this one to be dropped, though the location
            // above has already advanced.
            if (_busy) return;
            _busy = true;

            //
            // notify app
            //
            OnSimulatedLocation?.Invoke(currentlocation);

            _busy = false;
        }

        public string Speed
        {
            get
            {
                // In route mode the factor itself is shown instead of a speed.
                if (Mode == SimulatorMode.FollowRoute)
                {
                    return SpeedFactor.ToString();
                }
                else
                {
                    return Units.ToStringSpeed(_speed_ms * 3.6d, false, false);
                }
            }
        }

        public void Start()
        {
            var currentlocation = _track.First().Coordinate;
            // Resets to the start time and reports the first track point at once, without waiting
            // for a tick.
            _currentTime = _startTime;

            OnSimulatedLocation?.Invoke(currentlocation);
        }

        public void Dispose()
        {
            // A null location tells subscribers that simulation has ended.
            OnSimulatedLocation?.Invoke(null);

            _timer?.Dispose();
        }

    }
}
