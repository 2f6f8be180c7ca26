/*
 * Converts macOS Foundation and CoreLocation values into the app's own types: NSDate to and from
 * DateTime, and a CLLocation into a Coordinate. Cord2Cord reads the location's timestamp through
 * NSDateToDateTime, so the result is in local time.
 */
using CoreGraphics;
using CoreLocation;
using Foundation;
using kG;
using LanraVia;
using LanraVia.Geo;
using System;
using AppKit;

namespace BelviVo.Native
{
    public class AppConverters
    {
        public AppConverters()
        {
                        pya.KLDsXz();
        }
        /// <summary>
        /// SecondsSinceReferenceDate counts from 2001-01-01 UTC; the seconds are added to that epoch
        /// and the result is converted to local time.
        /// </summary>
        public static DateTime NSDateToDateTime(NSDate date)
        {
// NSDate has wrong DateTime format
            return TimeZone.CurrentTimeZone.ToLocalTime(
              new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(date.SecondsSinceReferenceDate));
        }
        public static NSDate DateTimeToNS(DateTime dt)
        {
            // An Unspecified value is relabelled as UTC without shifting its clock time, so the
            // cast below reads it as UTC.
            if (dt.Kind == DateTimeKind.Unspecified)
            {
                dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
            }
            return (NSDate)dt;
        }
        public static Coordinate Cord2Cord(CLLocation loc)
        {
            Coordinate coord = new Coordinate(loc.Coordinate.Latitude, loc.Coordinate.Longitude, loc.Altitude);
            // CLLocation reports metres per second, with a negative value when unknown; times 3.6
            // gives km/h, so 10 m/s becomes 36 and unknown becomes 0.
            coord.Speed = loc.Speed >= 0 ? loc.Speed * 3.6 : 0;
            // A negative course means no valid heading and is stored as 0.
            coord.Course = loc.Course >= 0 ? loc.Course : 0;
            coord.Datetime = NSDateToDateTime(loc.Timestamp);
            coord.More.HorizontalAccuracy = loc.HorizontalAccuracy;
            coord.More.VerticalAccuracy = loc.VerticalAccuracy;
            return coord;
        }
    }
}
