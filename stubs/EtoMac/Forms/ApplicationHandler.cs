// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): the headless application.
// Run raises the application's initialisation, shows its main form, then runs what is invoked on
// the UI thread in order until the application quits. When its standard input ends (Ctrl-D) or it
// is interrupted (Ctrl-C), the application is told to quit, as the Quit item of a Mac application
// menu does.
using System;
using System.ComponentModel;
using System.Threading;
using Eto.Forms;

namespace Eto.Mac.Forms
{
	public class ApplicationHandler : WidgetHandler
	{
		static ApplicationHandler running;
		static bool interruptible;

		Application App => (Application)Owner;

		Application.ICallback Callback => (Application.ICallback)Callbacks;

		public bool QuitIsSupported => true;

		public Keys CommonModifier => Keys.Application;

		public Keys AlternateModifier => Keys.Alt;

		public bool IsActive => MainLoop.IsRunning;

		public void Run()
		{
			MainLoop.Unhandled = ex =>
			{
				Console.Error.WriteLine(ex);
				Callback.OnUnhandledException(App, new UnhandledExceptionEventArgs(ex, false));
			};
			running = this;
			WatchConsole();
			try
			{
				MainLoop.Run(() =>
				{
					Callback.OnInitialized(App, EventArgs.Empty);
					if (App.MainForm != null && !App.MainForm.Loaded)
						App.MainForm.Show();
				});
			}
			finally
			{
				running = null;
			}
		}

		void WatchConsole()
		{
			if (!interruptible)
			{
				interruptible = true;
				Console.CancelKeyPress += (s, e) =>
				{
					e.Cancel = true;
					running?.QuitLater();
				};
			}
			var input = Console.In;
			new Thread(() =>
			{
				while (input.ReadLine() != null)
				{
				}
				if (running == this)
					QuitLater();
			}) { IsBackground = true, Name = "stdin" }.Start();
		}

		void QuitLater() => MainLoop.Post(App.Quit);

		public void Quit()
		{
			var e = new CancelEventArgs();
			Callback.OnTerminating(App, e);
			if (!e.Cancel)
				MainLoop.Quit();
		}

		public void Restart() => Quit();

		public void Invoke(Action action) => MainLoop.Invoke(action);

		public void AsyncInvoke(Action action) => MainLoop.Post(action);

		public void RunIteration() => MainLoop.RunIteration();

		public void Open(string url) => Console.WriteLine("[open] " + url);
	}
}
