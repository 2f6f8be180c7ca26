/*
 * Computes distance, time, speed, altitude, heart-rate and step statistics for tracks and routes,
 * and writes running values back into the points. The Segment constructor does the full pass. The
 * Segments constructor and MakeSure hand AllJoined's result on for it, and UpdateTrackStatistic
 * uses the result to rebuild a mark's Summary and copy the figures over. Cheaper paths also exist:
 * copying stored figures (IMarkEx), parsing them back from the Summary text (IMark), and extending
 * stored totals by the newest pair of points. Join merges instances into multi-part totals.
 */
using LanraVia.Geo;
using Newtonsoft.Json;
using LanraVia.Localization;
using System;
using System.Linq;
using static LanraVia.Db.EnumsConsts;
using System.Runtime.CompilerServices;

namespace LanraVia.Db.Statistic
{
    /// <summary>
    /// Berechnung von Trackstatistiken
    /// </summary>
    public class StatsManager : IStatistic
    {
        public double LengthMeters { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public double DurationSeconds { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public DateTime StartTime { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public DateTime EndTime { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public int CountPoints { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public Statistics Statistics { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; } = new Statistics();
        public string StatisticsXml { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Initialize some statistic values in mark, if not all already set
        /// </summary>
        /// <param name="track"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MakeSure(Segments track)
        {
            // A last point whose TotalMeters is still 0 is taken to mean the per-point fields were
            // never filled, so a full pass rebuilds them. The new instance is discarded because
            // only its writes into the points matter. A single-point track, or one whose points
            // share one coordinate, also ends at 0 m and is recalculated on every call.
            if (track.CountPoints > 0 && track.GetPoint(track.CountPoints - 1).TotalMeters == 0)
            {
                new StatsManager(track.AllJoined()); //refresh statistic settings in all points
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StatsManager()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StatsManager(IMarkEx markex)
        {
            // Copies stored figures from a mark that implements IStatistic and touches no points.
            // A null markex, or a mark without IStatistic, leaves every value at its default.
            // isroute stays false here, so Summary formats such an instance as a track.
            IStatistic s = markex?.Mark as IStatistic;
            if (s == null)
                return;
            LengthMeters = s.LengthMeters;
            DurationSeconds = s.DurationSeconds;
            StartTime = s.StartTime;
            CountPoints = s.CountPoints;
            Statistics = s.Statistics.Clone();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StatsManager(Segments segments) : this(segments?.AllJoined())
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StatsManager(Segment points)
        {
            // With null points every value keeps its default, and Statistics stays the instance
            // created by the property initializer.
            if (points == null)
                return;
            CountPoints = points.Count;
            LengthMeters = 0;
            DurationSeconds = 0;
            Statistics = new Statistics();
            if (CountPoints > 0)
            {
                // Start, end and duration come only from the first and last points, so pauses and
                // gaps in between are included. For example, points stamped 0 s, 100 s and 2730 s
                // after the start give DurationSeconds 2730.
                StartTime = points[0].Datetime;
                EndTime = points[CountPoints - 1].Datetime;
                DurationSeconds = (points[CountPoints - 1].Datetime - StartTime).TotalSeconds;
                Statistics.Area = Clipping.CalcAreaKm2(points);
                // Only the first point is inspected, and the result applies to the whole segment.
                // Route detection needs the exact RouteWaypoint type, while the is test for tracks
                // also accepts subclasses of Trackpoint.
                isroute = points[0].GetType() == typeof(RouteWaypoint);
                istrack = points[0] is Trackpoint;
                double prevalt = 0;
                int sumHeartbeat = 0;
                int sumSteps = 0;
                for (int i = 0; i < CountPoints; i++)
                {
                    // Gives each point a 1-based Pos, a running distance from the start and its
                    // seconds since the first point. With legs of 120 m and 80 m, TotalMeters
                    // becomes 0, 120 and 200, and the final 200 becomes LengthMeters.
                    points[i].Pos = i + 1;
                    if (i == 0)
                    {
                        points[i].TotalMeters = 0;
                    }
                    else
                    {
                        double dist = Calculations.CalcDistanceMeter(points[i - 1].Coordinate, points[i].Coordinate);
                        points[i].TotalMeters = points[i - 1].TotalMeters + dist;
                    }
                    points[i].TotalSeconds = (points[i].Datetime - points[0].Datetime).TotalSeconds;

                    Statistics.SpeedMax = Math.Max(Statistics.SpeedMax, points[i].Speed);
                    Statistics.SpeedMin = Statistics.SpeedMin.MinIfNotNull(points[i].Speed);

                    Statistics.AltMax = Math.Max(Statistics.AltMax, (int)points[i].Alt);
                    Statistics.AltMin = Statistics.AltMin.MinIfNotNull((int)points[i].Alt);

                    // Heart-rate and step figures are gathered only when the first point is a
                    // Trackpoint. The as cast then relies on every later point being one too.
                    if (istrack)
                    {
                        Trackpoint p = points[i] as Trackpoint;
                        Statistics.HeartbeatsMax = Math.Max(Statistics.HeartbeatsMax, p.HeartBeatsPerMinute);
                        Statistics.HeartbeatsMin = Statistics.HeartbeatsMin.MinIfNotNull(p.HeartBeatsPerMinute);
                        Statistics.StepsMax = Math.Max(Statistics.StepsMax, p.StepsPerMinute);
                        Statistics.StepsMin = Statistics.StepsMin.MinIfNotNull(p.StepsPerMinute);
                        sumHeartbeat += p.HeartBeatsPerMinute;
                        sumSteps += p.StepsPerMinute;
                    }
                }
                this.LengthMeters = points.Last().TotalMeters;
                // The averages use integer division over all points, including points that record
                // 0. For example, readings 120, 0 and 121 sum to 241 and give 241 / 3 = 80. A sum
                // of 0 leaves the average unset.
                if (sumHeartbeat > 0)
                    Statistics.HeartbeatsAvg = sumHeartbeat / CountPoints;
                if (sumSteps > 0)
                    Statistics.StepsAvg = sumSteps / CountPoints;

                // This second pass walks each consecutive pair of points. Routes skip it entirely,
                // and so does any pair whose later point has Fp set, so such pairs add neither
                // moving or paused time nor climb.
                for (int i = 0; i <= CountPoints - 2; i++)
                {
                    double dist = Calculations.CalcDistanceMeter(points[i].Coordinate, points[i + 1].Coordinate);                                        //dist im Meter
                    if (!isroute && !((Trackpoint)points[i + 1]).Fp)
                    {
                        double zeitinsec = (points[i + 1].Datetime - points[i].Datetime).TotalSeconds;                                                  //zeit im secunden
                        // The leg speed here is in metres per second and is compared against
                        // 0.2776. For example, 50 m in 60 s is about 0.83 m/s and counts as
                        // moving, while 10 m in 60 s is about 0.17 m/s and counts as paused. A
                        // zero or negative time gap gives speed 0, so its time goes to TimePaused.
                        double speedi = zeitinsec > 0 ? dist / zeitinsec : 0;                                                                            //ms
                        double minvalue = 0.2776;
                        if (speedi >= minvalue)
                        {
                            Statistics.TimeMoving += zeitinsec;
                        }
                        else
                        {
                            Statistics.TimePaused += zeitinsec;
                        }

                        // Climb uses a 10 m dead band measured from prevalt, which is the last
                        // altitude that was counted, not the previous point, so small drifts build
                        // up until they cross the band. prevalt starts at the first point's
                        // altitude. For example, 100, 105, 112, 104 and 99 m add 12 to AltSumUp at
                        // 112 and 13 to AltSumDown at 99, skipping the 8 m dip in between.
                        double minheight = 10;              //m höhenänderung um gezählt zu werden
                        if (i == 0)
                            prevalt = points[i].Alt;
                        double alt = points[i + 1].Alt;
                        double heightdif = alt - prevalt;
                        double absdeif = Math.Abs(heightdif);
                        if (absdeif > minheight)
                        {
                            prevalt = points[i + 1].Alt;
                            if (heightdif < 0)
                            {
                                Statistics.AltSumDown += absdeif;
                            }
                            else
                            {
                                Statistics.AltSumUp += absdeif;
                            }
                        }
                    }
                }
                // The overall average includes paused time; the moving average divides the same
                // total length by moving time only, so it is never lower when both are set. Both
                // are in km/h, as the points' speeds.
                if (DurationSeconds > 0)
                    Statistics.SpeedAvg = LengthMeters / DurationSeconds * 3.6;
                if (Statistics.TimeMoving > 0)
                    Statistics.SpeedAvgMoving = LengthMeters / Statistics.TimeMoving * 3.6;
            }
        }


        /// <summary>
        /// add other statistic data to self (like points, dates, lengthmeter)
        /// </summary>
        /// <param name="otherstatistic"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Join(StatsManager otherstatistic)
        {
            // Sums length, duration and point count, and widens the start/end window. When this
            // instance is empty it takes the other's times directly, so its default
            // DateTime.MinValue start is not kept. Because DurationSeconds is a sum of parts, a
            // gap between joined parts is not counted, unlike EndTime minus StartTime.
            if (otherstatistic == null)
                return;
            if (CountPoints == 0)
            {
                StartTime = otherstatistic.StartTime;
                EndTime = otherstatistic.EndTime;
            }
            else
            {
                if (otherstatistic.StartTime < StartTime)
                    StartTime = otherstatistic.StartTime;
                if (otherstatistic.EndTime > EndTime)
                    EndTime = otherstatistic.EndTime;
            }
            LengthMeters += otherstatistic.LengthMeters;
            DurationSeconds += otherstatistic.DurationSeconds;
            CountPoints += otherstatistic.CountPoints;
            var x = Statistics; // make sure exists
            Statistics.Join(otherstatistic.Statistics);
        }


        /// <summary>
        /// Chooses a text by case. No points gives the empty text, and one point gives a fixed
        /// sentence with its local time. Routes get the route format. Tracks get the track format
        /// plus the extended moving/paused/speed/climb part, and a zero-duration track shows "-"
        /// for the time fields.
        /// </summary>
        public string Summary
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (CountPoints == 0)
                    return AppResources.TextEmpty;
                if (CountPoints == 1)
                    return "One point at " + StartTime.ToLocalTime().ToString();
                if (isroute)
                {
                    string s = string.Format(AppResources.TextRouteSummary,
                     CountPoints,
                     Units.ToStringDist(LengthMeters),
                     Units.ToStringDuration(DurationSeconds, true),
                     StartTime.ToLocalTime().ToString());
                    return s;
                }
                else
                {
                    if (DurationSeconds == 0)
                    {
                        string s = string.Format(AppResources.TextTrackSummary,
                        CountPoints,
                        Units.ToStringDist(LengthMeters),
                        "-",
                        "-") + ", " + string.Format(AppResources.TextTrackSummaryEx,
                        "-",
                        "-",
                        "-",
                        Units.ToStringAlt(Statistics.AltSumUp),
                        Units.ToStringAlt(Statistics.AltSumDown));
                        return s;
                    }
                    else
                    {
                        string s;
                        s = string.Format(AppResources.TextTrackSummary,
                        CountPoints,
                        Units.ToStringDist(LengthMeters),
                        Units.ToStringDuration(DurationSeconds, true),
                        StartTime.ToLocalTime().ToString() + ", End " + EndTime.ToLocalTime().ToString());
                        s += ", " + string.Format(AppResources.TextTrackSummaryEx,
                        Units.ToStringDuration(Statistics.TimeMoving, true),
                        Units.ToStringDuration(Statistics.TimePaused, true),
                        Units.ToStringSpeed(Statistics.SpeedAvg),
                        Units.ToStringAlt(Statistics.AltSumUp),
                        Units.ToStringAlt(Statistics.AltSumDown));
                        return s;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StatsManager(IMark mark)
        {

            // Rebuilds rough totals by splitting the mark's stored Summary at commas and reading
            // lengths as kilometres times 1000. A route with two parts takes its length from the
            // first part and its count from the second. A route with three or more parts takes its
            // count from the third. A track takes its count from the first part and its length
            // from the second. For example, the route text "12.5, 340" gives 12500 m and 340
            // points if the Units parsers accept the parts. Parse exceptions are swallowed and
            // leave whatever was already set. mark must not be null, because the check runs before
            // the try.
            if (String.IsNullOrEmpty(mark.Summary))
                return;
            try
            {
                string[] beschr = mark.Summary.Split(',');
                if ((mark as Route) != null)
                {
                    isroute = true;
                    if (beschr.Length == 2)
                    {
                        CountPoints = Units.StringToInt(beschr[1]);
                        LengthMeters = Units.StringToDouble(beschr[0]) * 1000;
                    }
                    if (beschr.Length >= 3)
                    {
                        CountPoints = Units.StringToInt(beschr[2]);
                        LengthMeters = Units.StringToDouble(beschr[0]) * 1000;
                    }
                }
                else if ((mark as Track) != null)
                {
                    if (beschr.Length >= 2)
                    {
                        CountPoints = Units.StringToInt(beschr[0]);
                        LengthMeters = Units.StringToDouble(beschr[1]) * 1000;
                    }
                }
            }
            catch (Exception )
            {
            }


        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateTrackStatistic(IMarkEx markex)
        {
            UpdateTrackStatistic(markex.Mark, markex.Track);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UpdateTrackStatistic(IMark mark, Segments points)
        {
            // calculate new mark stats
            var stats = new StatsManager(points);
            // Building the instance also rewrites the points' running fields. Summary is compared
            // before it is assigned, so the return value tells whether the regenerated text
            // differs from the old one.
            bool changed = mark.Summary != stats.Summary;
            mark.Summary = stats.Summary;
            // save them to mark
            stats.CopyStatistics(mark as IStatistic);
            return changed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateTrackStatisticAddNewPoint(IMarkEx markex)
        {
            IStatistic stats = markex.Mark as IStatistic;
            // With fewer than two stored points a full recompute runs. Otherwise only the final
            // pair of track points is added to the stored distance and duration, and CountPoints
            // is set to the track's count. For example, with 5 stored points and a track now
            // holding 6, the leg between indices 4 and 5 is added. Speed, altitude and the other
            // Statistics values are not updated on this path, and the mark must implement
            // IStatistic.
            if (stats.CountPoints < 2)
            {
                UpdateTrackStatistic(markex);
            }
            else
            {
                int pos = markex.Track.CountPoints;
                IMarkPoint prev = markex.Track.GetPoint(pos - 2);
                IMarkPoint actual = markex.Track.GetPoint(pos - 1);
                double dist = Calculations.CalcDistanceMeter(prev.Coordinate, actual.Coordinate);
                double sec = (actual.Datetime - prev.Datetime).TotalSeconds;
                stats.DurationSeconds += sec;
                stats.LengthMeters += dist;
                stats.CountPoints = pos;
            }
            // This overwrites the Summary in both branches, including the one the full recompute
            // just set. It uses the plain track format with the first track point's local time and
            // leaves out the extended part that the Summary property adds.
            markex.Mark.Summary = string.Format(AppResources.TextTrackSummary,
                        stats.CountPoints,
                        Units.ToStringDist(stats.LengthMeters),
                        Units.ToStringDuration(stats.DurationSeconds, true),
                        markex.Track.FirstPoint.Datetime.ToLocalTime());
        }

        /// <summary>
        /// Make label for track/route based on markstyle settings
        /// </summary>
        /// <param name="markex"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetLabel(IMarkEx markex)
        {
            // Adds one line for each flag set in the mark's style, always in the order area,
            // length, point count, duration. For example, the Length and Duration flags give a
            // distance line followed by a duration line. The values are the mark's stored figures,
            // and the mark must implement both IMarkStyle and IStatistic.
            var label = string.Empty;
            var flags = (markex.Mark as IMarkStyle).MarkStyleEx.LabelStatsFlags;
            IStatistic stats = markex.Mark as IStatistic;
            if (flags.HasFlag(eStatisticFlags.Area))
                HelperX.AddLine(ref label, Units.ToStringArea(stats.Statistics.Area));
            if (flags.HasFlag(eStatisticFlags.Length))
                HelperX.AddLine(ref label, Units.ToStringDist(stats.LengthMeters));
            if (flags.HasFlag(eStatisticFlags.CountPoints))
                HelperX.AddLine(ref label, "#" + stats.CountPoints);
            if (flags.HasFlag(eStatisticFlags.Duration))
                HelperX.AddLine(ref label, Units.ToStringDuration(stats.DurationSeconds, true));
            return label;
        }

        /// <summary>
        /// Both are set from the first point's type by the Segment constructor, and isroute is also
        /// set by the IMark constructor. isroute switches the Summary format and skips the
        /// moving/paused and climb pass, while istrack controls whether heart-rate and step values
        /// are collected.
        /// </summary>
        private bool isroute = false;
        private bool istrack = false;
    }
}
