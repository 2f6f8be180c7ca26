// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): the locked pixels of a headless
// bitmap, 32 bits a pixel in BGRA byte order, so a pixel read as an int is ARGB.
using System;
using System.Runtime.InteropServices;
using Eto.Drawing;

namespace Eto.Mac.Drawing
{
	public class BitmapDataHandler : BitmapData
	{
		public BitmapDataHandler(Image image, IntPtr data, int scanWidth, object controlObject)
			: base(image, data, scanWidth, 32, controlObject, false)
		{
		}

		public override int TranslateArgbToData(int argb) => argb;

		public override int TranslateDataToArgb(int bitmapData) => bitmapData;

		public override Color GetPixel(int x, int y) => Color.FromArgb(Marshal.ReadInt32(Data, y * ScanWidth + x * 4));

		public override void SetPixel(int x, int y, Color color) => Marshal.WriteInt32(Data, y * ScanWidth + x * 4, color.ToArgb());
	}
}
