// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): a headless file, folder,
// colour, font, print or about dialog prints its title; a file or folder dialog answers what a
// caller gave UserAnswers, and with nobody to choose, it is cancelled.
using System;
using Eto.Forms;

namespace Eto.Mac.Forms
{
	public class CommonDialogHandler : WidgetHandler
	{
		public DialogResult ShowDialog(Window parent)
		{
			Console.WriteLine("[" + Owner.GetType().Name + "] " + Value<string>("Title"));
			string answer;
			if (Owner is FileDialog && UserAnswers.Files.TryDequeue(out answer))
			{
				SetValue("FileName", answer);
				if (Owner is OpenFileDialog)
					SetValue("Filenames", new[] { answer });
			}
			else if (Owner is SelectFolderDialog && UserAnswers.Folders.TryDequeue(out answer))
				SetValue("Directory", answer);
			else
				return DialogResult.Cancel;
			Console.WriteLine("  -> " + answer);
			return DialogResult.Ok;
		}
	}
}
