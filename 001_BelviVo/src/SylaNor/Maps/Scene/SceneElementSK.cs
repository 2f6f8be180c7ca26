/*
 * Two scene element types for Skia drawing: one adds a point, point lists, an image and an angle
 * to SceneElement, and the other adds a drawing style and an entity type.
 */
using Imaging;
using SkiaSharp;
using System.Collections.Generic;
using SceneImage = kG.RasterImage;

namespace SylaNor.Maps.Scene
{
    public class SceneElementSK : SceneElement
    {
        public SKPoint Point1 { get; set; }
        public List<SKPoint[]> Points { get; set; }
        public SceneImage Image { get; set; }
        public double Angle { get; set; }
    }
    public class SceneElementDrawing : SceneElementSK
    {
        public LanraVia.Cyterix.SingleStyle Style2 { get; set; }
        public LanraVia.Db.DrawingEntityType EntityType { get; set; }
    }
}
