/*
 * Connects live waypoints to a GPS tracking server over HTTPS. A Connection turns a
 * comma-separated source string into an endpoint, an API key and an optional device IMEI, and
 * builds the user API URL. GetAllShared fetches every object for a key and makes one Waypoint per
 * object. Each waypoint's Source holds the connection plus that object's IMEI, which lets
 * UpdateWaypoint later rebuild a Connection from it and refresh only that device's position.
 */
using LanraVia.Db;
using LanraVia.Geo;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading.Tasks;

namespace LanraVia.Live.GPSS
{
    internal class GPS_Server : ILiveLocation
    {
        /// <summary>
        /// Parsed form of a source string; Valid tells whether the string matched an accepted
        /// layout.
        /// </summary>
        internal class Connection
        {
            /// <summary>
            /// Two layouts are accepted: "GPS_Server,host,key" with an optional fourth IMEI part,
            /// or the bare "host,key". For example "GPS_Server,host,key,123" sets IMei to 123,
            /// while "host,key" leaves IMei null. Three or more parts that do not start with the
            /// server name fail both checks and end up with Valid false.
            /// </summary>
            internal Connection(string source)
            {
                //Source might be providers api or only gpss api key
                Latest = new Dictionary<string, Waypoint>();
                // Starts one day before the current UTC time.
                NewestMessage = DateTime.UtcNow.AddDays(-1);
                var parts = source.Split(',');
                if (parts.Length >= 3)
                {
                    if (parts[0] == eLiveLocationServer.GPS_Server.ToString())
                    {
                        ApiEndpoint = parts[1];
                        ApiKey = parts[2];
                        if (parts.Length >= 4)
                            IMei = parts[3];
                        Valid = true;
                        return;
                    }
                }

                if (parts.Length == 2)
                {
                    ApiEndpoint = parts[0];
                    ApiKey = parts[1];
                    Valid = true;
                    return;
                }
                Valid = false;
            }

            /// <summary>
            /// Builds the four-part layout that the constructor accepts with IMei set, so the
            /// string round-trips only if the endpoint and key contain no commas.
            /// </summary>
            internal string Source(string imei)
            {
                return eLiveLocationServer.GPS_Server+ "," + ApiEndpoint+ "," + ApiKey+ "," + imei;
            }
            internal Dictionary<string, Waypoint> Latest;                                                               //Map of most recent position [Imei] => position

            internal DateTime NewestMessage;

            internal string ApiEndpoint;                                                                                //browser endpoint

            internal string ApiKey;                                                                                     //to get information for user

            internal string IMei;                                                                                       //plus this id to get info for that platform

            internal bool Valid;

            /// <summary>
            /// Puts the key in the query string; callers append "&amp;cmd=..." to choose the
            /// request.
            /// </summary>
            internal string Url
            {
                get
                {
                    return string.Format("https://{0}/api/api.php?api=user&key={1}", ApiEndpoint, ApiKey);
                }
            }
        }

        /// <summary>
        /// Matches a JSON array of objects, as returned for the object list.
        /// </summary>
        public class GetObjectsResponse : List<GpssObject> { }
        /// <summary>
        /// Of these properties, this class reads only imei, name, plate_number, lat, lng, altitude,
        /// speed, angle and dt_tracker.
        /// </summary>
        public class GpssObject
        {
            public object group_name { get; set; }
            public string imei { get; set; }
            public string protocol { get; set; }
            public string net_protocol { get; set; }
            public string ip { get; set; }
            public string port { get; set; }
            public string active { get; set; }
            public string expire { get; set; }
            public string expire_dt { get; set; }
            public DateTime dt_server { get; set; }
            public DateTime dt_tracker { get; set; }
            public double lat { get; set; }
            public double lng { get; set; }
            public double altitude { get; set; }
            public double angle { get; set; }
            public double speed { get; set; }
            public Params _params { get; set; }
            public int loc_valid { get; set; }
            public DateTime dt_last_stop { get; set; }
            public DateTime dt_last_idle { get; set; }
            public DateTime dt_last_move { get; set; }
            public string name { get; set; }
            public string device { get; set; }
            public string sim_number { get; set; }
            public string model { get; set; }
            public string vin { get; set; }
            public string plate_number { get; set; }
            public double odometer { get; set; }
            public double engine_hours { get; set; }
            public object[] custom_fields { get; set; }
        }

        /// <summary>
        /// Device readings nested in an object; nothing in this class reads them.
        /// </summary>
        public class Params
        {
            public double gpslev { get; set; }
            public double gsmlev { get; set; }
            public double hdop { get; set; }
            public double io16 { get; set; }
            public double io175 { get; set; }
            public double io200 { get; set; }
            public double io236 { get; set; }
            public double io239 { get; set; }
            public double io240 { get; set; }
            public double io241 { get; set; }
            public double io246 { get; set; }
            public double io247 { get; set; }
            public double io252 { get; set; }
            public double io253 { get; set; }
            public double io254 { get; set; }
            public double io66 { get; set; }
            public double io67 { get; set; }
            public double io68 { get; set; }
            public double io69 { get; set; }
            public double pdop { get; set; }
        }

        /// <summary>
        /// Returns null when the request fails, the JSON does not parse, or the list is empty;
        /// otherwise it returns one waypoint per object in server order.
        /// </summary>
        public async Task<List<Waypoint>> GetAllShared(string key, ReportProgressDelegate reportprogress)
        {
            var cn = new Connection(key);
            var response = await HelperWeb.DownloadAsyncResult(cn.Url+ "&cmd=USER_GET_OBJECTS", HelperWeb.eWhat.text);
            if (response.IsOk)
            {
                var maplist = HelperX.DeserialiseJsonString<GetObjectsResponse>(response.ResultAsString, true);
                if (maplist?.Count > 0)
                {
                    var waypoints = new List<Waypoint>();
                    foreach (var item in maplist)
                    {
                        // Every waypoint gets the same arrow symbol and an opaque red colour; the
                        // Source set here is what UpdateWaypoint parses later.
                        var wp = new Waypoint()
                        {
                            Name = item.name,
                            Info = item.name+ " " + item.plate_number,
                            Lat = item.lat,
                            Lon = item.lng,
                            Alt = item.altitude,
                            Speed = item.speed,
                            Course = item.angle,
                            Datetime = item.dt_tracker,
                            Source = cn.Source(item.imei),//6 = trail + stamp
                            Flags = 6,
                            Symbol = "g16a_arrow2",
                            Color1=HelperX.Argb2Color(255, 255, 0, 0),
                        };
                        waypoints.Add(wp);
                    }
                    return waypoints;
                }
            }
            return null;
        }

        /// <summary>
        /// Shows the name followed by how old the last fix is.
        /// </summary>
        public string GetLabel(Waypoint wp)
        {
            return wp.Name + " " + wp.Datetime.ToStringAge();
        }

        /// <summary>
        /// Expects wpex.Mark to be a Waypoint whose Source came from Connection.Source, so that
        /// IMei is filled in for the request.
        /// </summary>
        public async Task<bool> UpdateWaypoint(WaypointEx wpex, ReportProgressDelegate reportprogress)
        {
            var wp=(Waypoint)wpex.Mark;
            reportprogress?.Invoke("Updating GPSS " + wp.Name, eReportStatus.Busy, 0);
            var cn=new Connection (wp.Source);
            // The IMEI follows the command after a comma, naming the device to query.
            var response = await HelperWeb.DownloadAsyncResult(cn.Url+"&cmd=OBJECT_GET_LOCATIONS,"+cn.IMei, HelperWeb.eWhat.text);
            if (response.IsOk)
            {
                // The reply is an object keyed by IMEI. With IMEI 123, {"123":{...}} loses "123":
                // and becomes {{...}}, and then the doubled braces collapse to {...}, so it parses
                // as a single GpssObject. The brace replacement applies to the whole string, not
                // just the outer pair.
                var content = response.ResultAsString.Replace("\"" + cn.IMei + "\":", "").Replace("{{","{").Replace("}}","}");
                var item = HelperX.DeserialiseJsonString<GpssObject>(content, true);
                // When parsing yields null, the method returns false and leaves the waypoint
                // unchanged.
                if (item != null)
                {
                    // Only the position, motion and fix time are overwritten; Name, Info, Source
                    // and the styling stay as GetAllShared set them.
                    wp.Lat = item.lat;
                    wp.Lon = item.lng;
                    wp.Alt = item.altitude;
                    wp.Speed = item.speed;
                    wp.Course = item.angle;
                    wp.Datetime = item.dt_tracker;

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Because the method is not async, the exception is thrown straight to the caller rather
        /// than returned inside a faulted Task.
        /// </summary>
        public Task DownloadTrack(WaypointEx sourcewpex, TrackEx desttrack, DateTime fromdate, ReportProgressDelegate reportprogress)
        {
            throw new NotSupportedException();
        }
    }
}
