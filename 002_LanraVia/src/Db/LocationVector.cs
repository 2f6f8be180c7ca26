namespace LanraVia.Geo
{
    /// <summary>
    /// Distance and course from a start point to an end point, as shown next to a mark
    /// (e.g. from the search center or my location to the mark).
    /// </summary>
    public class LocationVector
    {
        public LocationVector(Coordinate start, Coordinate end)
        {
            Start = start;
            End = end;
        }

        public Coordinate Start { get; }
        public Coordinate End { get; }

        /// <summary>
        /// 0 when one of the ends is missing.
        /// </summary>
        public double Distance => Calculations.CalcDistanceMeter(Start, End);

        public double Course => Calculations.CalcCourse(Start, End);

        /// <summary>
        /// Distance with unit and the course as wind rose; empty when one of the ends is missing.
        /// </summary>
        public string Info => Start == null || End == null ? string.Empty : Units.ToStringDistCourseRose(Distance, Course);
    }
}
