/*
 * Shows a status text for the mouse position, built from the two coordinates passed to
 * RefreshData: the first is the start point and the second is the point under the cursor. The
 * ElementInfos flags decide which parts appear, and they default to coordinates plus distance from
 * the start. Elevation and distance parts are added only for a valid WGS84 point, and a point that
 * is not one always gets its coordinate shown instead.
 */
using LanraVia.Geo;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SylaNor.Maps.Dashboard
{
    public class MouseInfoPanel : DashTextPanel
    {
        public MouseInfoPanel()
        {
            Element = DashElement.Mouse;
            AvailableInfos = new List<DashElementInfos>()
            {
                DashElementInfos.Coordinates,
                DashElementInfos.Elevation,
                DashElementInfos.DistMouseCursor
            };
            SetText("");
            _foreColor = new kG.Pixel<byte>(255, 0, 0, 0);
            _backColor = new kG.Pixel<byte>(153, 255, 255, 255);
            Allign = PanelAllign.DynamicWidth | PanelAllign.DynamicHeight;
            ElementInfos = DashElementInfos.Coordinates | DashElementInfos.DistMouseCursor;
            X = 0;
            Y = 0;
            Width = 250;
            Height = 40;
            FontSize = 11;
        }

        public override DashElement Element { get; }
        public override List<DashElementInfos> AvailableInfos { get; }

        public async override Task RefreshData(params object[] parameter)
        {
            var gStart = parameter[0] as Coordinate;
            var gMouse = parameter[1] as Coordinate;

            // Without a cursor coordinate the method returns before SetText, so the previous text
            // stays on screen.
            if (gMouse == null)
                return;
            bool IsolineMa = gMouse.Unit == Units.eUnits.CoordinateWgs84 && gMouse.IsOk;

            string textCoord = "";

            // display coordinate
            if (ElementInfos.HasFlag(DashElementInfos.Coordinates) || !IsolineMa)
            {
                string latLon = LanraVia.Geo.Coordinatesystems.ToStringCoo(gMouse);

                // Altitude is appended only when it is non-zero, so a point without height shows
                // just the coordinate.
                string alt = gMouse.Altitude == 0 ? "" :
                    LanraVia.Localization.AppResources.Seperator + LanraVia.Geo.Units.ToStringAlt(gMouse.Altitude);
                LanraVia.HelperX.AddToString(ref textCoord, LanraVia.Localization.AppResources.Seperator, latLon + alt);
            }

            // display additioanl fields
            if (IsolineMa)
            {
                if (ElementInfos.HasFlag(DashElementInfos.Elevation))
                    LanraVia.HelperX.AddToString(ref textCoord, LanraVia.Localization.AppResources.Seperator, LanraVia.Geo.Units.ToStringAlt(gMouse.Altitude));

                if (ElementInfos.HasFlag(DashElementInfos.DistMouseCursor))
                {
                    // Distance and course are both measured from the start point toward the
                    // cursor.
                    var d = LanraVia.Geo.Calculations.CalcDistanceMeter(gStart, gMouse);
                    var c = LanraVia.Geo.Calculations.CalcCourse(gStart, gMouse);
                    string distCourse = LanraVia.Geo.Units.ToStringDistCourse(d, c, true);

                    // The height difference is cursor minus start, and it is shown only when both
                    // altitudes are non-zero.
                    string alt = gMouse.Altitude != 0 && gStart.Altitude != 0 ? LanraVia.Geo.Units.ToStringAlt(gMouse.Altitude - gStart.Altitude) : "";
                    LanraVia.HelperX.AddToString(ref textCoord, LanraVia.Localization.AppResources.Be, distCourse + LanraVia.Localization.AppResources.Seperator + alt);
                }
            }


            // compose the status display
            string info = "";

            info += textCoord;

            SetText(info);
        }
    }
}
