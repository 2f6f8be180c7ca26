/*
 * Draws a compass-style dashboard panel whose icon shows either the next navigation maneuver or,
 * when off route, a way back to the route, with a course or distance line under it. RefreshData
 * reads the position, the navigation status and the map rotation from its parameters, picks a
 * maneuver and hands it to GenManeuverImage. That method keeps the last maneuver, course,
 * rotation, target bearing and an icon-size-changed flag in fields, and returns null when none of
 * them changed, so an icon is rebuilt and set only on a real change. Setting IconSize also makes
 * the panel square and forces the next rebuild.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Navi;
using SylaNor.Maps.World;
using BelviVo;
using Image = kG.RasterImage;

namespace SylaNor.Maps.Dashboard
{
    public class CompassPanel : DashTextPanel
    {
        /// <summary>
        /// Set by the IconSize setter when the size differs, so GenManeuverImage rebuilds even when
        /// the navigation inputs are unchanged; cleared on each rebuild.
        /// </summary>
        bool _iconSizeChanged = false;
        int _scaledsize;
        eManeuver _maneuver;
        int _course;
        int _mapviewrotation;
        /// <summary>
        /// Last target bearing passed in; null when none was given, and null is compared like any
        /// other value in the change test.
        /// </summary>
        int? _shouldgo;

        public CompassPanel()
        {
            LangResources.Load();

            Element = DashElement.Compass;
            AvailableInfos = new List<DashElementInfos>() {
                DashElementInfos.GpsCourse,
                DashElementInfos.InstructionIcon,
            };

            SetText(LanraVia.Localization.AppResources.Txt_Not_yet_available);

            _foreColor = Colors.TextColor;
            _backColor = Colors.SettingsPageBgColor;

            X = 0;
            Y = 0;
            Allign = PanelAllign.Top | PanelAllign.Right | PanelAllign.CenterTextHorizontally | PanelAllign.AllignTextBottom;

            ElementInfos = DashElementInfos.InstructionIcon | DashElementInfos.GpsCourse;
        }

        public override DashElement Element { get; }

        public override List<DashElementInfos> AvailableInfos { get; }

        public override int IconSize
        {
            get
            {
                return _scaledsize;
            }
            set
            {
                var scaledsize = value;
                // Compared before _scaledsize is overwritten.
                _iconSizeChanged = _scaledsize != scaledsize ? true : false;
                _scaledsize = scaledsize;
                base.IconSize = _scaledsize;
                Width = _scaledsize;
                Height = _scaledsize;
            }
        }

        Image GenManeuverImage(eManeuver maneuver, int course, int mapviewrotation, int? shouldgo = null)
        {
            // Null means nothing to redraw; the callers then keep the icon they already set.
            if (!_iconSizeChanged && maneuver == _maneuver && course == _course && _mapviewrotation == mapviewrotation && shouldgo == _shouldgo)
                return null;

            _iconSizeChanged = false;
            _maneuver = maneuver;
            _course = course;
            _mapviewrotation = mapviewrotation;
            _shouldgo = shouldgo;

            // Loads a style bitmap, scales it to IconSize on both sides and rotates it by rot
            // degrees, skipping the rotation when rot is 0.
            var fnc = new Func<MarkStyle, double, Image>((a, rot) =>
            {
                Image img = kG.EtoBitmapConverter.ToRasterImage(BelviVo.QvxApp.StyleFactory.GetBitmap(a));
                img = img.Resize(IconSize, IconSize, true);

                if (rot != 0)
                    img = img.Rotate(rot);
                return img;
            });

            var imgPointToNavi = fnc(new MarkStyle(ManeuverSymbols.GetSymbol(maneuver)), 0);

            // Point to next posititon of lost route
            if (maneuver == eManeuver.LostRouteStraight || maneuver == eManeuver.LostRouteRelativeLeft
                || maneuver == eManeuver.LostRouteRelativeRight || maneuver == eManeuver.LostRouteBack)
            {
                // The route-back base image turns with the map rotation. The maneuver arrow is
                // turned to 360 minus the target bearing (or the course when no bearing is given)
                // plus the map rotation: bearing 90 with rotation 0 gives 270.
                var imgRouteBack = fnc(new MarkStyle("Explorer/Navigation/All/lost_route_route" + LanraVia.Localization.AppResources.ResourceLanguage), mapviewrotation);

                // Calc direction of lost route back:
                if (shouldgo != null)
                    imgPointToNavi = imgPointToNavi.Rotate(360 - shouldgo.Value + mapviewrotation);
                else
                    imgPointToNavi = imgPointToNavi.Rotate(360 - course + mapviewrotation);

                // The arrow is drawn onto the base image, and the base image becomes the returned
                // icon.
                imgRouteBack.DrawOverlay(imgPointToNavi);

                // Needle on lost route back:
                if (maneuver != eManeuver.LostRouteStraight && shouldgo != null && Math.Abs(shouldgo.Value - course) > 5)
                {
                    // The needle appears only in the non-straight lost-route cases that have a
                    // bearing differing from the course by more than 5 as a plain difference:
                    // bearing 90 and course 80 give 10, so it is drawn; 359 and 2 give 357, so it
                    // is drawn too.
                    var imgRouteBackNeedle = fnc(new MarkStyle("Explorer/Navigation/All/lost_route_needle"), 360 - course + mapviewrotation);
                    imgRouteBack.DrawOverlay(imgRouteBackNeedle);
                }

                return imgRouteBack;
            }
            else
                return imgPointToNavi;
        }

        public override async Task RefreshData(params object[] parameter)
        {
            // Leaves room of two font heights under the square icon for the bottom-aligned text.
            Height = Width + 2 * FontSize;

            // Parameter [0] is the position and [1] the navigation status or null. [2] is the map
            // rotation, unboxed as float before truncation to int, so it must arrive as a boxed
            // float.
            var posi = parameter[0] as Coordinate;

            // Without navigation the icon shows only the GPS course, drawn with the straight
            // lost-route image. The text is refreshed only when the image was rebuilt.
            if (parameter[1] == null)
            {
                if (ElementInfos.HasFlag(DashElementInfos.GpsCourse))
                {
                    var img = GenManeuverImage(eManeuver.LostRouteStraight, (int)posi.Course, (int)(float)parameter[2]);
                    if (img != null)
                    {
                        SetIcon(img);
                        SetText(LanraVia.Localization.AppResources.Lab_scr_navi_Course + Units.ToStringCourse(posi.Course));
                    }
                }
                return;
            }

            if (!ElementInfos.HasFlag(DashElementInfos.InstructionIcon))
                return;

            if ((parameter[1] as NaviStatus).LostRoute)
            {
                var nstat = parameter[1] as NaviStatus;
                eManeuver mav;
                // The angle between the way back and the current course picks the arrow: 10 gives
                // LostRouteBack, 50 gives LostRouteRelativeLeft and 120 gives
                // LostRouteRelativeRight.
                var rdiff = Calculations.CalcAngleBetween(nstat.LostBackCourse, posi.Course);
                if (rdiff < 20)
                    mav = eManeuver.LostRouteBack;
                else if (rdiff < 80)
                    mav = eManeuver.LostRouteRelativeLeft;
                else
                    mav = eManeuver.LostRouteRelativeRight;

                var img = GenManeuverImage(mav, (int)posi.Course, (int)(float)parameter[2], (int)nstat.LostBackCourse);
                if (img != null)
                    SetIcon(img);

                SetText(LanraVia.Localization.AppResources.Lab_scr_navi_Course + Units.ToStringDist(nstat.LostBackDist));
            }
            else
            {
                var status = parameter[1] as NaviStatus;
                var img = GenManeuverImage(status.Symbol, (int)posi.Course, (int)(float)parameter[2], (int)status.NextBearingDegree);
                if (img != null)
                    SetIcon(img);

                // Off-road navigation shows NextInfo2, and route navigation shows NextInfo3.
                SetText(LanraVia.Localization.AppResources.Lab_scr_navi_Course + (status.OffroadNavi ? status.NextInfo2 : status.NextInfo3));

                // Highlights the panel once the next maneuver is closer than 1000 m, and restores
                // the normal background otherwise.
                if (status.NextDistMeter < 1000)
                    _backColor = Colors.DashFieldColor;
                else
                    _backColor = Colors.SettingsPageBgColor;
            }
        }
    }
}
