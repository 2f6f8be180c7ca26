/*
 * Provides the toolbar for choosing which kind of drawing entity is created next, with a style
 * editor for it. CreateControl binds to a drawing and builds one check button per entity type,
 * plus a shared _checkAction. _checkAction keeps at most one button checked, stores the chosen
 * type in settings and on the drawing, loads that type's default style and switches the map's
 * magnet on or off. SetDetails must follow CreateControl: on a new selection it clears the active
 * type, turns off the magnet and rebinds the drawing and planner.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using Eto.Forms;
using Eto.Drawing;
using System.Collections.Generic;
using System;
using QvLoc.Resources;
using System.Linq;
using LanraVia.Db.Style;
using BelviVo.Planning;
using SylaNor.Maps;
using LanraVia.Maps;
using BelviVo.UI.Controls;

namespace BelviVo.UI.Xplorer
{
    public class DrawingsToolbox
    {
        DrawingStyle _styleControl;
        BelviVo.UI.Controls.GroupedButtonToolbar _toolBar;

        Action<DrawingEntityType, bool> _checkAction;

        DrawingEx _drex;
        ITourPlanner _planner;
        Selection _selection;

        public Control CreateControl(IMarkEx drex)
        {
            _drex = (DrawingEx)drex;
            _planner = new DrawingPlanningControl(drex);

            _styleControl = new DrawingStyle();
            // Each style edit becomes the drawing's new-entity style and also the stored default
            // for that type, so the next activation of the type starts from it.
            _styleControl.OnNewValue += (s) => { _drex.NewEntityStyle = _styleControl.GetStyle(); DefaultStyles.SetDefaultStyle(_drex.NewEntityType, _drex.NewEntityStyle); };


            var radiobuttons = new Dictionary<DrawingEntityType, CheckButtonEx>();

            _checkAction = new Action<DrawingEntityType, bool>(
                (mode, active) =>
                {
                    // Activating a type unchecks every other button, which gives radio-button
                    // behaviour to plain check buttons.
                    if (active)
                    {
                        foreach (var k in radiobuttons)
                            if (k.Key == mode)
                                radiobuttons[mode].Checked = active;
                            else
                                k.Value.Checked = false;
                        

                        QvxApp.Settings.Maps.NewDrawingType = mode;
                        _drex.NewEntityType = mode;
                        // The style comes from the per-type defaults, so switching types replaces
                        // the editor's contents with that type's stored style.
                        _drex.NewEntityStyle = DefaultStyles.GetDefaultStyle(mode);

                        _styleControl.Control.Enabled = true;
                        _styleControl.SetStyle(_drex.NewEntityStyle, mode);
                        
                    }
                    else
                    {
                        // Deactivating clears the drawing's new type to None and disables the
                        // style editor.
                        radiobuttons[mode].Checked = false;
                        if (_drex != null)
                            _drex.NewEntityType = DrawingEntityType.None;
                        _styleControl.Control.Enabled = false;
                    }

                    // The magnet follows the active flag and uses this drawing's planner; when
                    // there is no active map instance, nothing happens.
                    var map = QvxApp.MapsManager.ActiveInstance?._mapControlQvm3.PerformCommand(MapHelpers.Commands.GetIMapControlQvx1) as IMapControlQvx1;
                    map?.DrawInMap?.SetMagnetActive(active, _planner);

                });


            System.Action<DrawingEntityType, string, Keys, string> ButtonCreator = (enttype, tooltip, keys, icon) =>
            {
                // Each button's callback captures its own entity type, so a toggle calls
                // _checkAction with that type and the new checked state.
                radiobuttons[enttype] = new CheckButtonEx((b) => _checkAction(enttype, b), tooltip, keys, icon);
            };

            // Every button is given 0 as its shortcut keys.
            ButtonCreator(DrawingEntityType.GeoText, Resources7.r1049, 0, "Text.path");
            ButtonCreator(DrawingEntityType.FreeLine, AppResources.FreeLine, 0, "FreeLine.path");
            ButtonCreator(DrawingEntityType.Line, Resources7.r1047, 0, "Line.path");
            ButtonCreator(DrawingEntityType.Circle, AppResources.ParameterTransCircle, 0, "Circle.path");
            ButtonCreator(DrawingEntityType.Symbol, AppResources.DrawingSymbol, 0, "Symbol.path");
            ButtonCreator(DrawingEntityType.Rectangle, Resources7.r1044, 0, "Rectangle.path");
            ButtonCreator(DrawingEntityType.Arrow, Resources7.r1045, 0, "Arrow.path");
            ButtonCreator(DrawingEntityType.Hatch, Resources7.r1048, 0, "Hatching.path");
            ButtonCreator(DrawingEntityType.Polygon, AppResources.DrawingPolygon, 0, "Polygon.path");


            ButtonCreator(DrawingEntityType.GeoPolygon, Resources7.r6135, 0, "130-GeodesicPolygon.ico.path");
            

            // The Polygon and GeoPolygon buttons are created but disabled.
            radiobuttons[DrawingEntityType.Polygon].Enabled = false;
            radiobuttons[DrawingEntityType.GeoPolygon].Enabled = false;

            // The button for the drawing's current new type starts checked. A type without a
            // button, such as None, leaves all buttons unchecked.
            if (radiobuttons.TryGetValue(_drex.NewEntityType, out var entryCode))
                entryCode.Checked = true;

            _toolBar = new BelviVo.UI.Controls.GroupedButtonToolbar(0.85f, radiobuttons.Select(b => b.Value.Button).ToArray());



            var local_main_layout = new ExpanderEx(kG.lyn.QeBC(162950), true)
            {
                Header = AppResources.DrawingToolboxNewEntities,
                Content = StandardLayouts.StdLayoutVLRStd( _toolBar, _styleControl.Control, new Padding(0)),
            };



            return local_main_layout;
        }

        


        public void SetDetails(Selection details)
        {
            // Repeated calls with the same selection change nothing, so the active tool survives
            // refreshes.
            if (DbExtensions.IsSame(details, _selection))
                return;

            _selection = details;

            // The toolbar and style editor are usable only when the selection is a single drawing.
            bool isSingleRectangle = details.IsSingleDrawing;
            {
                _toolBar.Enabled = isSingleRectangle;
                _styleControl.Control.Enabled = isSingleRectangle;

                // The type stored in settings is switched off before rebinding, so no tool stays
                // active on the previous drawing.
                _checkAction(QvxApp.Settings.Maps.NewDrawingType, false);

                var map = QvxApp.MapsManager.ActiveInstance?._mapControlQvm3.PerformCommand(MapHelpers.Commands.GetIMapControlQvx1) as IMapControlQvx1;
                map?.DrawInMap?.SetMagnetActive(false, null);


                _drex = details.MarkExFirstItem as DrawingEx;
                // A new planner is made for the newly bound drawing, and the next activation
                // passes it to the magnet.
                _planner = new DrawingPlanningControl(_drex);


            }
        }

    }
}
