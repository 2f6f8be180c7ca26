/*
 * Turns the points of one or more track segments into a two-row array of x/y values for an XY
 * diagram, then maps those values to pixel positions, axis labels, cursor details and an on-screen
 * segment. The constructors copy the mark and pick the segments, and CreateCurve walks every point
 * to derive x from the point index, the cumulative distance or the seconds since the first point,
 * and y from the chosen measure, while tracking the value ranges. The padded ranges and the _y0
 * baseline are shared state: the drawing methods divide the DiagramPart width and height by them,
 * so points, labels and cursor use the same scale. The static CreateCurves builds the curves
 * twice, the second time seeded with the combined extremes so that several curves share one scale.
 * Setting ModeX, ModeY or YStart0 recomputes the data.
 */
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace LanraVia.Xy
{
    /// <summary>
    /// One plotted series; the data is computed when the curve is constructed and again whenever a
    /// mode property changes.
    /// </summary>
    public class Curve
    {
        /// <summary>
        /// Source points; the column index of _graphPoints matches the index passed to
        /// _segments.GetPoint, counted across all segments in order.
        /// </summary>
        private Segments _segments;
        /// <summary>
        /// Row 0 holds the x values and row 1 the y values, one column per point, in data units
        /// rather than pixels.
        /// </summary>
        private double[,] _graphPoints;
        /// <summary>
        /// Numeric format for plain y labels, chosen in CreateCurve from the final y range.
        /// </summary>
        private string _formatY;
        private XAxisMode _modeX;
        private YAxisMode _modeY;
        /// <summary>
        /// Timestamp of the first point; time x values are seconds after it, and FormatX adds them
        /// back to show clock times.
        /// </summary>
        private DateTime _t0;
        /// <summary>
        /// Baseline subtracted from y before scaling in linear mode; it equals _minY after padding.
        /// </summary>
        private double _y0;
        /// <summary>
        /// Seeded by the constructor arguments and widened by every point, so seeds from other
        /// curves make this curve share their range.
        /// </summary>
        internal double _minX, _minY;
        internal double _maxX, _maxY;
        /// <summary>
        /// When set, a positive lower y bound is pulled down to zero.
        /// </summary>
        private bool _yStarts0;
        private string _labelX, _labelY;
        private IMark _mark;
        /// <summary>
        /// Tick values for the log y axis, from 0 up to the first power of ten that covers _maxY.
        /// </summary>
        private List<double> _logYTicks;
        /// <summary>
        /// Natural logarithms of _logYTicks, with 0 mapped to 0, so the first entry is always 0.
        /// </summary>
        private List<double> _logYTicksConverted;

        /// <summary>
        /// A clone of the source mark, with its Size1 set to 20 by the constructors;
        /// GetCurvePointInfo reads its Name.
        /// </summary>
        public IMark Mark
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _mark;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => _mark = value;
        }

        /// <summary>
        /// Defaults to true; the data-based CreateCurves copies each item's visibility here.
        /// </summary>
        public bool Visible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _visible;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _visible = value;
        }

        private bool _visible = true;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateCursor(ref CurvePointInfo cursor, DiagramPart graph)
        {
            // A cursor at the origin counts as unset: it is returned unchanged, and Ok keeps
            // whatever value it had.
            if (cursor.X == 0 && cursor.Y == 0)
                return;
            double fy = GetFY(graph);
            double fx = graph.Width / (_maxX - _minX);
            cursor.UiY = GetUIY(cursor.Y, fy);
            // X is scaled without subtracting _minX, matching GetCurvePoints and the x labels,
            // while Y goes through GetUIY with the _y0 baseline or the log scale.
            cursor.UiX = cursor.X * fx;
            cursor.Ok = true;
        }

        /// <summary>
        /// Get info about a point index
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CurvePointInfo GetCurvePointInfoIndex(int index, DiagramPart graph)
        {
            // The index must lie within 0 and the point count minus one, or the array access
            // throws.
            CurvePointInfo cp = new CurvePointInfo { Pos1 = index };
            // Pixels per x unit; for a 600 pixel graph and a range of 0 to 3000, fX is 0.2.
            double fX = graph.Width / (_maxX - _minX);
            double fY = GetFY(graph);

            cp.X = _graphPoints[0, index];
            cp.UiX = cp.X * fX;
            cp.Y = _graphPoints[1, index];
            cp.UiY = GetUIY(cp.Y, fY);
            // The coordinate comes straight from the source point at the same index, so no
            // interpolation happens here.
            cp.Coordinate = _segments.GetPoint(index).Coordinate;
            cp.LabelX = FormatX(cp.X, false);
            cp.LabelY = FormatY(cp.Y, false);
            cp.Ok = true;
            return cp;
        }

        /// <summary>
        /// Get info about an ui position
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CurvePointInfo GetCurvePointInfo(double uix, DiagramPart graph)
        {
            CurvePointInfo cp = new CurvePointInfo();
            double fX = graph.Width / (_maxX - _minX);
            double fY = GetFY(graph);

            // Pixels are turned back into data units by dividing by the same factor the drawing
            // methods multiply by.
            cp.X = uix / fX;
            cp.UiX = uix;
            int count = _graphPoints.GetLength(1);
            // Linear search for the first point whose x is strictly greater than the requested x;
            // if no point qualifies, Ok stays false and only X and UiX are filled.
            for (int i = 1; i < count; i++)
            {
                if (_graphPoints[0, i] > cp.X)
                {
                    // Fraction of the way from point i-1 to point i. Example: x values 100 and 300
                    // and a requested x of 250 give f = 150 / 200 = 0.75.
                    double f = (cp.X - _graphPoints[0, i - 1]) / (_graphPoints[0, i] - _graphPoints[0, i - 1]);
                    cp.Y = _graphPoints[1, i-1] + (_graphPoints[1, i] - _graphPoints[1, i-1]) * f;
                    cp.UiY = GetUIY(cp.Y, fY);
                    // Latitude, longitude and altitude are interpolated with the same fraction, so
                    // the coordinate lies on the straight line between the two source points.
                    IMarkPoint mp0 = _segments.GetPoint(i - 1);
                    IMarkPoint mp1 = _segments.GetPoint(i);
                    double lat = mp0.Lat + (mp1.Lat - mp0.Lat) * f;
                    double lon = mp0.Lon + (mp1.Lon - mp0.Lon) * f;
                    double alt = mp0.Alt + (mp1.Alt - mp0.Alt) * f;
                    cp.Coordinate = new Coordinate(lat, lon, alt);
                    cp.LabelX = FormatX(cp.X, false);
                    cp.LabelY = FormatY(cp.Y, false);
                    cp.Name = this.Mark.Name;
                    // Pos1 is the nearer of the two neighbours; with f = 0.75 it is i.
                    if (f < 0.5)
                        cp.Pos1 = i - 1;
                    else
                        cp.Pos1 = i;
                    cp.Ok = true;
                    break;
                }
            }
            return cp;
        }

        /// <summary>
        /// Convert the curve into a track segment
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Segment GetCurveSegment(DiagramPart graph)
        {
            // Same scale factors as GetCurvePoints, so the resulting segment overlays the drawn
            // curve.
            double fx = graph.Width / (_maxX - _minX);
            double fy = GetFY(graph);
            int count = _graphPoints.GetLength(1);
            Segment segment = new Segment();

            for (int i = 0; i < count; i++)
            {
                try
                {
                    var mp = _segments.GetPoint(i);
                    // A Trackpoint is cloned to keep its other data; any other point becomes a
                    // fresh Trackpoint that carries only its coordinate.
                    var tp = mp is Trackpoint ? (mp as Trackpoint).Clone as Trackpoint : new Trackpoint { Coordinate = mp.Coordinate };
                    // Pixel positions are stored in the coordinate fields: Lon holds the screen x
                    // and Lat the screen y.
                    tp.Lon = _graphPoints[0, i] * fx;
                    // Repeats the GetUIY rule inline, using the log value in log mode and the
                    // offset from _y0 otherwise.
                    tp.Lat = _modeY == YAxisMode.CountsLog ? LogConvert(_graphPoints[1, i]) * fy : (_graphPoints[1, i] - _y0) * fy;
                    segment.Add(tp);
                }
                catch (Exception) { }
            }
            return segment;
        }

        /// <summary>
        /// Maps a data y to pixels. In log mode there is no baseline, because the first log tick
        /// converts to 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetUIY(double y, double fy)
        {
            if (_modeY == YAxisMode.CountsLog)
                return LogConvert(y) * fy;
            return (y - _y0) * fy;
        }

        /// <summary>
        /// Pixels per y unit; in log mode the span is the log of the top tick. Example: _maxY 500
        /// gives ticks up to 1000, and a 300 pixel height gives fy = 300 / 6.908, about 43.4.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetFY(DiagramPart graph)
        {
            if (_modeY == YAxisMode.CountsLog)
                return graph.Height / (_logYTicksConverted.Last() - _logYTicksConverted.First());
            return graph.Height / (_maxY - _minY);
        }

        /// <summary>
        /// Only CreateCurve calls this, and only in log mode, after _maxY is final. The log methods
        /// depend on both tick lists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrepareLogY()
        {
            // One tick per decade, added while _maxY exceeds the previous tick. Example: _maxY
            // 5000 gives 0, 10, 100, 1000 and 10000. A _maxY of 100 or less stops at 100, and the
            // list ends at one billion at most.
            _logYTicks = new List<double> { 0, 10, 100 };
            if (_maxY > 100)
                _logYTicks.Add(1_000);
            if (_maxY > 1_000)
                _logYTicks.Add(10_000);
            if (_maxY > 10_000)
                _logYTicks.Add(100_000);
            if (_maxY > 100_000)
                _logYTicks.Add(1_000_000);
            if (_maxY > 1_000_000)
                _logYTicks.Add(10_000_000);
            if (_maxY > 10_000_000)
                _logYTicks.Add(100_000_000);
            if (_maxY > 100_000_000)
                _logYTicks.Add(1_000_000_000);
            // Built after the tick list is complete, so both lists have the same length and order.
            _logYTicksConverted = _logYTicks.Select(t => LogConvert(t)).ToList();
        }

        /// <summary>
        /// Zero maps to 0 instead of negative infinity, which is why the 0 tick sits at the axis
        /// bottom. Values between 0 and 1 give negative results, and negative values give NaN.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double LogConvert(double value) => value == 0 ? 0 : Math.Log(value);

        /// <summary>
        /// Reverses LogConvert for nonzero values; 0 maps back to 0 rather than to 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double LogConvertInverse(double value) => value == 0 ? 0 : Math.Exp(value);


        /// <summary>
        /// Get lables for y pokset
        /// </summary>
        /// <param name="yaxis"></param>
        /// <param name="no_units">No units</param>
        /// <returns>Labels for axis, first is axis description if no_units is true </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<AxisLabel> GetLabelsY(DiagramPart yaxis, double factor = 1, bool no_units = true)
        {
            // When no_units is true, the first entry is the axis description, which carries the
            // unit, and the value labels then omit it.
            List<AxisLabel> labels = new List<AxisLabel>();
            if (no_units)
                labels.Add(new AxisLabel { Label = _labelY, IsDescription = true });

            // Log axis: one label per tick, placed at its converted value times the pixel factor.
            if (_modeY == YAxisMode.CountsLog)
            {
                double h = _logYTicksConverted.Last() - _logYTicksConverted.First();
                double f = yaxis.Height / h;
                for (int i = 0; i < _logYTicks.Count; i++)
                {
                    labels.Add(new AxisLabel { UIPos = _logYTicksConverted[i] * f, Label = FormatY(_logYTicks[i], true) });
                }
            }
            else
            {
                double h = _maxY - _minY;

                // Aims for roughly one label per 60 pixels, times the factor.
                double targetSteps = yaxis.Height / (60 * factor) + 1;
                float stepSizeY = CalculateStepSize((float)h, (float)targetSteps);

                // The int cast truncates toward zero, so a negative minimum rounds up and needs
                // one more step down. Example: _minY -37 and step 20 give -20, which is then
                // corrected to -40.
                float firstY = (int)(_minY / stepSizeY) * stepSizeY;
                if (firstY > _minY)
                    firstY -= stepSizeY;

                // The mirror of the rule above: the last label is moved one step up when
                // truncation leaves it below _maxY.
                float lastY = (int)(_maxY / stepSizeY) * stepSizeY;
                if (lastY < _maxY)
                    lastY += stepSizeY;

                // Same factor as GetFY in linear mode.
                double fy = yaxis.Height / h;

                for (float y = firstY; y <= lastY; y += stepSizeY)
                {
                    // Positions use the _y0 baseline like GetUIY; y is a float, so repeated
                    // addition can drift slightly for fractional steps.
                    labels.Add(new AxisLabel { UIPos = (y - _y0) * fy, Label = FormatY(y, no_units) });
                }
            }
            return labels;
        }


        /// <summary>
        /// Get lables for x pokset
        /// </summary>
        /// <param name="xaxis"></param>
        /// <param name="no_units">No units</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<AxisLabel> GetLabelsX(DiagramPart xaxis, double factor = 1, bool no_units = true)
        {
            // labels
            List<AxisLabel> labels = new List<AxisLabel>();
            // The description label comes first, as in GetLabelsY.
            if (no_units)
                labels.Add(new AxisLabel { Label = _labelX, IsDescription = true });

            double w = _maxX - _minX;

            // 5 labels + ..
            double targetSteps = xaxis.Width / (150 * factor) + 1;

            // For time axes the span is first expressed in seconds, minutes, hours or days, so
            // steps come out as 1, 2 or 5 times a power of ten of that unit.
            float modex = 1;
            if (_modeX == XAxisMode.Time || _modeX == XAxisMode.Duratation)
            {
                if (w < 240) // 4 Minutes -> seconds
                    modex = 1;
                else if (w < 240 * 60) // 4 Hours -> minutes
                    modex = 60;
                else if (w < 96 * 60 * 60) // 4 days -> hours
                    modex = 3600;
                else
                    modex = 24 * 3600; // days
            }
            // Example: w = 7200 s falls under 4 hours, so modex is 60. With a width of 600 and
            // factor 1, targetSteps is 5, the span is 120 minutes, the step is 20 minutes, and
            // stepSizeX is 1200 s.
            float stepSizeX = CalculateStepSize((float)w / modex, (float)targetSteps) * modex;

            // The first and last labels are snapped outward to whole steps in the same way as the
            // y labels.
            float firstX = (int)(_minX / stepSizeX) * stepSizeX;
            if (firstX > _minX)
                firstX -= stepSizeX;

            float lastX = (int)(_maxX / stepSizeX) * stepSizeX;
            if (lastX < _maxX)
                lastX += stepSizeX;

            // Calcuate the UI coordinates too
            double fx = xaxis.Width / w;
            // Positions are x times fx with no _minX offset, consistent with GetCurvePoints.
            for (float y = firstX; y <= lastX; y += stepSizeX)
            {
                labels.Add(new AxisLabel { UIPos = y * fx, Label = FormatX(y, no_units) });
            }

            return labels;
        }

        /// <summary>
        /// Each setter calls CreateCurve with its default seeds, so the new range comes from this
        /// curve's own points, and any range shared by CreateCurves is not kept.
        /// </summary>
        public XAxisMode ModeX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _modeX; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _modeX = value; CreateCurve(); }
        }
        public YAxisMode ModeY
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _modeY; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _modeY = value; CreateCurve(); }
        }
        public bool YStart0
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _yStarts0; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _yStarts0 = value; CreateCurve(); }
        }

        /// <summary>
        /// Covert a list of selected marks into a list of curves
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Curve> CreateCurves(Selection selection, XAxisMode modex, YAxisMode modey, bool ystars0)
        {
            // First pass: each curve computes its own ranges.
            List<Curve> curves = new List<Curve>();
            foreach (IMarkEx markex in selection)
            {
                Curve curve = new Curve(markex, modex, modey, ystars0);
                curves.Add(curve);
            }
            // If more than 1 curve, we need to synchronizes the ranges of each curve
            if (selection.Count > 1)
            {
                // The combined extremes already include the first pass's padding and YStart0
                // adjustment.
                double xmin = curves.Min(c => c._minX);
                double xmax = curves.Max(c => c._maxX);
                double ymin = curves.Min(c => c._minY);
                double ymax = curves.Max(c => c._maxY);
                // Second pass: seeding every curve with the same extremes makes each rebuilt curve
                // end with the same range, and so the same scale, padding and labels.
                curves.Clear();
                foreach (IMarkEx markex in selection)
                {
                    Curve curve = new Curve(markex, modex, modey, ystars0, xmin, xmax, ymin, ymax);
                    curves.Add(curve);
                }
            }
            return curves;
        }

        /// <summary>
        /// Covert a list of curve data data into a list of curves
        /// </summary>
        /// <param name="markex">Mark element with the settings and the curve data</param>
        /// <returns>List of curves</returns>
        /// <remarks>Used when displaying the data</remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Curve> CreateCurves(IMarkWithPointsEx markex)
        {
            // Settings and data come from the mark's extra data; the settings' Y0 value is passed
            // where the constructor expects the start-at-zero flag.
            var settings = markex.MoreData.XYSettings;
            var data = markex.MoreData.XYData;
            List<Curve> list = new List<Curve>();

            foreach (var item in data)
            {
                // These curves only supply ranges; when any data exists they are replaced below.
                Curve curve = new Curve(markex.Mark, item.Data, settings.XAxisMode, settings.YAxisMode, settings.Y0);
                curve.Visible = item.Visible;
                list.Add(curve);
            }
            // Unlike the selection overload, this rebuilds even a single curve, which gives each
            // item its own Waypoint mark.
            if(data.Count>0)
            {
                // If more than 1 curve, we need to synchronizes the ranges of each curve
                double xmin = list.Min(c => c._minX);
                double xmax = list.Max(c => c._maxX);
                double ymin = list.Min(c => c._minY);
                double ymax = list.Max(c => c._maxY);
                list.Clear();
                foreach (var item in data)
                {
                    // The Waypoint carries the item's colour, size and name; the constructor
                    // clones it and sets Size1 to 20 on the clone.
                    var m = new Waypoint { Color1 = item.Color, Size1 = item.Size, Name = item.Name };
                    Curve curve = new Curve(m, item.Data, settings.XAxisMode, settings.YAxisMode, settings.Y0, xmin, xmax, ymin, ymax);
                    curve.Visible = item.Visible;
                    list.Add(curve);
                }
            }

            return list;
        }

        /// <summary>
        /// Caclcuate the curve data of a segment
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Curve(IMark mark, Segment data, XAxisMode modex, YAxisMode modey, bool ystars0, double xmin = double.MaxValue, double xmax = double.MinValue, double ymin = double.MaxValue, double ymax = double.MinValue)
        {
            // A clone of the mark is stored, so setting Size1 on the next line only changes the
            // curve's copy. The mark passed in must also implement IMarkStyle.
            Mark = mark.Clone;
            (this.Mark as IMarkStyle).Size1 = 20;
            // A single segment is wrapped so that CreateCurve can iterate it like a multi-segment
            // track.
            _segments = new Segments { data };
            _modeX = modex;
            _modeY = modey;
            _yStarts0 = ystars0;
            CreateCurve(xmin, xmax, ymin, ymax);
        }


        /// <summary>
        /// Caclcuate the curve data of a mark element
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Curve(IMarkEx markex, XAxisMode modex, YAxisMode modey, bool ystars0, double xmin = double.MaxValue, double xmax = double.MinValue, double ymin = double.MaxValue, double ymax = double.MinValue)
        {
            // A null markex leaves the curve with no mark, segments or points.
            if (markex == null) return;
            Mark = markex.Mark.Clone;
            (this.Mark as IMarkStyle).Size1 = 20;
            // The segments are used directly rather than copied, so the curve reads the track as
            // it is when CreateCurve runs.
            _segments = markex.Track;
            _modeX = modex;
            _modeY = modey;
            _yStarts0 = ystars0;
            CreateCurve(xmin, xmax, ymin, ymax);
        }


        /// <summary>
        /// Calculate the curve data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateCurve(double xmin = double.MaxValue, double xmax = double.MinValue, double ymin = double.MaxValue, double ymax = double.MinValue)
        {
            // Raw datapoints
            double y = 0, x = 0, distance = 0;
            // Reset so that a rebuild takes the start time from the first point again.
            _t0 = default;      // Starting time


            // Start from the seeds; the defaults are inverted extremes that the first point
            // replaces.
            _minX = xmin; _maxX = xmax; _minY = ymin; _maxY = ymax;
            var segs = _segments;
            int n = segs.CountPoints;

            // One column per point across all segments, filled in iteration order.
            _graphPoints = new double[2, n];


            int i = 0;
            IMarkPoint mpold = null;
            double altdiffd = 0, altdiffu = 0, startalt = 0;
            #region iterate over segments and extract x/y coordinates
            // The counter i and mpold carry across segment boundaries, so distance and time keep
            // accumulating, and the gap from one segment's last point to the next segment's first
            // point is included in the distance.
            foreach (Segment s in segs)
            {
                foreach (IMarkPoint mp1 in s)
                {
                    switch (_modeX)
                    {
                        // Point mode: x is the running index over all segments.
                        case XAxisMode.Point: x = i; break;
                        case XAxisMode.Distance:
                            {
                                // The first point starts the distance at zero; each later point
                                // adds its distance in meters from the previous point.
                                if (i == 0) distance = 0;
                                else
                                {
                                    double d = Calculations.CalcDistanceMeter(mpold.Coordinate, mp1.Coordinate);
                                    distance += d;
                                }
                                x = distance;
                            }
                            break;
                        case XAxisMode.Time:
                        case XAxisMode.Duratation:
                            {
                                // Time and duration x are seconds since the first point's
                                // timestamp, negative if a later point has an earlier time.
                                if (i == 0)
                                    _t0 = mp1.Datetime;
                                x = (mp1.Datetime - _t0).TotalSeconds;
                            }
                            break;
                    }

                    switch (_modeY)
                    {
                        case YAxisMode.Counts:
                        case YAxisMode.CountsLog:
                            y = mp1.Pos;
                            break;
                        case YAxisMode.Altitude:
                            y = mp1.Alt;
                            break;
                        case YAxisMode.Heartrate:
                            // Points that are not Trackpoints plot 0 for heart rate and cadence.
                            y = (mp1 as Trackpoint)?.HeartBeatsPerMinute ?? 0;
                            break;
                        case YAxisMode.Cadence:
                            y = (mp1 as Trackpoint)?.StepsPerMinute ?? 0;
                            break;
                        case YAxisMode.AltSumUp:
                        case YAxisMode.AltSumDown:
                            {
                                // A change is counted only once altitude moves more than 10 from
                                // the reference altitude, which then resets. Example: start 100,
                                // then 105 and 112: at 112 the climb of 12 is added; a later 100
                                // adds 12 to the descent.
                                double minDist = 10;
                                if (i == 0)
                                    startalt = mp1.Alt;

                                // Measured from the last counted altitude, not from the previous
                                // point, so small steps add up until they pass the threshold.
                                double dalt = mp1.Alt - startalt;
                                double tdiff = Math.Abs(dalt);
                                if (tdiff > minDist)
                                {
                                    startalt = mp1.Alt;
                                    if (dalt < 0)
                                        altdiffd += tdiff;
                                    else
                                        altdiffu += tdiff;
                                }
                                // The plotted value is the running total up to this point, so
                                // these curves never decrease.
                                y = _modeY == YAxisMode.AltSumDown ? altdiffd : altdiffu;

                            }
                            break;
                        case YAxisMode.Speed:
                            y = mp1.Speed;
                            break;
                    }
                    // Ranges widen with every point, starting from the seeds.
                    if (x > _maxX)  _maxX = x;
                    if (x < _minX)  _minX = x;
                    if (y > _maxY)  _maxY = y;
                    if (y < _minY)  _minY = y;

                    _graphPoints[0, i] = x;
                    _graphPoints[1, i] = y;
                    i++;

                    mpold = mp1;
                }
            }
            #endregion
            // A zero x span, as with a single point at x 0, is widened to 0 to 5 so the width
            // factors do not divide by zero.
            if (_maxX - _minX == 0)
            {
                _maxX = 5;
            }

            // A flat y range is opened up asymmetrically: all values 50 give 49 to 52. Otherwise,
            // in linear mode only, 3% of the range is added on each side.
            if (_maxY == _minY)
            {
                _minY--;
                _maxY += 2;
            }
            else if (_modeY != YAxisMode.CountsLog)
            {
                // Example: a range of 100 to 300 gives f = 6 and a padded range of 94 to 306.
                double f = (_maxY - _minY) * 0.03;
                _maxY += f;
                _minY -= f;
            }

            // Applied after padding, so an enabled flag still lowers a padded positive minimum to
            // zero.
            if (_yStarts0 && _minY > 0)
                _minY = 0;
            // The final minimum becomes the baseline for GetUIY and the y labels.
            _y0 = _minY;

            // Example: a range of 8 gives two decimals, 50 gives one, and 500 gives whole numbers
            // with group separators.
            double rangeY = _maxY - _minY;
            if (rangeY < 10)
                _formatY = "0.00";
            else if (rangeY < 100)
                _formatY = "0.0";
            else
                _formatY = "0,0";

            // The axis descriptions come from localized resources and, where a unit applies, the
            // current unit text.
            switch (_modeX)
            {
                case XAxisMode.Point:
                    _labelX = "Point";
                    break;
                case XAxisMode.Distance:
                    _labelX = AppResources.NaviDistance + " " + Units.DistText;
                    break;
                case XAxisMode.Time:
                    _labelX = AppResources.ParameterTime;
                    break;
                case XAxisMode.Duratation:
                    _labelX = AppResources.TextDuration2 + " hh:mm";
                    break;
                default:
                    break;
            }

            // Log mode also builds its ticks here, because they depend on the final _maxY.
            switch (_modeY)
            {
                case YAxisMode.Altitude:
                case YAxisMode.AltSumUp:
                case YAxisMode.AltSumDown:
                    _labelY = AppResources.ParameterAlt + Environment.NewLine + Units.AltText;
                    break;
                case YAxisMode.Speed:
                    _labelY = AppResources.ParameterSpeed + "\n" + Units.SpeedText;
                    break;
                case YAxisMode.CountsLog:
                    // Called after padding; in log mode only the flat-range case changes _maxY.
                    PrepareLogY();
                    _labelY = AppResources.TextCount;
                    break;
                case YAxisMode.Counts:
                    _labelY = AppResources.TextCount;
                    break;
                case YAxisMode.Heartrate:
                    _labelY = AppResources.TextHeartbeats;
                    break;
                case YAxisMode.Cadence:
                    _labelY = AppResources.Cadenz;
                    break;
                default:
                    break;
            }

        }


        /// <summary>
        /// Formats an x value, in data units, for labels and point info; any exception yields an
        /// empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FormatX(double value, bool no_unit)
        {
            try
            {
                switch (_modeX)
                {
                    case XAxisMode.Point:
                        {
                            return value.ToString("0");
                        }
                    case XAxisMode.Distance:
                        {
                            // Distance goes through the unit helpers, which honour no_unit.
                            return Units.ToStringDist(value, no_unit, false, false, false);
                        }
                    case XAxisMode.Time:
                        // Spans under one day show clock time, and longer spans show day and
                        // month.
                        string format = TimeSpan.FromSeconds(_maxX - _minX) < TimeSpan.FromDays(1) ? "HH:mm" : "dd-MM";
                        // The x value is turned back into an absolute time by adding it to _t0,
                        // then shown in local time.
                        var dt = (_t0 + TimeSpan.FromSeconds(value)).ToLocalTime();
                        return dt.ToString(format);
                    case XAxisMode.Duratation:
                        // The seconds are added to the default DateTime and shown as hours and
                        // minutes, so 5400 s reads "01:30" and values past 24 h wrap around. A
                        // negative value makes the addition throw, and the catch returns "".
                        DateTime dt2 = default;
                        dt2 += TimeSpan.FromSeconds(value);
                        return dt2.ToString("HH:mm");
                    default:
                        return "";
                }
            }
            catch (Exception) { return ""; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FormatY(double value, bool no_unit)
        {
            // Zero is always shown as "0". Modes without a case, such as heart rate or cadence,
            // are shown as plain numbers in the format that CreateCurve picked for the range.
            if (value == 0)
                return "0";

            switch (_modeY)
            {
                case YAxisMode.Altitude:
                case YAxisMode.AltSumUp:
                case YAxisMode.AltSumDown:
                    return Units.ToStringAlt(value, no_unit, true);
                case YAxisMode.Speed:
                    return Units.ToStringSpeed(value, no_unit, false);
                case YAxisMode.Counts:
                case YAxisMode.CountsLog:
                    // Counts are shown rounded to whole numbers, on both log and linear axes.
                    return value.ToString("0");
            }
            // The remaining modes use the range-based format chosen in CreateCurve.
            return value.ToString(_formatY);
        }


        /// <summary>
        /// Calculate for good step size
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private float CalculateStepSize(float range, float targetSteps)
        {
            // calculate an initial guess at step size
            float tempStep = range / targetSteps;

            // get the magnitude of the step size
            float mag = (float)Math.Floor(Math.Log10(tempStep));
            // Example: range 120 and targetSteps 5 give tempStep 24, mag 1 and magPow 10, so the
            // step is built from tens.
            float magPow = (float)Math.Pow(10, mag);

            // calculate most significant digit of the new step size
            float magMsd = (int)(tempStep / magPow + 0.5);

            // promote the MSD to either 1, 2, or 5
            if (magMsd > 5.0)
                magMsd = 10.0f;
            else if (magMsd > 2.0)
                magMsd = 5.0f;
            else if (magMsd > 1.0)
                magMsd = 2.0f;

            // The digit is rounded and then promoted: 24 gives 2, so the step is 20; 37 gives 4,
            // promoted to 5, so 50; 70 gives 7, promoted to 10, so 100. Results are always 1, 2, 5
            // or 10 times a power of ten.
            return magMsd * magPow;
        }


        /// <summary>
        /// Convert into a list of points for drawing
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double[,] GetCurvePoints(DiagramPart graph)
        {
            // Pixels per x unit, as in the other drawing methods.
            double fx = graph.Width / (_maxX - _minX);
            double fy = GetFY(graph);
            // A new array is returned, so callers can change it without touching _graphPoints.
            int count = _graphPoints.GetLength(1);
            double[,] points = new double[2, count];

            for (int i = 0; i < count; i++)
            {
                // Screen x is the data x times fx, with no _minX offset.
                points[0, i] = _graphPoints[0, i] * fx;
                // Scaled as the axis labels and the cursor: by the log ticks in log mode.
                points[1, i] = GetUIY(_graphPoints[1, i], fy);
            }

            return points;

        }

    }
}
