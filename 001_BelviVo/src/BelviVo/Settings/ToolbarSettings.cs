/*
 * Holds the names of the toolbar button groups and the on/off flags for the main, explorer and map
 * toolbars. Each group constant takes its own identifier as its value through nameof. The flags
 * are plain auto-properties, so every flag starts false until it is loaded or set.
 */
using Eto.Forms;
using Eto.Drawing;
using BelviVo.UI;
using BelviVo.Settings.Controls;

namespace BelviVo.Settings
{
	public class ToolbarSettings
	{
		/// <summary>
		/// The button groups of the main toolbars; a command names its group, and the flags below
		/// show or hide each group.
		/// </summary>
		public const string Group1Planning = nameof(Group1Planning);
		/// <summary>
		/// For example, Group3Edit holds the string "Group3Edit", so renaming a constant also
		/// changes its stored value.
		/// </summary>
		public const string Group2PlanningOut = nameof(Group2PlanningOut);
		public const string Group3Edit = nameof(Group3Edit);
		public const string Group4EditOut = nameof(Group4EditOut);
		public const string Group5Gps = nameof(Group5Gps);
		public const string Group6GpsOut = nameof(Group6GpsOut);
		public const string Group7EditOut = nameof(Group7EditOut);
		public const string Group8NavigateOut = nameof(Group8NavigateOut);
		public const string Group9Settings = nameof(Group9Settings);
		public const string GroupA1Windows = nameof(GroupA1Windows);
		public const string GroupA2PmSearch = nameof(GroupA2PmSearch);

		/// <summary>
		/// This class holds no mapping from the group constants to these flags, and there are six
		/// Main flags against eleven group constants.
		/// </summary>
		public bool MainPlanning { get; set; }
		public bool MainEdit { get; set; }
		public bool MainNavigate { get; set; }
		public bool MainSettings { get; set; }
		public bool MainWindows { get; set; }
		public bool MainSearchPM { get; set; }
		/// <summary>
		/// These flags cover the explorer and map toolbars rather than the main toolbar's groups.
		/// </summary>
		public bool XplorerDefault { get; set; }
		public bool MapDefault { get; set; }
		public bool MapZoom { get; set; }
		public bool MapEdit { get; set; }
		public bool MapGoogleEarthToolbar { get; set; }
		public bool MapMultimapToolbar { get; set; }
	}

}
