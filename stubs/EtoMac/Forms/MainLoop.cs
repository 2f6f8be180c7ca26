// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): the headless UI thread's loop.
// It runs what is invoked on the UI thread in order and ticks the running UITimers until it is
// told to stop; an await on the UI thread continues on it, as on the Mac's main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Eto.Mac.Forms
{
	static class MainLoop
	{
		static readonly object sync = new object();
		static readonly Queue<Action> queue = new Queue<Action>();
		static readonly Dictionary<UITimerHandler, DateTime> timers = new Dictionary<UITimerHandler, DateTime>();
		static Thread uiThread;
		static bool running;
		static bool stopping;

		public static bool IsUIThread => uiThread == Thread.CurrentThread;

		public static bool IsRunning => running;

		public static Action<Exception> Unhandled { get; set; }

		public static void Invoke(Action action)
		{
			if (!running || IsUIThread)
			{
				action();
				return;
			}
			ExceptionDispatchInfo failure = null;
			using (var done = new ManualResetEventSlim())
			{
				Post(() =>
				{
					try
					{
						action();
					}
					catch (Exception ex)
					{
						failure = ExceptionDispatchInfo.Capture(ex);
					}
					finally
					{
						done.Set();
					}
				});
				done.Wait();
			}
			failure?.Throw();
		}

		public static void Post(Action action)
		{
			lock (sync)
			{
				queue.Enqueue(action);
				Monitor.PulseAll(sync);
			}
		}

		public static void Start(UITimerHandler timer, double seconds)
		{
			lock (sync)
			{
				timers[timer] = DateTime.UtcNow.AddSeconds(seconds);
				Monitor.PulseAll(sync);
			}
		}

		public static void Stop(UITimerHandler timer)
		{
			lock (sync)
				timers.Remove(timer);
		}

		// Runs start first, then what is invoked on the UI thread until Quit.
		public static void Run(Action start)
		{
			uiThread = Thread.CurrentThread;
			running = true;
			stopping = false;
			var context = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(new LoopContext());
			try
			{
				start();
				while (RunOne(true))
				{
				}
			}
			finally
			{
				running = false;
				SynchronizationContext.SetSynchronizationContext(context);
			}
		}

		class LoopContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));

			public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

			public override SynchronizationContext CreateCopy() => this;
		}

		public static void Quit()
		{
			lock (sync)
			{
				stopping = true;
				Monitor.PulseAll(sync);
			}
		}

		// Runs what is waiting now, without waiting for more.
		public static void RunIteration()
		{
			while (RunOne(false))
			{
			}
		}

		static bool RunOne(bool wait)
		{
			Action next = null;
			lock (sync)
			{
				while (next == null)
				{
					if (stopping && wait)
						return false;
					if (queue.Count > 0)
					{
						next = queue.Dequeue();
						break;
					}
					var now = DateTime.UtcNow;
					var due = timers.Where(t => t.Value <= now).Select(t => t.Key).FirstOrDefault();
					if (due != null)
					{
						timers[due] = now.AddSeconds(due.Seconds);
						next = due.Tick;
						break;
					}
					if (!wait)
						return false;
					var wake = timers.Count > 0 ? timers.Values.Min() - now : TimeSpan.FromMilliseconds(-1);
					Monitor.Wait(sync, wake);
				}
			}
			try
			{
				next();
			}
			catch (Exception ex)
			{
				if (Unhandled == null)
					throw;
				Unhandled(ex);
			}
			return true;
		}
	}
}
