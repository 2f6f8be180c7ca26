/*
 * Matches fuel-station records against OSM elements by distance and brand, and moves stations that
 * fail to match to a place-search result before trying again. It also holds per-station fuel
 * prices with their map styles. The root method builds a JSON cache from the CSV when none exists,
 * reads that cache back, and after matching writes the updated list over it. SortPrices compares
 * one chosen fuel across the POIs whose More is a Petrolprice and gives the cheapest and dearest
 * their own icon styles. GetInstance lazily creates one shared IPetrolprices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo;
using LanraVia.Cyterix;

namespace LanraVia.Portal.Petrol
{
    public partial class TankerkoenigTools
    {
        /// <summary>
        /// Writes two files under root: osmid and uuid pairs for matched stations to
        /// osmidtkidmatch.json, and every station, with osmid, distance and any moved coordinates,
        /// back over the cache file.
        /// </summary>
        public async void root(string root)
        {

            var streamstations = Path.Combine(root, "tkstations-20230611.json");
            // Runs only when the cache is missing. Each CSV line becomes a StationCsv, and only
            // those with IsOk set are kept. The list is wrapped in an AllStations object so it
            // reads back as RootobjectTk.
            if (!File.Exists(streamstations))
            {
                List<StationCsv> alssss = new List<StationCsv>();
                foreach (var l in System.IO.File.ReadAllLines(Path.Combine(root, "tkstations-20230611.csv"), System.Text.Encoding.UTF8))
                {
                    var ss = new StationCsv(l);
                    if (ss.IsOk)
                        alssss.Add(ss);
                }

                var ss2 = HelperX.SerialiseJsonString(alssss);
                File.WriteAllText(streamstations, "{ \"AllStations\":" + ss2 + "}");
            }

            var jsdata = File.ReadAllText(streamstations, System.Text.Encoding.UTF8);
            var jsDeserialized = HelperX.DeserialiseJsonString<RootobjectTk>(jsdata);
            // The list is read back from the same file it is written to at the end, so stations
            // matched in an earlier run keep their osmid and are skipped by the filter below.
            List<StationCsv> alls = jsDeserialized?.AllStations.ToList();


            var jsosm = File.ReadAllText(Path.Combine(root, "overpass_fuel_d.json"), System.Text.Encoding.UTF8);
            RootobjectOsm osmdata = HelperX.DeserialiseJsonString<RootobjectOsm>(jsosm);
            var osmstations = osmdata?.elements;

            // Finds the nearest OSM element to the station and decides whether to accept it. A
            // match under 100 m is always accepted. From 100 m to below 500 m it needs a
            // case-insensitive brand hit. At 500 m or more it is rejected. On acceptance the
            // element id and distance are written into the station itself.
            Func<StationCsv, bool> TkOsmOk = tkstation =>
            {
                OsmElement bestele = null;

                double bestdist = Double.MaxValue;
                bool confident = false;

                foreach (var o in osmstations)
                {
                    // Elements that carry a center use it instead of their own lat and lon.
                    var dist = (o.center != null) ? Calculations.CalcDistanceMeter((double)o.center.lat, (double)o.center.lon, tkstation.latitude, tkstation.longitude) : Calculations.CalcDistanceMeter((double)o.lat, (double)o.lon, tkstation.latitude, tkstation.longitude);
                    // Using <= means that when two elements are at equal distance, the one later
                    // in the list wins.
                    if (dist <= bestdist)
                    {
                        bestdist = dist;
                        bestele = o;
                    }
                }

                if (bestdist < 100)
                {
                    confident = true;
                }
                else
                {
                    if (bestdist < 500)
                    {

                        // The brand is checked both ways: the station brand inside the element
                        // text, or the element's brand tag inside the station text.
                        if (bestele.ToString().ContainsCaseInvariant(tkstation.brand) ||
                            tkstation.ToString().ContainsCaseInvariant(bestele.tags?.brand))
                        {
                            confident = true;
                        }
                    }

                    if (!confident && bestele.ToString().Replace(",", "").Trim() == string.Empty)
                    {
                        confident = false;
                    }
                }

                if (confident)
                {
                    tkstation.osmid = bestele.id;
                    // The cast truncates, so a best distance of 99.7 m is stored as 99.
                    tkstation.osmdistmeter = (int)bestdist;
                }



                return confident;
            };

            

            var gp = new GooglePlaces();
            // Only stations without an osmid are tried, which lets a repeated run continue where
            // the last one stopped.
            var nextround = alls.Where(s => s.osmid == 0).ToList();
            foreach (var tk in nextround)
            {
                // Fallback path: search for the station address within 5000 m of its recorded
                // position, move the station to the first hit, and run the matcher once more. The
                // moved coordinates stay in the station even if that second attempt fails, and
                // they are saved at the end.
                if (TkOsmOk(tk) == false)
                {
                    var job = new SearchJob() {Phrase = tk.Address, Center = new Coordinate(tk.latitude, tk.longitude), Radius_meter = 5000};
                    // Searches run one after another, one per station that still has no match.
                    var result =  await gp.Search(job).ConfigureAwait(false);
                    if (result.HasResult)
                    {
                        var mark = result.Marks.FirstOrDefault().Mark as IMarkPoint;
                        tk.latitude = mark.Lat;
                        tk.longitude = mark.Lon;
                        TkOsmOk(tk);

                    }
                }
            }

            // Only stations with a positive osmid go into the match file, as (osmid, uuid) tuples.
            var llsss = alls.Where(s => s.osmid > 0).ToList().Select(t => new Tuple<long, string>(t.osmid, t.uuid)).ToList();
            var tkpath = Path.Combine(root, "osmidtkidmatch.json");
            var serializedtk = HelperX.SerialiseJsonString(llsss);
            File.WriteAllText(tkpath, serializedtk);

            var ss4 = HelperX.SerialiseJsonString(alls);
            File.WriteAllText(streamstations, "{ \"AllStations\":" + ss4 + "}");
        }
    }

    public class Petrolprice
    {
        private DateTime _dateTime;

        /// <summary>
        /// Get or sets DateTime, when price was checked.
        /// </summary>
        public DateTime DateTime
        {
            get { return _dateTime; }
            set { _dateTime = value; }
        }

        string _status;

        /// <summary>
        /// Gets or sets Status.
        /// </summary>
        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }

        string _e5;

        public string E5
        {
            get { return _e5; }
            set { _e5 = value; }
        }

        string _e10;

        public string E10
        {
            get { return _e10; }
            set { _e10 = value; }
        }

        string _diesel;

        public string Diesel
        {
            get { return _diesel; }
            set { _diesel = value; }
        }

        SingleStyle _labelstyle;

        public SingleStyle Labelstyle
        {
            get { return _labelstyle; }
            set { _labelstyle = value; }
        }

        SingleStyle _iconstyle;

        public SingleStyle Iconstyle
        {
            get { return _iconstyle; }
            set { _iconstyle = value; }
        }

        public Petrolprice(string e5, string e10, string diesel, string status)
        {
            // The timestamp is local time at construction, not the time the prices were set.
            DateTime = DateTime.Now;
            E5 = e5;
            E10 = e10;
            Diesel = diesel;
            Status = status;
        }

        public string PriceInfo()
        {
            // Lists Diesel, E10 and E5 in that order, with the date line labelled from the
            // localized resources.
            return string.Format("Diesel: {0}€,  E10: {1}€,  E5: {2}€\nStatus: {3}\n" + Localization.AppResources.ParameterDate + ": {4}",
                Diesel, E10, E5, Status, DateTime);
        }

        public bool IsClosed
        {
            // Closed only when the status equals "closed" exactly; the comparison is
            // case-sensitive.
            get => Status == "closed";
        }

        /// <summary>
        /// A closed station returns the fixed closed text whatever the flags say. Otherwise each
        /// selected fuel is added in the order E5, E10, Diesel, joined with ", ", and a price that
        /// parses to zero is shown as "kein". For example, flags E5|Diesel with E5 "1.799" and
        /// Diesel "0" give "E5: 1.799€, kein Diesel".
        /// </summary>
        public string Label(int markflags)
        {
            if (IsClosed)
            {
                return "geschlossen";
            }
            var flags = (PricesFlags)markflags;
            var s = "";
            if (flags.HasFlag(PricesFlags.E5))
            {
                HelperX.AddToString(ref s, ", ", Units.ToDouble(E5) == 0 ? "kein E5" :  "E5: " + E5 + "€");
            }

            if (flags.HasFlag(PricesFlags.E10))
            {
                HelperX.AddToString(ref s, ", ", Units.ToDouble(E10) == 0 ? "kein E10" : "E10: " + E10 + "€");
            }

            if (flags.HasFlag(PricesFlags.Diesel))
            {
                HelperX.AddToString(ref s, ", ", Units.ToDouble(Diesel) == 0 ? "kein Diesel" : "Diesel: " + Diesel + "€");
            }

            return s;
        }

        public override string ToString()
        {
            // Only the E10 price is shown, whatever fuel is selected.
            return E10 + "€";
        }

        private static IPetrolprices _instance;

        /// <summary>
        /// Creates the Tankerkoenig implementation on the first call and returns that same instance
        /// afterwards.
        /// </summary>
        public static IPetrolprices GetInstance()
        {
            if (_instance == null)
            {
                _instance = new Tankerkoenig();
            }

            return _instance;
        }

        /// <summary>
        /// The Draworder values rank the icon variants: closed 20000, normal 20010, expensive
        /// 20011, cheap 20012. Labels use 30000.
        /// </summary>
        private static readonly IMarkStyle _markStyle = new MarkStyle
        {
            Color1 = HelperX.Argb2Color(255, 0, 146, 218),
            Color2 = HelperX.Argb2Color(255, 255, 255, 255),
            Symbol = "g16a_fuel"
        };

        private static readonly SingleStyle _iconStyle = new SingleStyle
        {
            Color = HelperX.Rgb2Color(0, 146, 218),
            Color2 = 0,
            Size = 20f,
            Flagstyle = FlagStyle.IconColorLine,
            ImageSrc = "g16a_fuel",
            Draworder = 20010
        };

        private static readonly SingleStyle _labelStyle = new SingleStyle
        {
            Color = HelperX.Rgb2Color(0, 0, 0),
            Color2 = HelperX.Rgb2Color(255, 255, 255),
            Size = 11f,
            Flagstyle = FlagStyle.TextColorHaloColor,
            Draworder = 30000
        };

        private static readonly SingleStyle _iconStyleCheap = new SingleStyle
        {
            Color = HelperX.Rgb2Color(0, 200, 0),
            Color2 = HelperX.Rgb2Color(255, 255, 255),
            Size = 20f,
            Flagstyle = FlagStyle.IconColorLine,
            ImageSrc = "g16a_fuel",
            Draworder = 20012
        };
        private static readonly SingleStyle _iconStyleExpensive = new SingleStyle
        {
            Color = HelperX.Rgb2Color(200, 0, 0),
            Color2 = HelperX.Rgb2Color(255, 255, 255),
            Size = 20f,
            Flagstyle = FlagStyle.IconColorLine,
            ImageSrc = "g16a_fuel",
            Draworder = 20011

        };

        private static readonly SingleStyle _iconStyleClosed = new SingleStyle
        {
            Color = HelperX.Rgb2Color(114, 184, 216),
            Color2 = 0,
            Size = 20f,
            Flagstyle = FlagStyle.IconColorLine,
            ImageSrc = "g16a_fuel",
            Draworder = 20000
        };
        /// <summary>
        /// The getprice helper checks E10, then E5, then Diesel, and the last matching flag wins,
        /// so Diesel is used whenever its flag is set. A price that does not parse above zero
        /// becomes "-". The distinct prices are sorted as strings and "-" is removed. Styles change
        /// only when more than two distinct prices remain. For example, with prices 1.7, 1.8 and
        /// 1.9, the stations at 1.7 get the cheap icon, those at 1.9 the expensive icon, and 1.8
        /// and "-" stations get null. Any exception ends the pass quietly and keeps the styles
        /// already assigned.
        /// </summary>
        public static void SortPrices(List<Poi> pois, int markflags)
        {
            try
            {
                PricesFlags flags = (PricesFlags)markflags;

                Func<Petrolprice, string> getprice = p =>
                {
                    var ps = String.Empty;
                    if (flags.HasFlag(PricesFlags.E10))
                    {
                        ps = p.E10;
                    }
                    if (flags.HasFlag(PricesFlags.E5))
                    {
                        ps = p.E5;
                    }
                    if (flags.HasFlag(PricesFlags.Diesel))
                    {
                        ps = p.Diesel;
                    }
                    return Units.ToDouble(ps) > 0 ? ps : "-";
                };
                var e10pricelist = pois.Select(p => getprice(p.More as Petrolprice)).Distinct().ToList();
                e10pricelist.Sort();
                e10pricelist.Remove("-");
                if (e10pricelist.Count > 2)
                {
                    var cheapestprice = e10pricelist.First();
                    var expensiveprice = e10pricelist.Last();
                    foreach (Poi p in pois)
                    {
                        var ppetrol = p.More as Petrolprice;
                        if (getprice(ppetrol) == cheapestprice)
                        {
                            ppetrol.Iconstyle = IconStyleCheap;
                        }
                        else if (getprice(ppetrol) == expensiveprice)
                        {
                            ppetrol.Iconstyle = IconStyleExpensive;
                        }
                        else
                        {
                            ppetrol.Iconstyle = null;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the waypoint from the POI, puts the price text and a blank line before its
        /// existing info, and applies the shared fuel mark style.
        /// </summary>
        public static IMarkEx ToWaypointEx(Poi poi)
        {
            var petrol = poi.More as Petrolprice;
            var wp = poi.ToWP("");
            wp.Info = petrol.PriceInfo() + Environment.NewLine + Environment.NewLine + wp.Info;
            MarkStyle.CopyStyleToMark(wp);
            return wp.NewMarkEx();

        }



        /// <summary>
        /// Read-only access to the shared presets. Instances point at these rather than copies, so
        /// a change made through one is seen by all.
        /// </summary>
        private static IMarkStyle MarkStyle => Petrolprice._markStyle;

        public static SingleStyle LabelStyle => Petrolprice._labelStyle;

        public static SingleStyle IconStyle => Petrolprice._iconStyle;

        public static SingleStyle IconStyleCheap => Petrolprice._iconStyleCheap;

        public static SingleStyle IconStyleExpensive => Petrolprice._iconStyleExpensive;
        public static SingleStyle IconStyleClosed => Petrolprice._iconStyleClosed;
    }


}
