// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): the headless clipboard, one
// for the whole program whichever Clipboard object reads or writes it.
using System;
using System.Collections.Generic;

namespace Eto.Mac.Forms
{
	public class ClipboardHandler : DataObjectHandler
	{
		static readonly Dictionary<string, object> pasteboard = new Dictionary<string, object>();

		protected override Dictionary<string, object> Data => pasteboard;
	}
}
