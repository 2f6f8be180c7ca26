/*
 * Shows live GPS values in a dashboard text panel, built from two parts that are kept in fields
 * between calls: textc holds the chosen readings and texts holds the fix status. A Coordinate
 * argument rebuilds both parts. A string argument replaces only the status part, so the last
 * readings stay visible. Each call ends by joining status and readings and setting the text.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Db;
using BelviVo;
using LanraVia.Geo;

namespace SylaNor.Maps.Dashboard
{
    public class GpsCurrentPanel : DashTextPanel
    {
        /// <summary>
        /// Readings part, kept until the next coordinate arrives.
        /// </summary>
        string textc = string.Empty;
        /// <summary>
        /// Status part: the fix text, a passed message, or empty.
        /// </summary>
        string texts = string.Empty;

        public GpsCurrentPanel()
        {
            LangResources.Load();

            Element = DashElement.NaviCurrent;
            AvailableInfos = new List<DashElementInfos>() {
                DashElementInfos.GpsSpeed,
                DashElementInfos.GpsCourse,
                DashElementInfos.GpsAlt,
                DashElementInfos.GpsTime,
                DashElementInfos.GpsHorizontalAccuracy,
                DashElementInfos.GpsVerticalAccuracy,
                DashElementInfos.GpsSatellites,
                DashElementInfos.GpsOkFix,
            };

            SetText(LanraVia.Localization.AppResources.Lab_Scr_Setting_GpsConnect);

            _foreColor = Colors.TextColor;
            _backColor = Colors.SettingsPageBgColor;

            FontSize = 20;
            Allign = PanelAllign.Top | PanelAllign.DynamicWidth | PanelAllign.DynamicHeight;

            // Default selection; the accuracy and satellite readings must be turned on separately.
            ElementInfos = DashElementInfos.GpsSpeed
                | DashElementInfos.GpsCourse
                | DashElementInfos.GpsAlt
                | DashElementInfos.GpsTime
                | DashElementInfos.GpsOkFix;
            X = 0;
            Y = 300;
            Width = 300; // Dash width
            Height = 45; // Dash height
            TopOffset = 120;
        }

        public override DashElement Element { get; }

        public override List<DashElementInfos> AvailableInfos { get; }

        public override async Task RefreshData(params object[] parameter)
        {
            if(parameter[0] is Coordinate)
            {
                var posi = parameter[0] as Coordinate;
                // Cleared first so that readings unchecked since the previous call do not remain.
                textc = string.Empty;
                if (ElementInfos.HasFlag(DashElementInfos.GpsSpeed))
                    HelperX.AddToString(ref textc, LanraVia.Localization.AppResources.Lab_scr_navi_Course, LanraVia.Geo.Units.ToStringSpeed(posi.Speed));
                if (ElementInfos.HasFlag(DashElementInfos.GpsCourse))
                    HelperX.AddToString(ref textc, LanraVia.Localization.AppResources.Lab_scr_navi_Course, Units.ToStringCourse(posi.Course));
                if (ElementInfos.HasFlag(DashElementInfos.GpsAlt))
                    HelperX.AddToString(ref textc, LanraVia.Localization.AppResources.Lab_scr_navi_Course, Units.ToStringAlt(posi.Altitude));
                // The GPS time is converted to local time before formatting.
                if (ElementInfos.HasFlag(DashElementInfos.GpsTime))
                    HelperX.AddToString(ref textc, LanraVia.Localization.AppResources.Lab_scr_navi_Course, posi.Datetime.ToLocalTime().ToLongTimeString());
                if (ElementInfos.HasFlag(DashElementInfos.GpsHorizontalAccuracy))
                    HelperX.AddToString(ref textc, LanraVia.Localization.AppResources.Lab_scr_navi_Course, LanraVia.Localization.AppResources.Lab_scr_navi_PositionAccuracy + Units.ToStringAlt(posi.More.HorizontalAccuracy));
                if (ElementInfos.HasFlag(DashElementInfos.GpsVerticalAccuracy))
                    HelperX.AddToString(ref textc, LanraVia.Localization.AppResources.Lab_scr_navi_Course, LanraVia.Localization.AppResources.Lab_scr_navi_PositionElevation + Units.ToStringAlt(posi.More.VerticalAccuracy));

                if (ElementInfos.HasFlag(DashElementInfos.GpsSatellites))
                    HelperX.AddToString(ref textc, LanraVia.Localization.AppResources.Lab_scr_navi_Course, "0 " + LanraVia.Localization.AppResources.Lab_scr_navi_SatellitesUsed);

                // A fix below PoorFix is shown together with the GPS device name. A better fix is
                // shown only when GpsOkFix is chosen; otherwise the status is blanked.
                texts = posi.More.Fix.ToString();
                if ((int)posi.More.Fix < (int)LanraVia.Gps.Fix.PoorFix)
                    texts += " " + LanraVia.Localization.AppResources.Lab_scr_navi_ConnectedWith + " " + posi.More.GpsName;
                else if (!ElementInfos.HasFlag(DashElementInfos.GpsOkFix))
                    texts = "";
            }
            else if (parameter[0] is string)
            {
                texts = parameter[0] as string;
                // The GPS-off message is not shown; the status part is emptied instead.
                if (texts == LanraVia.Localization.AppResources.Lab_scr_navi_gpsTurnedOff)
                    texts = string.Empty;
            }
            // Status comes first and the readings after it. A copy is used so that texts keeps
            // only the status.
            var txt = texts;
            HelperX.AddToString(ref txt, LanraVia.Localization.AppResources.Lab_scr_navi_Course, textc);
            SetText(txt);
        }
    }
}
