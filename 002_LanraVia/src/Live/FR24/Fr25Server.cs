/*
 * Reads live aircraft data from the Flightradar24 API, turns each flight into a waypoint,
 * refreshes a single waypoint and downloads a flight's recorded track. GetAllShared writes each
 * waypoint's Source as "Flightradar24;" plus the flight name. UpdateWaypoint and DownloadTrack
 * later split that string on ';' and take the last part, so they depend on that format.
 * DownloadTrack needs two requests in order: the flights query gives the fr24_id, and only that id
 * can fetch the track. Altitudes arrive in feet and are stored in meters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Geo;

namespace LanraVia.Live.FR24
{
    internal class Fr25Server : ILiveLocation
    {
        public class RootobjectFlight
        {
            //los datos .data[*].(flight,orig_icao,dest_icao)
            public Datum[] data { get; set; }
        }

        /// <summary>
        /// The key goes straight into the flights query. The method returns null when the response
        /// is empty, cannot be deserialised or has no entries. Otherwise it returns one waypoint
        /// per entry, in response order.
        /// </summary>
        public async Task<List<Waypoint>> GetAllShared(string key, ReportProgressDelegate reportprogress)
        {
            string response = await HelperWeb.GetJsonAsync(
                $"https://fr24api.flightradar24.com/api/flights?flights={key}",
                "Bearer YOUR_FR24_API_TOKEN"
            );
            if (!string.IsNullOrEmpty(response))
            {
                var source = HelperX.DeserialiseJsonString<RootobjectFlight>(response, true);
                if (source != null && source.data != null && source.data.Length > 0)
                {
                    List<Waypoint> lwp = new List<Waypoint>();
                    foreach (var flight in source.data)
                    {
                        // For a flight "AB123" at alt 35000, the waypoint gets Source
                        // "Flightradar24;AB123" and Alt 35000 * 0.3048 = 10668 m. Speed and course
                        // are copied unchanged.
                        Waypoint wp = new Waypoint
                        {
                            Name = flight.flight,
                            Info = GetInfo(flight),
                            Lat = flight.lat,
                            Lon = flight.lon,
                            Alt = flight.alt * 0.3048,//feet to meters
                            Speed = flight.gspeed,
                            Course = flight.track,
                            Datetime = flight.timestamp,
                            Source = eLiveLocationServer.Flightradar24.ToString()
                                + ";" + flight.flight,
                            Flags = Waypoint.eWaypointFlags.Source | Waypoint.eWaypointFlags.Moving,
                            Symbol = "fr24_aircraft",
                            Color1 = HelperX.Argb2Color(255, 255, 74, 93)
                        };
                        lwp.Add(wp);
                    }
                    return lwp;
                }
            }
            return null;
        }

        public string GetLabel(Waypoint wp)
        {
            // The label is the flight name followed by the age of the last position timestamp.
            return $"{wp.Name} {Geo.Units.ToStringAge(wp.Datetime)}";
        }

        public async Task<bool> UpdateWaypoint(WaypointEx wpex, ReportProgressDelegate reportprogress)
        {
            // If Mark is not a Waypoint, the cast throws. If Mark is null, reading Source below
            // throws a NullReferenceException.
            Waypoint wp = (Waypoint)wpex.Mark;
            string[] values = wp.Source.Split(';');
            // Split always returns at least one element, so Last never throws. A Source without
            // ';' is used whole as the flight name.
            string flight = values.Last();
            reportprogress?.Invoke("Updating Fr24 " + wp.Name, eReportStatus.Busy, 0);
            string response = await HelperWeb.GetJsonAsync(
                $"https://fr24api.flightradar24.com/api/flights?flights={flight}",
                "Bearer YOUR_FR24_API_TOKEN"
            );
            if (!string.IsNullOrEmpty(response))
            {
                var source = HelperX.DeserialiseJsonString<RootobjectFlight>(response, true);
                // Only the first entry is used if the query matches several flights. Name, Source
                // and Flags keep their earlier values.
                var flights = source?.data?.FirstOrDefault();
                if (flights != null)
                {
                    wp.Info = GetInfo(flights);
                    wp.Lat = flights.lat;
                    wp.Lon = flights.lon;
                    wp.Alt = flights.alt * 0.3048;//feet to meters
                    wp.Speed = flights.gspeed;
                    wp.Course = flights.track;
                    wp.Datetime = flights.timestamp;
                    return true;
                }
                else return false;
            }
            // An empty response and a response with no usable entry both return false, so the
            // caller cannot tell them apart.
            return false;
        }
        /// <summary>
        /// Adds the positions of the waypoint's flight since fromdate as one new segment; the
        /// flight's track is looked up by its Flightradar24 id.
        /// </summary>
        public async Task DownloadTrack(WaypointEx sourcewpex, TrackEx desttrack, DateTime fromdate, ReportProgressDelegate reportprogress)
        {
            Waypoint wp = (Waypoint)sourcewpex.Mark;
            // This parses the same "Flightradar24;flight" Source format as UpdateWaypoint, taking
            // the part after the last ';'.
            string flight = wp.Source.Split(';').Last();
            reportprogress?.Invoke("Track Fr24 " + wp.Name, eReportStatus.Busy, 0);
            string response = await HelperWeb.GetJsonAsync(
                $"https://fr24api.flightradar24.com/api/flights?flights={flight}",
                "Bearer YOUR_FR24_API_TOKEN"
            );
            if (string.IsNullOrEmpty(response)) return;
            // The first matching entry's fr24_id is the only link to its track. Without an id the
            // method returns quietly and the destination track is left unchanged.
            var id = HelperX.DeserialiseJsonString<RootobjectFlight>(response, true)?.data?.FirstOrDefault()?.fr24_id;
            if (string.IsNullOrEmpty(id)) return;

            response = await HelperWeb.GetJsonAsync(
                $"https://fr24api.flightradar24.com/api/flight-tracks?flight_id={id}",
                "Bearer YOUR_FR24_API_TOKEN"
            );
            if (string.IsNullOrEmpty(response)) return;
            // The track endpoint's answer is read as an array, and only the first element's
            // positions are used.
            var positions = HelperX.DeserialiseJsonString<RootobjectTrack[]>(response, true)?.FirstOrDefault()?.tracks;
            if (positions == null) return;

            var track = new Segment();
            // The comparison is inclusive, so a position stamped exactly at fromdate is kept. If
            // no position passes the filter, an empty segment is still appended.
            foreach (var p in positions.Where(p => p.timestamp >= fromdate))
            {
                track.Add(new Trackpoint
                {
                    Lat = p.lat,
                    Lon = p.lon,
                    Alt = p.alt * 0.3048,//feet to meters
                    Speed = p.gspeed,
                    Course = p.track,
                    Datetime = p.timestamp
                });
            }
            desttrack.Track.Add(track);
            // This is called only after the new segment has been added to desttrack.Track.
            desttrack.UpdaeStatistik();
        }

        /// <summary>
        /// The flight-tracks answer: the positions of one flight.
        /// </summary>
        public class RootobjectTrack
        {
            public string fr24_id { get; set; }
            public Datum[] tracks { get; set; }
        }

        /// <summary>
        /// The result looks like "LHR to JFK, ETA " followed by eta in the current culture's
        /// default DateTime format. A null airport code shows as empty text.
        /// </summary>
        string GetInfo(Datum flight)
        {
            return $"{flight.orig_iata} to {flight.dest_iata}, ETA {flight.eta}";
        }

        /// <summary>
        /// Flight entries and track positions share this class. alt is treated as feet wherever it
        /// is read, while gspeed and track are copied unchanged into Speed and Course.
        /// </summary>
        public class Datum //https://fr24api.flightradar24.com/docs/endpoints/data-models?v=2#position-data
        {
            public string fr24_id { get; set; }
            public string flight { get; set; }
            public string callsign { get; set; }
            public float lat { get; set; }
            public float lon { get; set; }
            public int track { get; set; }
            public int alt { get; set; }
            public int gspeed { get; set; }
            public int vspeed { get; set; }
            public int squawk { get; set; }
            public DateTime timestamp { get; set; }
            public string source { get; set; }
            public string hex { get; set; }
            public string type { get; set; }
            public string reg { get; set; }
            public string painted_as { get; set; }
            public string operating_as { get; set; }
            public string orig_iata { get; set; }
            public string orig_icao { get; set; }
            public string dest_iata { get; set; }
            public string dest_icao { get; set; }
            public DateTime eta { get; set; }
        }
    }
}
