using System.Collections.Generic;

using Eto.Drawing;
using Eto.Forms;

using Newtonsoft.Json;

using LanraVia.Dems;
using LanraVia.Geo;
using LanraVia.Localization;

using BelviVo.Settings.Controls;
using BelviVo.UI.Xplorer.Dialogs;

namespace BelviVo.Settings {
    public class DialogSettings {
        public Dictionary<FileDialogPurpose, FileDialogChoice> FileChoices { get; set; }
        /// <summary>
        /// Stored per dialog as an int array of its screen position.
        /// </summary>
        public Dictionary<string, int[]> PositionOnScreen { get; set; }

        public Dictionary<string, bool> Expanded { get; set; }
        public TrackProzessor.ReduceMode TrackreduceMode { get; set; } = TrackProzessor.ReduceMode.Points;
        /// <summary>
        /// Point count is used by the fixed-steps reduce mode and the meter distance by the
        /// user-meter mode.
        /// </summary>
        public int TrackReducePoints { get; set; } = 1000;
        public int TrackReduceUserMeters { get; set; } = 20;
    }
}
