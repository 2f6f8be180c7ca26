// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): a headless bitmap that keeps
// its size and pixels in memory, in a SkiaSharp bitmap, which also reads and writes image files.
using System;
using System.IO;
using AppKit;
using Eto.Drawing;
using SkiaSharp;

namespace Eto.Mac.Drawing
{
	public class BitmapHandler : Bitmap.IHandler
	{
		SKBitmap bitmap;

		public BitmapHandler()
		{
		}

		public BitmapHandler(NSImage image)
			: this(image.Bitmap.Copy(SKColorType.Bgra8888))
		{
		}

		BitmapHandler(SKBitmap bitmap)
		{
			this.bitmap = bitmap;
		}

		public SKBitmap Control => bitmap;

		public string ID { get; set; }

		public Widget Widget { get; set; }

		/// <summary>
		/// Gives no native handle, zero here, where Eto's Mac platform gives the handle of its
		/// native image.
		/// </summary>
		public IntPtr NativeHandle => IntPtr.Zero;

		public Size Size => bitmap == null ? Size.Empty : new Size(bitmap.Width, bitmap.Height);

		public void Initialize()
		{
		}

		public void HandleEvent(string id, bool defaultEvent)
		{
		}

		public void UnhandleEvent(string id)
		{
		}

		public void Create(string fileName)
		{
			using (var stream = File.OpenRead(fileName))
				Create(stream);
		}

		public void Create(Stream stream)
		{
			using (var codec = SKCodec.Create(stream))
			{
				if (codec == null)
					throw new ArgumentException("The stream holds no image that can be read.", nameof(stream));
				bitmap = SKBitmap.Decode(codec, codec.Info.WithColorType(SKColorType.Bgra8888).WithAlphaType(SKAlphaType.Unpremul));
			}
		}

		public void Create(int width, int height, PixelFormat pixelFormat)
		{
			bitmap = new SKBitmap(new SKImageInfo(width, height, SKColorType.Bgra8888, pixelFormat == PixelFormat.Format32bppRgba ? SKAlphaType.Unpremul : SKAlphaType.Opaque));
			bitmap.Erase(pixelFormat == PixelFormat.Format32bppRgba ? SKColors.Transparent : SKColors.Black);
		}

		public void Create(int width, int height, Graphics graphics)
		{
			Create(width, height, PixelFormat.Format32bppRgba);
		}

		public void Create(Image image, int width, int height, ImageInterpolation interpolation)
		{
			var source = (image.Handler as BitmapHandler)?.bitmap;
			if (source == null)
			{
				Create(width, height, PixelFormat.Format32bppRgba);
				return;
			}
			var quality = interpolation == ImageInterpolation.None ? SKFilterQuality.None : interpolation == ImageInterpolation.Low ? SKFilterQuality.Low : interpolation == ImageInterpolation.Medium ? SKFilterQuality.Medium : SKFilterQuality.High;
			bitmap = source.Resize(source.Info.WithSize(width, height), quality);
		}

		public void Save(Stream stream, ImageFormat format)
		{
			// Only Jpeg is saved as JPEG, and every other ImageFormat, such as Bmp, Gif or Tiff,
			// is written as PNG, unlike Eto's Mac platform, which writes each format asked for.
			var encoding = format == ImageFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png;
			using (var image = SKImage.FromBitmap(bitmap))
			using (var data = image.Encode(encoding, 90))
				data.SaveTo(stream);
		}

		public void Save(string fileName, ImageFormat format)
		{
			using (var stream = File.Create(fileName))
				Save(stream, format);
		}

		public Bitmap Clone(Rectangle? rectangle)
		{
			SKBitmap copy;
			if (rectangle is Rectangle area)
			{
				using (var subset = new SKBitmap())
				{
					bitmap.ExtractSubset(subset, new SKRectI(area.Left, area.Top, area.Right, area.Bottom));
					copy = subset.Copy();
				}
			}
			else
				copy = bitmap.Copy();
			return new Bitmap(new BitmapHandler(copy));
		}

		public Color GetPixel(int x, int y)
		{
			var pixel = bitmap.GetPixel(x, y);
			return Color.FromArgb(pixel.Red, pixel.Green, pixel.Blue, pixel.Alpha);
		}

		public BitmapData Lock() => new BitmapDataHandler((Image)Widget, bitmap.GetPixels(), bitmap.RowBytes, bitmap);

		public void Unlock(BitmapData bitmapData)
		{
			bitmap.NotifyPixelsChanged();
		}
	}
}
