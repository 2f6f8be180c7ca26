/*
 * Stores explorer preferences: connections, default tables, list columns per data type, divider
 * positions, text wrapping, and the backup and trash options. CreateControl builds a group of
 * editing controls that are bound to these properties by name.
 */
using System;
using System.Collections.Generic;

using Eto.Drawing;
using Eto.Forms;

using Newtonsoft.Json;

using LanraVia.Db;
using LanraVia.Localization;

using BelviVo.Settings.Controls;
using BelviVo.UI;
using static BelviVo.UI.Xplorer.ListColumns;

namespace BelviVo.Settings {
    public class XPlorerSettings {
        public List<string> Connections { get; set; }

        public Dictionary<int, string> DefaultTablesUid { get; set; }
        public Dictionary<EnumsConsts.eDatatypes, List<Column>> ListDatatypeColumns { get; set; }
        public string TreeCurrentUid { get; set; }

        public double ListDetailsRelativePosition { get; set; } = 0.7;
        public double TreeListRelativePosition { get; set; } = 0.2;

        public bool ListTreeTextWrap { get; set; } = false;
        /// <summary>
        /// Defaults to the moment the object is created, so a freshly created settings object
        /// counts as just backed up.
        /// </summary>
        public DateTime LastBackup { get; set; } = DateTime.Now;
        public int BackupWarningDays { get; set; } = 5;
        public bool NoBackupWarning { get; set; } = false;
        public bool VacuumAfterEmptyTrash { get; set; } = false;

        public Control CreateControl() {
            bool restartmessage = false;
            // The flag captured by this closure makes the restart notice appear only on the first
            // change made through this set of controls; later changes stay silent. Each new
            // CreateControl call starts with a fresh flag.
            Action<object, object> a = (s, v) => {
                if (!restartmessage) {
                    Helper.ShowMessageBox(string.Format(AppResources.PleaseRestartAppSetting, nameof(ListTreeTextWrap)), MessageBoxType.Information);
                }
                restartmessage = true;
            };


            BoolSettingControl wrap = new BoolSettingControl(AppResources.SettingsXplorerTextTreelWrapping, this, nameof(ListTreeTextWrap)) { ValueChangedAction = a };
            NumericStepperSettingControl backup = new NumericStepperSettingControl(AppResources.SettingsXplorerBackupDays, this, nameof(BackupWarningDays), 0, 30, 0, 1);

            BoolSettingControl vacuum = new BoolSettingControl(AppResources.SettingsXplorerVacuum, this, "VacuumAfterEmptyTrash");

            GroupBox gb = new GroupBox() { Text = "Xplorer" };
            gb.Content = StandardLayouts.StdLayoutVLRStd(backup, vacuum);

            return gb;

        }
    }
}
