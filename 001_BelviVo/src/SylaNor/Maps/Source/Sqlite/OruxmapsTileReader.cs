/*
 * Reads an SQLite tile database together with a calibration XML file from the same folder, and
 * draws its raster tiles onto the map. LoadMapInfo builds a MapItem from the calibration (bounds,
 * pixel size and a pseudo-Mercator calibration), then takes the zoom range from the tiles table.
 * Init reads that MapItem back from the catalog mark, sets the level range and the full-resolution
 * bitmap size, and precomputes each level's page size in _pages. RenderAsync uses _pages and the
 * source rectangle to pick the 512-pixel tiles that cover the view, fetches each through GetImage,
 * and scales it into the target.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eto.Drawing;
using Imaging;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps.Projection;
using LanraVia.Tiles;
using SylaNor.Maps.Scene;
using SQLite;
using ScreenProjector = kG.IMapRenderer;
using SceneImage = kG.RasterImage;

#nullable enable

namespace SylaNor.Maps.Source.Sqlite;

public class OruxmapsTileReader : RasterMapSource, ISqliteMapType
{
    /// <summary>
    /// Holds the whole map's pixel size at each tile level. CalcTilePageSizes fills it during Init
    /// and RenderAsync reads it; a level missing here makes RenderAsync end in false.
    /// </summary>
    private Dictionary<int, Size> _pages;

    /// <summary>
    /// Must be set before LoadMapInfo, RenderAsync or any query runs; the manager's detection
    /// assigns it as soon as a reader matches.
    /// </summary>
    public SQLiteConnectionEx Connection { private get; set; }
    /// <summary>
    /// Stays null when no calibration file is found or it fails to deserialise, because LoadMapInfo
    /// returns before assigning it.
    /// </summary>
    public MapItem MapInfo { get; private set; }

    public void LoadMapInfo()
    {
        MapItem? mapitem = null;
        var calibrationxmlfile = Directory.GetFiles(Path.GetDirectoryName(Connection.DatabasePath), "*.omc2").FirstOrDefault();
        if (calibrationxmlfile != null)
        {
            var calibrationitem = HelperX.DeserialiseXmlString<OruxTracker>(File.ReadAllText(calibrationxmlfile), out var e);
            if (calibrationitem != null)
            {
                var calibration = calibrationitem.MapCalibration.OruxTracker.LastOrDefault().MapCalibration;
                mapitem = new MapItem()
                {
                    Name = calibration.MapName,
                    Layer = 10,
                    MinZoomLevel = calibration.layerLevel,
                    MaxZoomLevel = calibration.layerLevel,
                    AreaEast = (double)calibration.MapBounds.maxLon,
                    AreaWest = (double)calibration.MapBounds.minLon,
                    AreaNorth = (double)calibration.MapBounds.maxLat,
                    AreaSouth = (double)calibration.MapBounds.minLat
                };

                var width = calibration.MapDimensions.width;
                var height = calibration.MapDimensions.height;
                mapitem.Calibration = new CalibrationInfo()
                {
                    CalMode = CalMode.Proj4,
                    ProjParams = ProjEPSG.MercatorPseudo,
                    CalibrationPoints = CalibrationInfo.Create4(mapitem.Area(), width, height),
                    CalPointsAreLatLon = true,
                    PixelHeight = height,
                    PixelWidth = width
                };
            }
        }


        if (mapitem == null) return;

        var tileselect = "SELECT cast(x as int) as x,cast(y as int) as y,cast(z as int) as z,image FROM tiles";

        var tiles = Connection.QueryVec<OruxmapsTile>(tileselect).OrderBy(t => t.z).ToList();
        mapitem.MinZoomLevel = tiles.First().z;
        // Levels below 2 are raised to 2, so a database whose tiles start at z 0 reports 2 as its
        // minimum.
        if (mapitem.MinZoomLevel < 2) mapitem.MinZoomLevel = 2;
        mapitem.MaxZoomLevel = tiles.Last().z;

        MapInfo = mapitem;
    }

    public bool ParseTablenames(List<TableItem> tables)
    {
        // Accepts only a database with exactly these two tables, in this order; an extra table
        // makes the check fail.
        return tables.Count == 2 && tables[0].name == "android_metadata" && tables[1].name == "tiles";
    }


    /// <summary>
    /// Order matters: CalcTilePageSizes reads MaxLevel, MinLevel and BitmapSizePixel, so it runs
    /// only after all three are set.
    /// </summary>
    public override void Init(IMarkEx catalogmark, IMapControlQvx1 mapcontrol, ReportProgressDelegate progress)
    {
        base.Init(catalogmark, mapcontrol, progress);
        var m = (MapItem)catalogmark.Mark;
        MaxLevel = m.MaxZoomLevel;
        MinLevel = TileLevel.GetTileLevel(Math.Max(Boundingbox.Width, Boundingbox.Height));
        BitmapSizePixel = new Eto.Drawing.Rectangle(0, 0, m.Calibration.PixelWidth, m.Calibration.PixelHeight);
        CalcTilePageSizes();
    }

    public override async Task<bool> RenderAsync(LocationArea tile, IGraphicsRendererImg32 graphics, ScreenProjector mainlayer, CancellationToken cancellationtoken)
    {
        if (!await base.RenderAsync(tile, graphics, mainlayer, cancellationtoken)) return false;
        try
        {
            var pagesize = _pages[tile.Level];
            var scale = 1f;
            // Halves the scale once for each level below MaxLevel. With MaxLevel 16 and tile level
            // 14, scale is 0.25, so one tile pixel spans four full-resolution pixels.
            for (int l = MaxLevel; l > tile.Level; l--)
            {
                scale /= 2;
            }


            var sourceTilesize = 512;
            var destTilesize = 512;
            // Rounding up keeps a partial edge tile. A 1300-pixel-wide page gives 3 columns.
            var horipagecount = (pagesize.Width + sourceTilesize - 1) / sourceTilesize;
            var verticalpagecount = (pagesize.Height + sourceTilesize - 1) / sourceTilesize;

            // Holds tile column and row indices, not pixels. With _sourceRect.Left 3000 and scale
            // 0.25, Left is 750 / 512 = 1. The right and bottom edges are clamped to the page's
            // last column and row.
            var destpagerect = new Rectangle();
            destpagerect.Left = (int)(_sourceRect.Left * scale / sourceTilesize);
            if (destpagerect.Left < 0) destpagerect.Left = 0;
            destpagerect.Top = (int)(_sourceRect.Top * scale / destTilesize);
            if (destpagerect.Top < 0) destpagerect.Top = 0;
            destpagerect.Right = (int)((_sourceRect.Left + _sourceRect.Width) * scale / sourceTilesize);
            if (destpagerect.Right >= horipagecount) destpagerect.Right = horipagecount - 1;
            destpagerect.Bottom = (int)((_sourceRect.Top + _sourceRect.Height) * scale / destTilesize);
            if (destpagerect.Bottom >= verticalpagecount) destpagerect.Bottom = verticalpagecount - 1;

            SceneImage target;
            // When reprojection is needed, tiles go onto a scratch image the size of the output
            // and RenderTile warps it into graphics afterwards; otherwise they are drawn straight
            // into graphics.Image.
            if (_needReproject)
            {
                target = new SceneImage(graphics.Width, graphics.Height);
            }
            else
            {
                target = graphics.Image;
            }



            for (int ix = destpagerect.Left; ix <= destpagerect.Right; ix++)
            {
                for (int iy = destpagerect.Top; iy <= destpagerect.Bottom; iy++)
                {
                    if (cancellationtoken.IsCancellationRequested) return false;

                    var im = GetImage(ix, iy, tile.Level);
                    if (im != null)
                    {
                        // Maps the tile back to full-resolution pixels and then linearly into
                        // output coordinates relative to _sourceRect. At scale 0.25, column 1
                        // starts at 1 * 512 / 0.25 = 2048.
                        var x = ix * sourceTilesize / scale;
                        var y = iy * destTilesize / scale;
                        var x0 = (float)((x - _sourceRect.Left) / _sourceRect.Width * graphics.Width);
                        var y0 = (float)((y - _sourceRect.Top) / _sourceRect.Height * graphics.Height);
                        var x1 = x + destTilesize / scale;
                        var y1 = y + destTilesize / scale;
                        var x9 = (float)((x1 - _sourceRect.Left) / _sourceRect.Width * graphics.Width);
                        var y9 = (float)((y1 - _sourceRect.Top) / _sourceRect.Height * graphics.Height);
                        var destrect = new RectangleF(new PointF(x0, y0), new PointF(x9, y9));
                        target.DrawOverlayScaled(im, destrect);
                    }
                }
            }

            if (_needReproject)
            {
                RenderTile(tile, graphics, (RectangleF)_sourceRect, target);
            }
            return true;
        }
        catch (Exception ex)
        {
        }

        // Reached only after an exception, so any failure inside the try, including a level
        // missing from _pages, returns false.
        return false;
    }

    private void CalcTilePageSizes()
    {
        // Starts from the full bitmap size at MaxLevel and halves it with integer division for
        // each lower level. For example, 5000 x 3000 at level 16 gives 2500 x 1500 at 15 and 1250
        // x 750 at 14. If MinLevel is above MaxLevel, only MaxLevel gets an entry.
        _pages = new Dictionary<int, Size>();
        var size = BitmapSizePixel.Size;
        _pages.Add(MaxLevel, size);
        for (int tilelevel = MaxLevel - 1; tilelevel >= MinLevel; tilelevel--)
        {
            size = new Size(size.Width / 2, size.Height / 2);
            _pages.Add(tilelevel, size);
        }
    }

    /// <summary>
    /// When the row is missing, EmptyBitmap.CreateTile supplies the image instead of the database.
    /// </summary>
    private SceneImage GetImage(int ix, int iy, int z)
    {
        var tileselect = $"SELECT cast(x as int) as x,cast(y as int) as y,cast(z as int) as z,image FROM tiles WHERE x='{ix}' AND y='{iy}' AND z='{z}'";

        var img = Connection.QueryVec<OruxmapsTile>(tileselect).FirstOrDefault();
        if (img != null)
        {
            return new SceneImage(img.image);
        }
        else
        {
            return EmptyBitmap.CreateTile(ix, iy, z);
        }
    }


    private void CreateWorldfiles(int tilelevel, string prefix)
    {
        var tilesize = 512;

        var select = $"SELECT cast(x as int) as x,cast(y as int) as y,cast(z as int) as z FROM tiles WHERE z='{tilelevel}'";

        var tiles = Connection.QueryVec<OruxmapsTile>(select);
        foreach (var tile in tiles)
        {
            var fn = string.Format(prefix + "_{0}_{1}.png", tile.x, tile.y);
            // x grows by 512 per tile column from a fixed origin, while y falls by 512 per row,
            // since tile rows count downwards.
            var content = new Worldfile(2000000 + tile.x * tilesize, 6000000 - tile.y * tilesize).GetContentToWrite();
            File.WriteAllText(Worldfile.ComputeFilename(fn), content);
        }
    }
}
