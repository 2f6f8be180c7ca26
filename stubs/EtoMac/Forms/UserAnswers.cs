// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): what a user would pick or type,
// given by a caller in the same process before the dialog opens. Each answer is taken by the next
// dialog of its kind; with none given, file and folder dialogs are cancelled, message boxes answer
// their default button, a modal dialog is closed as it is and a context menu closes unused.
using System;
using System.Collections.Concurrent;
using Eto.Forms;

namespace Eto.Mac.Forms
{
	public static class UserAnswers
	{
		internal static readonly ConcurrentQueue<string> Files = new ConcurrentQueue<string>();
		internal static readonly ConcurrentQueue<string> Folders = new ConcurrentQueue<string>();
		internal static readonly ConcurrentQueue<DialogResult> Buttons = new ConcurrentQueue<DialogResult>();
		internal static readonly ConcurrentQueue<Action<Dialog>> Dialogs = new ConcurrentQueue<Action<Dialog>>();
		internal static readonly ConcurrentQueue<Action<ContextMenu>> Menus = new ConcurrentQueue<Action<ContextMenu>>();

		/// <summary>The file that the next open or save dialog answers.</summary>
		public static void NextFile(string path) => Files.Enqueue(path);

		/// <summary>The folder that the next folder dialog answers.</summary>
		public static void NextFolder(string path) => Folders.Enqueue(path);

		/// <summary>The button that the next message box answers.</summary>
		public static void NextButton(DialogResult button) => Buttons.Enqueue(button);

		/// <summary>What the user does in the next modal dialog while it is shown (fill it in, click a button).</summary>
		public static void NextDialog(Action<Dialog> answer) => Dialogs.Enqueue(answer);

		/// <summary>What the user does in the next context menu while it is shown (click an item).</summary>
		public static void NextMenu(Action<ContextMenu> answer) => Menus.Enqueue(answer);

		/// <summary>Forgets the answers that no dialog took.</summary>
		public static void Clear()
		{
			Files.Clear();
			Folders.Clear();
			Buttons.Clear();
			Dialogs.Clear();
			Menus.Clear();
		}
	}
}
