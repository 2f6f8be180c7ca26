/*
 * Downloads a daily CSV report of epidemic figures, imports it into CovidData records and shows
 * them as map markers with history charts. Init creates the two renderers and keeps the mark. The
 * first PrepareZoomAsync with no data runs DownloadAndImport, which fills _data and calls update.
 * update groups the records by country, builds one waypoint per country found by name, and
 * replaces the icon renderer's marks. The static Mode is shared by every instance, and it picks
 * whether confirmed, recovered or death figures drive each marker's value, percent, size and
 * colour.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelviVo;
using LanraVia;
using LanraVia.Db;
using System.Drawing;
using System.Drawing.Drawing2D;
using SylaNor.Maps.World;
using SylaNor.Maps.Scene;
using LanraVia.Geo;
using LanraVia.Xy;

namespace SylaNor.Maps.Source.Covid19
{
    public class GlobalCasesLayer : VectorMapSource
    {
        /// <summary>
        /// Each pair maps a CSV column header (Item1) to the name of the CovidData property that
        /// receives it (Item2). ImportCsv gets this list as it stands.
        /// </summary>
        List<Tuple<string, string>> JH_CsvToMarkMapping = new List<Tuple<string, string>>
        {
            new Tuple<string, string>("Country/Region", nameof(CovidData.CountryRegions)),
            new Tuple<string, string>("Province/State",nameof(CovidData.ProvinceState)),
            new Tuple<string, string>("Latitude", nameof(CovidData.Lat)),
            new Tuple<string, string>("Confirmed", nameof(CovidData.Confirmed)),
            new Tuple<string, string>("Longitude",nameof(CovidData.Lon)),
            new Tuple<string, string>("Deaths", nameof(CovidData.Deaths)),
            new Tuple<string, string>("Recovered", nameof(CovidData.Recovered)),
            new Tuple<string, string>("Last_Update", nameof(CovidData.Datetime)),
        };

        /// <summary>
        /// Cleaned up and invalidated on each update. Created in Init, so update must not run
        /// before Init.
        /// </summary>
        WaysRenderer _renderer = null;
        /// <summary>
        /// Holds the current markers. update clears it and refills it on each run, and
        /// UpdateMarksAsync queries it for hits.
        /// </summary>
        MapmarksRendererWorld _iconRenderer = null;
        /// <summary>
        /// Serialises update runs, so one run's ClearAll and AddMarks cannot interleave with
        /// another's.
        /// </summary>
        readonly object _updateLock = new object();

        // This Layer get the data realtime directly from the source, so no need to save them to the database

        List<CovidData> _data;

        /// <summary>
        /// Returns the localised label for the current Mode. Any value other than the three handled
        /// cases returns the literal "ERROR".
        /// </summary>
        static internal string Mode_String()
        {
            switch (Mode)
            {
                case eMode.Cases:
                    return Localization.Text("Confirmed Cases");
                case eMode.Recovered:
                    return Localization.Text("Recovered");
                case eMode.Deaths:
                    return Localization.Text("Deaths");
                default:
                    return "ERROR";
            }
        }
        /// <summary>
        /// Matches marks by name against the same name used for JH_Drawing and the icon renderer.
        /// </summary>
        public static bool IsJohnsHopkins(LanraVia.Db.IMark a) { return a.Name == "Epi-demic (Johns Hopkins)"; }
        /// <summary>
        /// Static, so a change applies to every layer instance, but only when update next rebuilds
        /// the markers.
        /// </summary>
        public static eMode Mode { get; set; }

        /// <summary>
        /// Set on each Init. Because it is static, the most recently initialised layer's mark is
        /// the one kept.
        /// </summary>
        public static LanraVia.Db.IMarkEx MarkexForUpdate { get; set; }
        /// <summary>
        /// Built once, when the type is initialised, from the Drawing that JH_Drawing returns, with
        /// a CadetBlue style.
        /// </summary>
        public static LanraVia.Db.DrawingEx JH_DrawingEx { get; } = new DrawingEx(JH_Drawing, null, new Style(Color.CadetBlue.ToArgb(), true));
        /// <summary>
        /// Each access builds a new Drawing object, so two reads never return the same instance.
        /// </summary>
        private static LanraVia.Db.Drawing JH_Drawing
        {
            get
            {
                return new LanraVia.Db.Drawing()
                {
                    Name = "Epi-demic (Johns Hopkins)",
                    Info = "Open source: Epidemic database connection to Johns Hopkins University",
                    Source = "https://raw.githubusercontent.com/CSSEGISandData/COVID-19/master/csse_covid_19_data/csse_covid_19_daily_reports/04-25-2020.csv",
                    Layer = 10001,
                    Flags = -2147483056,
                }; ;
            }
        }

        public override int DrawOrder { get { return 1000; } }// after icon store

        /// <summary>
        /// Allows every zoom level from 0 to 32. Both renderers are registered with AddUnique, so a
        /// repeated Init does not add duplicates. base.Init runs last.
        /// </summary>
        public override void Init(LanraVia.Db.IMarkEx marke, IMapControlQvx1 mapControl, ReportProgressDelegate report)
        {
            MinLevel = 0;
            MaxLevel = 32;

            _renderer = new WaysRenderer(mapControl);
            RenderObjectTools.AddUnique(RenderObjectsWorld, _renderer);
            _iconRenderer = new MapmarksRendererWorld(mapControl, "Epi-demic (Johns Hopkins)");
            RenderObjectTools.AddUnique(RenderObjectsWorld, _iconRenderer);


            MarkexForUpdate = marke;
            base.Init(marke, mapControl, report);
        }

        /// <summary>
        /// Only a change of centre rebuilds the markers. update starts its own task, so this call
        /// returns at once.
        /// </summary>
        public override void MarkChanged(IMarkEx mark, LanraVia.Db.WhatsChanging whatwaschanged)
        {
            if (whatwaschanged == WhatsChanging.Center)
            {
                Task.Run(() => update());
            }
        }

        /// <summary>
        /// Downloads only while _data is null. DownloadAndImport catches its own exceptions, so a
        /// failed download still unblocks progress and leaves _data null, and the next zoom tries
        /// again.
        /// </summary>
        protected async override Task PrepareZoomAsync(CancellationToken cancellationtoken, IGraphicsRendererImg32 graphics)
        {
            if (_data == null)
            {
                _reportProgress("Downloading Epi-demic (Johns Hopkins) " + MarkEx.Mark.Name, LanraVia.eReportStatus.BlockProgress, 0);
                await DownloadAndImport();
                _reportProgress("", LanraVia.eReportStatus.UnBlockProgress, 0);
            }
            await base.PrepareZoomAsync(cancellationtoken, graphics);
        }

        /// <summary>
        /// Downloads the report to a local file and imports it into _data, then calls update to
        /// display it. The file name combines the URL's file name, the current timestamp and a
        /// six-hour slot: at 14:xx the slot is 14 / 6 = 2. The download runs when the file is
        /// missing or shorter than 100 bytes. Any exception goes to Helper.ExceptionHandler, and
        /// _data then keeps its earlier value.
        /// </summary>
        async Task DownloadAndImport()
        {
            try
            {
                // Split the day in 4 time slots of six hours, the actual time slot is passed as var slot
                int slot = DateTime.Now.Hour / 6;
                // File/directory to save file
                string fn = Path.GetFileNameWithoutExtension("https://raw.githubusercontent.com/CSSEGISandData/COVID-19/master/csse_covid_19_data/csse_covid_19_daily_reports/04-25-2020.csv") + "_" + DateTime.Now.ToString("_MM-dd-yyyy_HH-mm-ss") + "_" + slot.ToString() + Path.GetExtension("https://raw.githubusercontent.com/CSSEGISandData/COVID-19/master/csse_covid_19_data/csse_covid_19_daily_reports/04-25-2020.csv");
                // The file is stored under the application's downloads directory.
                string filename = Path.Combine(QvxApp.DownloadsDir, fn);
                // Download file, if it does not exist or smaller than 100 bytes
                if (!File.Exists(filename) || new FileInfo(filename).Length < 100)
                {
                    // Download it directly into a file
                    using (var fs = File.Create(filename))
                    {
                        // The using block closes the stream before the existence check and the
                        // import read the file.
                        await HelperWeb.DownloadFile("https://raw.githubusercontent.com/CSSEGISandData/COVID-19/master/csse_covid_19_data/csse_covid_19_daily_reports/04-25-2020.csv", fs, null, false);
                    }
                }
                // No file? Stop here.
                if (!File.Exists(filename))
                    return;

                // If file exists, import it
                _data = await (new CsvImporter(_reportProgress, new CsvImporter.Settings())).ImportCsv<CovidData>(filename, JH_CsvToMarkMapping);

                // Then show it
                update();
            }
            catch (Exception e)
            {
                Helper.ExceptionHandler(e, false, null);
            }
        }

        /// <summary>
        /// Builds five chart curves from History, one point per entry. They are cumulative
        /// confirmed (Item2), daily confirmed percent (Item5, hidden), recovered (Item3), deaths
        /// (Item4) and daily death percent (Item7, hidden). The cast to int truncates percents, so
        /// 12.7 plots as 12.
        /// </summary>
        List<CurveData> GetCurveData(CovidData d)
        {
            var curves = new List<CurveData>();

            var cName = Localization.Text("Cases (new cases each day)");
            var dName = Localization.Text("Confirmed Cases");

            // Add Current Cases XY Line
            {
                var l = new Segment();

                foreach (var e in d.History)
                    l.Add(new Trackpoint() { Datetime = e.Item1, Pos = e.Item2 });

                curves.Add(new CurveData() { Data = l, Name = dName, Color = Color.DarkOrange.ToArgb() });
            }


            // Add New Cases XY Line
            {
                var l = new Segment();

                foreach (var e in d.History)
                    l.Add(new Trackpoint() { Datetime = e.Item1, Pos = (int)e.Item5 });

                curves.Add(new CurveData() { Data = l, Name = cName + dName, Color = Color.DarkOrange.ToArgb(), Visible = false });
            }

            dName = Localization.Text("Recovered");

            // Add Current Recovered
            {
                var r = new Segment();

                foreach (var e in d.History)
                    r.Add(new Trackpoint() { Datetime = e.Item1, Pos = e.Item3 });

                curves.Add(new CurveData() { Data = r, Name = dName, Color = Color.Green.ToArgb() });
            }

            dName = Localization.Text("Deaths");

            // Add Current Deaths
            {
                var r = new Segment();

                foreach (var e in d.History)
                    r.Add(new Trackpoint() { Datetime = e.Item1, Pos = e.Item4 });

                curves.Add(new CurveData() { Data = r, Name = dName, Color = Color.Red.ToArgb() });
            }


            // Add Deaths XY Line
            {
                var l = new Segment();

                foreach (var e in d.History)
                    l.Add(new Trackpoint() { Datetime = e.Item1, Pos = (int)e.Item7 });

                curves.Add(new CurveData() { Data = l, Name = cName + dName, Color = Color.Red.ToArgb(), Visible = false });
            }

            return curves;
        }


        /// <summary>
        /// Fills in the percent fields by comparing each History entry with the one before it in
        /// list order. The first entry keeps the zeros it was built with. A previous value of 0, or
        /// no rise, also gives 0. For example, 200 then 250 confirmed gives a difference of 50, so
        /// (50 / 200) × 100 = 25%.
        /// </summary>
        void CalcDayCaseValues(CovidData d)
        {

            var useDay = d.Name.StartsWithCaseInvariant("US");

            for (int i = 1; i < d.History.Count; i++)
            {
                var p = d.History[i - 1];
                var c = d.History[i];

                var day = c.Item1.Day;

                double diff = c.Item2 - p.Item2;
                var percent = p.Item2 != 0 && diff > 0 ? (diff / p.Item2) * 100 : 0;

                double diffRecovered = c.Item3 - p.Item3;
                var percentRecovered = p.Item3 != 0 && diffRecovered > 0 ? (diffRecovered / p.Item3) * 100 : 0;

                double diffDeaths = c.Item4 - p.Item4;
                var percentDeaths = p.Item4 != 0 && diffDeaths > 0 ? (diffDeaths / p.Item4) * 100 : 0;

                // Tuples are immutable, so the entry is replaced with a new tuple holding the same
                // counts and the computed percents.
                d.History[i] = new Tuple<DateTime, int, int, int, double, double, double>(c.Item1, c.Item2, c.Item3, c.Item4, percent, percentRecovered, percentDeaths);
            }
        }

        /// <summary>
        /// Returns 50 plus 50 for each decade step of the Mode value, from 100 below 10 up to 450
        /// at ten million or more. For example, 4200 is below 10000, so 4 × 50 + 50 = 250. Zero and
        /// negative values give 100.
        /// </summary>
        int CalcSize(CovidData d)
        {
            int startmarksize = 50;

            int casevalue = CovidValue(d);

            if (casevalue < 10) return 1 * 50 + startmarksize;
            if (casevalue < 100) return 2 * 50 + startmarksize;
            if (casevalue < 1000) return 3 * 50 + startmarksize;
            if (casevalue < 10000) return 4 * 50 + startmarksize;
            if (casevalue < 100000) return 5 * 50 + startmarksize;
            if (casevalue < 1000000) return 6 * 50 + startmarksize;
            if (casevalue < 10000000) return 7 * 50 + startmarksize;
            return 8 * 50 + startmarksize;
        }

        /// <summary>
        /// Picks the record's count for the current Mode. An unhandled Mode gives 0.
        /// </summary>
        internal static int CovidValue(CovidData d)
        {
            switch (Mode)
            {
                case eMode.Cases:
                    return d.Confirmed;
                case eMode.Recovered:
                    return d.Recovered;
                case eMode.Deaths:
                    return d.Deaths;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The same selection as CovidValue, applied to a History tuple: Item2 confirmed, Item3
        /// recovered, Item4 deaths.
        /// </summary>
        internal static double CovidValueTuple(Tuple<DateTime, int, int, int, double, double, double> d)
        {
            switch (Mode)
            {
                case eMode.Cases:
                    return d.Item2;
                case eMode.Recovered:
                    return d.Item3;
                case eMode.Deaths:
                    return d.Item4;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Maps the Mode's previous-day percent to a colour with alpha 200. Grey means both the
        /// percent and the value are zero. Below that, the bands run green, yellow-green, yellow,
        /// orange, red and magenta, up to purple at 100% or more. For example, 12% falls under the
        /// 15 band, giving (255, 216, 1).
        /// </summary>
        int CalcColor(CovidData d)
        {
            var value = CovidPercent(d);
            var transparency = 200;

            if (value == 0 && CovidValue(d) == 0)
                return HelperX.Argb2Color(transparency, 100, 100, 100);
            if (value < 0)
                return HelperX.Argb2Color(transparency, 1, 255, 1);
            if (value < 5)
                return HelperX.Argb2Color(transparency, 180, 255, 1);
            if (value < 15)
                return HelperX.Argb2Color(transparency, 255, 216, 1);
            if (value < 25)
                return HelperX.Argb2Color(transparency, 255, 128, 1);
            if (value < 45)
                return HelperX.Argb2Color(transparency, 255, 1, 1);
            if (value < 100)
                return HelperX.Argb2Color(transparency, 255, 1, 220);
            return HelperX.Argb2Color(transparency, 113, 1, 145);
        }


        /// <summary>
        /// Reads the stored previous-day percent for the current Mode. An unhandled Mode gives 0.
        /// </summary>
        internal static double CovidPercent(CovidData d)
        {
            switch (Mode)
            {
                case eMode.Cases:
                    return d.CasesPrevDayPercent;
                case eMode.Recovered:
                    return d.RecoveredPrevDayPercent;
                case eMode.Deaths:
                    return d.DeathPrevDayPercent;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Runs on a background task under _updateLock and builds one marker per distinct country
        /// name that Countries.FindName resolves; unresolved names are skipped. The latest record
        /// by Datetime becomes the marker and is changed in place inside _data. Its history gathers
        /// every record with the same Key and more than zero confirmed cases. The finished marks
        /// replace the renderer's old ones, and a render is requested.
        /// </summary>
        void update()
        {
            Task.Run(() =>
            {
                lock (_updateLock)
                {
                    List<LanraVia.Db.WaypointEx> waypoints;

                    var locationarea = new LocationArea();

                    _renderer.CleanUp();

                    waypoints = new List<LanraVia.Db.WaypointEx>();

                    // Get Countries with the most recent data
                    foreach (var region in _data.Select(d => d.CountryRegions).Distinct().ToList())
                    {
                        // Get Country Data
                        var country = Countries.FindName(region);

                        if (country == null)
                            continue;

                        var regiondata = _data.Where(d => d.CountryRegions == region).ToList();

                        // The region comes from _data, so regiondata has at least one record and
                        // LastOrDefault returns one.
                        var latestdata = regiondata.OrderBy(d => d.Datetime).LastOrDefault();

                        // Replaces any imported coordinates with the centre of the country's
                        // bounding box.
                        latestdata.Lat = country.BoundingBox.Center.Latitude;
                        latestdata.Lon = country.BoundingBox.Center.Longitude;

                        // Longitude is forced negative for the region named "US", placing the
                        // marker in the western hemisphere whatever the bounding box centre gives.
                        if (latestdata.CountryRegions.EqualCaseInvariant("US"))
                            latestdata.Lon = -Math.Abs(latestdata.Lon);

                        latestdata.Symbol = "cMap80p";
                        // Starts every percent at zero; CalcDayCaseValues fills them in
                        // afterwards, and CalcColor reads the result.
                        latestdata.History = _data.Where(d => d.Key == latestdata.Key && d.Confirmed > 0)
                            .Select(d => new Tuple<DateTime, int, int, int, double, double, double>(d.Datetime, d.Confirmed, d.Recovered, d.Deaths, 0, 0, 0))
                            .ToList();

                        CalcDayCaseValues(latestdata);
                        latestdata.Color1 = CalcColor(latestdata);
                        // Half the CalcSize value, so 250 becomes 125.
                        latestdata.Size1 = CalcSize(latestdata) / 2;
                        latestdata.Flagstyle = 2;
                        latestdata.Flags = (int)WaypointEx.WaypointOptions.CalloutText | (int)WaypointEx.WaypointOptions.Visible | (int)WaypointEx.WaypointOptions.MoreData;

                        var wp = new WaypointEx(latestdata, null) { LegendFile = "cMap80p" };

                        // Attaches the history curves and a factory for the details view, which
                        // the MoreData flag set above refers to.
                        wp.MoreData = new MoreData()
                        {
                            XYData = GetCurveData(latestdata),
                            XYSettings = new DiagranSettings() { Showmenu = false, XAxisMode = XAxisMode.Day, YAxisMode = YAxisMode.Default },
                            DetailsMoreDataFunc = d => new MoreInfoCovid(d),
                        };

                        waypoints.Add(wp);
                    }

                    // Clearing before adding means the new marks replace the previous set rather
                    // than adding to it.
                    _iconRenderer.ClearAll();
                    _iconRenderer.AddMarks(waypoints.ToArray());
                    _renderer.Invalidate();
                    _mapControl.RenderLoopController(eRenderLoopFlags.Render);
                }
            });
        }

        /// <summary>
        /// Builds one marker per record dated at the newest Datetime in _data whose coordinate
        /// passes IsOk, keeping the imported coordinates. Markers are full CalcSize, and this path
        /// takes no lock.
        /// </summary>
        void update2()
        {
            Task.Run(() =>
            {
                _renderer.CleanUp();

                // Find Latest Data
                var currentdate = _data.Max(d => d.Datetime);
                // Only records exactly equal to the overall maximum Datetime are kept, so records
                // from other timestamps are left out.
                var updates = _data.Where(d => d.Datetime == currentdate && d.Coordinate.IsOk).ToList();

                var waypoints = new List<LanraVia.Db.WaypointEx>();

                // Add to renderer and data
                foreach (var f in updates)
                {
                    if (f.CountryRegions.EqualCaseInvariant("US"))
                        f.Lon = -Math.Abs(f.Lon);

                    f.Symbol = "cMap80p";

                    f.History = _data.Where(d => d.Key == f.Key && d.Confirmed > 0)
                        .Select(d => new Tuple<DateTime, int, int, int, double, double, double>(d.Datetime, d.Confirmed, d.Recovered, d.Deaths, 0, 0, 0))
                        .ToList();
                    CalcDayCaseValues(f);

                    f.Color1 = CalcColor(f);
                    f.Size1 = CalcSize(f);
                    f.Flagstyle = 2;
                    f.Flags = (int)WaypointEx.WaypointOptions.CalloutText | (int)WaypointEx.WaypointOptions.Visible | (int)WaypointEx.WaypointOptions.MoreData;

                    var wp = new WaypointEx(f, null) { LegendFile = "cMap80p" };
                    wp.MoreData = new MoreData()
                    {
                        XYData = GetCurveData(f),
                        XYSettings = new DiagranSettings() { Showmenu = false, XAxisMode = XAxisMode.Day, YAxisMode = YAxisMode.Default },
                        DetailsMoreDataFunc = d => new MoreInfoCovid(d),
                    };
                    waypoints.Add(wp);

                }

                _iconRenderer.ClearAll();
                _iconRenderer.AddMarks(waypoints.ToArray());
                _renderer.Invalidate();
                _mapControl.RenderLoopController(eRenderLoopFlags.Render);
            });
        }

        /// <summary>
        /// Collects hits only when the parameter is a LocationArea; any other parameter leaves hits
        /// unchanged.
        /// </summary>
        public override async Task UpdateMarksAsync(object parameter, List<IMarkEx> hits)
        {
            if (parameter is LocationArea)
                _iconRenderer.CollectMarksInArea(parameter, hits);
        }
    }
}
