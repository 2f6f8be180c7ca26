/*
 * Holds every persisted preference as a tree of section objects, serialized to and from one JSON
 * string. Load turns the string back into settings, falling back to defaults. InitAfterLoad must
 * then push culture, units, local elevation data and user styles out to the libraries that use
 * them. Save pulls the elevation data back before serializing, and Clone is a full round trip
 * through that JSON.
 */
using System;
using System.Globalization;
using System.Threading;

using QvLoc.Resources;

using LanraVia.Export;
using LanraVia.Localization;

using BelviVo.QmvrCompiler;
using BelviVo.UI;

using SylaNor.Maps.Dashboard;
using SylaNor.Maps.Export;

using LanraVia.Db.Style;
using LanraVia.Dems;
using LanraVia;

namespace BelviVo.Settings
{
    
    [Serializable] public class Settings
    {
        public string Version { get; }

        public MainWindowLayout MainWindowLayout { get; set; } = new MainWindowLayout();

        public DialogSettings Dialogs { get; set; } = new DialogSettings();


        public GeneralSettings General { get; set; }        = new GeneralSettings();
        public UnitsSettings Units { get; set; }            = new UnitsSettings();
        public XPlorerSettings XPlorer { get; set; }        = new XPlorerSettings();
        public MapSettings Maps { get; set; }               = new MapSettings();
        public SearchSettings Search { get; set; }          = new SearchSettings();
        public NaviSettings Navi { get; set; }              = new NaviSettings();
        public LiveSettings Live { get; set; }              = new LiveSettings();
        public CloudSettings Cloud { get; set; }            = new CloudSettings();
        public GpsSettings Gps { get; set; }                = new GpsSettings();


        public MarksExportParameter MarksExportParameter { get; set; }  = new MarksExportParameter();

        public MapExportParameter MapExportParameter { get; set; }          = new MapExportParameter();
        public MapExportParameter MapExportParameterExport { get; set; }    = new MapExportParameter();

        public PhotoSettings PhotoSettings { get; set; }                    = new PhotoSettings();

        public CompilerSettings CompilerSettings { get; set; }              = new CompilerSettings();

        public ToolbarSettings Toolbars { get; set; }                       = new ToolbarSettings();

        public int SettingsControlTab { get; set; }                         = 0;

        /// <summary>
        /// Must run after Load, because it applies the loaded culture and units and brings older
        /// dashboards up to the current panel count.
        /// </summary>
        public void InitAfterLoad()
        {
            // Culture comes first; it may rewrite General.Culture to en-GB before the rest runs.
            SetCulture(General.Culture);
            LanraVia.Geo.Coordinatesystems.Init(Units.CoordinateUnits);
            LanraVia.Geo.Units.Init(Units.GeneralUnits);
            LanraVia.Geo.Units.Init(Units.AreaUnits);
            Live.ClearIfNoID();

            // Older dashboards are upgraded step by step. A three-panel one gains the toolbar and
            // becomes four, so the next check adds a hidden trip panel, ending with five. A
            // missing dashboard skips both checks.
            if (Maps.NaviDashbord?.Panels.Count == 3)
                Maps.NaviDashbord?.Panels.Add(new NaviToolbar());
            if (Maps.NaviDashbord?.Panels.Count == 4)
                Maps.NaviDashbord?.Panels.Add(new GpsTripPanel() { Hidden = true });

            // The elevation-data list is handed to DemTools here and copied back by Save, so the
            // list DemTools holds at save time is what gets stored.
            DemTools.LocalDems = Maps.LocalDems;
            // The defaults the user sets are kept in the map settings, and stored with them.
            DefaultStyles.UserStyles = Maps.UserStyles ??= new();
        }


        internal string Save(bool appquit = false)
        {
            Maps.LocalDems = DemTools.LocalDems;
            return HelperX.SerialiseJsonStringFull(this);
        }

        internal void SetCulture(string culturename)
        {
            LocalizedStrings.AllCulturesAdmin = false;
            // With no saved culture, the system locale's collator identifier is used, or its
            // lowercased country code if that is null.
            if (string.IsNullOrEmpty(culturename))
            {
                // search for culture from operating system:
                culturename = Thread.CurrentThread.CurrentUICulture.Name;
                string defaultLang = Foundation.NSLocale.CurrentLocale.CountryCode.ToLower();
                culturename = Foundation.NSLocale.CurrentLocale.CollatorIdentifier ?? defaultLang;
            }
            if (string.IsNullOrEmpty(culturename))
                culturename = "en-GB";

            bool isSupported = false;
            // Each supported culture is tried in order with StartsWithCaseInvariant, and the first
            // hit replaces the name. For example, "de-AT" becomes "de" when "de" is listed.
            foreach (string culture in LocalizedStrings.AllSupportedCultures)
            {
                if (culturename.StartsWithCaseInvariant(culture))
                {
                    culturename = culture;
                    isSupported = true;
                    break;
                }
            }

            // Only the fallback is written back to General.Culture, so an unsupported saved
            // culture is stored as en-GB on the next save. A matched name is applied but not
            // stored.
            if (!isSupported)
            {
                culturename = "en-GB";
                General.Culture = culturename;
            }

            var culture2 = new CultureInfo(culturename); 
            Thread.CurrentThread.CurrentUICulture = culture2;
            CultureInfo.DefaultThreadCurrentUICulture = culture2;
            Resources7.Culture = culture2;
            AppResources.Culture = culture2;
        }

        public Settings Clone()
        {
            // The copy has not run InitAfterLoad. Save also refreshes this instance's
            // Maps.LocalDems as a side effect.
            return Load(Save());
        }


        internal static Settings Load(string inifilecontent)
        {
            // Any exception or null result yields default settings, so unreadable or empty content
            // starts fresh instead of failing.
            try
            {
                var obj = HelperX.DeserialiseJsonString<Settings>(inifilecontent);
                if (obj != null)
                    return obj;
            }
            catch (Exception) {}
            return new Settings();
        }
    }
}
