// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): a headless menu bar with the
// application and help menus a Mac menu bar always has.
using System;
using Eto.Forms;

namespace Eto.Mac.Forms
{
	public class MenuBarHandler : WidgetHandler
	{
		ButtonMenuItem applicationMenu;
		ButtonMenuItem helpMenu;
		MenuItem aboutItem;
		MenuItem quitItem;

		public ButtonMenuItem ApplicationMenu => applicationMenu ??= new ButtonMenuItem { Text = "Application" };

		public ButtonMenuItem HelpMenu => helpMenu ??= new ButtonMenuItem { Text = "Help" };

		// as on a Mac, About heads the application menu and Quit ends it
		public void SetAboutItem(MenuItem item)
		{
			ApplicationMenu.Items.Remove(aboutItem);
			aboutItem = item;
			if (item != null)
				ApplicationMenu.Items.Insert(0, item);
		}

		public void SetQuitItem(MenuItem item)
		{
			ApplicationMenu.Items.Remove(quitItem);
			quitItem = item;
			if (item != null)
				ApplicationMenu.Items.Add(item);
		}
	}
}
