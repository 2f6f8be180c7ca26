using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using LanraVia.Cyterix;
using LanraVia.Db;
using SylaNor.Maps.Export;
using SkiaSharp;
using Bitmap32 = kG.RasterImage;

namespace SylaNor.Maps.Scene
{
    /// <summary>
    /// The scene of one tile: lines, areas, icons and labels are collected in the coordinates of
    /// the source, placed on the tile's pixels (west and north at the top left, y growing
    /// downwards, as the sources give them) and drawn with SkiaSharp over the tile's image, in
    /// draw order, the labels last without overlaps. Made without an area, the coordinates are
    /// the pixels themselves.
    /// </summary>
    public class SkiaRenderer : IRenderScene
    {
        private readonly double _west;
        private readonly double _north;
        private readonly double _width;
        private readonly double _height;
        private readonly int _pixelWidth;
        private readonly int _pixelHeight;

        private readonly List<SceneElementSK> _elements = new List<SceneElementSK>();
        private readonly List<SceneElementSK> _labels = new List<SceneElementSK>();
        private readonly object _lock = new object();

        private float _fontFactor = 1f;
        private float _iconFactor = 1f;
        private float _lineFactor = 1f;
        private SKColor? _cleanupColor;

        /// <summary>
        /// Labels are drawn all, also where they repeat or overlap.
        /// </summary>
        public bool DontUseTree { get; set; }

        public SkiaRenderer()
        {
        }

        public SkiaRenderer(double west, double north, double width, double height, int pixelWidth, int pixelHeight)
        {
            _west = west;
            _north = north;
            _width = width;
            _height = height;
            _pixelWidth = pixelWidth;
            _pixelHeight = pixelHeight;
        }

        /// <summary>
        /// The colour the tile is cleared with before drawing; without it the scene is drawn over
        /// what the image holds.
        /// </summary>
        public void SetCleanupColor(int argb)
        {
            _cleanupColor = new SKColor((uint)argb);
        }

        #region IRenderScene

        /// <summary>
        /// Drops what was drawn with this box radius (the first argument of every Draw call).
        /// </summary>
        public void ResetRadius(int boxradius)
        {
            lock (_lock)
            {
                _elements.RemoveAll(e => e.Draworder == boxradius);
                _labels.RemoveAll(e => e.Draworder == boxradius);
            }
        }

        public void DrawSign(int boxradius, float x, float y, SingleStyle style, string sign)
        {
            if (style == null)
                return;
            var p = ToPixel(x, y);
            if (style.Image != null)
                AddIcon(boxradius, p, style, 0);
            if (!string.IsNullOrEmpty(sign))
                AddLabel(boxradius, p, style, sign, 0);
        }

        /// <summary>
        /// One sign per point, turned by its angle (degrees); connectable arrows are drawn as one
        /// line through the points in the style, with the sign at each point.
        /// </summary>
        public void DrawSign(int boxradius, float[] x, float[] y, SingleStyle style, string sign, int[] angle, bool useConnectableArrows = false)
        {
            if (style == null || x == null || y == null)
                return;
            if (useConnectableArrows)
                DrawPolygon(boxradius, x, y, style);
            for (int i = 0; i < Math.Min(x.Length, y.Length); i++)
            {
                var p = ToPixel(x[i], y[i]);
                double a = angle != null && i < angle.Length ? angle[i] : 0;
                if (style.Image != null)
                    AddIcon(boxradius, p, style, a);
                if (!string.IsNullOrEmpty(sign))
                    AddLabel(boxradius, p, style, sign, a);
            }
        }

        /// <summary>
        /// Without overrideSize the image is centred on the point (latitude as y, longitude as x),
        /// moved by deltaX and deltaY pixels; with overrideSize the point is the top left pixel
        /// and the deltas the size the image is drawn in.
        /// </summary>
        public void DrawBitmapSymbol(int boxradius, float latitudeMiddle, float longitudeMittle, float deltaY, float deltaX, Bitmap32 thumb, bool overrideSize = false)
        {
            if (thumb == null)
                return;
            SKRect rect;
            if (overrideSize)
            {
                rect = SKRect.Create(longitudeMittle, latitudeMiddle, deltaX, deltaY);
            }
            else
            {
                var p = ToPixel(longitudeMittle, latitudeMiddle);
                rect = SKRect.Create(p.X - thumb.Width / 2f + deltaX, p.Y - thumb.Height / 2f + deltaY, thumb.Width, thumb.Height);
            }
            lock (_lock)
                _elements.Add(new SceneElementSK { Draworder = boxradius, Image = thumb, Point1 = new SKPoint(rect.Left, rect.Top), Points = new List<SKPoint[]> { new[] { new SKPoint(rect.Right, rect.Bottom) } } });
        }

        /// <summary>
        /// A line through the points, or an area where fill is set or the style is an area. indize
        /// holds the first point of each part where the arrays hold several. A single point with
        /// an image in its style is an icon. A label goes along the line for polyline text, else
        /// onto the middle point.
        /// </summary>
        public void DrawPolygon(int level, float[] x, float[] y, SingleStyle style, string label = null, int[] indize = null, bool fill = false)
        {
            if (style == null || x == null || y == null || x.Length == 0)
                return;
            int count = Math.Min(x.Length, y.Length);

            if (count == 1 && style.Image != null)
            {
                AddIcon(style.Draworder, ToPixel(x[0], y[0]), style, 0);
                if (!string.IsNullOrEmpty(label))
                    AddLabel(style.Draworder, ToPixel(x[0], y[0]), style, label, 0);
                return;
            }

            var parts = Parts(x, y, count, indize);
            if (!string.IsNullOrEmpty(label))
            {
                if (style.IsPolylineText)
                {
                    lock (_lock)
                        _labels.Add(new SceneElementSK { Style = style, Label = label, Draworder = style.Draworder, Points = parts });
                }
                else
                {
                    var all = parts.SelectMany(p => p).ToArray();
                    AddLabel(style.Draworder, all[all.Length / 2], style, label, 0);
                }
                if (style.IsLabel || style.IsPolylineText)
                    return;
            }

            lock (_lock)
                _elements.Add(new SceneElementDrawing { Style = style, Draworder = style.Draworder, Points = parts, EntityType = fill || style.IsArea ? DrawingEntityType.Polygon : DrawingEntityType.Polyline });
        }

        /// <summary>
        /// A drawing's shape: closed shapes filled in the area style (where there is one), then
        /// outlined in the line style; points and symbols as icons.
        /// </summary>
        public void DrawGeometryType(int boxradius, float[] x, float[] y, SingleStyle defaultstyle, SingleStyle einzelstyle, DrawingEntityType typ)
        {
            if (x == null || y == null || x.Length == 0)
                return;
            int count = Math.Min(x.Length, y.Length);
            if (typ == DrawingEntityType.Point || typ == DrawingEntityType.Symbol || typ == DrawingEntityType.Photo || typ == DrawingEntityType.GeoText || count == 1)
            {
                var style = einzelstyle ?? defaultstyle;
                if (style != null)
                    DrawSign(boxradius, x[0], y[0], style, style.TempLabel);
                return;
            }

            var parts = Parts(x, y, count, null);
            lock (_lock)
            {
                if (einzelstyle != null && IsClosed(typ))
                    _elements.Add(new SceneElementDrawing { Style = einzelstyle, Style2 = einzelstyle, Draworder = boxradius, Points = parts, EntityType = DrawingEntityType.Polygon });
                if (defaultstyle != null)
                    _elements.Add(new SceneElementDrawing { Style = defaultstyle, Draworder = boxradius, Points = parts, EntityType = IsClosed(typ) ? DrawingEntityType.GeoPolygon : DrawingEntityType.Polyline });
            }
        }

        public void UpdateVectorSettings(float currentZoom, VecmapSettings vecSettings)
        {
            _fontFactor = vecSettings?.FontFactor ?? 1f;
            _iconFactor = vecSettings?.IconFactor ?? 1f;
        }

        /// <summary>
        /// Draws the scene into the tile's image: background clear where a cleanup colour is set,
        /// the elements by draw order, the labels on top.
        /// </summary>
        public async Task RenderAsync(IGraphicsRendererImg32 renderer, CancellationToken cancel)
        {
            List<SceneElementSK> elements;
            List<SceneElementSK> labels;
            lock (_lock)
            {
                elements = _elements.ToList();
                labels = _labels.ToList();
            }
            elements.Sort(new ElementComparer());

            var drawn = await Task.Run(() =>
            {
                using (var bitmap = new SKBitmap(renderer.Width, renderer.Height, SKColorType.Rgba8888, SKAlphaType.Premul))
                using (var canvas = new SKCanvas(bitmap))
                {
                    canvas.Clear(_cleanupColor ?? SKColors.Transparent);
                    foreach (var e in elements)
                    {
                        if (cancel.IsCancellationRequested)
                            return null;
                        DrawElement(canvas, e);
                    }
                    new SkiaLabelRenderer(DontUseTree).Render(canvas, SKRect.Create(renderer.Width, renderer.Height), labels, _fontFactor);
                    canvas.Flush();
                    return ToRaster(bitmap);
                }
            }, cancel).ConfigureAwait(false);

            if (drawn == null)
                return;
            if (renderer.Image == null || _cleanupColor != null)
                renderer.Image = drawn;
            else
                renderer.Image.DrawOverlay(drawn);
        }

        public void DrawAll(IGraphicsRendererImg32 renderer, CancellationToken cancel)
        {
            RenderAsync(renderer, cancel).GetAwaiter().GetResult();
        }

        /// <summary>
        /// LineFactor and LabelFactor are percentages: 150 draws lines and labels 1.5 times as
        /// large.
        /// </summary>
        public void StartExportMapmarks(MapExportParameter exportparam)
        {
            _lineFactor = (float)(exportparam.LineFactor / 100);
            _fontFactor = (float)(exportparam.LabelFactor / 100);
        }

        /// <summary>
        /// Puts the elements into their draw order before the scene is drawn for an export.
        /// </summary>
        public void FinishDrawingElements(MapExportParameter exportparam)
        {
            lock (_lock)
            {
                _elements.Sort(new ElementComparer());
                _labels.Sort(new ElementComparer());
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _elements.Clear();
                _labels.Clear();
            }
        }

        #endregion

        #region labels and images

        /// <summary>
        /// The text paint of a label style: its colour, size times font factor and scale, bold
        /// where the style says so.
        /// </summary>
        public static SKPaint vwy(SingleStyle style, float fontfactor, float scale)
        {
            return new SKPaint
            {
                IsAntialias = true,
                Color = new SKColor((uint)style.Color),
                TextSize = Math.Max(1f, style.Size * fontfactor * scale),
                TextAlign = SKTextAlign.Center,
                Typeface = SKTypeface.FromFamilyName(null, style.Bold ? SKFontStyle.Bold : SKFontStyle.Normal),
            };
        }

        /// <summary>
        /// Draws a label centred on its point: the halo in the second colour and size first, then
        /// the text.
        /// </summary>
        public static void DrawLabel(SKCanvas canvas, SceneElementSK ele, float fontfactor)
        {
            if (string.IsNullOrEmpty(ele.Label) || ele.Style == null)
                return;
            using (var paint = vwy(ele.Style, fontfactor, 1f))
            {
                float baseline = ele.Point1.Y + paint.TextSize / 3f;
                if (ele.Style.Color2.HasValue && (ele.Style.Size2 ?? 0) > 0)
                {
                    using (var halo = paint.Clone())
                    {
                        halo.Style = SKPaintStyle.Stroke;
                        halo.StrokeWidth = ele.Style.Size2.Value;
                        halo.StrokeJoin = SKStrokeJoin.Round;
                        halo.Color = new SKColor((uint)ele.Style.Color2.Value);
                        canvas.DrawText(ele.Label, ele.Point1.X, baseline, halo);
                    }
                }
                canvas.DrawText(ele.Label, ele.Point1.X, baseline, paint);
            }
        }

        /// <summary>
        /// An image just holding the label in its style at the font size given.
        /// </summary>
        public static Bitmap32 CreateLabelBitmap(string label, float fontsize, SingleStyle lstyle)
        {
            var style = lstyle.Clone();
            style.Size = fontsize;
            return TextImage(label ?? "", style);
        }

        /// <summary>
        /// A text as image, size the font size; without a style black on a white halo.
        /// </summary>
        public static Bitmap32 CreateSkiaImage(string text, float size, SingleStyle style)
        {
            style = style?.Clone() ?? new SingleStyle
            {
                Color = unchecked((int)0xFF000000),
                Color2 = unchecked((int)0xFFFFFFFF),
                Size2 = Math.Max(1f, size / 8f),
            };
            style.Size = size;
            return TextImage(text ?? "", style);
        }

        private static Bitmap32 TextImage(string text, SingleStyle style)
        {
            using (var paint = vwy(style, 1f, 1f))
            {
                float halo = style.Color2.HasValue ? style.Size2 ?? 0 : 0;
                int width = Math.Max(1, (int)Math.Ceiling(paint.MeasureText(text) + 2 * halo + 2));
                int height = Math.Max(1, (int)Math.Ceiling(paint.TextSize * 1.3f + 2 * halo));
                using (var bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Premul))
                using (var canvas = new SKCanvas(bitmap))
                {
                    canvas.Clear(SKColors.Transparent);
                    var ele = new SceneElementSK { Label = text, Style = style, Point1 = new SKPoint(width / 2f, height / 2f) };
                    DrawLabel(canvas, ele, 1f);
                    canvas.Flush();
                    return ToRaster(bitmap);
                }
            }
        }

        #endregion

        #region drawing

        /// <summary>
        /// A drawn bitmap as an image (PixelBytesRGBA is only a copy of an image's pixels).
        /// </summary>
        private static Bitmap32 ToRaster(SKBitmap bitmap)
        {
            using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                return new Bitmap32(data.ToArray());
        }

        private static SKBitmap FromRaster(Bitmap32 image)
        {
            var info = new SKImageInfo(image.Width, image.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
            var bitmap = new SKBitmap(info);
            var pixels = image.PixelBytesRGBA();
            Marshal.Copy(pixels, 0, bitmap.GetPixels(), Math.Min(pixels.Length, info.BytesSize));
            return bitmap;
        }

        private SKPoint ToPixel(float x, float y)
        {
            if (_width == 0 || _height == 0)
                return new SKPoint(x, y);
            return new SKPoint((float)((x - _west) / _width * _pixelWidth), (float)((y - _north) / _height * _pixelHeight));
        }

        private List<SKPoint[]> Parts(float[] x, float[] y, int count, int[] indize)
        {
            var starts = (indize ?? new int[0]).Where(i => i > 0 && i < count).Distinct().OrderBy(i => i).ToList();
            starts.Insert(0, 0);
            var parts = new List<SKPoint[]>();
            for (int s = 0; s < starts.Count; s++)
            {
                int end = s + 1 < starts.Count ? starts[s + 1] : count;
                var part = new SKPoint[end - starts[s]];
                for (int i = starts[s]; i < end; i++)
                    part[i - starts[s]] = ToPixel(x[i], y[i]);
                parts.Add(part);
            }
            return parts;
        }

        private void AddIcon(int order, SKPoint p, SingleStyle style, double angle)
        {
            lock (_lock)
                _elements.Add(new SceneElementSK { Style = style, Draworder = style.Draworder != 0 ? style.Draworder : order, Point1 = p, Angle = angle });
        }

        private void AddLabel(int order, SKPoint p, SingleStyle style, string label, double angle)
        {
            lock (_lock)
                _labels.Add(new SceneElementSK { Style = style, Label = label, Draworder = Math.Max(1, style.Draworder != 0 ? style.Draworder : order), Point1 = p, Angle = angle });
        }

        private static bool IsClosed(DrawingEntityType typ)
        {
            return typ == DrawingEntityType.Polygon || typ == DrawingEntityType.GeoPolygon || typ == DrawingEntityType.Rectangle
                || typ == DrawingEntityType.Circle || typ == DrawingEntityType.Ellipse || typ == DrawingEntityType.Hatch;
        }

        private void DrawElement(SKCanvas canvas, SceneElementSK e)
        {
            if (e.Image != null)
            {
                // A bitmap symbol: Point1 top left, the first point bottom right.
                var rect = new SKRect(e.Point1.X, e.Point1.Y, e.Points[0][0].X, e.Points[0][0].Y);
                using (var bitmap = FromRaster(e.Image))
                    canvas.DrawBitmap(bitmap, rect);
                return;
            }

            if (e.Points == null)
            {
                DrawIcon(canvas, e);
                return;
            }

            var drawing = e as SceneElementDrawing;
            bool area = drawing != null && (drawing.EntityType == DrawingEntityType.Polygon);
            bool closed = area || (drawing != null && drawing.EntityType == DrawingEntityType.GeoPolygon);

            // An area's inner rings are holes, whichever way they turn.
            using (var path = new SKPath { FillType = SKPathFillType.EvenOdd })
            {
                foreach (var part in e.Points)
                {
                    if (part.Length == 0)
                        continue;
                    path.AddPoly(part, closed);
                }
                using (var paint = new SKPaint { IsAntialias = true, Color = new SKColor((uint)e.Style.Color) })
                {
                    if (area)
                    {
                        paint.Style = SKPaintStyle.Fill;
                        canvas.DrawPath(path, paint);
                        if (!e.Style.IsOutlinedArea)
                            return;
                    }
                    paint.Style = SKPaintStyle.Stroke;
                    paint.StrokeWidth = Math.Max(1f, e.Style.Size * _lineFactor);
                    paint.StrokeCap = e.Style.Linecap == 1 ? SKStrokeCap.Round : e.Style.Linecap == 2 ? SKStrokeCap.Square : SKStrokeCap.Butt;
                    paint.StrokeJoin = SKStrokeJoin.Round;
                    if (e.Style.IsDashed)
                        paint.PathEffect = SKPathEffect.CreateDash(e.Style.DashesFloat(paint.StrokeWidth), 0);
                    canvas.DrawPath(path, paint);
                    paint.PathEffect?.Dispose();
                }
            }
        }

        private void DrawIcon(SKCanvas canvas, SceneElementSK e)
        {
            if (e.Style?.Image == null)
                return;
            using (var bitmap = SKBitmap.Decode(e.Style.Image))
            {
                if (bitmap == null)
                    return;
                float size = Math.Max(1f, e.Style.Size * _iconFactor);
                float height = size * bitmap.Height / Math.Max(1, bitmap.Width);
                using (new SKAutoCanvasRestore(canvas))
                {
                    if (e.Angle != 0)
                        canvas.RotateDegrees((float)e.Angle, e.Point1.X, e.Point1.Y);
                    canvas.DrawBitmap(bitmap, SKRect.Create(e.Point1.X - size / 2f, e.Point1.Y - height / 2f + e.Style.DyIcon, size, height));
                }
            }
        }

        #endregion
    }
}
