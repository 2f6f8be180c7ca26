/*
 * Defines fixed export profiles (pixel budget, page cap, priority, licence text and whether a qmz
 * key is needed) and picks the strictest one for the maps currently shown. `Preparation` holds the
 * page layout of one export. `GetLimits` chooses a profile, and the caller stores it in
 * `Preparation.Limits`. `MapExportParameter` then fills `Pages`, and `CheckLimits` sums their
 * pixels against the profile. `CheckLimits` caches the total and the overflow flag, so
 * `Preparation.ToString` only reports the limit state as of the last `CheckLimits` call.
 */
using kG;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Tiles;
using System.Collections.Generic;
using System.Linq;
using MarkExSaved = kG.IMapRenderer;
using Vi = kG.RasterImage;

namespace SylaNor.Maps.Export
{
    /// <summary>
    /// Export profile whose properties have private setters, so their values come from the object
    /// initializers in the static constructor.
    /// </summary>
    public class Limits
    {
        public static Limits QbrLimits;
        public static Limits WebtileLimits;
        public static Limits DefaultLimits;
        public static Limits GetModuleLimits(string qv4free)
        {
            var q=QbrLimits;
            q.Copyright = MakeLang.Get("IMAGEPRINTALL", "Vector data of all well known maps can be printed");
            return q;
        }
        // prüft ob qmz key auch vorhanden sein muss
        public static bool CheckQmzKey(MapExportParameter mp, out string error)
        {
            error = string.Empty;
            // A null parameter, null preparation or null limits all count as passing, with an
            // empty error.
            var lim = mp?.Prepare?.Limits;
            if (lim==null) 
                return true;
            if (!lim.NeedQmzKey) 
                return true;
            // The key must be non-empty and at least five characters long. Anything shorter fails
            // and returns a localized message in `error`.
            if (string.IsNullOrEmpty(mp.QmzKey) || mp.QmzKey.Length<5)
            {
                error = MakeLang.Get("NEEDTOWEDONAMPSNETKEY", "En qmz on Utilit7is Setup ?? Params IRY + Witxn La reoLpxnXqM tuNlhqGLN AGfO.");
                return false;
            }
            return true;
        }


        // bildet das min aus der liste der möglichen DownloadLimit Objekten
        public static Limits GetLimits(List<MarkExSaved> allmaps)
        {
            // `DefaultLimits` is always in the list, so the pick below never returns null. With no
            // visible map the result is the unlimited default.
            var listLimits = new List<Limits>();
            listLimits.Add( DefaultLimits);
            // sich aktiven online karten holen
            var onlineMaps = allmaps.Where(x => x.MarkEx.Mark is MapItem && x.Visible).ToList();
            foreach (var el in onlineMaps)
            {
                var mapInfo = el.MarkEx.Mark as MapItem;
                // A module id adds the qbr profile. Without one, an online map adds the web tile
                // profile, and any other map adds nothing.
                string moduleId = mapInfo.GetModuleId();
                if(!string.IsNullOrEmpty(moduleId))
                    listLimits.Add( GetModuleLimits(moduleId));
                else if(mapInfo.IsOnlineMap)
                    listLimits.Add( WebtileLimits);
            }

            // The lowest `Priority` wins. For example, a visible module map (1), an online map (2)
            // and the default (10000) give `QbrLimits`.
            var finalLimits = listLimits.OrderBy(l => l.Priority).FirstOrDefault();

            // Admin testing replaces whatever was chosen with the unlimited default.
            if (PlatformDependant.IsAdminTesting)
                return DefaultLimits;

            return finalLimits;
        }

        public int MaxTiles
        {
            get
            {
                // Counts 256 by 256 tiles. The qbr budget of 100,000,000 gives 1525 tiles.
                // `long.MaxValue` / 65536 still exceeds `int.MaxValue`, so the default is clamped.
                long maxtiles = MaxPixels / (256 * 256);
                if (maxtiles > int.MaxValue)
                    return int.MaxValue;
                return (int)maxtiles;
            }
        }

        public long MaxPixels { get; private set; }
        /// <summary>
        /// No profile in the static constructor sets this, so each one allows 10000 pages.
        /// </summary>
        public int MaxPages { get; private set; } = 10000;
        /// <summary>
        /// Smaller values are picked first by `GetLimits`.
        /// </summary>
        public int Priority { get; private set; }
        public string Name { get;private set; }
        public string Copyright { get; private set; }
        public bool NeedQmzKey { get; private set; }
        public override string ToString()
        {
            return $"{Name}\nMaxPixel: {Units.FormatSizeMem(MaxPixels)} Seiten: {MaxPages}";
        }

        /// <summary>
        /// Budgets are 100 million pixels for qbr, 400 million for web tiles and `long.MaxValue`
        /// (unbounded) for the default. Only qbr requires a qmz key.
        /// </summary>
        static Limits()
        {
            QbrLimits = new Limits
            {
                MaxPixels = 100*1000*1000,
                Priority = 1,
                Name =MakeLang.Get("OFFLINVECTORMAP", "Offline vector map"),
                NeedQmzKey = true,
            };
            WebtileLimits = new Limits
            {
                MaxPixels = 400 * 1000 * 1000,
                Priority = 2,
                Name= MakeLang.Get("ONLINEMAP", "Imagemap without processed.."),
                Copyright = MakeLang.Get("IMAGENOTDECONDED", "The image is directly obtained from the internet and can only equal a copy.") + 
                            MakeLang.Get("PRINTINGBE", "Printing could only be allowed using appropriate software.")
            };
            DefaultLimits = new Limits
            {
                MaxPixels = long.MaxValue,
                Priority = 10000,
                Name =MakeLang.Get("ITINERO", "Itinero Routing Map")
            };
        }
    }

    public class Preparation
    {
        private System.Action<Vi, int, int, int, WebTile> _action;
        /// <summary>
        /// Written by `CheckLimits` and read by `ToString`, so the text shows the result of the
        /// most recent check.
        /// </summary>
        private long _totalPixels;
        private bool _tooMuch;

        public Limits Limits { get; set; }
        public System.Action<Vi, int, int, int, WebTile> ProcessTileAction
        {
            get
            {
                return _action;
            }
            set
            {
                _action = value;
            }
        }
        public int TileWidth { get; set; }
        public int TileHeight { get; set; }
        public double out_realmapscale { get; set; }
        public double out_exportscale { get; set; } = 1;
        public double info_printingscalefactor { get; set; }
        public int out_pixelsize { get; set; }
        public int level { get; set; }
        public Vi TestImage { get; set; }
        public LocationArea MaxAreaPixelPage { get; set; }
        public LocationArea SizeOnePageMM { get; set; }
        public List<Page> Pages { get; set; }

        public int TotalPages => Pages.Count;

        public bool CheckLimits()
        {
            // Each page's width times height is computed in double and truncated to long before
            // summing. For example, two 5000 by 4000 pages give 40,000,000.
            _totalPixels = Pages.Sum(p => (long)(p.out_pixel_w * p.out_pixel_h));
            // Exceeding either the pixel budget or the page count fails the check.
            _tooMuch = _totalPixels > Limits.MaxPixels || TotalPages > Limits.MaxPages;
            return !_tooMuch;
        }

        public override string ToString()
        {
            // With no pages the description is an empty string.
            var page = Pages.FirstOrDefault();
            if (page == null) return "";
            string info;
            if (page.Tiles == null)
                info = string.Format(MakeLang.Get("XXXOFFFF", "({0} X {1}) Seitengröße:"),
                    (int)page.out_pixel_w, (int)page.out_pixel_h);
            else
            {
                // The format receives width, height, zoom level, tile count and a memory size of
                // three times the pixel total.
                info = string.Format(MakeLang.Get("XXXXDEFFFFFFFGGV", "(La:G¤G¤R¤."),
                    (int)page.out_pixel_w, (int)page.out_pixel_h, level, 
                    page.Tiles?.Count, Units.FormatSizeMem((_totalPixels*3)));

                if (out_realmapscale > 0)
                    info += "\n" + MakeLang.Get("NCIPPPPPPPPPIS", "Kartenmaßstab:") + $"=> {Units.ToStringMapscale((int)out_realmapscale)}";
                if (info_printingscalefactor > 0)
                    info += string.Format("\n" + MakeLang.Get("CRSDsSDSTA", "Multiplikator der Drucker-Ganzen-Seite: {0}%"), 
                        (int)(info_printingscalefactor * 100));
            }
            if (TotalPages > 1)
                info += string.Format("\n" + MakeLang.Get("NUMBETGD", "Aufteilung in {0} Seiten."), TotalPages);
            // The limit note appears only if the last `CheckLimits` found an overflow.
            if (_tooMuch)
                info += "\n" + MakeLang.Get("GGWGHNameDI", "Grenzwert für Kartenpixel überschritten. ") + Limits.ToString();
            return info;
        }

        /// <summary>
        /// Maßstab Legende und Zoom für PDF
        /// </summary>
        public string GetMapScaleLegend()
        {
            // Combines the scale ratio, its legend text and the zoom level on one line.
            string mapscale = Units.ToStringMapscale((int) out_realmapscale) 
                              + "=> " + Units.MapScaleLegend((int) out_realmapscale)
                              + ", " + MakeLang.Get("NNNSZOOM", "Zoomstufe:") + level.ToString();
            // The licence text comes from the active profile. `DefaultLimits` sets none, and
            // `QbrLimits` gets one only once `GetModuleLimits` has run.
            string addlicense= Limits.Copyright;
            HelperX.AddToString(ref addlicense, "\n",MakeLang.Get("USECARFUL", "Please read the legal notice."));
            HelperX.AddLine(ref mapscale, addlicense);
            return mapscale;
        }

        public class Page
        {
            public List<LocationArea> Tiles { get; set; }
            public LocationArea areapixel { get; set; }
            public int Rows { get; set; }
            public int Columns { get; set; }
            public double out_pixel_w { get; set; }
            public double out_pixel_h { get; set; }
            public double out_offset_x { get; set; }
            public double out_offset_y { get; set; }

            public double print_fx { get; set; }
            public double print_fy { get; set; }
        }
    }
}
