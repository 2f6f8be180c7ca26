// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): a headless graphics context.
// It draws nothing; it measures text with the font's own measure.
using System;
using Eto.Drawing;
using Eto.Mac.Forms;

namespace Eto.Mac.Drawing
{
	public class GraphicsHandler : WidgetHandler
	{
		public SizeF MeasureString(Font font, string text) => font.MeasureString(text);
	}
}
