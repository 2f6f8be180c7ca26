/*
 * Sends my location to a REST location service as JSON and reads back the locations others share,
 * turning them into waypoints and track points. Every request goes through Send, which turns
 * success, failure or an exception into an AzureResult instead of throwing. Each public call
 * stores its result in LastResult, so the property reflects only the most recent call. The
 * waypoints made by GetAllShared carry a Source of "QVM_Azure,<name>", from which UpdateWaypoint
 * and DownloadTrack recover the name to query again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Geo;
using Newtonsoft.Json;

namespace LanraVia.Live.Azure
{
    /// <summary>
    /// Client of the location sharing service: posts my location under my record and reads the
    /// locations others share with me.
    /// </summary>
    public class AzureRestClient : ILiveLocation
    {
        /// <summary>
        /// Base of every request: PUT adds "/" and the escaped record id, GET adds "?keys=" and the
        /// key list.
        /// </summary>
        const string ApiUrl = "https://YOUR_LOCATION_SHARING_HOST/api/locations";

        /// <summary>
        /// The result of the last call.
        /// </summary>
        public AzureResult LastResult { get; private set; } = new AzureResult();

        /// <summary>
        /// Updates my existing record with location and message.
        /// </summary>
        public async Task<bool> ShareMyLocation(string recordid, Coordinate location, int unused, string message)
        {
            // Without a record id no request is made and false is returned.
            if (string.IsNullOrEmpty(recordid))
            {
                LastResult = new AzureResult { Status = "No record to update", Done = true };
                return false;
            }
            var record = new LocationRecordShort { Location = ToLocation(location), Message = message };
            // Only location and message go out in this form; the int argument is not sent.
            LastResult = await Send(HttpMethod.Put, ApiUrl + "/" + Uri.EscapeDataString(recordid), record);
            return LastResult.Ok;
        }

        /// <summary>
        /// Posts my location under my name for the keys I share with; without a record id a new
        /// record is made, whose id the result carries. progress hears of the start and the end.
        /// </summary>
        public async Task<AzureResult> ShareMyLocation(string recordid, Coordinate location, string myid, string sharedkeys, Action<AzureResult> progress, string message)
        {
            progress?.Invoke(new AzureResult { Status = "Sending location" });
            var record = new LocationRecordLong { Location = ToLocation(location), Name = myid, SharedWith = sharedkeys, Message = message };
            // No record id means POST, which creates a record; Send puts the id the service
            // returns into NewRecordId.
            LastResult = string.IsNullOrEmpty(recordid)
                ? await Send(HttpMethod.Post, ApiUrl, record)
                : await Send(HttpMethod.Put, ApiUrl + "/" + Uri.EscapeDataString(recordid), record);
            // progress hears the same result object that is stored and returned.
            progress?.Invoke(LastResult);
            return LastResult;
        }

        /// <summary>
        /// The locations shared under these keys.
        /// </summary>
        public async Task<AzureResult> GetSharedLocations(string keys)
        {
            // Keys are trimmed and rejoined before escaping, e.g. " anna , bob" becomes "anna,bob"
            // and then "anna%2Cbob".
            var url = ApiUrl + "?keys=" + Uri.EscapeDataString(string.Join(",", HelperAzure.SplitKeys(keys)));
            LastResult = await Send(HttpMethod.Get, url, null);
            return LastResult;
        }

        async Task<AzureResult> Send(HttpMethod method, string url, object record)
        {
            // Done is set whatever the outcome; Ok and Status tell success from failure.
            var result = new AzureResult { Done = true };
            try
            {
                using (var request = new HttpRequestMessage(method, url))
                {
                    if (record != null)
                        request.Content = new StringContent(JsonConvert.SerializeObject(record), Encoding.UTF8, "application/json");
                    // The shared short-timeout client is reused; only the request and response are
                    // disposed here.
                    using (var response = await MyHttpClient.GetInstanceShortTimeout().SendAsync(request))
                    {
                        var body = await response.Content.ReadAsStringAsync();
                        result.Ok = response.IsSuccessStatusCode;
                        result.Status = response.ReasonPhrase;
                        // The body is parsed only on success; for PUT it is ignored.
                        if (result.Ok && !string.IsNullOrEmpty(body))
                        {
                            // GET answers a list of records, POST a single record whose Id is
                            // kept.
                            if (method == HttpMethod.Get)
                                result.Locations = JsonConvert.DeserializeObject<List<LocationRecordFull>>(body);
                            else if (method == HttpMethod.Post)
                                result.NewRecordId = JsonConvert.DeserializeObject<LocationRecordFull>(body)?.Id;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Timeouts, network errors and malformed JSON all end here, with the exception
                // message as Status.
                result.Ok = false;
                result.Status = ex.Message;
            }
            return result;
        }

        static string ToLocation(Coordinate c)
        {
            // Joined as "lat,lon,alt"; FromLocation reads the same order back.
            return Units.FormatDouble5US(c.Latitude) + "," + Units.FormatDouble5US(c.Longitude) + "," + Units.FormatDouble5US(c.Altitude);
        }

        static void FromLocation(string location, Waypoint wp)
        {
            // Null reads as empty; with fewer than two parts the waypoint is left as it was, and
            // altitude is optional, e.g. "47.1,8.5" sets Lat and Lon but keeps Alt.
            var parts = (location ?? "").Split(',');
            if (parts.Length < 2) return;
            wp.Lat = Units.StringToDouble(parts[0]);
            wp.Lon = Units.StringToDouble(parts[1]);
            if (parts.Length > 2) wp.Alt = Units.StringToDouble(parts[2]);
        }

        #region ILiveLocation

        public async Task<List<Waypoint>> GetAllShared(string key, ReportProgressDelegate reportprogress)
        {
            // Busy is reported before the request, then either Error with the status or Done.
            reportprogress?.Invoke("", eReportStatus.Busy, 0);
            var result = await GetSharedLocations(key);
            // A successful call with an empty body leaves Locations null and is treated as a
            // failure, so null is returned rather than an empty list.
            if (!result.Ok || result.Locations == null)
            {
                reportprogress?.Invoke(result.Status, eReportStatus.Error, 0);
                return null;
            }
            reportprogress?.Invoke("", eReportStatus.Done, 0);
            return result.Locations.Select(r =>
            {
                // The Source prefix lets LiveLocation.GetServer find this client again from the
                // waypoint.
                var wp = new Waypoint
                {
                    Name = r.Name,
                    Info = r.Message,
                    Datetime = r.Updated,
                    Source = eLiveLocationServer.QVM_Azure.ToString() + "," + r.Name,
                    Flags = Waypoint.eWaypointFlags.Source
                };
                FromLocation(r.Location, wp);
                return wp;
            }).ToList();
        }

        /// <summary>
        /// False when the service has no newer location for the waypoint.
        /// </summary>
        public async Task<bool> UpdateWaypoint(WaypointEx wpex, ReportProgressDelegate reportprogress)
        {
            var wp = (Waypoint)wpex.Mark;
            // The name is the last comma part of Source, e.g. "QVM_Azure,anna" gives "anna", which
            // is then queried as the key.
            var name = wp.Source.Split(',').Last();
            reportprogress?.Invoke("Updating " + wp.Name, eReportStatus.Busy, 0);
            var result = await GetSharedLocations(name);
            var record = result.Locations?.FirstOrDefault(r => r.Name == name);
            // A failed query, a missing record or an unchanged timestamp all give false and leave
            // the waypoint as it was.
            if (record == null || record.Updated == wp.Datetime) return false;
            FromLocation(record.Location, wp);
            wp.Info = record.Message;
            wp.Datetime = record.Updated;
            return true;
        }

        /// <summary>
        /// The service keeps only the last location, which is added when it is newer than
        /// fromdate.
        /// </summary>
        public async Task DownloadTrack(WaypointEx sourcewpex, TrackEx desttrack, DateTime fromdate, ReportProgressDelegate reportprogress)
        {
            var wp = (Waypoint)sourcewpex.Mark;
            var name = wp.Source.Split(',').Last();
            var result = await GetSharedLocations(name);
            var record = result.Locations?.FirstOrDefault(r => r.Name == name);
            // A record older than fromdate adds nothing.
            if (record == null || record.Updated < fromdate) return;
            var point = new Waypoint();
            FromLocation(record.Location, point);
            // Each call appends one new segment holding a single trackpoint, then refreshes the
            // track's statistics.
            var track = new Segment();
            track.Add(new Trackpoint { Lat = point.Lat, Lon = point.Lon, Alt = point.Alt, Datetime = record.Updated });
            desttrack.Track.Add(track);
            desttrack.UpdaeStatistik();
        }

        public string GetLabel(Waypoint wp)
        {
            // The name followed by the age of its last update.
            return $"{wp.Name} {Units.ToStringAge(wp.Datetime)}";
        }

        #endregion
    }
}
