// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): a headless message box prints
// its caption and text and answers the button a caller gave UserAnswers, else its default button.
using System;
using Eto.Forms;

namespace Eto.Mac.Forms
{
	public class MessageBoxHandler : WidgetHandler
	{
		public DialogResult ShowDialog(Control parent)
		{
			var buttons = Value<MessageBoxButtons>("Buttons");
			var yesNo = buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel;
			// Default and OK (the same value as Yes) answer the first button
			var result = UserAnswers.Buttons.TryDequeue(out var given) ? given : Value<MessageBoxDefaultButton>("DefaultButton") switch
			{
				MessageBoxDefaultButton.Cancel => DialogResult.Cancel,
				MessageBoxDefaultButton.No => DialogResult.No,
				_ => yesNo ? DialogResult.Yes : DialogResult.Ok
			};
			Console.WriteLine("[MessageBox] " + Value<string>("Caption") + ": " + Value<string>("Text") + " -> " + result);
			return result;
		}
	}
}
