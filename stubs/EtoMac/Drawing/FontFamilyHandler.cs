// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): a headless font family, known
// by its name.
using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Mac.Forms;

namespace Eto.Mac.Drawing
{
	public class FontFamilyHandler : WidgetHandler
	{
		public string Name => Value<string>("FamilyName");

		public string LocalizedName => Name;

		public IEnumerable<FontTypeface> Typefaces => new FontTypeface[0];
	}
}
