using Eto.Drawing;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using SylaNor.Maps.Scene;
using SylaNor.Maps.Source.Ecw;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using S77Img32 = kG.IMapRenderer;
using Img = kG.RasterImage;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Reads ECW raster maps through the native ECW library (NCSFunctions): the file view is set
    /// to the part of the image a tile shows, at the tile's pixel size, and read line by line.
    /// Where the library is not installed or the file cannot be opened, the constructor throws
    /// (DllNotFoundException or the NCSError as ExternalException), which MapSourceFactory logs
    /// and answers with no layer.
    /// </summary>
    public class EcwMapReader : RasterMapSource
    {
        private static bool _libraryReady;
        private static readonly object _libraryLock = new object();

        private IntPtr _view;
        private readonly uint[] _bands;
        private readonly object _viewLock = new object();

        public EcwMapReader(string filePath)
        {
            lock (_libraryLock)
            {
                if (!_libraryReady)
                {
                    NCSFunctions.NCSInit();
                    _libraryReady = true;
                }
            }

            NCSFunctions.NCSOpenFileView(filePath, out _view, IntPtr.Zero).ThrowOnError("NCSOpenFileView " + filePath);
            NCSFunctions.NCSGetViewFileInfo(_view, out IntPtr infoPtr).ThrowOnError("NCSGetViewFileInfo");
            var info = Marshal.PtrToStructure<NCSFileInfo>(infoPtr);

            // Three bands or more are read as colour, fewer as grey from the first band.
            _bands = info.nBands >= 3 ? new uint[] { 0, 1, 2 } : new uint[] { 0 };
            BitmapSizePixel = new Rectangle(0, 0, (int)info.nSizeX, (int)info.nSizeY);
            MetaInfo = $"ECW {NCSFunctions.GetLibVersion()}: {info.nSizeX}x{info.nSizeY}, {info.nBands} bands, {info.eColorSpace}, {info.szProjection}/{info.szDatum}";
        }

        /// <summary>
        /// Completes a map item imported from the file: name and info from the file, and the pixel
        /// size where the item is not calibrated yet.
        /// </summary>
        public void CreateMapItem(MapItem mapItem)
        {
            if (string.IsNullOrEmpty(mapItem.Name))
                mapItem.Name = System.IO.Path.GetFileNameWithoutExtension(mapItem.Url);

            if (string.IsNullOrEmpty(mapItem.Info))
                mapItem.Info = MetaInfo;
            else mapItem.Info = mapItem.Info + Environment.NewLine + MetaInfo;

            if (!mapItem.Calibration.IsCalibrated)
            {
                mapItem.Calibration.PixelWidth = BitmapSizePixel.Width;
                mapItem.Calibration.PixelHeight = BitmapSizePixel.Height;
                mapItem.InitBoundings();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            lock (_viewLock)
            {
                if (_view != IntPtr.Zero)
                {
                    NCSFunctions.NCSCloseFileViewEx(_view, false);
                    _view = IntPtr.Zero;
                }
            }
        }

        public override async Task<bool> RenderAsync(LocationArea tile, IGraphicsRendererImg32 graphics, S77Img32 mainlayer, CancellationToken cancellationtoken)
        {
            if (!await base.RenderAsync(tile, graphics, mainlayer, cancellationtoken))
                return false;

            // The view must lie inside the image: the tile's source rectangle is cut to it and the
            // output keeps the part of the tile the cut covers.
            var cut = Rectangle.Intersect(_sourceRect, BitmapSizePixel);
            if (cut.Width <= 0 || cut.Height <= 0)
                return false;

            float scaleX = (float)graphics.Width / _sourceRect.Width;
            float scaleY = (float)graphics.Height / _sourceRect.Height;
            // The library gives no more pixels than the view holds.
            int width = Math.Max(1, Math.Min(cut.Width, (int)Math.Round(cut.Width * scaleX)));
            int height = Math.Max(1, Math.Min(cut.Height, (int)Math.Round(cut.Height * scaleY)));

            Img image = ReadView(cut, width, height, cancellationtoken);
            if (image == null)
                return false;

            if (_needReproject)
            {
                RenderTile(tile, graphics, cut, image);
            }
            else
            {
                var dest = new RectangleF((cut.Left - _sourceRect.Left) * scaleX, (cut.Top - _sourceRect.Top) * scaleY, cut.Width * scaleX, cut.Height * scaleY);
                graphics.Image.DrawOverlayScaled(image, dest);
            }
            return true;
        }

        /// <summary>
        /// Reads the image rectangle into an RGBA image of the given size; null when cancelled.
        /// </summary>
        private Img ReadView(Rectangle cut, int width, int height, CancellationToken cancellationtoken)
        {
            var image = new Img(width, height);
            var pixels = image.PixelBytesRGBA();
            var line = new byte[width * 4];
            var handle = GCHandle.Alloc(line, GCHandleType.Pinned);
            try
            {
                lock (_viewLock)
                {
                    if (_view == IntPtr.Zero)
                        return null;

                    NCSFunctions.NCSSetFileView(_view, (uint)_bands.Length, _bands,
                        (uint)cut.Left, (uint)cut.Top, (uint)(cut.Left + cut.Width - 1), (uint)(cut.Top + cut.Height - 1),
                        (uint)width, (uint)height).ThrowOnError("NCSSetFileView");

                    for (int y = 0; y < height; y++)
                    {
                        if (cancellationtoken.IsCancellationRequested)
                            return null;

                        NCSFunctions.NCSReadViewLineBGRA(_view, handle.AddrOfPinnedObject()).ThrowOnError("NCSReadViewLineBGRA");

                        // Each pixel comes as one 0xAARRGGBB value, in memory B, G, R, A.
                        int row = y * width * 4;
                        for (int x = 0; x < width * 4; x += 4)
                        {
                            pixels[row + x] = line[x + 2];
                            pixels[row + x + 1] = line[x + 1];
                            pixels[row + x + 2] = line[x];
                            pixels[row + x + 3] = 255;
                        }
                    }
                }
            }
            finally
            {
                handle.Free();
            }
            return image;
        }
    }
}
