namespace ZensaLix.Usb
{
    using Eto.Forms;
    using LanraVia.Db;
    using LanraVia.Geo;
    using LanraVia.Gps;
    using BelviVo;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    public class GarminHelper
    {
        /// <summary>
        /// The folder of a Garmin drive that holds the device description and the GPX folders.
        /// </summary>
        public const string PathGarmin = "Garmin";
        public const string FileDeviceXml = "GarminDevice.xml";
        /// <summary>
        /// The GPX folder under PathGarmin, where a device without a description keeps its files.
        /// </summary>
        public const string FileDownloadPath = "GPX";
        /// <summary>
        /// The subfolder of the upload folder for files put there by other programs.
        /// </summary>
        public const string FolderOtherkml = "Other";
        /// <summary>
        /// The category prefixes of imported marks: the device's GPX files, its activities (TCX, FIT)
        /// and the files of FolderOtherkml.
        /// </summary>
        public const string FolderTree = "Garmin";
        public const string FolderPoi = "POI";
        public const string FolderFromOtherSource = "Other";
        /// <summary>
        /// The symbol of a received waypoint that has none: a Garmin unit's default waypoint symbol.
        /// </summary>
        public const string RoutePointName = "Flag, Blue";

        /// <summary>
        /// The start of the name of each file sent to a device.
        /// </summary>
        public static string FilePrefix => QvxApp.OemConfig.AppName + "_";

        /// <summary>
        /// The list order is the device colour index: 0 to 15 are colours and 16 is Transparent.
        /// </summary>
        private static List<Color> _trackColors;

        /// <summary>
        /// garmincoloridx must be 0 to 16. Any other value throws ArgumentOutOfRangeException.
        /// </summary>
        public static int TrackColorFromGarminIdx(int garmincoloridx)
        {
            return _trackColors[garmincoloridx].ToArgb();
        }

        /// <summary>
        /// Picks the palette entry with the smallest sum of absolute R, G and B differences. Only
        /// indexes 0 to 15 are tried, so Transparent is never returned. On a tie the lower index
        /// wins. Bytes 2, 1 and 0 of the array are read as R, G and B.
        /// </summary>
        public static int TrackColorToGarminIdx(IMarkStyle mark)
        {
            byte[] argb = LanraVia.HelperX.Color2Argb(mark.Color1);
            int mindist = int.MaxValue;
            int minidx = 0;
            for (int i = 0; i <= 15; i++)
            {
                int r = argb[2] - _trackColors[i].R;
                int g = argb[1] - _trackColors[i].G;
                int b = argb[0] - _trackColors[i].B;
                int dist = Math.Abs(r) + Math.Abs(g) + Math.Abs(b);
                if (dist < mindist)
                {
                    mindist = dist;
                    minidx = i;
                }
            }

            return minidx;
        }

        static GarminHelper()
        {
            List<Color> list;

            // Do not reorder these entries: the indexes are exchanged with the device.
            list = new List<Color>();
            list.Add(Color.Black);
            list.Add(Color.DarkRed);
            list.Add(Color.DarkGreen);
            list.Add(Color.DarkOrange);
            list.Add(Color.DarkBlue);
            list.Add(Color.DarkMagenta);
            list.Add(Color.DarkCyan);
            list.Add(Color.LightGray);
            list.Add(Color.DarkGray);
            list.Add(Color.Red);
            list.Add(Color.Green);
            list.Add(Color.Yellow);
            list.Add(Color.Blue);
            list.Add(Color.Magenta);
            list.Add(Color.Cyan);
            list.Add(Color.White);
            list.Add(Color.Transparent);

            _trackColors = list;
        }

        /// <summary>
        /// Limits depending on gpsdevice.
        /// </summary>
        public static GpsDeviceLimits CreateFromModel(string modeldescription)
        {
            GpsDeviceLimits limits;

            limits = new GpsDeviceLimits();

            string desc = modeldescription.ToLower();
            if (desc.Contains("nuvi") && (desc.Contains("35") || desc.Contains("55") || desc.Contains("56")))
            {
                limits.MaxRoutePts = 3403;
                limits.MaxShapingPtsBetweenVias = 125;
            }
            else
                if (desc.Contains("quest") && (desc.Contains("4") || desc.Contains("5")))
                {
                    limits.MaxRoutePts = 3403;
                    limits.MaxShapingPtsBetweenVias = 125;
                }
                else
                {
                    QvxApp.Diagnose.AddEvent("Converting Route", LanraVia.Diagnose.EventType.Warning, "Can't get limits for Garmin: " + desc + ". Applying minimal options.", false);
                    limits.MaxRoutePts = 50;
                    limits.MaxShapingPtsBetweenVias = 0;
                }

            return limits;
        }

        public static IMarkEx ConvertRoute(RouteEx routex, bool filluproutepoints, GpsDeviceLimits limits)
        {
            // The first and last waypoints become stations even when the route is returned
            // unchanged.
            routex.RWPs.First().MakeStation();
            routex.RWPs.Last().MakeStation();
            if (!filluproutepoints ||
                limits == null ||
                limits.MaxRoutePts == 0)
                return routex;

            if (routex.NeedRecalc)
                throw new Exception("Error. Non-recalculated route has to be sent: " + routex.Mark.Name);


            var rwps = routex.RWPs.Where(r => r.IsRelevant).ToList();

            var rwpx = new List<RouteWaypoint>();
            rwpx.Add(rwps.First());

            Segment track;
            List<int> trpidx2rwpidx;

            track = routex.Track.First();
            trpidx2rwpidx = track.GetTrpIdx2RwpIdx(rwps);

            // Point budget. With no shaping points allowed, the whole MaxRoutePts is used.
            // Otherwise it is legs × shaping points, e.g. 4 relevant waypoints × 125 = 375.
            int max = limits.MaxShapingPtsBetweenVias == 0 ? limits.MaxRoutePts : (rwps.Count - 1) * limits.MaxShapingPtsBetweenVias;
            int number = 1;
            // Sampling step over the first track segment, rounded up so that no more than max − 2
            // samples are taken: two points are reserved for start and end, e.g. 3000 / (375 − 2)
            // gives 9. The step is never below 5.
            int count = (track.Count + max - 3) / (max - 2);

            if (count < 5)
                count = 5;
            int trpiscovered = 1;
            // Stops before the last track point because the course is taken toward trpi + 1.
            for (int trpi = count; trpi < track.Count - 1; trpi += count)
            {
                number++;
                var trp = track[trpi];
                int rwpi = trpidx2rwpidx[trpi];
                // While the sample maps to the waypoint index already covered, a shaping point is
                // added. Otherwise the relevant waypoints passed since, up to rwpi − 1, are inserted
                // and rwpi becomes the covered index.
                if (rwpi == trpiscovered)
                {
                    var course = Calculations.CalcCourse(track[trpi].Coordinate, track[trpi + 1].Coordinate);
                    // The shaping point is moved 12 along the course toward the next track point.
                    var newco = Calculations.CalcPointDistCourse(trp.Coordinate, 12, course);
                    var rwp = new RouteWaypoint { Coordinate = newco, Symbol = "Waypoint", Name = number.ToString(), Info = "", IsIntermediatePoint = true };
                    rwpx.Add(rwp);
                    continue;
                }

                while (trpiscovered < rwpi)
                    rwpx.Add(rwps[trpiscovered++]);
            }
            // The stations after the last sample.
            while (trpiscovered < rwps.Count - 1)
                rwpx.Add(rwps[trpiscovered++]);

            rwpx.Add(rwps.Last()); // last point

            var newroute = routex.Mark.Clone as Route;

            newroute.Navitrack = null;
            newroute.IdCat = routex.Mark.IdCat;

            // The name records the limits used, e.g. "Tour-(3403, 125)-".
            newroute.Name = newroute.Name + "-(" + limits.MaxRoutePts.ToString() + ", " + limits.MaxShapingPtsBetweenVias.ToString() + ")-";


            var newrouteex = new RouteEx(newroute, routex.Viewmodel);
            newrouteex.RWPs = rwpx;
            // The clone is recalculated from the new waypoint list.
            newrouteex.ApplyAndCalcOffroadProfile(null);
            return newrouteex;
        }

        /// <summary>
        /// Unlike ConvertRoute, there is no recalculation check and the step minimum is 1. Points
        /// are moved 10. Shaping points are added only when MaxShapingPtsBetweenVias is 0;
        /// otherwise only the first and last relevant waypoints remain. Navitrack is not cleared.
        /// </summary>
        public static IMarkEx ConvertRoute_oo(RouteEx routex, GpsDeviceLimits limits)
        {
            routex.RWPs.First().MakeStation();
            routex.RWPs.Last().MakeStation();
            if (limits == null ||
                limits.MaxRoutePts == 0)
                return routex;

            var rwps = routex.RWPs.Where(r => r.IsRelevant).ToList();

            var rwpx = new List<RouteWaypoint>();
            rwpx.Add(rwps.First());

            Segment track;
            List<int> trpidx2rwpidx;

            track = routex.Track.First();
            trpidx2rwpidx = track.GetTrpIdx2RwpIdx(rwps);

            if (limits.MaxShapingPtsBetweenVias == 0)
            {
                int number = 1;
                // e.g. 1000 track points with 50 route points gives 1000 / 48 = 20.
                int count = track.Count / (limits.MaxRoutePts - 2);
                if (count == 0) count = 1;

                int trpiscovered = 1;
                for (int trpi = count; trpi < track.Count - 1; trpi += count)
                {
                    number++;
                    var trp = track[trpi];
                    int rwpi = trpidx2rwpidx[trpi];
                    if (rwpi == trpiscovered)
                    {
                        var course = Calculations.CalcCourse(track[trpi].Coordinate, track[trpi + 1].Coordinate);
                        var newco = Calculations.CalcPointDistCourse(trp.Coordinate, 10, course);
                        var rwp = new RouteWaypoint { Coordinate = newco, Symbol = "Waypoint", Name = number.ToString(), Info = "", IsIntermediatePoint = true };
                        rwpx.Add(rwp);
                        continue;
                    }

                    while (trpiscovered < rwpi)
                        rwpx.Add(rwps[trpiscovered++]);
                }
                // The stations after the last sample.
                while (trpiscovered < rwps.Count - 1)
                    rwpx.Add(rwps[trpiscovered++]);
            }

            rwpx.Add(rwps.Last()); // last point

            var newroute = routex.Mark.Clone as Route;
            newroute.IdCat = routex.Mark.IdCat;
            newroute.Name = newroute.Name + "-(" + limits.MaxRoutePts.ToString() + ", " + limits.MaxShapingPtsBetweenVias.ToString() + ")-";
            var newrouteex = new RouteEx(newroute, routex.Viewmodel);
            newrouteex.RWPs = rwpx;
            newrouteex.ApplyAndCalcOffroadProfile(null);
            return newrouteex;
        }

        /// <summary>
        /// Tracks pass through unchanged; limits is not used.
        /// </summary>
        public static IMarkEx ConvertTrack(TrackEx trackex, GpsDeviceLimits limits)
        {
            return trackex;
        }

        /// <summary>
        /// Waypoints pass through unchanged; limits is not used.
        /// </summary>
        public static IMarkEx ConvertWP(WaypointEx wpex, GpsDeviceLimits limits)
        {
            return wpex;
        }
    }
}
