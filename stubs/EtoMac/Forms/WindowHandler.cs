// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): a headless form or dialog.
// Showing one prints its title and its menu's items to the console; a modal dialog is shown, takes
// what a caller gave UserAnswers for it and is closed, so with nothing given it answers its default
// result.
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;

namespace Eto.Mac.Forms
{
	public class WindowHandler : ControlHandler
	{
		Window Window => (Window)Owner;

		Window.ICallback Callback => (Window.ICallback)Callbacks;

		public Screen Screen => Screen.PrimaryScreen;

		public Point Location
		{
			get => Value<Point>("Location");
			set
			{
				if (value == Location)
					return;
				Proxy.Store("Location", value);
				Callback?.OnLocationChanged(Window, EventArgs.Empty);
			}
		}

		public Rectangle Bounds
		{
			get => new Rectangle(Location, Size);
			set
			{
				Location = value.Location;
				Size = value.Size;
			}
		}

		public Rectangle RestoreBounds => Bounds;

		public void Show()
		{
			Print();
			SetValue("Visible", true);
			Callback?.OnShown(Window, EventArgs.Empty);
		}

		public void ShowModal()
		{
			Show();
			if (Window is Dialog dialog && UserAnswers.Dialogs.TryDequeue(out var answer))
				answer(dialog);
			if (Window.Visible)
				Close();
		}

		public Task ShowModalAsync()
		{
			ShowModal();
			return Task.CompletedTask;
		}

		public void Close()
		{
			var e = new CancelEventArgs();
			Callback?.OnClosing(Window, e);
			if (e.Cancel)
				return;
			SetValue("Visible", false);
			Callback?.OnClosed(Window, EventArgs.Empty);
		}

		void Print()
		{
			Console.WriteLine("[" + Window.GetType().Name.Split('`')[0] + "] " + Window.Title);
			if (Window.Menu is MenuBar menu)
			{
				if (menu.ApplicationMenu.Items.Count > 0)
					Print(menu.ApplicationMenu, 1);
				foreach (var item in menu.Items)
					Print(item, 1);
				if (menu.HelpMenu.Items.Count > 0 && !menu.Items.Contains(menu.HelpMenu))
					Print(menu.HelpMenu, 1);
			}
		}

		internal static void Print(MenuItem item, int depth)
		{
			var indent = new string(' ', depth * 2);
			Console.WriteLine(indent + (item is SeparatorMenuItem ? "----" : item.Text));
			if (item is ISubmenu submenu)
				foreach (var child in submenu.Items)
					Print(child, depth + 1);
		}
	}
}
