using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace LanraVia.Portal
{
    /// <summary>
    /// Tracks of the GPSies portal in the search area. A result holds start and end point and the
    /// link to its GPX, which DownloadFullData fetches when the route is opened.
    /// </summary>
    public class GPSies : IOnlinePortal
    {
        public string Description => "GPSies.com";

        public List<Category> Categories => null;

        public List<Category> Categories2 => null;

        public string Label2 => "";

        public async Task<SearchResults> Search(SearchJob thissearch)
        {
            if (thissearch.Radius_meter == 0 || !Coordinate.IsCoordinateOk(thissearch.Center))
            {
                return new SearchResults() { ErrorMessage = AppResources.SarchErrorNoArea };
            }

            var la = new LocationArea(thissearch.Center, thissearch.Radius_meter);
            var url = "https://www.gpsies.com/api.do?key=YOUR_API_KEY&BBOX="
                + Units.FormatDouble5US(la.West) + "," + Units.FormatDouble5US(la.South) + ","
                + Units.FormatDouble5US(la.East) + "," + Units.FormatDouble5US(la.North)
                + "&limit=" + thissearch.MaxResults.ToString() + "&filetype=gpx";
            if (!string.IsNullOrWhiteSpace(thissearch.Phrase))
            {
                url += "&searchText=" + Uri.EscapeDataString(thissearch.Phrase);
            }
            thissearch.Url = url;

            var result = await HelperWeb.DownloadAsyncResult(thissearch.Url, HelperWeb.eWhat.text);
            var r = result.IsOk ? ParseResult(result.ResultAsString) : new SearchResults() { ErrorMessage = result.ErrorMessage };
            r.Tag = thissearch.Tag;
            return r;
        }

        SearchResults ParseResult(string xml)
        {
            var r = new SearchResults();
            try
            {
                foreach (var t in XDocument.Parse(xml).Descendants().Where(e => e.Name.LocalName == "track"))
                {
                    Func<string, string> value = name => t.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
                    var route = new Route
                    {
                        Name = value("title")?.Trim(),
                        Info = value("description"),
                        Source = value("downloadLink"),
                        // Marks the route as one whose full data is still to be downloaded.
                        Flags = 65536
                    };
                    var routeex = new RouteEx(route, null);
                    routeex.RWPs.Add(new RouteWaypoint { Name = "Start", Lat = Units.StringToDouble(value("startPointLat")), Lon = Units.StringToDouble(value("startPointLon")) });
                    if (!string.IsNullOrEmpty(value("endPointLat")))
                    {
                        routeex.RWPs.Add(new RouteWaypoint { Name = AppResources.NaviTextDest, Lat = Units.StringToDouble(value("endPointLat")), Lon = Units.StringToDouble(value("endPointLon")) });
                    }
                    r.Marks.Add(routeex);
                }
            }
            catch (Exception ex)
            {
                r.ErrorMessage = HelperX.CreateExeptionMessage(ex, true, null);
            }
            return r;
        }

        /// <summary>
        /// Takes the downloaded GPX track as the route's track, from its first to its last point.
        /// Returns an error message, or null when done.
        /// </summary>
        public static string FullDataDownloaded(IMarkEx markex, string data)
        {
            try
            {
                var routeex = markex as RouteEx;
                var gpx = new GpxManager();
                gpx.Read(data).GetAwaiter().GetResult();
                var trackex = gpx.Marks.OfType<TrackEx>().FirstOrDefault();
                if (routeex == null || trackex == null || trackex.Track.Count == 0)
                {
                    return "Error reading gpx";
                }
                var segment = trackex.Track[0];
                (routeex.Mark as Route).Navitrack = segment.ToBlob();
                routeex.RWPs = new List<RouteWaypoint>
                {
                    new RouteWaypoint { Name = "Start", Lat = segment.First().Lat, Lon = segment.First().Lon },
                    new RouteWaypoint { Name = AppResources.NaviTextDest, Lat = segment.Last().Lat, Lon = segment.Last().Lon }
                };
                routeex.Mark.Source = null;
                routeex.Mark.Flags = HelperX.FlagClear(routeex.Mark.Flags, 65536);
                routeex.NeedFullsave = true;
                routeex.NeedRecalc = true;
            }
            catch (Exception ex)
            {
                return HelperX.CreateExeptionMessage(ex, false, null);
            }
            return null;
        }
    }
}
