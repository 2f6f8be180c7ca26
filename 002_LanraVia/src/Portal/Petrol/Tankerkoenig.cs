/*
 * Finds fuel stations inside an area and attaches current prices to them. Init loads a bundled
 * JSON station list in a background task, which fills a static R-tree of coordinates and a static
 * dictionary from uuid to Poi. GetPrices does nothing until that load has finished. It then
 * queries the R-tree, reuses prices cached in each Poi's More property, and fetches stale prices
 * from the prices web service in batches. DoList is a separate static step that turns a
 * tab-separated station file into that JSON form.
 */
using Newtonsoft.Json;
using LanraVia.Geo;
using LanraVia.Geo.RTree;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LanraVia.Portal.Petrol
{
    public class Tankerkoenig : IPetrolprices
    {
        const string LATEST = "tkstations-20230611";
        /// <summary>
        /// Cached prices older than this many minutes are fetched again in GetPrices.
        /// </summary>
        const int _maxAgeMinutes = 10;

        internal class RootobjectTk
        {
            public Station[] AllStations { get; set; }
        }
        internal class Station
        {
            public string uuid { get; set; }
            public string name { get; set; }
            public string brand { get; set; }
            public string street { get; set; }
            public string house_number { get; set; }
            public string post_code { get; set; }
            public string city { get; set; }
            public double latitude { get; set; }
            public double longitude { get; set; }
            [JsonIgnore]
            public DateTime datetime { get; set; }
            [JsonIgnore]
            public StationPrices prices { get; set; }

            public Station()
            {

            }

            /// <summary>
            /// Reads the first nine tab-separated fields in order: uuid, name, brand, street, house
            /// number, postcode, city, latitude and longitude. A line with fewer fields throws
            /// IndexOutOfRangeException.
            /// </summary>
            public Station(string line)
            {
                var toks = line.Split('\t');
                this.uuid = toks[0];
                this.name = toks[1];
                this.brand = toks[2];
                this.street = toks[3];
                this.house_number = toks[4];
                this.post_code = toks[5];
                this.city = toks[6];
                this.latitude = Units.StringToDouble(toks[7]);
                this.longitude = Units.StringToDouble(toks[8]);
            }

            /// <summary>
            /// Coordinates are narrowed to float, which keeps about seven significant digits. The
            /// label is the brand, and the info text is the address, a blank line, then an
            /// attribution.
            /// </summary>
            public Poi ToPoi()
            {
                return new Poi
                {
                    Lat = (float)(this.latitude),
                    Lon = (float)(this.longitude),
                    Label = this.brand,
                    Info = Address + Environment.NewLine + Environment.NewLine + "provided by Tankerkoenig.de",
                };
            }

            /// <summary>
            /// Both coordinates must be strictly positive, so DoList drops any station with a zero
            /// or negative latitude or longitude.
            /// </summary>
            internal bool IsOk => this.latitude > 0 && this.longitude > 0;

            public override string ToString()
            {
                return $"{this.uuid}, {this.name}, {this.brand}, {this.street}, {this.house_number}, {this.post_code}, {this.city}";
            }

            internal string Address => $"{this.name}, {this.brand}, {this.street}, {this.house_number}, {this.post_code}, {this.city}";

        }

        /// <summary>
        /// These are static, so all instances share the index and the lookup table, while _isInit
        /// and _initTask belong to each instance.
        /// </summary>
        private static RTreePointInsideRect? _rtree;
        private static Dictionary<string, Poi> ? _allStations;
        bool _isInit;
        private Task? _initTask;

        /// <summary>
        /// Returns true only after the background load has finished. The first call starts the load
        /// and returns false, and calls made while it runs also return false without starting
        /// another load.
        /// </summary>
        public bool Init(ReportProgressDelegate progress)
        {
            if (this._isInit)
                return true;

            if (this._initTask == null)
                this._initTask = Task.Run(() =>
                {
                    progress("Tankerkoenig", eReportStatus.Busy, 0);
                    var root = HelperX.DeserialiseJsonString<RootobjectTk>(HelperX.ReadTextFromResource("QvX" + ".Portal.Petrol." + LATEST + ".json"));
                    var allstations = root?.AllStations?.ToList();

                    _rtree = new RTreePointInsideRect();
                    _allStations = new Dictionary<string, Poi>();

                    foreach (var station in allstations)
                    {
                        _rtree.AddPoint(station.longitude, station.latitude, station.uuid);
                        _allStations.Add(station.uuid, station.ToPoi());
                    }


                    // Set only after both structures are filled, because GetPrices checks this
                    // flag before it reads them.
                    this._isInit = true;
                    progress("", eReportStatus.Done);
                });
            return false;
        }

        /// <summary>
        /// Builds the JSON file from the CSV with the same base name only when the JSON does not
        /// exist yet, keeping the stations that pass IsOk, and then reads the JSON back.
        /// </summary>
        public static void DoList(string root)
        {
            var pnew = Path.Combine(root, LATEST + ".json");
            if (!File.Exists(pnew))
            {
                var allstations = new List<Station>();
                var pold = Path.Combine(root, LATEST + ".csv");
                foreach (var line in File.ReadAllLines(pold, System.Text.Encoding.UTF8))
                {
                    var t = new Station(line);
                    if (t.IsOk)
                        allstations.Add(t);
                }

                var json = HelperX.SerialiseJsonString(allstations, false, Formatting.Indented, DefaultValueHandling.Ignore);
                // The list is wrapped in an AllStations object so it matches RootobjectTk when
                // read. datetime and prices carry JsonIgnore, so they are not written.
                File.WriteAllText(pnew, "{ \"AllStations\":" + json + "}");
            }


            var txt = System.IO.File.ReadAllText(pnew, System.Text.Encoding.UTF8);
            var tmp = HelperX.DeserialiseJsonString<RootobjectTk>(txt, false);
            if (tmp == null)
                return;

            var allstations2 = tmp.AllStations.ToList();

        }

        #region v2 


        private class RootobjectDetails
        {
            public bool ok { get; set; }
            public string license { get; set; }
            public string data { get; set; }
            public string status { get; set; }
            public Station station { get; set; }
        }

        private class Openingtime
        {
            public string text { get; set; }
            public string start { get; set; }
            public string end { get; set; }
        }

        private class RootobjectPrices
        {
            public bool ok { get; set; }
            public string license { get; set; }
            public string data { get; set; }
            public IDictionary<string, StationPrices> prices { get; set; }
        }

        public class StationPrices
        {
            public string status { get; set; }
            public string e5 { get; set; }
            public string e10 { get; set; }
            public string diesel { get; set; }
        }



        public async Task<List<Poi>> GetPrices(LocationArea area, ReportProgressDelegate progress, CancellationToken cancellationtoken)
        {
            var result = new List<Poi>();

            if (!this._isInit)
                return result;

            try
            {
                // Gets the uuids of stations whose stored point falls inside the requested area.
                var foundstations = _rtree.PointsInside(area);

                List<string>? stationsToDownload = new List<string>();
                foreach (var uuid in foundstations)
                    if (_allStations.TryGetValue(uuid, out var station))
                    {
                        // Stations whose More holds exactly this marker string are left out of the
                        // result.
                        if (station.More == "xxx")
                            continue;

                        result.Add(station);

                        var tmp = station.More as Petrolprice;
                        // A station is queued when it has no cached price or when OlderThen
                        // reports its price beyond _maxAgeMinutes. The queue is capped at 100, so
                        // later stale stations keep their old or missing price for this call.
                        if (tmp == null || tmp.DateTime.OlderThen(_maxAgeMinutes))
                            if (stationsToDownload.Count < 100)
                                stationsToDownload.Add(uuid);
                    }

                if (stationsToDownload.Count > 0)
                {
                    progress("Tankerkoenig", eReportStatus.Busy, 0);
                    // Sends ten ids per request, so 23 queued ids become requests of 10, 10 and 3.
                    foreach (var batch in stationsToDownload.Chunk(10))
                    {
                        // On cancellation the call returns an empty list, not partial results.
                        if (HelperX.CheckCancelRequested(cancellationtoken, "tk-requests"))
                            return new List<Poi>();

                        var xx = $"https://creativecommons.tankerkoenig.de/json/prices.php?ids={string.Join(",", batch)}&apikey=YOUR_TANKERKOENIG_API_KEY";
                        var response = await HelperWeb.DownloadAsyncResult(xx, HelperWeb.eWhat.text);
                        // A failed request stops all remaining batches, but prices from earlier
                        // batches stay cached.
                        if (!response.IsOk)
                            break;

                        var tmp = HelperX.DeserialiseJsonString<RootobjectPrices>(response.ResultAsString, false);
                        if (tmp.ok)
                            foreach (var kv in tmp.prices)
                            {
                                if (_allStations.TryGetValue(kv.Key, out var station))
                                {
                                    // The price is stored on the shared Poi, so later calls, for
                                    // this area or another, reuse it until it ages out.
                                    station.More = new Petrolprice(kv.Value.e5, kv.Value.e10, kv.Value.diesel, kv.Value.status);
                                }
                            }
                    }
                    // Runs only when something was queued. It then drops every result that still
                    // has no price, including stations whose batch failed or was never sent.
                    result.RemoveAll(p => p.More is not Petrolprice);

                }

            }
            catch (Exception ex)
            {

            }
            finally
            {
                // Runs on every path past the init check, including cancellation and exceptions,
                // so the progress display receives Done.
                progress("", eReportStatus.Done, 0);
            }


            return result;
        }

        #endregion

    }

}
