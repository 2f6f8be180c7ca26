// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): a headless context menu.
// Shown, it prints its items to the console, as a window prints its menu, and takes what a caller
// gave UserAnswers for it (click an item); with nothing given it closes unused.
using System;
using Eto.Drawing;
using Eto.Forms;

namespace Eto.Mac.Forms
{
	public class ContextMenuHandler : WidgetHandler
	{
		public void Show(Control relativeTo, PointF? location)
		{
			var menu = (ContextMenu)Owner;
			Console.WriteLine("[ContextMenu]");
			foreach (var item in menu.Items)
				WindowHandler.Print(item, 1);
			if (UserAnswers.Menus.TryDequeue(out var answer))
				answer(menu);
		}
	}
}
