using Eto.Forms;
using Eto.Drawing;
using BelviVo.UI;
using BelviVo.Settings.Controls;

namespace BelviVo.Settings
{
	/// <summary>
	/// Plain on/off flags, one per toolbar; nothing here ties them to a window, so each flag only
	/// records whether that toolbar is shown.
	/// </summary>
	public class ToolbarSettings
	{
		public bool MainPlanning { get; set; }
		public bool MainEdit { get; set; }
		public bool MainNavigate { get; set; }
		public bool MainSettings { get; set; }
		public bool MainWindows { get; set; }
		public bool MainSearchPM { get; set; }
		public bool XplorerDefault { get; set; }
		public bool MapDefault { get; set; }
		public bool MapZoom { get; set; }
		public bool MapEdit { get; set; }
		public bool MapGoogleEarthToolbar { get; set; }
		public bool MapMultimapToolbar { get; set; }
	}

}
