/*
 * Keeps general preferences such as the interface culture, update checks and whether bug reports
 * and usage statistics are sent, and builds the Eto controls that edit them. The controls bind to
 * properties by name, so renaming a property requires its nameof argument to follow. Picking a
 * language runs ValueChangedAction, which pushes the culture into the application settings and
 * asks the user to restart.
 */
using System;

using Eto.Drawing;
using Eto.Forms;

using LanraVia;
using LanraVia.Localization;

using BelviVo.Settings.Controls;
using BelviVo.UI;

namespace BelviVo.Settings {
    public class GeneralSettings {
        public string Culture { get; set; }
        public bool UpdateCheckDevs { get; set; } = false;
        public bool UpdateAutoCheck { get; set; } = true;
        public bool AutomaticCheckForNewModules { get; set; } = true;
        public bool SendBugReports { get; set; } = true;
        public bool SendUsageStatistics { get; set; } = true;

        public Control CreateLanguageControl(int buttonHeight, int width) {
            Action<object, object> valuechangedAction = ValueChangedAction;
            // A null culture becomes an empty string before the picker binds to it, so the picker
            // never reads null.
            if (Culture == null)
                Culture = "";
            // The picker lists the supported cultures with their names and flag resources, writes
            // the selection back to Culture, and is given twice the passed width.
            PickerSettingControl<string> languagecontrol = new PickerSettingControl<string>(AppResources.UILanguage, this, nameof(Culture), LanraVia.Localization.LocalizedStrings.AllSupportedCultures, LanraVia.Localization.LocalizedStrings.AllSupportedCulturesNames, 0, buttonHeight, width * 2, valuechangedAction, false, LanraVia.Localization.LocalizedStrings.AllSupportedCultureFlagResources);
            return StandardLayouts.StdLayoutV(languagecontrol, new Padding(0), Colors.LightYellow);
        }

        public Control CreateUpdatesControl() {
            BoolSettingControl updatecheck = new BoolSettingControl(QvLoc.Resources.Resources7.r0752, this, nameof(UpdateAutoCheck));
            BoolSettingControl updatecheckdev = new BoolSettingControl(QvLoc.Resources.Resources7.r4045, this, nameof(UpdateCheckDevs));
            BoolSettingControl span = new BoolSettingControl(AppResources.SendBugReportParameter, this, nameof(SendBugReports));
            BoolSettingControl spamus = new BoolSettingControl(AppResources.SendUsageStats, this, nameof(SendUsageStatistics));
            BoolSettingControl net = new BoolSettingControl(AppResources.AutomaticCheckForNewModules, this, nameof(AutomaticCheckForNewModules));

            GroupBox gb = new GroupBox() { Text = QvLoc.Resources.Resources7.r0753 };
            gb.Content = StandardLayouts.StdLayoutVLRStd(updatecheckdev, updatecheck, net, span, Colors.LightSteelBlue);

            return gb;
        }

        /// <summary>
        /// Applies the new culture through QvxApp.Settings, then tells the user a restart is
        /// needed, naming the selected culture in the message.
        /// </summary>
        void ValueChangedAction(object arg1, object arg2) {
            QvxApp.Settings.SetCulture(Culture);
            Helper.ShowMessageBox(string.Format(AppResources.PleaseRestartAppSetting, AppResources.Language+": "+Culture), MessageBoxType.Information);
        }

        public LanraVia.NetDrop.DropSettings NetDropSettings { get; set; }
    }
}
