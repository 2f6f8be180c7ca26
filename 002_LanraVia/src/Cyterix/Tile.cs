using System;
using System.Collections.Generic;

namespace LanraVia.Cyterix
{
    public class Tile : IVectorMapItem
    {
        public long Id { get; set; }
        public byte[] Bitmap { get; set; }
        public float Top { get; set; }
        public float Bottom { get; set; }
        public float Left { get; set; }
        public float Right { get; set; }
        public BoundingBox Boundingbox { get; set; }

        public System.Drawing.Rectangle OverzoomRect { get; set; }

        /// <summary>
        /// Splits each max-zoom tile into a grid of sub-tiles that all share the parent bitmap and
        /// differ only in bounds and OverzoomRect. Tiles whose sub-tile centre lies outside the
        /// query area yield nothing, so an empty result is possible.
        /// </summary>
        public static IEnumerable<Tile> CreateOverzoomTiles(IEnumerable<Tile> tilesatmaxzoom, double north, double south, double east, double west, double maxzoom, double overzoom, int tilesize = 256)
        {
            List<Tile> ot = new List<Tile>();
            // Find missing tiles
            // some nodes start between the edges of two tiles => they are not saved in tiles left to the ones in the area being searched foer
            // Therefore requery after highest zoom is achieved to extract missing tiles out of surrounding ones
            int leveldifference = (int)(overzoom - maxzoom);
            // Sub-tile pixel size halves per level, e.g. 256 >> 2 = 64 px. A level difference of 8
            // or more on 256 px gives 0 and the next division throws.
            int maxsubtilesize = tilesize >> leveldifference;
            // Integer division before the float assignment, e.g. 256 / 64 = 4 sub-tiles per axis.
            float subtilecount = tilesize / maxsubtilesize;
            var tilesquery = new global::LanraVia.Geo.LocationArea(north, west, south, east); //tiles required for area of last query
            foreach (var tilefromquery in tilesatmaxzoom)
            {
                // Geographic width of one sub-tile, e.g. a tile spanning 0.4 degrees split 4 ways
                // gives 0.1 degrees.
                var lx = (tilefromquery.Right - tilefromquery.Left) / subtilecount;
                var ly = (tilefromquery.Top - tilefromquery.Bottom) / subtilecount;
                float left = tilefromquery.Left;
                int left_tileidx = 0;
                for (int i = 0; i < subtilecount; i++)
                {
                    float bottom = tilefromquery.Bottom;
                    // Pixel rows run top-down while bottom runs upward, so the row index starts at
                    // the last sub-tile row (256 - 64 = 192) and moves up as the latitude grows.
                    int bottom_tileidx = tilesize - maxsubtilesize;
                    for (int j = 0; j < subtilecount; j++)
                    {
                        // The sub-tile centre is tested, so a sub-tile only partly inside the area
                        // is kept or dropped as a whole.
                        if (tilesquery.IsPointIn(bottom + ly / 2, left + lx / 2)) // only cut tiles in query, no other image artefacts in tilepoints
                        {
                            // Id and Bitmap are copied from the parent, so several returned tiles
                            // share the same Id.
                            Tile t = new Tile() { Bitmap = tilefromquery.Bitmap, StyleId = tilefromquery.StyleId, Id = tilefromquery.Id, Left = left, Right = left + lx, Bottom = bottom, Top = bottom + ly, OverzoomRect = new System.Drawing.Rectangle(left_tileidx, bottom_tileidx, maxsubtilesize, maxsubtilesize) };
                            ot.Add(t);
                        }
                        bottom += ly;
                        // Keeps the pixel row in step with the latitude step just taken.
                        bottom_tileidx -= maxsubtilesize;
                    }
                    left += lx;
                    left_tileidx += maxsubtilesize;
                }
            }
            return ot;
        }

        public string Label { get; set; }
        public int Flags { get; set; }
        public int StyleId { get; set; }
    }
}
