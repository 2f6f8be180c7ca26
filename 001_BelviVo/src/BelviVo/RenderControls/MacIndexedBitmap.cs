/*
 * Converts 8-bit indexed pixels and an RGB palette into an Eto bitmap through a CoreGraphics
 * indexed colour space. The palette is copied with red and blue swapped, the rows are reversed top
 * to bottom, and the result is wrapped in an NSImage. The native CoreGraphics objects are disposed
 * before returning.
 */
using System;
using AppKit;
using CoreGraphics;
using Eto.Mac.Drawing;

namespace BelviVo.RenderControls
{
	public class MacIndexedBitmap
	{
		static CGColorSpace m_rgbColorSpace = CGColorSpace.CreateGenericRgb();

		public static Eto.Drawing.Bitmap CreateFromIndexed(byte[] pixels, int width, int height, byte[] palette)
		{
			// swap red and blue of every palette entry
			palette = (byte[])palette.Clone();
			// The palette is cloned first, so the caller's array is unchanged. The loop assumes a
			// length that is a multiple of 3.
			for (int i = 0; i < palette.Length; i += 3) {
				byte first = palette[i];
				byte third = palette[i + 2];
				palette[i] = third;
				palette[i + 2] = first;
			}

			// The last valid index is the entry count minus one, so a 768-byte palette gives 256
			// entries and a last index of 255.
			var colorSpace = CGColorSpace.CreateIndexed(m_rgbColorSpace, palette.Length / 3 - 1, palette);

			// flip rows vertically
			var flipped = new byte[pixels.Length];
			// Row length comes from the buffer size: 1000 bytes over 10 rows gives 100 bytes per
			// row, which may be wider than width for padded rows.
			int stride = pixels.Length / height;
			for (int row = 0; row < height; row++) {
				// Output row 0 receives the last source row, output row 1 the one before it, and
				// so on.
				Array.Copy(pixels, pixels.Length - (row + 1) * stride, flipped, row * stride, stride);
			}

			var provider = new CGDataProvider(flipped);
			var cgImage = new CGImage(width, height, 8, 8, stride, colorSpace, CGBitmapFlags.None, provider, null, false, CGColorRenderingIntent.Default);
			var image = new NSImage(cgImage, new CGSize((float)width, (float)height));
			cgImage.Dispose();
			provider.Dispose();
			colorSpace.Dispose();
			return new Eto.Drawing.Bitmap(new BitmapHandler(image));
		}
	}
}
