/*
 * Holds per-user settings, database connections and stored keys, and converts them to and from
 * JSON. Load falls back to Default when deserialising throws or yields null. Save clears the keys
 * on application quit unless the user keeps cloud credentials, and Clone makes an independent copy
 * by saving and then reloading.
 */
using System;
using System.Collections.Generic;

using Eto.Drawing;
using Eto.Forms;

using Newtonsoft.Json;

using LanraVia;
using LanraVia.Geo;
using LanraVia.Localization;

using BelviVo.Settings.Controls;
using static BelviVo.UI.Xplorer.ListColumns;

namespace BelviVo.Settings {
    public class SettingsUser {
        public string Version { get; }


        public List<LanraVia.Db.Connection> Connections { get; set; }


        public Dictionary<string, string> Keys { get; set; } // keys are stored without credentials when SaveCloudCredentials=false

       public bool SaveCloudCredentials { set; get; } = false;

        public Control CreateCloudControl() {
            BoolSettingControl crypt = new BoolSettingControl(AppResources.SettingsCloudKeepCredentials, this, "SaveCloudCredentials");

            GroupBox gb = new GroupBox() { Text = "Cloud" };
            gb.Content = BelviVo.UI.StandardLayouts.StdLayoutVLRStd(crypt);
            return gb;
        }
        // defaults and saving...
        internal static SettingsUser Default {
            get {
                return new SettingsUser() { Connections = new List<LanraVia.Db.Connection>() };
            }
        }

       


        internal static SettingsUser Load(string inifilecontent) {
            try {
                SettingsUser loaded = HelperX.DeserialiseJsonString<SettingsUser>(inifilecontent, false);
                if (loaded != null)
                    return loaded;
            } catch (Exception) {
            }
            return Default;
        }

        internal string Save(bool appquit = false) {
            // Clearing Keys empties the live dictionary, not just the saved text, so the keys are
            // also gone from memory.
            if (appquit && !SaveCloudCredentials)
                Keys?.Clear(); // dont save credentials
            return HelperX.SerialiseJsonStringFull<SettingsUser>(this);
        }

        public SettingsUser Clone() {
            // Passes false, so cloning never clears Keys.
            return Load(Save(false));
        }
    }
}
