// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): what every headless control
// does beyond keeping its values: its size is one value whether set as Size, Width, Height or
// ClientSize (a headless window has no frame); a container passes its Load on to its children; a
// change of visibility or of a splitter's position lays the native views out anew.
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;

namespace Eto.Mac.Forms
{
	public class ControlHandler : WidgetHandler
	{
		public int Width
		{
			get => Value<int>("Width");
			set => Size = new Size(value, Height);
		}

		public int Height
		{
			get => Value<int>("Height");
			set => Size = new Size(Width, value);
		}

		public virtual Size Size
		{
			get => new Size(Width, Height);
			set
			{
				if (value == Size)
					return;
				Proxy.Store("Width", value.Width);
				Proxy.Store("Height", value.Height);
				Proxy.RaiseChanged("Size");
			}
		}

		public Size ClientSize
		{
			get => Size;
			set => Size = value;
		}

		public bool RecurseToChildren => true;

		public IEnumerable<Control> VisualControls => (Owner as Container)?.Controls ?? Enumerable.Empty<Control>();

		public bool Visible
		{
			get => Value<bool>("Visible");
			set
			{
				SetValue("Visible", value);
				NativeControlHostHandler.Layout();
			}
		}

		public double RelativePosition
		{
			get => Value<double>("RelativePosition");
			set
			{
				SetValue("RelativePosition", value);
				NativeControlHostHandler.Layout();
			}
		}

		public bool HasFocus => Value<bool>("Focused");

		public void Focus() => Proxy.Store("Focused", true);
	}
}
