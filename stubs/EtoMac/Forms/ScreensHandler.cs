// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): the headless platform has one
// screen, 1920 by 1080 points at scale 1.
using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;

namespace Eto.Mac.Forms
{
	public class ScreensHandler : WidgetHandler
	{
		static Screen primary;

		public Screen PrimaryScreen
		{
			get
			{
				if (primary == null)
				{
					var handler = (HandlerProxy)HandlerProxy.Create(typeof(Screen.IHandler), new WidgetHandler());
					handler.Store("Bounds", new RectangleF(0, 0, 1920, 1080));
					handler.Store("WorkingArea", new RectangleF(0, 0, 1920, 1080));
					handler.Store("IsPrimary", true);
					primary = new Screen((Screen.IHandler)(object)handler);
				}
				return primary;
			}
		}

		public IEnumerable<Screen> Screens => new[] { PrimaryScreen };
	}
}
