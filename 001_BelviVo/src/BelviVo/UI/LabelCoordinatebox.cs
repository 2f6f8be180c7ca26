/*
 * A labelled text box whose Coordinate property parses the text through Coordinatesystems, giving
 * null when parsing fails, and writes a coordinate back as text with ToStringCoo.
 */
using Eto.Forms;
using LanraVia.Geo;
using LanraVia.Localization;

namespace BelviVo.UI
{
	public class LabelCoordinatebox : LabelTextbox
	{
		public LabelCoordinatebox(string txt, string tt = "", int width = 0, int height = 0, bool copybtn = true) : base(txt, tt, width, height, false, copybtn)
		{
		}
		public Coordinate Coordinate
		{
			get
			{
				Coordinate coo = null;
				if (Coordinatesystems.TryParse(Text, out coo))
					return coo;
				return null;
			}
			set
			{
				Text = Coordinatesystems.ToStringCoo(value);
			}
		}


	}
}
