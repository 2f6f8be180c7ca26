/*
 * Shows facts about the map cursor position in a dashboard text panel. Coordinates, elevation,
 * magnetic variation and the distance to a second location are written at once from local data.
 * Time zone, address, road and terrain elevation are then fetched online and appended one after
 * another. Each online result calls SetText and asks the map manager for a render, so the panel
 * grows as the searches finish. The parameters are positional: [0] the cursor coordinate, [2] an
 * int handed to the searches, [3] a mark point that receives a fetched elevation, and [4] the
 * location the distance is measured to.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Portal;
using LanraVia.Portal.Geonames;
using SylaNor.Maps.World;
using BelviVo;
using LanraVia.Dems;
using BelviVo.UI;

namespace SylaNor.Maps.Dashboard
{
    public class CursorInfoPanel : DashTextPanel
    {
        public CursorInfoPanel()
        {
            LangResources.Load();

            Element = DashElement.Cursor;
            AvailableInfos = new List<DashElementInfos>() {
                DashElementInfos.Coordinates,
                DashElementInfos.Elevation,
                DashElementInfos.MagneticVariation,
                DashElementInfos.AddresseOnline,
                DashElementInfos.RoadsurfaceOnline,
                DashElementInfos.TimeZoneOnline,
                DashElementInfos.ElevationOnline,
                DashElementInfos.DistLocationCursor,
            };

            SetText(LanraVia.Localization.AppResources.Lab_scr_navi_TargetLatLong);
            _foreColor = Colors.TextColor;
            _backColor = Colors.SettingsPageBgColorA;

            Allign = PanelAllign.DynamicWidth | PanelAllign.DynamicHeight;
            ElementInfos = DashElementInfos.Coordinates | DashElementInfos.AddresseOnline | DashElementInfos.ElevationOnline | DashElementInfos.RoadsurfaceOnline;
            X = 0;
            // The vertical offset is scaled by the screen DPI factor, while width and height are
            // set in unscaled units.
            Y = (int)(45 * EtoHelper.ScreenDpiFactor);
            Width = 300;
            Height = 45;
            FontSize = 11;
        }

        public override DashElement Element { get; }

        public override List<DashElementInfos> AvailableInfos { get; }

        public override async Task RefreshData(params object[] parameter)
        {
            // A hide request only marks the texture for update and skips all text work.
            if (parameter.Contains("hide_layer"))
            {
                _needTextureUpdate = true;
                return;
            }

            var hpos = parameter[0] as Coordinate;
            if (hpos == null)
                return;

            // Only a valid WGS84 coordinate gets the derived values and the online lookups.
            var IsOk = hpos.Unit == Units.eUnits.CoordinateWgs84 && hpos.IsOk;

            var text = "";

            // Coordinates are shown when chosen or when the position is not valid, so an invalid
            // cursor still shows something.
            if(ElementInfos.HasFlag(DashElementInfos.Coordinates) || !IsOk)
              HelperX.AddToString(ref text, LanraVia.Localization.AppResources.Lab_scr_navi_TargetLatLong, Coordinatesystems.ToStringCoo(hpos));

            if (IsOk)
            {
                // Elevation
                if (ElementInfos.HasFlag(DashElementInfos.Elevation) || ElementInfos.HasFlag(DashElementInfos.ElevationOnline))
                    HelperX.AddToString(ref text, LanraVia.Localization.AppResources.Lab_scr_navi_TargetLatLong, Units.ToStringAlt(hpos.Altitude));

                // MAGNETIC
                if (ElementInfos.HasFlag(DashElementInfos.MagneticVariation))
                    HelperX.AddToString(ref text, LanraVia.Localization.AppResources.Lab_scr_navi_TargetLatLong, "MagVar: " + BelviVo.QvxApp.MagVarCalculator.SGMagVar(hpos.Latitude, hpos.Longitude).ToString("0.0"));

                // DISTANCE
                if (ElementInfos.HasFlag(DashElementInfos.DistLocationCursor))
                {
                    // The distance needs a valid second location; otherwise the line is left out.
                    var cpos = parameter[4] as Coordinate;
                    if (Coordinate.IsCoordinateOk(cpos))
                    {
                        var dist = Calculations.CalcDistanceMeter(hpos, cpos);
                        var course = Calculations.CalcCourse(hpos, cpos);
                        var csdist = Units.ToStringDistCourse(dist, course, true);
                        // Distance in meter to activelocation
                        var sdiif = (cpos.Altitude != 0 && hpos.Altitude != 0) ? Units.ToStringAlt(cpos.Altitude - hpos.Altitude) : "";
                        // The altitude difference is appended only when both altitudes are
                        // non-zero: a location at 850 and a cursor at 600 give a formatted 250.
                        HelperX.AddToString(ref text, LanraVia.Localization.AppResources.Lab_scr_navi_Course, csdist + @" " + sdiif);
                    }
                }
            }

            // Local results are shown before any await, so a slow lookup does not hold them back.
            SetText(text);

            // Online searches - must be last

            // Timezone
            if (IsOk && ElementInfos.HasFlag(DashElementInfos.TimeZoneOnline))
            {
                // Appended only when the lookup reports success; the offset itself is formatted
                // from hpos.
                var d = await GeoNamesTimezones.GetTimezone(hpos);
                if(d)
                {
                    HelperX.AddToString(ref text, LanraVia.Localization.AppResources.Lab_scr_navi_TargetLatLong, Units.ToStringTimeOffset(hpos));
                    SetText(text);
                    BelviVo.QvxApp.MapsManager.NotifyUpdate(eRenderLoopFlags.Render);
                }
            }

            // ADDRESS
            if (IsOk && ElementInfos.HasFlag(DashElementInfos.AddresseOnline))
            {
                var adr = await MultiSearch.SearchAddress(hpos, (int)parameter[2]);
                if (adr != null)
                {
                    // The found address is stored on the coordinate, and its long form is passed
                    // through Ellipse with a limit of 50 for display.
                    hpos.More.Address = adr;
                    HelperX.AddLine(ref text, LanraVia.Extensions.Ellipse(hpos.More.Address.Long, 50, false, true));
                    SetText(text);
                    BelviVo.QvxApp.MapsManager.NotifyUpdate(eRenderLoopFlags.Render);
                }
            }

            // ROADINFO
            if (IsOk && ElementInfos.HasFlag(DashElementInfos.RoadsurfaceOnline))
            {
                var roadinfo = await MultiSearch.SearchHighway(hpos, (int)parameter[2]);
                if (roadinfo != null)
                {
                    // The road name is dropped when the text already contains it, for example from
                    // the address line, so that only the road info is added.
                    var adds2 = text.Contains(roadinfo.Name) ? "" : roadinfo.Name;
                    HelperX.AddToString(ref adds2, LanraVia.Localization.AppResources.Lab_scr_ProftTitle, roadinfo.Info);
                    HelperX.AddLine(ref text, adds2);
                    SetText(text);
                    BelviVo.QvxApp.MapsManager.NotifyUpdate(eRenderLoopFlags.Render);
                }
            }

            // ALTITUDE
            if (IsOk && hpos.Altitude == 0 && ElementInfos.HasFlag(DashElementInfos.ElevationOnline))
            {
                // Runs only while the cursor has altitude 0. On success the new elevation is also
                // written to the mark point in parameter[3].
                var f = await DemTools.GetElevation(hpos);
                if (f)
                {
                    (parameter[3] as IMarkPoint).Alt = hpos.Altitude;
                    // Rebuilds the string that the elevation line wrote for altitude 0 so that
                    // Replace can find it. It matches only when an elevation line was added above
                    // with the same label.
                    var oldalt = LanraVia.Localization.AppResources.Lab_scr_navi_TargetLatLong + Units.ToStringAlt(0);
                    // The elevation shown above, of no altitude yet, is replaced by the new one.
                    text = text.Replace(oldalt, LanraVia.Localization.AppResources.Lab_scr_navi_TargetLatLong + Units.ToStringAlt(hpos.Altitude));
                    SetText(text);
                    BelviVo.QvxApp.MapsManager.NotifyUpdate(eRenderLoopFlags.Render);
                }
            }
        }
    }
}
