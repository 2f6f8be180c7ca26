// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): a headless text area, whose
// appended text joins its text.
using System;

namespace Eto.Mac.Forms
{
	public class TextAreaHandler : ControlHandler
	{
		public int TextLength => (Value<string>("Text") ?? string.Empty).Length;

		public void Append(string text, bool scrollToCursor) => SetValue("Text", Value<string>("Text") + text);
	}
}
