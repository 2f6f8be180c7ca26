// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): a UITimer ticks on the
// headless UI thread while the application runs.
using System;
using Eto.Forms;

namespace Eto.Mac.Forms
{
	public class UITimerHandler : WidgetHandler
	{
		internal double Seconds => Math.Max(Value<double>("Interval"), 0.001);

		public void Start() => MainLoop.Start(this, Seconds);

		public void Stop() => MainLoop.Stop(this);

		internal void Tick()
		{
			if (Callbacks is UITimer.ICallback callback)
				callback.OnElapsed((UITimer)Owner, EventArgs.Empty);
		}
	}
}
