// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): the host of an AppKit view in
// an Eto layout. Loaded (its window shown), it shows the view in a window of AppKit's with the
// host's size, else its window's, else the screen's; the view follows the host's size. Its native
// handle is the view's, which ObjCRuntime.Runtime.GetNSObject resolves.
using System;
using AppKit;
using CoreGraphics;
using Eto.Drawing;
using Eto.Forms;

namespace Eto.Mac.Forms
{
	public class NativeControlHostHandler : ControlHandler
	{
		NSView View => Proxy.Stored("NativeControl") as NSView;

		public IntPtr NativeHandle => View?.Handle ?? IntPtr.Zero;

		public void OnLoad(EventArgs e)
		{
			var view = View;
			if (view == null || view.Window != null)
				return;
			var size = Size;
			if (size.Width <= 0 || size.Height <= 0)
				size = ((Control)Owner).ParentWindow?.Size ?? Size.Empty;
			if (size.Width <= 0 || size.Height <= 0)
				size = Size.Round(Screen.PrimaryScreen.Bounds.Size);
			view.Frame = new CGRect(0, 0, size.Width, size.Height);
			view.MoveToWindow(new NSWindow());
		}

		public override Size Size
		{
			get => base.Size;
			set
			{
				base.Size = value;
				if (View?.Window != null)
					View.Frame = new CGRect(0, 0, value.Width, value.Height);
			}
		}
	}
}
