using System;

namespace LanraVia.Db.Statistic
{
    /// <summary>
    /// A mark that keeps its statistic values (track, route, drawing).
    /// </summary>
    public interface IStatistic
    {
        double LengthMeters { get; set; }
        double DurationSeconds { get; set; }
        DateTime StartTime { get; set; }
        int CountPoints { get; set; }
        Statistics Statistics { get; set; }
    }
}
