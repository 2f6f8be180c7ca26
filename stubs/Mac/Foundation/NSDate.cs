// Stand-in for macOS's Foundation: NSDate, a moment as seconds since 2001-01-01 UTC.
using System;
using System.Globalization;

namespace Foundation
{
    public class NSDate : NSObject
    {
        static readonly DateTime ReferenceDate = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        NSDate(double seconds)
        {
            SecondsSinceReferenceDate = seconds;
        }

        public double SecondsSinceReferenceDate { get; }

        public static NSDate Now
        {
            get { return (NSDate)DateTime.UtcNow; }
        }

        public NSDate AddSeconds(double seconds)
        {
            return new NSDate(SecondsSinceReferenceDate + seconds);
        }

        /// <summary>
        /// Local and unspecified times are taken as local time.
        /// </summary>
        public static explicit operator NSDate(DateTime dt)
        {
            return new NSDate((dt.ToUniversalTime() - ReferenceDate).TotalSeconds);
        }

        public override string ToString()
        {
            return ReferenceDate.AddSeconds(SecondsSinceReferenceDate).ToString("yyyy-MM-dd HH:mm:ss +0000", CultureInfo.InvariantCulture);
        }
    }
}
