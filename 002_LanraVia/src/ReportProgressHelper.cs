namespace LanraVia
{
    using System;
    using System.Runtime.CompilerServices;

    public class ReportProgressHelper
    {
        /// <summary>
        /// Start values make the first NewProgress pass the percent check and the first
        /// CalcTimeRemaining skip the rate.
        /// </summary>
        private static int _lastPercent = -99;
        private static long _lastCurrent = long.MaxValue;

        private static DateTime _lastReport;

        private static DateTime _lastRemaining;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NoProgress(string message,
            eReportStatus status = eReportStatus.Info,
            int percent = 0)
        {
            // do nothing
            return true;
        }

        /// <returns>
        ///   true, if new progress report should happen (2 seconds and at least 1%)
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NewProgress(int percent, int min_seconds = 2)
        {
            var now = DateTime.Now;
            // Both conditions are needed: more than min_seconds since the last report and at least
            // one percent change. State is static, so all callers share one throttle.
            if (((now - _lastReport).TotalSeconds > min_seconds) &&
                (Math.Abs(percent - _lastPercent) >= 1))
            {
                _lastReport = now;
                _lastPercent = percent;
                return true;
            }

            return false;
        }

        /// <summary>
        ///   Calculates the estimated time remaining until the current data transfer is done.
        /// </summary>
        /// <param name = "current">
        ///   How much of the current transfer is completed.
        /// </param>
        /// <param name = "total">
        ///   Total amount of the transfer.
        /// </param>
        /// <returns>
        ///   TimeSpan representing the estimated time remaining.
        ///   May display sudden shifts in transfer speed that affects the time estimate.
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static TimeSpan CalcTimeRemaining(long current, long total)
        {
            double secsRemaining = 0.0;
            // The rate needs a previous sample; on the first call or when current does not grow, 0
            // seconds is returned.
            if (current > _lastCurrent)
            {
                var elapsed = DateTime.Now - _lastRemaining;

                // Example: 500,000 bytes more after 2 seconds gives 250,000 per second; 5,000,000
                // left then gives 20 seconds.
                var transferRateBytes = (current - _lastCurrent) / elapsed.TotalSeconds;
                secsRemaining = (total - current) / transferRateBytes;
            }

            _lastRemaining = DateTime.Now;
            _lastCurrent = current;
            // hours and minutes remaining are integers.
            int hoursRemaining = 0;
            // Hours stay 0, so all time lands in minutes; 7,384 seconds becomes 123 minutes 4
            // seconds, and TimeSpan normalizes it to 2:03:04.
            int minutesRemaining = (int)secsRemaining / 60;
            int secondsRemaining = (int)secsRemaining - (3600 * hoursRemaining) - (60 * minutesRemaining);

            return new TimeSpan(hoursRemaining, minutesRemaining, secondsRemaining);
        }

        //Calculates the estimated time remaining until the current data transfer is done.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string TimeRemaining(long current, long total)
        {
            var t = CalcTimeRemaining(current, total);
            // An empty string means no estimate yet, so the first call per transfer adds nothing.
            if (t.TotalSeconds > 0.0)
            {
                return ", " + Geo.Units.ToStringDuration(t) + " ";   // "3 hours 4 minutes remaining
            }

            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DummyReportProgress(string message,
            eReportStatus status = eReportStatus.Info,
            int percent = 0)
        {
            return true;
        }
    }
}
