// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): the members of a headless
// handler that do work. A HandlerProxy takes a public member of a WidgetHandler (or a subclass)
// in place of its stored value where name and parameters match the handler interface's member.
using System;

namespace Eto.Mac.Forms
{
	public class WidgetHandler
	{
		internal HandlerProxy Proxy { get; set; }

		protected Widget Owner => Proxy.Widget;

		protected object Callbacks => Proxy.Callback;

		protected T Value<T>(string name) => (T)Proxy.GetValue(name, typeof(T));

		protected void SetValue(string name, object value) => Proxy.SetValue(name, value);
	}
}
