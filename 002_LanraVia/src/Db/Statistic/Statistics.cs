using System;
using System.Collections.Generic;
using LanraVia.Localization;
using static LanraVia.Db.EnumsConsts;

namespace LanraVia.Db.Statistic
{
    /// <summary>
    /// The statistic values of a track or route beyond length, duration and count; a mark keeps
    /// them as xml (StatisticsXml). A value of 0 means not known.
    /// </summary>
    public class Statistics
    {
        public double Area { get; set; }
        public double SpeedMin { get; set; }
        public double SpeedMax { get; set; }
        public double SpeedAvg { get; set; }
        public double SpeedAvgMoving { get; set; }
        public double TimeMoving { get; set; }
        public double TimePaused { get; set; }
        public int AltMin { get; set; }
        public int AltMax { get; set; }
        public double AltSumUp { get; set; }
        public double AltSumDown { get; set; }
        public int HeartbeatsMin { get; set; }
        public int HeartbeatsMax { get; set; }
        public int HeartbeatsAvg { get; set; }
        public int StepsMin { get; set; }
        public int StepsMax { get; set; }
        public int StepsAvg { get; set; }
        public int TotalCalories { get; set; }
        public string Sport { get; set; }

        public Statistics Clone()
        {
            return MemberwiseClone() as Statistics;
        }

        /// <summary>
        /// Adds the values of another part of the same mark: minima and maxima are widened, times,
        /// sums, area and calories added; the averages are kept where the other has none.
        /// </summary>
        public void Join(Statistics other)
        {
            if (other == null)
                return;
            Area += other.Area;
            SpeedMin = HelperX.MinIfNotNull(SpeedMin, other.SpeedMin);
            SpeedMax = Math.Max(SpeedMax, other.SpeedMax);
            TimeMoving += other.TimeMoving;
            TimePaused += other.TimePaused;
            AltMin = HelperX.MinIfNotNull(AltMin, other.AltMin);
            AltMax = Math.Max(AltMax, other.AltMax);
            AltSumUp += other.AltSumUp;
            AltSumDown += other.AltSumDown;
            HeartbeatsMin = HelperX.MinIfNotNull(HeartbeatsMin, other.HeartbeatsMin);
            HeartbeatsMax = Math.Max(HeartbeatsMax, other.HeartbeatsMax);
            StepsMin = HelperX.MinIfNotNull(StepsMin, other.StepsMin);
            StepsMax = Math.Max(StepsMax, other.StepsMax);
            TotalCalories += other.TotalCalories;
            if (SpeedAvg == 0) SpeedAvg = other.SpeedAvg;
            if (SpeedAvgMoving == 0) SpeedAvgMoving = other.SpeedAvgMoving;
            if (HeartbeatsAvg == 0) HeartbeatsAvg = other.HeartbeatsAvg;
            if (StepsAvg == 0) StepsAvg = other.StepsAvg;
            if (string.IsNullOrEmpty(Sport)) Sport = other.Sport;
        }

        /// <summary>
        /// The values a track label can show (StatsManager.GetLabel).
        /// </summary>
        public static Dictionary<eStatisticFlags, string> TrackStatFlagsLabels => new Dictionary<eStatisticFlags, string>
        {
            { eStatisticFlags.Length, AppResources.TextLength },
            { eStatisticFlags.Duration, AppResources.TextDuration2 },
            { eStatisticFlags.CountPoints, AppResources.TextPoints },
            { eStatisticFlags.Area, AppResources.TextArea },
        };

        /// <summary>
        /// A route label has no area.
        /// </summary>
        public static Dictionary<eStatisticFlags, string> RouteStatFlagsLabels => new Dictionary<eStatisticFlags, string>
        {
            { eStatisticFlags.Length, AppResources.TextLength },
            { eStatisticFlags.Duration, AppResources.TextDuration2 },
            { eStatisticFlags.CountPoints, AppResources.TextPoints },
        };
    }
}
