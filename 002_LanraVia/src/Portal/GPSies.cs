/*
 * Searches gpsies.com for tracks in the area around the search center and turns each track of the
 * XML answer into a TrackEx of one point. Search builds the request from the job's area, limit and
 * phrase, stores it in the job, downloads it and hands the text to ParseData; a failed download
 * becomes a result holding only the error. FullDataDownloaded is the later step that swaps such a
 * track for the first track of its downloaded GPX.
 */
using Lang = LanraVia.Localization.AppResources;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace LanraVia.Portal
{
    /// <summary>
    /// Tracks of the gpsies.com track portal in an area. A found track holds only its start point
    /// and waits with its download address in Source (flag NeedDownloadingFullData) until
    /// OnlinePortal downloads its GPX.
    /// </summary>
    public class GPSies : IOnlinePortal
    {
        /// <summary>
        /// The bounding box goes in the order west, south, east, north, and the limit takes the
        /// job's MaxResults.
        /// </summary>
        const string Url = "https://www.gpsies.com/api.do?key={0}&BBOX={1},{2},{3},{4}&limit={5}&filetype=gpxTrk";

        public string Description => "GPSies.com";

        public List<Category> Categories => new List<Category>()
        {
            new Category() { Key = "gpsies", Label = "GPSies", Icon = "gpsies" },
        };

        public List<Category> Categories2 => null;

        public string Label2 => "";

        async Task<SearchResults> IOnlinePortal.Search(SearchJob thissearch)
        {
            // A zero radius or an unusable center gives no area to search, so no request is sent.
            if (thissearch.Radius_meter == 0 || Coordinate.IsCoordinateOk(thissearch.Center) == false)
                return new SearchResults() { ErrorMessage = Lang.SarchErrorNoArea };

            var la = new LocationArea(thissearch.Center, thissearch.Radius_meter);
            var url = string.Format(Url, "YOUR_API_KEY", Units.FormatDouble5US(la.West), Units.FormatDouble5US(la.South),
                Units.FormatDouble5US(la.East), Units.FormatDouble5US(la.North), thissearch.MaxResults);
            // The phrase is escaped so that spaces or an ampersand in it cannot break the query.
            if (!string.IsNullOrEmpty(thissearch.Phrase))
                url += "&searchText=" + Uri.EscapeDataString(thissearch.Phrase);
            // The address is kept in the job before downloading, so the job shows the exact
            // request made.
            thissearch.Url = url;

            var result = await HelperWeb.DownloadAsyncResult(thissearch.Url, HelperWeb.eWhat.text);
            var r = result.IsOk ? ParseData(result.ResultAsString) : new SearchResults() { ErrorMessage = result.ErrorMessage };
            // The job's Tag is copied to the results, so they carry the same tag as the job that
            // asked for them.
            r.Tag = thissearch.Tag;
            return r;
        }

        SearchResults ParseData(string xml)
        {
            var result = new SearchResults() { Marks = new List<IMarkEx>() };
            try
            {
                foreach (var t in XDocument.Parse(xml).Descendants("track"))
                {
                    // A missing element reads as an empty string, so the Trim and the joins below
                    // never meet null.
                    Func<string, string> v = name => (string)t.Element(name) ?? "";
                    var track = new Track
                    {
                        Name = v("title").Trim(),
                        Info = (v("description") + "<br>\n" + HelperX.HtmlLink("https://www.gpsies.com/map.do?fileId=" + v("fileId"), "GPSies", false)).ToHtml(false),
                        Source = v("downloadLink"),
                        Flags = EnumsConsts.AppInfoFlags.NeedDownloadingFullData
                    };
                    var trackex = new TrackEx(track, null);
                    trackex.AppendPoint(new Coordinate(Units.StringToDouble(v("startPointLat")), Units.StringToDouble(v("startPointLon"))), true, 0);
                    result.Marks.Add(trackex);
                }
            }
            catch (Exception ex)
            {
                // Malformed XML stops the loop here; tracks read before it stay in Marks next to
                // the error message.
                result.ErrorMessage = HelperX.CreateExeptionMessage(ex);
            }
            return result;
        }

        /// <summary>
        /// Puts the points of the downloaded GPX into the track and clears its download address.
        /// Null when done, else the error.
        /// </summary>
        public static string FullDataDownloaded(IMarkEx markex, string data)
        {
            try
            {
                var sm = new GpxManager();
                // Wait blocks until the GPX is read; any failure comes out of it as an exception,
                // which the catch below turns into the returned message.
                sm.Read(data).Wait();
                // Only the first track of the GPX is used; any further tracks or waypoints in it
                // are dropped.
                var downloaded = sm.Marks.OfType<TrackEx>().FirstOrDefault();
                if (downloaded == null)
                    throw new Exception("Error reading gpx");
                (markex as TrackEx).Track = downloaded.Track;
                // Clearing Source and the flag marks the track as complete.
                markex.Mark.Source = null;
                markex.Mark.Flags = HelperX.FlagClear(markex.Mark.Flags, EnumsConsts.AppInfoFlags.NeedDownloadingFullData);
            }
            catch (Exception ex)
            {
                return HelperX.CreateExeptionMessage(ex, false, null);
            }
            return null;
        }
    }
}
