/*
 * Prepares and runs a tiled map export, with PrepareOrExport choosing one phase. Preparation fixes
 * the export area, builds pages and picks a zoom level. It then lays each page's tiles out as a
 * grid, measures tile pixel size from a rendered tile, renders a test image and draws page
 * outlines into the preview drawing. Export then renders each page's tiles row by row and passes
 * them to ProcessTileAction, reporting progress and stopping on cancel. Export reads the Pages,
 * Tiles, Rows and Columns that preparation fills in, so the prepare pass must run first on the
 * same MapExportParameter.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Tiles;
using BelviVo;
using SylaNor.Maps.Scene;
using SylaNor.Maps.Source;
using SylaNor.Maps.World;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SylaNor.Maps.Export
{
    internal class ExportWorld
    {
        /// <summary>
        /// Map control supplying the basemap layer, the geo cursor, the current view and the layer
        /// lookup for the preview drawing.
        /// </summary>
        IMapControlQvx1 _mapControl;

        public ExportWorld(IMapControlQvx1 mapControl)
        {
            _mapControl = mapControl;
        }

        public async Task PrepareOrExport(MapExportParameter parameter, bool prepare)
        {
            if (prepare)
            {
                await PrepareExport(parameter);
            }
            else
            {
                await Export(parameter);
            }
        }

        /// <summary>
        /// When there is no basemap or no page, only the status changes to Preparing and nothing
        /// else is computed.
        /// </summary>
        private async Task PrepareExport(MapExportParameter parameter)
        {
            LocationArea prior_area = null;

            parameter.Status = ExportStatus.Preparing;

            var baselayer = _mapControl.Layer.Basemap;
            LocationArea area;
            if (baselayer != null)
            {
                // An area already set on the parameter is kept; otherwise it comes from the
                // selection, the basemap bounds or the current map view.
                if (parameter.AreaWgs == null)
                    parameter.AreaWgs = parameter.What == ExportWhat.CurrentSelection ? QvxApp.CommandManager.Selection.BoundingBox
                        : parameter.What == ExportWhat.MainmapExtents ? baselayer.Boundingbox : _mapControl.CurrentMapDetail;
                parameter.BuildPages(baselayer);

                Preparation Prepare = parameter.Prepare;
                if (Prepare.Pages.Count > 0)
                {

                    // oz ends as the last scanned level whose first tile matches the basemap's
                    // original tile pixel size. oz2 is the level whose tile count lies closest to
                    // num4, starting from a tolerance of num3.
                    int maxtiles2 = parameter.Prepare.Limits.MaxTiles;
                    int oz = baselayer.MinLevel;
                    int oz2 = baselayer.MinLevel;
                    int eZ = baselayer.MinLevel;
                    int num3 = 100;
                    int num4 = 30;
                    // Only the first page's pixel area is used to scan levels.
                    Preparation.Page e = Prepare.Pages.First();
                    Dictionary<int, List<LocationArea>> areaArr = new Dictionary<int, List<LocationArea>>();
                    List<LocationArea> mapSourceAreaByProjectArea = baselayer.GetTileAreas();
                    // The scan stops at the first level holding more than MaxTiles tiles, and that
                    // level is not recorded. Collection stops adding once the count passes
                    // maxTiles, so an overflow shows as Count greater than the limit.
                    for (int level = parameter.QmzMinLevel; level <= parameter.ExportLevel; level++)
                    {
                        List<LocationArea> list = new List<LocationArea>();
                        foreach (var item in mapSourceAreaByProjectArea)
                        {
                            CollectTilesByLevel(item, e.areapixel, level, ref list, maxtiles2);
                        }

                        if (list.Count > maxtiles2)
                        {
                            break;
                        }

                        areaArr.Add(level, list);
                        if (list.Count > 0)
                        {
                            LocationArea c = list[0];
                            if (c.IsSameSize(baselayer.OriginalTilePixelSize.Width, baselayer.OriginalTilePixelSize.Height))
                            {
                                oz = level;
                            }

                            // Example with num4 30: counts 4, 16 and 64 at levels 10, 11 and 12
                            // give distances 26, 14 and 34, so oz2 becomes 11. Because the test is
                            // <=, a tie goes to the later level.
                            int num5 = Math.Abs(list.Count- num4);
                            if (num5 <= num3)
                            {
                                num3 = num5;
                                oz2 = level;
                            }
                        }
                    }

                    // Printer output uses the level with the tile count nearest 30 and resets the
                    // print resolution. Raster maps use the requested level. Other maps use the
                    // native-size level and take the scale from the percent, so 150 gives 1.5.
                    if (parameter.Format == MapExportFormat.Printer)
                    {
                        eZ = oz2;
                        parameter.PrintResolutionFactor = 1.0;
                    }
                    else if (baselayer.IsRasterMap())
                    {
                        eZ = parameter.ExportLevel;
                    }
                    else
                    {
                        eZ = oz;
                        Prepare.out_exportscale = parameter.ExportScalePercent / 100f;
                    }

                    // A factor of 0 means not yet measured; it is taken once, from the first
                    // page's first tile, and reused for every page.
                    double factor = 0.0;
                    foreach (var item2 in Prepare.Pages)
                    {
                        List<LocationArea> list = new List<LocationArea>();
                        foreach (var item3 in baselayer.GetTileAreas())
                        {
                            CollectTilesByLevel(item3, item2.areapixel, eZ, ref list, maxtiles2);
                        }

                        if (list.Count > maxtiles2)
                        {
                            throw new Exception(AppResources.PrintErrorTooMuch);
                        }

                        // LINQ ordering is stable, so the later North-descending sort keeps the
                        // West order among equal rows. The result is row-major from the top-left,
                        // which Export's index q relies on.
                        item2.Tiles = list.OrderBy((LocationArea t) => t.West).OrderByDescending((LocationArea t) => t.North).ToList();
                        // Tiles sharing the first tile's West form a column, giving the row count;
                        // those sharing its North give the column count. Example: six tiles in a
                        // 2x3 grid give Rows 2 and Columns 3.
                        var a2 = item2.Tiles.Where((LocationArea t) => t.West == item2.Tiles[0].West).ToList();
                        var rows = item2.Tiles.Where((LocationArea t) => t.North == item2.Tiles[0].North).ToList();
                        item2.Columns = rows.Count;
                        item2.Rows = a2.Count;


                        if (factor == 0.0)
                        {
                            area = item2.Tiles[0];
                            // The tile is rendered so that Factor and Level are read off it
                            // afterwards; a Factor of 0 falls back to 1.
                            await new GlobeTile(area, QvxApp.Settings.Maps.TileSegmentCount, _mapControl).GetImageForExport(parameter, true);
                            factor = area.Factor;
                            Prepare.level = area.Level;
                            if (factor == 0.0)
                            {
                                factor = 1.0;
                            }

                            // Tile pixel size is the tile's width and height times the factor,
                            // truncated to int.
                            double a3 = area.Width * factor;
                            double num7 = area.Height * factor;

                            Prepare.TileWidth = (int)a3;
                            Prepare.TileHeight = (int)num7;
                            area = null;
                        }

                        // The offsets place the page's pixel area inside its tile grid. Example:
                        // page West 300, tile West 256, factor 2 and scale 1 give out_offset_x 88.
                        item2.out_offset_x = ((item2.areapixel.West - item2.Tiles[0].West) * factor) * (double)Prepare.out_exportscale;
                        item2.out_offset_y = ((item2.Tiles[0].North - item2.areapixel.North) * factor) * (double)Prepare.out_exportscale;
                        item2.out_pixel_w = (item2.areapixel.Width * factor) * (double)Prepare.out_exportscale;
                        item2.out_pixel_h = (item2.areapixel.Height * factor) * (double)Prepare.out_exportscale;
                        // Only the first page that yields a hit sets prior_area: the tile under
                        // the geo cursor. y is flipped against the bitmap height before the test.
                        if (prior_area == null)
                        {
                            baselayer.CoordinateToPixel(_mapControl.GeoCursor, out var x, out var y);
                            prior_area = item2.Tiles.FirstOrDefault((LocationArea t) => t.IsPointIn(baselayer.BitmapSizePixel.Height - y, x, 0.0));
                        }

                        // When the limits fail, the remaining pages are left without tiles.
                        if (!Prepare.CheckLimits())
                        {
                            break;
                        }
                    }

                    var onlyone = Prepare.Pages[0];
                    // Without a cursor tile, the test image comes from a tile near the middle of
                    // the first page. Example: Rows 4 and Columns 5 give index 10 - 2 = 8.
                    var image = await new GlobeTile(prior_area ?? onlyone.Tiles[onlyone.Rows * onlyone.Columns / 2 - onlyone.Columns / 2], QvxApp.Settings.Maps.TileSegmentCount, _mapControl).GetImageForExport(parameter, false);

                    parameter.Prepare.TestImage = image.Image.Scale(Prepare.out_exportscale, true);
                    parameter.CalculatePrintingScaleFactor();

                    // The preview is rebuilt with one outline per page, labelled with its number
                    // and the page total.
                    parameter.PreviewDrawing.ClearPoints();

                    for (int i = 0; i < Prepare.Pages.Count; i++)
                    {
                        LocationArea aa = baselayer.ToGeoArea(Prepare.Pages[i].areapixel);
                        parameter.PreviewDrawing.AddEntity(DrawingEntity.CreatePrintPage(aa, $"Page {i + 1 } / {Prepare.Pages.Count}"));
                    }

                    // The layer showing the preview drawing is told it changed; if no such layer
                    // is found, nothing is marked.
                    var imagelayer = _mapControl.Layer.FindLayer(parameter.PreviewDrawing);
                    imagelayer?.MarkChanged(parameter.PreviewDrawing, WhatsChanging.Changing);
                }

            }


        }
        private async Task Export(MapExportParameter parameter)
        {


            parameter.Status = ExportStatus.BeginExporting;
            parameter.ReportProgress("", eReportStatus.Processing, 1);
            // The total is 1.2 times the tile count, so rendering alone ends near 83 percent.
            // Example: 50 tiles give a step of 1.667 and finish at 83.3.
            float progressAll = parameter.Prepare.Pages.Sum(e => e.Tiles.Count) * 1.2f;
            float step = 100 / progressAll;
            float progress = 0;

            for (int p = 0; p < parameter.Prepare.Pages.Count; p++)
            {
                Preparation.Page ppp = parameter.Prepare.Pages[p];

                for (int y = 0; y < ppp.Rows; y++)
                {
                    for (int x = 0; x < ppp.Columns; x++)
                    {
                        int q = y * ppp.Columns + x;
                        GlobeTile item = new GlobeTile(ppp.Tiles[q], QvxApp.Settings.Maps.TileSegmentCount, _mapControl);
                        var imgdata = await item.GetImageForExport(parameter, false);
                       
                            // A tile without web coordinates gets them from the first tile,
                            // shifted by its column and row.
                            if (ppp.Tiles[0].WebTile != null && ppp.Tiles[q].WebTile == null)
                            { 
                                ppp.Tiles[q].WebTile = new WebTile(ppp.Tiles[0].WebTile.Z, ppp.Tiles[0].WebTile.X + x, ppp.Tiles[0].WebTile.Y + y);
                            }
                        var imgebitmap = imgdata.Image;
                        var tt = ppp.Tiles[q].WebTile;

                        parameter.Prepare.ProcessTileAction(imgebitmap, x, y, p, tt);

                        progress += step;
                        // Progress is held at 1 or more while tiles are processed.
                        if (progress < 1)
                        {
                            progress = 1;
                        }

                        // ReportProgress returning false means cancel: a cancel report is sent and
                        // Success is never set.
                        if (!parameter.ReportProgress("", eReportStatus.Processing, (int)progress))
                        {
                            parameter.ReportProgress(AppResources.TextCancelled, eReportStatus.Cancel, 0);
                            parameter.Status = ExportStatus.Cancelled;
                            return;
                        }
                    }
                }
            }

            parameter.Status = ExportStatus.Success;
        }

        /// <summary>
        /// Adds each area that meets the target and is narrower than maxWidth, and splits wider
        /// ones into quads. Once more than 500 areas are collected, it throws.
        /// </summary>
        private void CollectTilesBySize(LocationArea area, LocationArea target, int maxWidth, int maxTiles, ref List<LocationArea> tiles)
        {
            if (tiles.Count > 500)
            {
                throw new Exception("废话太多了");
            }

            if (area.IsIntersecting(target))
            {
                if (area.Width < maxWidth)
                {
                    tiles.Add(area);
                    return;
                }

                foreach (LocationArea quad in area.Quads)
                {
                    CollectTilesBySize(quad, target, maxWidth, maxTiles, ref tiles);
                }
            }
        }

        /// <summary>
        /// Recurses through quads of areas that meet the target. It adds those at exactly the
        /// requested level and descends only from coarser levels, so areas deeper than the level
        /// are skipped. A null list or a count already past maxTiles ends the call.
        /// </summary>
        private void CollectTilesByLevel(LocationArea area, LocationArea target, int level, ref List<LocationArea> tiles, int maxTiles)
        {
            if (tiles == null)
            {
                return;
            }

            if (tiles.Count > maxTiles)
            {
                return;
            }

            if (area.IsIntersecting(target))
            {
                if (area.Level == level)
                {
                    tiles.Add(area);
                }
                else if (area.Level < level)
                {
                    {
                        foreach (LocationArea quad in area.Quads)
                        {
                            CollectTilesByLevel(quad, target, level, ref tiles, maxTiles);
                        }
                    }
                }

            }
        }
    }
}
