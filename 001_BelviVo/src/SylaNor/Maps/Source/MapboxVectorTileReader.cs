/*
 * Draws online vector tiles. Init must run first, since it reads the zoom range, creates the
 * WebTileManager (with a tile cache only when the map asks for one), sets a 256-pixel tile size
 * and picks a projection. PrepareZoomAsync clamps the current level into that range, fetches each
 * web tile covering the shown area, gunzips it when needed and decodes it with VectorTile.
 * DrawLayer picks a style from the layer name and the geometry type and passes points through
 * ToCoordinate and CoordinateToPixel into _scene. VectorTile is a small protocol buffer reader:
 * Reader walks a byte range, Decode hands each layer to DecodeLayer, and Geometry turns feature
 * commands into lists of points.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Cyterix;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps.Projection;
using LanraVia.Tiles;
using BelviVo;
using SylaNor.Maps.Scene;
using static SylaNor.Maps.Source.SampleStyles;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Online Mapbox vector tiles (an address holding ".vector."): each tile is fetched through a
    /// WebTileManager (and its tile cache), decoded from the Mapbox vector tile format and drawn
    /// with the sample styles: water areas blue, other areas as land, waterways blue, boundaries
    /// magenta, other lines black, and the features' names as labels.
    /// </summary>
    public class MapboxVectorTileReader : VectorMapSource
    {
        private WebTileManager _tiles;
        private int _minZoom;
        private int _maxZoom;

        public override void Init(IMarkEx mark, IMapControlQvx1 mapcontrol, ReportProgressDelegate reportProgress)
        {
            base.Init(mark, mapcontrol, reportProgress);
            // A mark that does not hold a MapItem throws InvalidCastException here.
            var map = (MapItem)mark.Mark;
            _minZoom = map.MinZoomLevel;
            _maxZoom = map.MaxZoomLevel;
            _tiles = new WebTileManager(map, map.UseCache ? QvxApp.DatabaseFactory.GetTileCache(map) : null, reportProgress);
            OriginalTilePixelSize = new Eto.Drawing.Size(256, 256);
            // When InitProjection leaves no projection, plain latitude and longitude are used.
            InitProjection();
            if (ProjectionMap == null)
                ProjectionMap = new SimpleLatLon();
        }

        public override void Dispose()
        {
            base.Dispose();
            // The null check covers a Dispose before Init.
            _tiles?.Dispose();
        }

        protected override async Task PrepareZoomAsync(CancellationToken cancellationtoken, IGraphicsRendererImg32 graphics)
        {
            await base.PrepareZoomAsync(cancellationtoken, graphics);

            // Clamps the view level into the map's zoom range: with range 2..14, level 16 fetches
            // zoom 14 and level 0 fetches zoom 2.
            int zoom = Math.Max(_minZoom, Math.Min(_maxZoom, _tile.Level));
            foreach (var webtile in WebTiles.TileListArea(_tile, zoom, 0, 64))
            {
                // Cancellation is checked before each tile; tiles drawn so far stay in the scene.
                if (cancellationtoken.IsCancellationRequested)
                    return;
                // ConfigureAwait(false) lets the rest of the loop, drawing included, continue on a
                // thread-pool thread.
                var bytes = await _tiles.GetTile(webtile.X, webtile.Y, webtile.Z, cancellationtoken).ConfigureAwait(false);
                if (bytes == null)
                    continue;
                foreach (var layer in VectorTile.Decode(Unzip(bytes)))
                    DrawLayer(layer, webtile);
            }
        }

        private void DrawLayer(VectorTile.Layer layer, WebTile webtile)
        {
            // Matching by substring on the lower-cased name: "Waterway" contains "water", so a
            // waterway layer's polygons also get the water style.
            string name = layer.Name.ToLowerInvariant();
            bool water = name.Contains("water") || name.Contains("ocean") || name.Contains("lake");
            foreach (var feature in layer.Features)
            {
                var parts = feature.Parts.Select(p => p.Select(q => ToCoordinate(q, layer.Extent, webtile)).ToList()).ToList();
                // label stays null when the feature has no "name" property.
                feature.Properties.TryGetValue("name", out var label);

                if (feature.Type == VectorTile.GeomType.Polygon)
                {
                    // Each ring of a polygon is drawn as its own filled polygon.
                    var style = water ? _styleWaterArea : _styleLandArea;
                    foreach (var part in parts)
                        DrawPart(part, style, null, true);
                }
                else if (feature.Type == VectorTile.GeomType.LineString)
                {
                    // "waterway" is tested before "boundary". A "water" layer's lines do not
                    // contain "waterway", so they are drawn black.
                    var style = name.Contains("waterway") ? _styleBlue : name.Contains("boundary") ? _styleMagenta : _styleBlack;
                    foreach (var part in parts)
                    {
                        DrawPart(part, style, null, false);
                        // The same part is drawn a second time in the label style, with the name
                        // as text.
                        if (!string.IsNullOrEmpty(label))
                            DrawPart(part, _styleLineLabel, label, false);
                    }
                }
                else if (feature.Type == VectorTile.GeomType.Point && !string.IsNullOrEmpty(label))
                {
                    foreach (var point in parts.SelectMany(p => p))
                    {
                        CoordinateToPixel(point, out float x, out float y);
                        _scene.DrawSign(_styleLineLabel.Draworder, x, y, _styleLineLabel, label);
                    }
                }
            }
        }

        private void DrawPart(List<Coordinate> part, SingleStyle style, string label, bool fill)
        {
            // An empty part would give empty pixel arrays, so it is skipped.
            if (part.Count == 0)
                return;
            var xs = new float[part.Count];
            var ys = new float[part.Count];
            for (int i = 0; i < part.Count; i++)
                CoordinateToPixel(part[i], out xs[i], out ys[i]);
            _scene.DrawPolygon(_tile.Level, xs, ys, style, label, null, fill);
        }

        /// <summary>
        /// A point of the tile's grid (0..extent from the north-west corner) as geo coordinate.
        /// </summary>
        private static Coordinate ToCoordinate(VectorTile.Point p, int extent, WebTile webtile)
        {
            // n is the number of tiles across each side of the world at this zoom. gx and gy are
            // fractions of the world's width and height, measured from the north-west.
            double n = 1 << webtile.Z;
            double gx = (webtile.X + (double)p.X / extent) / n;
            double gy = (webtile.Y + (double)p.Y / extent) / n;
            double lon = gx * 360 - 180;
            // Inverse Web Mercator. Grid point (0,0) of tile 0/0/0 gives gx = gy = 0, so lon =
            // -180 and lat = atan(sinh(pi)), about 85.05. The centre gy = 0.5 gives lat 0.
            double lat = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * gy))) * 180 / Math.PI;
            return new Coordinate(lat, lon);
        }

        /// <summary>
        /// Tile servers often send the tiles gzip-compressed.
        /// </summary>
        private static byte[] Unzip(byte[] bytes)
        {
            // 0x1f 0x8b is the gzip header; any other data is returned unchanged.
            if (bytes.Length < 2 || bytes[0] != 0x1f || bytes[1] != 0x8b)
                return bytes;
            using (var input = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }

        /// <summary>
        /// The Mapbox vector tile format (protocol buffers): layers of features, each with its
        /// tags into the layer's keys and values, its type and its geometry as commands (move to,
        /// line to, close path) with zigzag coded steps.
        /// </summary>
        internal static class VectorTile
        {
            internal enum GeomType { Unknown = 0, Point = 1, LineString = 2, Polygon = 3 }

            internal struct Point
            {
                public int X;
                public int Y;
            }

            internal class Feature
            {
                public GeomType Type;
                public List<List<Point>> Parts = new List<List<Point>>();
                public Dictionary<string, string> Properties = new Dictionary<string, string>();
            }

            internal class Layer
            {
                public string Name = "";
                /// <summary>
                /// 4096 is used when the layer gives no extent.
                /// </summary>
                public int Extent = 4096;
                public List<Feature> Features = new List<Feature>();
            }

            public static List<Layer> Decode(byte[] tile)
            {
                var layers = new List<Layer>();
                var r = new Reader(tile, 0, tile.Length);
                while (r.More)
                {
                    var (field, wire) = r.Key();
                    if (field == 3 && wire == 2)
                        layers.Add(DecodeLayer(r.Sub()));
                    else
                        r.Skip(wire);
                }
                return layers;
            }

            private static Layer DecodeLayer(Reader r)
            {
                var layer = new Layer();
                var keys = new List<string>();
                var values = new List<string>();
                // Features are kept as raw tag and geometry numbers until the whole layer is read,
                // because the keys and values may follow the features in the message.
                var features = new List<Tuple<List<uint>, GeomType, List<uint>>>();
                while (r.More)
                {
                    var (field, wire) = r.Key();
                    switch (field)
                    {
                        case 1 when wire == 2: layer.Name = r.String(); break;
                        case 2 when wire == 2: features.Add(DecodeFeature(r.Sub())); break;
                        case 3 when wire == 2: keys.Add(r.String()); break;
                        case 4 when wire == 2: values.Add(DecodeValue(r.Sub())); break;
                        case 5 when wire == 0: layer.Extent = (int)r.Varint(); break;
                        default: r.Skip(wire); break;
                    }
                }
                foreach (var f in features)
                {
                    // An Unknown type is kept, but DrawLayer draws nothing for it.
                    var feature = new Feature { Type = f.Item2, Parts = Geometry(f.Item3) };
                    // Tags come in pairs of key index and value index. A trailing odd number is
                    // ignored and indices past the tables are dropped. A repeated key keeps its
                    // last value.
                    for (int i = 0; i + 1 < f.Item1.Count; i += 2)
                    {
                        int k = (int)f.Item1[i], v = (int)f.Item1[i + 1];
                        if (k < keys.Count && v < values.Count)
                            feature.Properties[keys[k]] = values[v];
                    }
                    layer.Features.Add(feature);
                }
                return layer;
            }

            private static Tuple<List<uint>, GeomType, List<uint>> DecodeFeature(Reader r)
            {
                var tags = new List<uint>();
                var geometry = new List<uint>();
                var type = GeomType.Unknown;
                while (r.More)
                {
                    var (field, wire) = r.Key();
                    // Packed fields may occur more than once; their values are appended.
                    if (field == 2 && wire == 2)
                        tags.AddRange(r.Packed());
                    else if (field == 3 && wire == 0)
                        type = (GeomType)r.Varint();
                    else if (field == 4 && wire == 2)
                        geometry.AddRange(r.Packed());
                    else
                        r.Skip(wire);
                }
                return Tuple.Create(tags, type, geometry);
            }

            private static string DecodeValue(Reader r)
            {
                // A value message without a known field gives "".
                string value = "";
                while (r.More)
                {
                    var (field, wire) = r.Key();
                    switch (field)
                    {
                        case 1: value = r.String(); break;
                        case 2: value = BitConverter.ToSingle(r.Fixed(4), 0).ToString(System.Globalization.CultureInfo.InvariantCulture); break;
                        case 3: value = BitConverter.ToDouble(r.Fixed(8), 0).ToString(System.Globalization.CultureInfo.InvariantCulture); break;
                        // Fields 4, 5 and 6 are int64, uint64 and zigzag-coded sint64 varints.
                        // Field 7 is a bool and reads as "True" or "False".
                        case 4: value = ((long)r.Varint()).ToString(); break;
                        case 5: value = r.Varint().ToString(); break;
                        case 6: value = ZigZag(r.Varint()).ToString(); break;
                        case 7: value = (r.Varint() != 0).ToString(); break;
                        default: r.Skip(wire); break;
                    }
                }
                return value;
            }

            /// <summary>
            /// Each move to starts a part, a close path repeats the part's first point.
            /// </summary>
            private static List<List<Point>> Geometry(List<uint> commands)
            {
                var parts = new List<List<Point>>();
                List<Point> part = null;
                int x = 0, y = 0, i = 0;
                while (i < commands.Count)
                {
                    // The low three bits give the command and the rest the repeat count: 9 is move
                    // to (1) once, 18 is line to (2) twice, 15 is close path (7) once.
                    uint command = commands[i++];
                    uint id = command & 0x7;
                    uint count = command >> 3;
                    // Close path takes no parameters, so nothing more is consumed here.
                    if (id == 7)
                    {
                        if (part != null && part.Count > 0)
                            part.Add(part[0]);
                        continue;
                    }
                    // Each step reads two zigzag deltas from the previous point, and the cursor
                    // carries over across parts. Move to with raw 50, 34 goes to (25, 17). The
                    // loop stops when fewer than two values are left.
                    for (uint c = 0; c < count && i + 1 < commands.Count; c++)
                    {
                        x += (int)ZigZag(commands[i++]);
                        y += (int)ZigZag(commands[i++]);
                        if (id == 1)
                        {
                            // Each move-to point starts its own part, so a multi-point move to
                            // (points) gives one part per point.
                            part = new List<Point>();
                            parts.Add(part);
                        }
                        // Before any move to, part is null and line-to points are dropped.
                        part?.Add(new Point { X = x, Y = y });
                    }
                }
                return parts;
            }

            private static long ZigZag(ulong n)
            {
                // 0 maps to 0, 1 to -1, 2 to 1 and 3 to -2.
                return (long)(n >> 1) ^ -(long)(n & 1);
            }

            private class Reader
            {
                private readonly byte[] _data;
                private int _pos;
                /// <summary>
                /// Sub-readers share _data and read only up to their own _end.
                /// </summary>
                private readonly int _end;

                public Reader(byte[] data, int start, int end)
                {
                    _data = data;
                    _pos = start;
                    _end = end;
                }

                public bool More => _pos < _end;

                public (int, int) Key()
                {
                    ulong key = Varint();
                    // The field number sits above three wire-type bits: 0x1A (26) is field 3, wire
                    // 2.
                    return ((int)(key >> 3), (int)(key & 7));
                }

                public ulong Varint()
                {
                    ulong result = 0;
                    int shift = 0;
                    // Seven bits per byte, lowest group first, while the high bit is set: 0xAC
                    // 0x02 gives 44 + (2 << 7) = 300. Reading stops at _end even mid-number.
                    while (_pos < _end)
                    {
                        byte b = _data[_pos++];
                        result |= (ulong)(b & 0x7f) << shift;
                        if ((b & 0x80) == 0)
                            break;
                        shift += 7;
                    }
                    return result;
                }

                public Reader Sub()
                {
                    int length = (int)Varint();
                    // The sub-range is clipped to this reader's end, while this reader skips the
                    // whole stated length.
                    var sub = new Reader(_data, _pos, Math.Min(_end, _pos + length));
                    _pos += length;
                    return sub;
                }

                public string String()
                {
                    int length = (int)Varint();
                    // The byte count is clipped to the remaining range.
                    var s = Encoding.UTF8.GetString(_data, _pos, Math.Min(length, _end - _pos));
                    _pos += length;
                    return s;
                }

                public byte[] Fixed(int size)
                {
                    var bytes = new byte[size];
                    // When fewer bytes remain, the rest of the result stays zero.
                    Array.Copy(_data, _pos, bytes, 0, Math.Min(size, _end - _pos));
                    _pos += size;
                    return bytes;
                }

                public IEnumerable<uint> Packed()
                {
                    // Packed values are varints inside one length-delimited field.
                    var sub = Sub();
                    var list = new List<uint>();
                    while (sub.More)
                        list.Add((uint)sub.Varint());
                    return list;
                }

                public void Skip(int wire)
                {
                    switch (wire)
                    {
                        case 0: Varint(); break;
                        // Wire 1 is 8 fixed bytes, 5 is 4, and 2 is length-delimited. Any other
                        // wire type, such as the group types 3 and 4, ends reading of this
                        // message.
                        case 1: _pos += 8; break;
                        case 2: _pos += (int)Varint(); break;
                        case 5: _pos += 4; break;
                        default: _pos = _end; break;
                    }
                }
            }
        }
    }
}
