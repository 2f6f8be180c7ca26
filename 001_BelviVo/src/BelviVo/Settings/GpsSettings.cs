/*
 * Holds the GPS, map, tracklog, serial-port and my-location naming options as plain properties,
 * and builds Eto layouts of setting controls for them. Each control is given this object together
 * with one of the name constants, and each constant's text equals the property it belongs to.
 * Several controls are wired to each other through value-changed callbacks, so that one switch or
 * picker enables or disables its dependents. The serial-port section also subscribes to the
 * app-wide device manager, reports its scanning state next to the auto-scan switch, and asks it to
 * refresh whenever port, baud or auto-scan changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Navi;
using BelviVo;
using BelviVo.Settings.Controls;
using BelviVo.UI;

namespace BelviVo.Settings
{
    public class GpsSettings
    {
        /// <summary>
        /// Keep each value identical to its property name, because the controls receive the string
        /// rather than the property.
        /// </summary>
        public const string GPS_ACTIVE_ALWAYS_PARAM = "GpsActiveAlways";
        public const string ALWAYS_ACTIVATE_TOUCHSCREENMODE_PARAM = "AlwaysActivateTouchscreenmode";
        public const string AUTO_CENTER_LOCATION_PARAM = "AutoCenterLocation";
        public const string MAP_ORIENTATION_PARAM = "MapOrientation";
        public const string MAP_CENTER_PARAM = "MapCenter";
        public const string LOG_NMEA_PARAM = "LogNmea";
        public const string TRACKLOG_SHOW_IN_MAP_PARAM = "TracklogShowInMap";
        public const string TRACKLOG_SAVE_IN_DB_PARAM = "TracklogSaveInDb";
        public const string TRACKLOG_RESOLUTION_PARAM = "TracklogResolution";
        public const string MOB_NAME_MODE_PARAM = "MobNameMode";
        public const string MOB_NAME_NEXT_NUMBER_PARAM = "MobNameNextNumber";
        public const string MOB_NAME_FORMAT_PARAM = "MobNameFormat";
        public const string IGNORE_WINDOWS_LOCATION_SERVICE_PARAM = "IgnoreWindowsLocationService";
        public const string AUTO_SCAN_PORTS_PARAM = "AutoScanPorts";
        public const string MANUAL_COM_BAUD_PARAM = "ManualComBaud";
        public const string MANUAL_COM_PORT_PARAM = "ManualComPort";

        public bool InstallDeviceWatcher { get; set; }

        public string CurrentGpsOnlineDeviceName { get; set; }

        public bool GpsActiveAlways { get; set; }

        public bool AlwaysActivateTouchscreenmode { get; set; }

        public bool AutoCenterLocation { get; set; }
        public MapOrientation MapOrientation { get; set; }
        public MapCenter MapCenter { get; set; }

        public bool LogNmea { get; set; }

        public bool ShareMyLocation { get; set; }
        public string ShareMyID { get; set; }

        public bool TracklogShowInMap { get; set; }
        public bool TracklogSaveInDb { get; set; }
        public int TracklogResolution { get; set; }
        public string TracklogPrefix { get; set; }
        public bool NewTracklogEachDay { get; set; }

        public int MobNameMode { get; set; }
        public int MobNameNextNumber { get; set; }
        public string MobNameFormat { get; set; }

        public string LocationSimulatorStart { get; set; }

        public double LastLocLat { get; set; }
        public double LastLocLon { get; set; }
        public DateTime LastLocDate { get; set; }

        public bool IgnoreWindowsLocationService { get; set; }
        public bool AutoScanPorts { get; set; }
        public int ManualComBaud { get; set; }
        public string ManualComPort { get; set; }
        /// <summary>
        /// Joins the manual port and baud with "@", so a port value P and a baud of 4800 give
        /// "P@4800". The serial-port status handler searches provider names for this text.
        /// </summary>
        public string ManualName => ManualComPort + @"@" + ManualComBaud.ToString();

        /// <summary>
        /// Hands the waypoint, naming mode, current counter, format and ShareMyID to
        /// DbHelper.SetNewWpName. Whatever number it returns becomes the new counter, so this
        /// object never increments the counter itself.
        /// </summary>
        public async Task StoreLastLocation(Waypoint wp)
        {
            MobNameNextNumber = await DbHelper.SetNewWpName(wp, MobNameMode, MobNameNextNumber, MobNameFormat, ShareMyID);
        }

        public StackLayout GetTracklogSection()
        {
            // Shown for information only, since the control starts disabled.
            var gpsactivealwaysparameter = new BoolSettingControl(QvLoc.Resources.Resources7.r0755, this, GPS_ACTIVE_ALWAYS_PARAM)
            {
                Enabled = false
            };
            var touchscreenmodeparameter = new BoolSettingControl(QvLoc.Resources.Resources7.r0756, this, ALWAYS_ACTIVATE_TOUCHSCREENMODE_PARAM);

            //tracklog
            var tracklogshowinmapparameter = new BoolSettingControl(AppResources.TextShowInMap, this, TRACKLOG_SHOW_IN_MAP_PARAM)
            {
                ValueChangedAction = (s, v) => 
                {
                    // Informs the location manager of the change by passing the show-in-map
                    // constant, not the new value.
                    QvxApp.MyLocationManager.SetLastState(TRACKLOG_SHOW_IN_MAP_PARAM);
                }
            };
        
            // Values and labels pair by index: 75 is shown as low, 50 as medium and 0 as full.
            var tracklogshowinmapresolution = new PickerSettingControl<int>(AppResources.TracklogResolution, this, TRACKLOG_RESOLUTION_PARAM,
                new List<int>() { 75, 50, 0 },
                new List<string>() { AppResources.TracklogResolutionLow, AppResources.TracklogResolutionMed, AppResources.TracklogResolutionFull });
            
            // The save-in-db switch controls whether the show-in-map switch and the resolution
            // picker can be used. v is cast to bool, so this callback only fits a boolean control.
            void bsc(ISettingsControl s, object v)
            {
                tracklogshowinmapparameter.Enabled = tracklogshowinmapresolution.Enabled = (bool)v;
            }

            BoolSettingControl tracklogsaveindbparameter = new BoolSettingControl(AppResources.SaveTracklog, this, TRACKLOG_SAVE_IN_DB_PARAM)
            {
                ValueChangedAction = bsc
            };
            GroupBox tracklogsection = new GroupBox()
            {
                Text = AppResources.TracklogSection,
                Content = StandardLayouts.StdLayoutVLRStd(tracklogsaveindbparameter, tracklogshowinmapparameter, tracklogshowinmapresolution),
                Padding = new Padding(6)
            };
            // The two standalone switches come first, then the tracklog group box.
            return StandardLayouts.StdLayoutVLRStd(gpsactivealwaysparameter, touchscreenmodeparameter, tracklogsection);
        }

        public StackLayout GetSerialPortSection()
        {
            // This status control is captured by the device-list handler below and placed beside
            // the auto-scan switch.
            var progress = new ReportProgressControl(false);

            // While the device list is changing, a busy message is shown. When it settles and
            // auto-scan is on, the status is cleared. Otherwise the handler looks for the manual
            // port@baud text in the provider names and shows a not-found warning or the found
            // message.
            QvxApp.DeviceManager.OnDeviceListChanging += (busy, name) => 
            {
                if (busy)
                {
                    progress.ReportProgress(QvLoc.Resources.Resources7.r5531, eReportStatus.Busy);
                }
                else //find connected device
                {
                    // Reads the app-wide settings object, not this instance, so the result depends
                    // on which GpsSettings QvxApp.Settings holds.
                    if(QvxApp.Settings.Gps.AutoScanPorts)
                    {
                        progress.ReportProgress("", eReportStatus.Default);
                        return;
                    }
                    var com = QvxApp.Settings.Gps.ManualName;
                    // Substring match: any provider whose name contains, for example, "P@4800"
                    // counts as the manual device.
                    var found = QvxApp.DeviceManager.Providers.FirstOrDefault(p => p.Name.Contains(com));
                    if (found == null)
                    {
                        progress.ReportProgress(QvLoc.Resources.Resources7.r5535 + com + " " + AppResources.TextNotFound, eReportStatus.Warning);
                    }
                    else
                    {
                        progress.ReportProgress(QvLoc.Resources.Resources7.r5534, eReportStatus.Default);
                    }
                }
            };

            BoolSettingControl auto = new BoolSettingControl(AppResources.SettingsGpsAutoPortScan, this, AUTO_SCAN_PORTS_PARAM);
            BoolSettingControl logger = new BoolSettingControl(AppResources.SettingsGpsLogNmea, this, LOG_NMEA_PARAM);
            BoolSettingControl ignorewindows = new BoolSettingControl(AppResources.SettingsGpsIgnoreSensor, this, IGNORE_WINDOWS_LOCATION_SERVICE_PARAM);
            
            // These three numbers are shared by the port and baud pickers so both lay out the same
            // way.
            int wpl = 20, wpw = 40, wph = 70;
            
            //fill in manual options, user may anyway select
            var comportpicker = new PickerSettingControl<string>(AppResources.GpsComPort, this, MANUAL_COM_PORT_PARAM,            
            new List<string>(){
                    Native.DeviceFactory.ComPortPrefix + "0",Native.DeviceFactory.ComPortPrefix + "1", Native.DeviceFactory.ComPortPrefix + "2", Native.DeviceFactory.ComPortPrefix + "3",
                    Native.DeviceFactory.ComPortPrefix + "4",Native.DeviceFactory.ComPortPrefix + "5", Native.DeviceFactory.ComPortPrefix + "6", Native.DeviceFactory.ComPortPrefix + "7",
                    Native.DeviceFactory.ComPortPrefix + "8",Native.DeviceFactory.ComPortPrefix + "9",Native.DeviceFactory.ComPortPrefix + "10",Native.DeviceFactory.ComPortPrefix + "11",
                    Native.DeviceFactory.ComPortPrefix + "12",Native.DeviceFactory.ComPortPrefix + "13",Native.DeviceFactory.ComPortPrefix + "14",Native.DeviceFactory.ComPortPrefix + "15",
                    Native.DeviceFactory.ComPortPrefix + "16",Native.DeviceFactory.ComPortPrefix + "17",Native.DeviceFactory.ComPortPrefix + "18"
                },
            null, wpl, wpw, wph, null, true, null)
            {
                // Every port change starts a device-manager refresh, which updates the status
                // above once the list settles.
                ValueChangedAction = async (s, v) =>
                {
                    await QvxApp.DeviceManager.Refresh();
                }
            };
            // Manual port and baud are only editable while auto-scan is off; the initial state
            // comes from the stored property.
            comportpicker.Enabled = !AutoScanPorts;

            var combaudpicker = new PickerSettingControl<int>(AppResources.GpsComBaud, this, MANUAL_COM_BAUD_PARAM,
            new List<int>() { 4800, 9600, 19200, 38400 }, null, wpl, wpw, wph, null, true, null)
            {
                ValueChangedAction = async (s, v) =>
                {
                    await QvxApp.DeviceManager.Refresh();
                }
            };
            combaudpicker.Enabled = !AutoScanPorts;

            // Re-reads AutoScanPorts instead of using v to toggle both manual pickers, then
            // refreshes the device list so the status reflects the new mode.
            async void bscc(ISettingsControl s, object v)
            {
                comportpicker.Enabled = !AutoScanPorts;
                combaudpicker.Enabled = !AutoScanPorts;
                await QvxApp.DeviceManager.Refresh();
            }
            auto.ValueChangedAction = bscc;

            // The progress control stands next to the auto-scan switch.
            return StandardLayouts.StdLayoutVLRStd(ignorewindows, StandardLayouts.StdLayoutV(auto, progress), comportpicker, combaudpicker, logger);
        }

        /// <summary>
        /// Both pickers list every defined value of their enum, so new enum members appear without
        /// changes here.
        /// </summary>
        public StackLayout GetMapSection()
        {
            int picw = 120;
            int pich = 150;
            var autocenterparameter = new BoolSettingControl(AppResources.SettingsAutoCenter, this, AUTO_CENTER_LOCATION_PARAM);
            var orientationparameter = new PickerSettingControl<MapOrientation>(AppResources.TextOrientation, this, MAP_ORIENTATION_PARAM,
                Enumerable.ToList((MapOrientation[])Enum.GetValues(typeof(MapOrientation))),null, 0, picw, pich);
            var centerparameter = new PickerSettingControl<MapCenter>(AppResources.TextCenter, this, MAP_CENTER_PARAM,
            Enumerable.ToList((MapCenter[])Enum.GetValues(typeof(MapCenter))), null, 0, picw, pich);

            return StandardLayouts.StdLayoutVLRStd(autocenterparameter,orientationparameter,centerparameter);
        }

        public StackLayout GetMyLocationNameSection()
        {
            // Sizes shared by the three naming controls.
            int wpl = 100, wpw = 120, wph = 60;
            var mobnamenextnr = new NumericSettingControl<int>(AppResources.ParamNext, this, MOB_NAME_NEXT_NUMBER_PARAM, 0, wpl, wph, false);
            var mobnameformat = new NumericSettingControl<string>(QvLoc.Resources.Resources7.r0122, this, MOB_NAME_FORMAT_PARAM, default, wpl, wph, false);

            // The next-number and format fields are enabled only for mode 1, which is the entry
            // labelled as number. Mode 0 is the date entry and mode 2 the address entry. v is cast
            // to int, matching the picker's int values.
            void bsc(object s, object v)
            {
                mobnamenextnr.Enabled = mobnameformat.Enabled = ((int)v == 1);
            }
            // Here the callback is passed as a constructor argument instead of being set through
            // ValueChangedAction.
            var mobnamemode = new PickerSettingControl<int>(QvLoc.Resources.Resources7.r0189, this, MOB_NAME_MODE_PARAM, new List<int>() { 0, 1, 2 },
                new List<string>() { AppResources.ParameterDate, AppResources.ParamNumber, AppResources.Address }, 0, wpl, wpw, bsc);

            return StandardLayouts.StdLayoutVLRStd(mobnamemode, mobnamenextnr, mobnameformat);
        }
    }
}
