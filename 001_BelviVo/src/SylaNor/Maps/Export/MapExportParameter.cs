/*
 * Holds the user's export choices and turns a map area into the page list of the attached
 * `Preparation`. `BuildPages` and `CreatePages` cut the area into pages, either one page or a grid
 * at a fixed print scale. They check the running pixel total after each fixed-scale page and throw
 * if no page results. `SplitPagesForOriginalQuality` regroups the tile grid of the first page into
 * pages that fit `MaxAreaPixelPage`. `CalculatePrintingScaleFactor` derives the percentage shown
 * in the summary. Everything here needs `Prepare` set, with `Limits` assigned, before these
 * methods run.
 */
using System;
using kG;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Tiles;
using SylaNor.Maps.Source;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using MarkExSaved = kG.IMapRenderer;

namespace SylaNor.Maps.Export
{
    public class MapExportParameter
    {
        public double PrintRealMapScale { get; set; }
        public double PrintResolutionFactor { get; set; }
        public int ExportScalePercent { get; set; }
        public int ExportLevel { get; set; }
        public int QmzMinLevel { get; set; }
        public string QmzKey { get; set; }
        public QmzImageFormat QmzImageFormat { get; set; }
        public bool QmzCopyFromMap { get; set; }
        public double LineFactor { get; set; }
        public double LabelFactor { get; set; }
        public double PoiFactor { get; set; }
        public bool PrintOriginalQuality { get; set; }
        public MapExportFormat Format { get; set; }
        public ExportWhat What { get; set; }
        public List<object> DestParams { get; set; }

        /// <summary>
        /// Members marked `JsonIgnore` are runtime state that Newtonsoft.Json leaves out when the
        /// parameters are serialized; the unmarked ones above are persisted.
        /// </summary>
        [JsonIgnore] public IMarkEx FirstMapVisible { get; set; }
        [JsonIgnore] public ReportProgressDelegate ReportProgress { get; set; }
        [JsonIgnore] public ExportStatus Status { get; set; }
        [JsonIgnore] public Preparation Prepare { get; set; }
        [JsonIgnore] public LocationArea AreaWgs { get; set; }
        [JsonIgnore] public DrawingEx PreviewDrawing { get; set; }
        [JsonIgnore] public string Error { get; set; }
        [JsonIgnore] public bool PagesWhereEditedByUser { get; set; }

        public void SplitPagesForOriginalQuality()
        {
            if (!PrintOriginalQuality) return;
            // Only the first page is split. Its `Tiles` list is read in row-major order, `Columns`
            // per row.
            var pageZero =Prepare.Pages[0];
            int pixel_X = pageZero.Columns  * Prepare.TileWidth;
            int pixel_Y= pageZero.Rows * Prepare.TileHeight;
            int maxPixel_X = ( int)Prepare.MaxAreaPixelPage.Width;
            int maxPixel_Y = ( int)Prepare.MaxAreaPixelPage.Height;
            // Page counts per axis are the tile count divided by the whole tiles per page plus one,
            // so an exact multiple still gets one more slot; e.g. 9 tiles at 3 tiles per page
            // gives 4 columns.
            int numberaddpage_x = pageZero.Columns / (maxPixel_X / Prepare.TileWidth) + 1;
            int numberaddpage_y = pageZero.Rows / (maxPixel_Y / Prepare.TileHeight) + 1;
            var newpages = new List<Preparation.Page>();
            // Whole tiles per output page along each axis. With 256-pixel tiles and an 800 by 600
            // page area these are 3 columns and 2 rows.
            int addnextrow = maxPixel_Y / Prepare.TileHeight;
            int addnextcolumm = maxPixel_X / Prepare.TileWidth;
            for (int i = 0; i < numberaddpage_x* numberaddpage_y; i++) newpages.Add(new Preparation.Page());
            for (int row = 0; row < pageZero.Rows; row++)
            {
                int addNewRow = row / addnextrow;
                for (int column = 0; column < pageZero.Columns; column++)
                {
                    // Row-major index of this tile in the original page's list.
                    int ppp_old = row * pageZero.Columns + column;
                    var ll = pageZero.Tiles[ppp_old];
                    int addNewcolumn = column / addnextcolumm;
                    // Index into the new page grid, also row-major. For example, with 7 by 5 tiles
                    // and 3 by 2 per page, the grid is 3 by 3. Tile row 4, column 6 goes to page
                    // 2*3+2 = 8.
                    int allNewpage = addNewRow * numberaddpage_x + addNewcolumn;
                    newpages[allNewpage].Tiles.Add(ll);
                    // A page's column and row counts grow to its largest local index plus one, so
                    // edge pages can be narrower than full pages.
                    int columms = (column % addnextcolumm) + 1;
                    if (columms > newpages[allNewpage].Columns)
                        newpages[allNewpage].Columns = columms;
                    int rows = (row % addnextrow) + 1;
                    if (rows > newpages[allNewpage].Rows)
                        newpages[allNewpage].Rows = rows;
                }
            }
            // Pages that received no tile keep zero rows and columns, so their output size is
            // zero.
            foreach(var nn in newpages)
            {
                // Output size is taken from the tile size times the tile count.
                nn.out_pixel_w = nn.Columns * Prepare.TileWidth;
                nn.out_pixel_h = nn.Rows * Prepare.TileHeight;
            }
            Prepare.Pages = newpages;
        }


        public void CalculatePrintingScaleFactor()
        {
            // A scale value of exactly 1.0 means fit to page, shown as 100%.
            if (PrintRealMapScale == 1.0)
            {
                Prepare.info_printingscalefactor = 1.0;
                return;
            }
            var page = Prepare.Pages[0];
            // Page area times resolution, divided by rendered size, weighted by the page's
            // partial-page factor. For example, 2000 * 1 / 4000 * 1 = 0.5 across and 3000 / 3000 =
            // 1 down. The smaller value, 0.5, is shown as 50%.
            float ppx = (float)(Prepare.MaxAreaPixelPage.Width *PrintResolutionFactor  / page.out_pixel_w * page.print_fx);
            float ppy = (float)(Prepare.MaxAreaPixelPage.Height * PrintResolutionFactor / page.out_pixel_h * page.print_fy);

            Prepare.info_printingscalefactor = Math.Min(ppx, ppy);
        }

        public void BuildPages(MarkExSaved mapSource)
        {
            // User-edited pages come from the rectangles in the preview drawing. Each rectangle
            // yields at most one page because `maxLimit` is true.
            if (PagesWhereEditedByUser)
            {
                var newPages = new List<Preparation.Page>();
                foreach (var e in PreviewDrawing.DREs)
                {
                    var area = new LocationArea(e.Segment);
                    // `areaWgs` here holds the pixel area returned by the renderer, while `area`
                    // keeps the map extent used for metre sizes.
                    var areaWgs = mapSource.ToPixelArea(area);
                    AddPages(areaWgs, area, newPages, true);
                }
                Prepare.Pages = newPages;
            }
            else
            {
                // Without edits the whole export area is laid out into `Prepare.Pages` directly.
                Prepare.Pages = new List<Preparation.Page>();
                var areaWgs = mapSource.ToPixelArea(AreaWgs);
                AddPages(areaWgs,  AreaWgs, Prepare.Pages,false);
            }
        }

        void AddPages(LocationArea areaWgs, LocationArea areaextentMap,  List<Preparation.Page> pages, bool maxLimit)
        {
            // A page size in millimetres selects print layout. Otherwise the area must fit one
            // pixel page.
            if (Prepare.SizeOnePageMM!=null)
            {
                if (PrintRealMapScale <= 1)
                {
                    // The scale is derived so the area fits one page. A 2000 m wide area on a 200
                    // mm page gives 2000 / 200 * 1000 = 10000. The larger of the width and height
                    // results is kept.
                    double sw = areaextentMap.WidthInMeter / Prepare.SizeOnePageMM.Width * 1000.0;
                    double sh = areaextentMap.HeightInMeter / Prepare.SizeOnePageMM.Height * 1000.0;
                    Prepare.out_realmapscale = Math.Max(sw, sh);
                    pages.Add(new Preparation.Page
                    { areapixel = areaWgs, print_fx = 1, print_fy = 1 });
                }
                else
                {
                    Prepare.out_realmapscale = PrintRealMapScale;
                    // Printed size in millimetres at the fixed scale. 3000 m at 1:25000 gives 120
                    // mm.
                    double sw = areaextentMap.WidthInMeter / Prepare.out_realmapscale * 1000.0;
                    double sh = areaextentMap.HeightInMeter / Prepare.out_realmapscale * 1000.0;
                    // Fractional page counts per axis. A 475 mm print on 190 mm pages gives 2.5.
                    double fw = sw / Prepare.SizeOnePageMM.Width;
                    double fh = sh / Prepare.SizeOnePageMM.Height;
                    double northPrint = areaWgs.North;
                    double westPrint = areaWgs.West;
                    // Each segment covers one page's share of the pixel area. The last segment is
                    // clipped to the east or south edge.
                    double mapsegmentwidth = areaWgs.Width / fw;
                    double mapsegmentheight = areaWgs.Height / fh;
                    // Runs once per started page, so fw 2.5 gives w = 0, 1, 2. Pages are added
                    // column by column, each column from north to south.
                    for (int w = 0; w < fw; w++)
                    {
                        double westsegmentPrint = westPrint + w * mapsegmentwidth;
                        double eastsegmentPrint = westsegmentPrint + mapsegmentwidth;
                        if (eastsegmentPrint > areaWgs.East)
                            eastsegmentPrint = areaWgs.East;
                        for (int h = 0; h < fh; h++)
                        {
                            double northsegmentPrint = northPrint - h * mapsegmentheight;
                            double southsegmentPrint = northsegmentPrint - mapsegmentheight;
                            if (southsegmentPrint < areaWgs.South)
                                southsegmentPrint = areaWgs.South;
                            var segmentPrint = new LocationArea(northsegmentPrint, westsegmentPrint,
                                southsegmentPrint, eastsegmentPrint) { Unit = Units.eUnits.m };
                            // split in segments.
                            var page = new Preparation.Page
                            {
                                areapixel = segmentPrint,
                                print_fx = w < fw - 1 ? 1 : fw - (int)fw,
                                print_fy = h < fh - 1 ? 1 : fh - (int)fh
                            };
                            pages.Add(page);
                            // In edit mode only the first segment is kept, and the method leaves
                            // before any limit check.
                            if (maxLimit) return;
                            // `CheckLimits` sums `Prepare.Pages`, which is the list passed here in
                            // the non-edited path. Layout stops at the first page that breaks the
                            // budget, and that page stays in the list.
                            if (!Prepare.CheckLimits()) return;
                        }
                    }
                }
            }
            else if (Prepare.MaxAreaPixelPage!=null && areaWgs.IsFullyIn(Prepare.MaxAreaPixelPage))
            {
                pages.Add(new Preparation.Page { areapixel = areaWgs });
            }
            // An empty result, for example an area larger than the pixel page, raises a localized
            // "Limit reached" exception.
            if (pages.Count==0)
                throw new Exception(MakeLang.Get("LIMITEXCEED", "Limit reached"));
        }

        /// <summary>
        ///  Creates the collection of pages which define the are to print
        /// </summary>
        /// <param name="areaWgs">WGS area to export</param>
        public void CreatePages(LocationArea areaWgs)
        {
            // Same layout rules as `AddPages` in non-edit mode, always writing into a fresh
            // `Prepare.Pages`.
            Prepare.Pages = new List<Preparation.Page>();
            if (Prepare.SizeOnePageMM!=null)
            {
                if (PrintRealMapScale <= 1)
                {
                    // Metre sizes come from the `AreaWgs` property, while segments are cut from
                    // the `areaWgs` argument.
                    double sw = AreaWgs.WidthInMeter / Prepare.SizeOnePageMM.Width * 1000.0;
                    double sh = AreaWgs.HeightInMeter / Prepare.SizeOnePageMM.Height * 1000.0;
                    Prepare.out_realmapscale = Math.Max(sw, sh);
                    Prepare.Pages.Add(new Preparation.Page
                    { areapixel = areaWgs, print_fx =1, print_fy = 1 });
                }
                else
                {
                    Prepare.out_realmapscale = PrintRealMapScale;
                    double sw = AreaWgs.WidthInMeter / Prepare.out_realmapscale * 1000.0;
                    double sh = AreaWgs.HeightInMeter / Prepare.out_realmapscale * 1000.0;
                    double fw = sw / Prepare.SizeOnePageMM.Width;
                    double fh = sh / Prepare.SizeOnePageMM.Height;
                    double northPrint = areaWgs.North;
                    double westPrint = areaWgs.West;
                    double mapsegmentwidth = areaWgs.Width / fw;
                    double mapsegmentheight = areaWgs.Height / fh;
                    for (int w = 0; w < fw; w++)
                    {
                        double westsegmentPrint = westPrint + w * mapsegmentwidth;
                        double eastsegmentPrint = westsegmentPrint + mapsegmentwidth;
                        if (eastsegmentPrint > areaWgs.East)
                            eastsegmentPrint = areaWgs.East;
                        for (int h = 0; h < fh; h++)
                        {
                            double northsegmentPrint = northPrint - h * mapsegmentheight;
                            double southsegmentPrint = northsegmentPrint - mapsegmentheight;
                            if (southsegmentPrint < areaWgs.South)
                                southsegmentPrint = areaWgs.South;
                            var segmentPrint = new LocationArea(northsegmentPrint, westsegmentPrint,
                                southsegmentPrint, eastsegmentPrint){ Unit = Units.eUnits.m};
                            // split in segments.
                            var page = new Preparation.Page
                                {areapixel = segmentPrint,
                                    print_fx = w < fw - 1 ? 1 : fw - (int)fw,
                                    print_fy = h < fh - 1 ? 1 : fh - (int)fh };
                            Prepare.Pages.Add(page);
                            // Stops adding pages once the running total exceeds the pixel or page
                            // limit. The pages already added stay.
                            if (!Prepare.CheckLimits()) return;
                        }
                    }
                }
            }
            else if (Prepare.MaxAreaPixelPage!=null && areaWgs.IsFullyIn(Prepare.MaxAreaPixelPage))
            {
                Prepare.Pages.Add(new Preparation.Page { areapixel = areaWgs });
            }
            if (Prepare.Pages.Count == 0)
                throw new Exception(MakeLang.Get("LIMITEXCEED", "Limit reached"));
        }
        public bool ToPrinter => Format == MapExportFormat.Printer;
        public bool ParameterIsOk
        {
            get
            {
                // Exactly five `ExportWhat` values are accepted. Every other value returns false.
                if (What == ExportWhat.Screenshot) return true;
                if (What == ExportWhat.CurrentMapDetail) return true;
                if (What == ExportWhat.CurrentSelection) return true;
                if (What == ExportWhat.SelectWithRectangle) return true;
                if (What == ExportWhat.MainmapExtents) return true;
                return false;
            }
        }

        public override string ToString()
        {
            // A stored error replaces the preparation summary.
            if (!string.IsNullOrEmpty(Error))
                return Error;
            string info = Prepare?.ToString();
            // With `Prepare` null, `info` starts as null, and the concatenation then yields just
            // the source map text.
            if (QmzCopyFromMap && FirstMapVisible!=null)
                info += "From map: " + FirstMapVisible.Mark.Name;
            return info;
        }
    }
}
