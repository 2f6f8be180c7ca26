// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): a headless file, folder,
// colour, font, print or about dialog prints its title; with nobody to choose, it is cancelled.
using System;
using Eto.Forms;

namespace Eto.Mac.Forms
{
	public class CommonDialogHandler : WidgetHandler
	{
		public DialogResult ShowDialog(Window parent)
		{
			Console.WriteLine("[" + Owner.GetType().Name + "] " + Value<string>("Title"));
			return DialogResult.Cancel;
		}
	}
}
