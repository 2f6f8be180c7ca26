/*
 * Reads the pixels of the currently bound OpenGL framebuffer into a new 32-bit raster image;
 * InitFrameBuffer only stores the size, so call it before RenderToBitmap.
 */
using OpenTK.Graphics.OpenGL;
using LanraVia;
using System;
using Img32 = kG.RasterImage;

namespace SylaNor.Maps.OTK {
    public class OffscreenRenderContext : IDisposable {
        Action _cleanUp;
        int _bmpWidth;
        int _bmpHeight;

        public OffscreenRenderContext() { }

        #region IDisposable
        public void Dispose() {
            _cleanUp?.Invoke();
        }
        #endregion

        public void InitFrameBuffer(int width, int height) {
            this._bmpWidth = width;
            this._bmpHeight = height;
        }

        public Img32 RenderToBitmap() {
            Img32 bmp = new Img32(_bmpWidth, _bmpHeight);
            using (kG.mCw<kG.Pixel<byte>> locked = kG.BufferFactory.Lock<kG.Pixel<byte>>(bmp.Pixels)) {
                // OpenGL starts reading at the lower-left corner, so the image's first row is the
                // framebuffer's bottom row.
                GL.ReadPixels(0, 0, _bmpWidth, _bmpHeight, HelperOGL.PixelFormatFromBits(32), PixelType.UnsignedByte, locked.ImageData);
            }
            return bmp;
        }
    }
}
