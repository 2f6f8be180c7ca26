// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): the host of an AppKit view in
// an Eto layout. Loaded (its window shown), it shows the view in a window of AppKit's as large as
// the screen. The view takes the host's size, else its share of its window's (or the screen's)
// size: each splitter on the way down to the host shares its size out between its panes by its
// relative position while both are visible. As a Mac layout does, the view is resized when the
// host's size, a control's visibility or a splitter's position changes. Its native handle is the
// view's, which ObjCRuntime.Runtime.GetNSObject resolves.
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Eto.Drawing;
using Eto.Forms;

namespace Eto.Mac.Forms
{
	public class NativeControlHostHandler : ControlHandler
	{
		static readonly List<WeakReference<NativeControlHostHandler>> shown = new List<WeakReference<NativeControlHostHandler>>();

		NSView View => Proxy.Stored("NativeControl") as NSView;

		public IntPtr NativeHandle => View?.Handle ?? IntPtr.Zero;

		public void OnLoad(EventArgs e)
		{
			var view = View;
			if (view == null || view.Window != null)
				return;
			var screen = Screen.PrimaryScreen.Bounds;
			Fit();
			view.MoveToWindow(new NSWindow { Frame = new CGRect(0, 0, screen.Width, screen.Height) });
			lock (shown)
				shown.Add(new WeakReference<NativeControlHostHandler>(this));
		}

		public override Size Size
		{
			get => base.Size;
			set
			{
				base.Size = value;
				Fit();
			}
		}

		/// <summary>
		/// The shown views take their hosts' sizes anew.
		/// </summary>
		internal static void Layout()
		{
			lock (shown)
			{
				shown.RemoveAll(h => !h.TryGetTarget(out _));
				foreach (var host in shown)
					if (host.TryGetTarget(out var handler))
						handler.Fit();
			}
		}

		void Fit()
		{
			var view = View;
			if (view == null)
				return;
			SizeF size = base.Size;
			if (size.Width <= 0 || size.Height <= 0)
			{
				Control control = (Control)Owner;
				var window = control.ParentWindow;
				size = window != null && window.Width > 0 && window.Height > 0 ? window.Size : Screen.PrimaryScreen.Bounds.Size;
				for (; control.Parent != null; control = control.Parent)
				{
					if (control.Parent is Splitter splitter && splitter.Panel1?.Visible == true && splitter.Panel2?.Visible == true)
					{
						var share = control == splitter.Panel1 ? splitter.RelativePosition : 1 - splitter.RelativePosition;
						if (splitter.Orientation == Orientation.Horizontal)
							size.Width *= (float)share;
						else
							size.Height *= (float)share;
					}
				}
			}
			if ((int)size.Width != (int)view.Frame.Width || (int)size.Height != (int)view.Frame.Height)
				view.Frame = new CGRect(0, 0, (int)size.Width, (int)size.Height);
		}
	}
}
