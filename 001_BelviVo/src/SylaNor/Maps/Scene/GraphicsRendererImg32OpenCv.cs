using Img32 = kG.RasterImage;

namespace SylaNor.Maps.Scene {
    public partial class GraphicsRendererImg32OpenCv : IGraphicsRendererImg32 {

        /// <summary>
        /// Builds a square target, using width for both sides.
        /// </summary>
        public GraphicsRendererImg32OpenCv(int width, int segments) : this(width, width, segments, true) {
        }

        /// <summary>
        /// A target of width by height pixels, drawn in segments x segments mesh cells when
        /// reprojected; with allocate the image is created at once.
        /// </summary>
        public GraphicsRendererImg32OpenCv(int width, int height, int segments, bool allocate = true) {
            Width = width;
            Height = height;
            Segments = segments;
            if (allocate)
                Image = new Img32(width, height);
        }

        /// <summary>
        /// A target for one export tile, of the tile size the export prepared.
        /// </summary>
        public GraphicsRendererImg32OpenCv(SylaNor.Maps.Export.MapExportParameter exportParameter)
            : this(exportParameter.Prepare.TileWidth, exportParameter.Prepare.TileHeight, BelviVo.QvxApp.Settings.Maps.TileSegmentCount) {
            ExportParameter = exportParameter;
        }

        public SylaNor.Maps.Export.MapExportParameter ExportParameter { get; set; }
        public bool IsPrinting { get { return ExportParameter != null; } }
        public bool NeedBackground { get; set; }

        public Img32 Image { get; set; }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public int Segments { get; private set; }

        /// <summary>
        /// The raw pixel data is always resized to Width by Height, whatever its own size.
        /// </summary>
        public void SetPixels(byte[] pixelData) {
            var img = new Img32(pixelData);
            Image = img.Resize(Width, Height, true);
        }
    }
}
