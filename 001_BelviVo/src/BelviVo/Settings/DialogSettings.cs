/*
 * Holds per-user dialog state: the chosen file per dialog purpose, window positions keyed by
 * window type and title, which panels are expanded, and the track-reduction options. SavePosition
 * records a window's location and size as four integers, and LoadPosition hands them back to
 * EtoHelper.CorrectDisplay, so a window's position must first be saved before a later LoadPosition
 * can restore it.
 */
using System.Collections.Generic;

using Eto.Drawing;
using Eto.Forms;

using Newtonsoft.Json;

using LanraVia.Dems;
using LanraVia.Geo;
using LanraVia.Localization;

using BelviVo.Settings.Controls;
using BelviVo.UI;
using BelviVo.UI.Xplorer.Dialogs;

namespace BelviVo.Settings {
    public class DialogSettings {
        public Dictionary<FileDialogPurpose, FileDialogChoice> FileChoices { get; set; } = new Dictionary<FileDialogPurpose, FileDialogChoice>();
        public Dictionary<string, int[]> PositionOnScreen { get; set; }

        /// <summary>
        /// Places the window where it was when it last closed, if that position is stored.
        /// </summary>
        public void LoadPosition(Window window)
        {
            // A missing dictionary, an unknown key, a null entry or an array shorter than four
            // values leaves the window where it is; a stored {100, 50, 800, 600} is passed on as x
            // 100, y 50, width 800, height 600.
            if (PositionOnScreen == null || !PositionOnScreen.TryGetValue(PositionKey(window), out int[] p) || p == null || p.Length < 4)
                return;
            EtoHelper.CorrectDisplay(window, p[0], p[1], p[2], p[3]);
        }

        /// <summary>
        /// Stores the window's position and size for its next LoadPosition.
        /// </summary>
        public void SavePosition(Window window)
        {
            if (PositionOnScreen == null)
                PositionOnScreen = new Dictionary<string, int[]>();
            PositionOnScreen[PositionKey(window)] = new[] { window.Location.X, window.Location.Y, window.Width, window.Height };
        }

        /// <summary>
        /// Two windows of the same type and title share one entry, and a window whose title changes
        /// gets a new key.
        /// </summary>
        static string PositionKey(Window window) => window.GetType().Name + ":" + window.Title;

        public Dictionary<string, bool> Expanded { get; set; } = new Dictionary<string, bool>();
        public TrackProzessor.ReduceMode TrackreduceMode { get; set; } = TrackProzessor.ReduceMode.Points;
        public int TrackReducePoints { get; set; } = 1000;
        public int TrackReduceUserMeters { get; set; } = 20;
    }
}
