// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): a headless menu bar with the
// application and help menus a Mac menu bar always has, and the system's edit commands.
using System;
using System.Collections.Generic;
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

		public IEnumerable<Command> GetSystemCommands()
		{
			yield return new Command { ID = "Cut", MenuText = "Cut", Shortcut = Keys.Application | Keys.X };
			yield return new Command { ID = "Copy", MenuText = "Copy", Shortcut = Keys.Application | Keys.C };
			yield return new Command { ID = "Paste", MenuText = "Paste", Shortcut = Keys.Application | Keys.V };
			yield return new Command { ID = "SelectAll", MenuText = "Select All", Shortcut = Keys.Application | Keys.A };
		}

		// as on a Mac, About heads the application menu and Quit ends it
		public void SetAboutItem(MenuItem item)
		{
			ApplicationMenu.Items.Remove(aboutItem);
			aboutItem = item;
			if (item == null)
				return;
			item.Order = -100;
			ApplicationMenu.Items.Add(item);
		}

		public void SetQuitItem(MenuItem item)
		{
			ApplicationMenu.Items.Remove(quitItem);
			quitItem = item;
			if (item == null)
				return;
			item.Order = 1000;
			ApplicationMenu.Items.Add(item);
		}
	}
}
