// Stand-in for macOS's AppKit: NSImage, an image whose pixels SkiaSharp holds.
using System.IO;
using CoreGraphics;
using Foundation;
using SkiaSharp;

namespace AppKit
{
    public class NSImage : NSObject
    {
        NSImage(SKBitmap bitmap, CGSize size)
        {
            Bitmap = bitmap;
            Size = size;
        }

        public NSImage(CGImage cgImage, CGSize size)
            : this(cgImage.Bitmap.Copy(), size)
        {
        }

        /// <summary>
        /// Null when the stream holds no image that can be decoded.
        /// </summary>
        public static NSImage FromStream(Stream stream)
        {
            SKBitmap bitmap = SKBitmap.Decode(stream);
            if (bitmap == null)
            {
                return null;
            }
            return new NSImage(bitmap, new CGSize(bitmap.Width, bitmap.Height));
        }

        public CGSize Size { get; }

        /// <summary>
        /// The pixels, for the Eto platform's bitmap handler.
        /// </summary>
        internal SKBitmap Bitmap { get; private set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Bitmap?.Dispose();
                Bitmap = null;
            }
            base.Dispose(disposing);
        }
    }
}
