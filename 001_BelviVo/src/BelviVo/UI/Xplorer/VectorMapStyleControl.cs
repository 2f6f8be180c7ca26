/*
 * Edits the rendering settings of the first selected map item, such as render theme, zoom offsets,
 * size factors, layer, transparency and hillshade. CreateContent builds one control for every
 * setting once. Refresh shows only the controls that fit the map's kind and loads values into all
 * of them. Value handlers report each edit through afterChange and raise one of two dirty flags.
 * SaveChanges turns those flags into a WhatsChanging level and copies every control back into the
 * map's settings. Two optional buttons export a Cyterix render theme for editing and import it
 * back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eto.Drawing;
using LanraVia.Db;
using Eto.Forms;
using LanraVia.Localization;
using LanraVia;
using LanraVia.Pois;
using LanraVia.Cyterix;
using Resources = LanraVia.Localization.AppResources;
using BelviVo;
using BelviVo.Renderthemes;
using BelviVo.UI;
using BelviVo.UI.Controls;
using BelviVo.UI.Icons;
using BelviVo.UI.Xplorer;
using SylaNor;
using SylaNor.Maps.Dems;
using SylaNor.Maps.Source;
using SQLite;


namespace BelviVo.UI.Xplorer {
    public class VectorMapStyleControl : LazyTabPage, IDetails {
        private DetailsControl _details;
        private MapItem _map;
        OptionPicker<string> _renderThemePicker;
        LabelNumericStepper stepperZoomoffset;
        LabelNumericStepper stepperZoomoffsetPois;
        LabelNumericStepper stepperLineFactor;
        LabelNumericStepper stepperLevel;
        LabelNumericStepper stepperFontFactor;
        LabelNumericStepper stepperIconFactor;
        LabelCheckbox chkMapsforgeRenderInternalPois;
        LabelCheckbox chkCyterixRenderAreasWhenOverlay;
        LabelSlider sliderTransparency;
        LabelCheckboxColorpicker transparenceColorPicker;
        GroupBox grpTransparency, grpDem;
        OptionPicker<ColorShader.ShaderType> _shaderPicker;
        CircleStepper _demSunAngle;
        LabelSlider _demZFactor;
        StatusButtonEx _renderThemeEdit, _renderThemeReload;
        /// <summary>
        /// Dirty flags raised by the value handlers and consumed by SaveChanges. The layer stepper
        /// raises the draw-order flag; every other control raises the geometry flag.
        /// </summary>
        bool _geometryChanged;
        bool _draworderChanged;

        public VectorMapStyleControl(DetailsControl a) {
            _details = a;
            _isScrollable = false;
            Text = AppResources.StylePageTitle;
            CreateContentFunc = CreateContent;
        }

        /// <summary>
        /// Any render theme choice counts as a geometry change. Refresh detaches this handler while
        /// it refills the picker, so only user choices reach it.
        /// </summary>
        void renderThemePicker_OnNewValue(string n) {
            _details.afterChange(true);
            _geometryChanged = true;
        }

        /// <summary>
        /// Shared handler for most controls; the argument is ignored, and _shaderPicker_OnNewValue
        /// calls it with null.
        /// </summary>
        void Stp_OnNewValue(Control arg1) {
            _details.afterChange(true);
            _geometryChanged = true;
        }

        internal override void LazyLoad() {
            base.LazyLoad();
            Refresh();
        }

        List<Command> IDetails.ToolbarCommands { get { return new List<Command>(); } }

        /// <summary>
        /// First hides every kind-specific control, then shows only the set for the first selected
        /// map's kind. Kinds are checked in the order Cyterix, Mapsforge, POI layer, Telogis, DEM,
        /// other. Values are then loaded into all controls, visible or not, so SaveChanges writes
        /// back what was loaded.
        /// </summary>
        public void Refresh() {
            if (NeedLazyLoad) return;
            try {
                _map = _details._selection.MarkFirstItem as MapItem;

                // With more than one item selected, each top-level control is disabled, because
                // only the first map is shown and saved.
                foreach (Control container in Controls) {
                    container.Enabled = _details._selection.IsSingle;
                }

                stepperZoomoffset.Visible = false;
                stepperZoomoffsetPois.Visible = false;
                stepperLineFactor.Visible = false;
                stepperFontFactor.Visible = false;
                stepperIconFactor.Visible = false;
                chkMapsforgeRenderInternalPois.Visible = false;
                chkCyterixRenderAreasWhenOverlay.Visible = false;
                grpTransparency.Visible = false;
                transparenceColorPicker.Visible = false;
                if (_renderThemeEdit != null) {
                    _renderThemeEdit.Button.Visible = false;
                    _renderThemeReload.Button.Visible = false;
                }
                grpDem.Visible = false;

                // This return comes before the handler detach below, so the picker subscription is
                // left as it was.
                if (_map == null)
                    return;
                PoiManager.Create(_map, null, null);

                VecmapSettings vs = _map.Vecmapsettings;
                string path = _map.GetLocalFilename(out var echo);

                // The handler is detached so that filling Values and calling SelectValue neither
                // flags a geometry change nor calls afterChange. It is reattached at the end of
                // the try block and in the catch.
                _renderThemePicker.OnNewValue -= renderThemePicker_OnNewValue;
                _renderThemePicker.ValueLabels = null;
                _renderThemePicker.Values = new List<string>();
                if (_map.IsCyterix) {
                    _renderThemePicker.ValueLabels = null;
                    if (File.Exists(path)) {
                        // Cyterix maps keep their theme names inside the map's SQLite file, so the
                        // list is read from there. It stays empty when the file is missing.
                        using (VectorMap vm = new VectorMap(new SQLiteConnectionEx(path))) {
                            _renderThemePicker.Values = vm.GetAllRenderThemeNames();
                        }

                        // A map without a stored theme adopts the first name found. The theme
                        // stays null when the file lists no names.
                        if (string.IsNullOrEmpty(vs.RenderTheme)) {
                            vs.RenderTheme = this._renderThemePicker.Values.FirstOrDefault();
                        }
                    }
                    else {
                        _renderThemePicker.Values = new List<string>();
                    }

                    _renderThemePicker.SelectValue(vs.RenderTheme);
                    if (_renderThemeEdit != null) {
                        _renderThemeEdit.Button.Visible = true;
                        _renderThemeReload.Button.Visible = true;
                    }

                    stepperZoomoffset.Visible = true;
                    stepperZoomoffsetPois.Visible = true;
                    grpTransparency.Visible = true;
                    stepperLineFactor.Visible = true;
                    stepperFontFactor.Visible = true;
                    stepperIconFactor.Visible = true;
                    chkCyterixRenderAreasWhenOverlay.Visible = true;
                }
                else if (_map.IsMapsforgeMap) {
                    // Mapsforge maps and POI layers both use the factory's theme files as values,
                    // with display names as labels. The stored theme is passed through
                    // GetRenderThemeName before it is selected.
                    _renderThemePicker.ValueLabels = RenderThemeFactory.NamesRt;
                    _renderThemePicker.Values = RenderThemeFactory.FilesRt;
                    if (string.IsNullOrEmpty(vs.RenderTheme)) {
                        vs.RenderTheme = RenderThemeFactory.DefaultRenderThemeName;
                    }
                    _renderThemePicker.SelectValue(RenderThemeFactory.GetRenderThemeName(vs.RenderTheme));

                    grpTransparency.Visible = true;
                    stepperLineFactor.Visible = true;
                    stepperFontFactor.Visible = true;
                    stepperIconFactor.Visible = true;
                    chkMapsforgeRenderInternalPois.Visible = true;
                }
                else if (_map.IsPoiLayer) {
                    _renderThemePicker.ValueLabels = RenderThemeFactory.NamesRt;
                    _renderThemePicker.Values = RenderThemeFactory.FilesRt;
                    if (string.IsNullOrEmpty(vs.RenderTheme)) {
                        vs.RenderTheme = RenderThemeFactory.DefaultRenderThemeName;
                    }
                    _renderThemePicker.SelectValue(RenderThemeFactory.GetRenderThemeName(vs.RenderTheme));

                    stepperZoomoffsetPois.Visible = true;
                    stepperIconFactor.Visible = true;
                }
                else if (_map.IsTelogis) {
                    stepperZoomoffsetPois.Visible = true;
                    stepperFontFactor.Visible = true;
                }
                else if (_map.IsDem) {
                    grpTransparency.Visible = true;
                    grpDem.Visible = true;

                    // The sun angle is copied as is, while the z-factor is scaled by 10 for the
                    // integer slider; for example, 1.5 shows as 15.
                    _shaderPicker.SelectValue((ColorShader.ShaderType)vs.DemShaderType);
                    _demSunAngle.Value = vs.HillShadeSunAngle;
                    _demZFactor.Value = (int)(vs.HillShadeZFactor * 10);
                }
                else {
                    grpTransparency.Visible = true;
                    transparenceColorPicker.Visible = true;
                }
                
                stepperZoomoffset.SetState(vs.ZoomOffset);
                stepperZoomoffsetPois.SetState(vs.ZoomOffsetPois);
                // Transparency is stored as a fraction and shown on a 0 to 255 scale. For example,
                // 0.5 becomes 127, because the cast truncates 127.5.
                sliderTransparency.AssignSingleValue((int)(vs.AreaTransparency * 255));
                transparenceColorPicker.Init(new List<Tuple<bool, int>> { new Tuple<bool, int>(vs.DoReplaceColorTransparent, vs.ReplaceColorTransparent) });
                stepperLevel.SetState(_map.Layer);
                // Factors are rounded to one decimal; for example, 1.26 shows as 1.3.
                stepperLineFactor.SetState(Math.Round(vs.LineFactor, 1));
                stepperIconFactor.SetState(Math.Round(vs.IconFactor, 1));
                stepperFontFactor.SetState(Math.Round(vs.FontFactor, 1));
                chkMapsforgeRenderInternalPois.SetState(vs.RenderMapsforgeInternalPois);
                chkCyterixRenderAreasWhenOverlay.SetState(vs.RenderAreasWhenOverlay);

                _renderThemePicker.OnNewValue += renderThemePicker_OnNewValue;

                _renderThemePicker.Visible = _renderThemePicker.HasValues;
            }
            catch (Exception e) {
                _renderThemePicker.OnNewValue -= renderThemePicker_OnNewValue;
                _renderThemePicker.OnNewValue += renderThemePicker_OnNewValue;
            }
        }

        /// <summary>
        /// Does nothing before the first lazy load or when no map is selected. A geometry change
        /// overrides whatever the caller passed in. A draw-order change raises the level only when
        /// the caller's value is not already geometry. When both flags are set, only the geometry
        /// flag is cleared here, so the draw-order flag stays set for a later call.
        /// </summary>
        public void SaveChanges(ref WhatsChanging whatsChanging) {
            if (NeedLazyLoad) return;
            if (_map == null)
                return;
            if (_geometryChanged) {
                whatsChanging = WhatsChanging.Geometry;
                _geometryChanged = false;
            }
            else if (_draworderChanged) {
                if (whatsChanging != WhatsChanging.Geometry)
                    whatsChanging = WhatsChanging.DrawOrder;
                _draworderChanged = false;
            }

            // Every setting is copied back regardless of which controls are visible, undoing the
            // scaling done in Refresh. For example, slider value 127 gives 127/255 ≈ 0.498, and
            // z-factor 15 gives 1.5.
            var vm = _map.Vecmapsettings;
            vm.ZoomOffset = (int)stepperZoomoffset.Value;
            vm.ZoomOffsetPois = (int)stepperZoomoffsetPois.Value;
            vm.AreaTransparency = (float)(sliderTransparency.Value / 255f);
            vm.ReplaceColorTransparent = transparenceColorPicker.Value.Item2;
            vm.DoReplaceColorTransparent = transparenceColorPicker.Value.Item1;
            vm.DemShaderType = (int)_shaderPicker.SelectedItem;
            vm.HillShadeSunAngle = (float)_demSunAngle.Value;
            vm.HillShadeZFactor = _demZFactor.Value / 10.0f;
            vm.RenderMapsforgeInternalPois = chkMapsforgeRenderInternalPois.Value.Value;
            vm.RenderAreasWhenOverlay = chkCyterixRenderAreasWhenOverlay.Value.Value;
            // Map kinds whose picker has no values, such as Telogis and DEM, keep their stored
            // theme.
            if (_renderThemePicker.HasValues)
                vm.RenderTheme = _renderThemePicker.SelectedItem;
            vm.LineFactor = (float)stepperLineFactor.Value;
            vm.IconFactor = (float)stepperIconFactor.Value;
            vm.FontFactor = (float)stepperFontFactor.Value;
            _map.Layer = (int)stepperLevel.Value;
            // The edited settings object is assigned back through the property setter once all its
            // fields are set.
            _map.Vecmapsettings = vm;
        }

        /// <summary>
        /// Builds every control once for all map kinds, leaving visibility to Refresh. Each value
        /// control is wired to a handler that sets a dirty flag and calls afterChange.
        /// </summary>
        Control CreateContent() {
            int LS = 100;
            int LH = 60;

            var content = new TableLayout {
                Spacing = new Size(3, 3)
            };

            _renderThemePicker = new OptionPicker<string>(AppResources.TextRendertheme, LS);

            // The edit and reload buttons exist only in Cyterix expert edit mode. Otherwise both
            // fields stay null, which Refresh and the theme row below check through
            // _renderThemeEdit.
            if (QvxApp.Settings.Maps.CyterixExpertEditMode) {
                _renderThemeEdit = new StatusButtonEx(renderThemePicker_Edit) {
                    Image = IconFactory.GetToolbarIcon(Resources.simpleline_folder_add, 0, 2),
                    ToolbarGroup = "",
                    ToolTip = AppResources.RenderthemeExportEditTooltip,
                    Allowed = kG.Feature.QmvrCompiler
                };

                _renderThemeReload = new StatusButtonEx(renderThemePicker_RefreshTheme) {
                    Image = IconFactory.GetToolbarIcon(Resources.simpleline_reload2, 0, 2),
                    ToolbarGroup = "",
                    ToolTip = AppResources.RenderthemeReloadTooltip,
                    Allowed = kG.Feature.QmvrCompiler
                };
            }

            var sMinusZoom = AppResources.VmsPlusMinusLevelShort;
            var sMinusZoom2 = AppResources.VmsPlusMinusLevelLong;
            stepperZoomoffset = new LabelNumericStepper(Resources.TextZoomoffset, 0, -5, 5, 1, LS, LH, "");
            stepperZoomoffsetPois = new LabelNumericStepper(Resources.TextZoomoffsetPois, 0, -5, 15, 1, LS, LH, sMinusZoom) { ToolTip = sMinusZoom2 };
            stepperLineFactor = new LabelNumericStepper(AppResources.VmsFactorLineWidth + Resources.TextFactor, 0, 0.1, 5, 0.1, LS, LH, "");
            stepperFontFactor = new LabelNumericStepper(AppResources.VmsFactorFontsize + Resources.TextFactor, 0, 0.1, 5, 0.1, LS, LH, "");
            stepperIconFactor = new LabelNumericStepper(AppResources.VmsFactorPoisize + Resources.TextFactor, 0, 0.1, 5, 0.1, LS, LH, "");
            stepperLevel = new LabelNumericStepper(Resources.TextLayer, 0, -10000000, 10000000, 1, LS, LH, "");
            
            // The 255 maximum matches the scale Refresh and SaveChanges use for AreaTransparency.
            sliderTransparency = new LabelSlider(AppResources.TextGeneral, 0, 0, 255, 16, true, false, LS, LH * 2, LabelSlider.ValueMode.Percent);
            transparenceColorPicker = new LabelCheckboxColorpicker(AppResources.ParameterColor, 0, false);

            grpTransparency = new GroupBox {
                Text = AppResources.TextTransparency,
                Content = StandardLayouts.StdLayoutVLRStd(sliderTransparency, transparenceColorPicker),
            };

            const int LWS = 100;
            _shaderPicker = new OptionPicker<ColorShader.ShaderType>(Resources.TextRelief, LWS);
            _shaderPicker.Values = ColorShader.ShaderList;
            _shaderPicker.OnNewValue += _shaderPicker_OnNewValue;
            _demSunAngle = new CircleStepper(AppResources.VmsSunangle + Resources.TextFactor, 0, LWS, 70) { ToolTip = AppResources.VmsSunangleTooltip };
            _demSunAngle.OnNewValue += Stp_OnNewValue;
            // The slider is integer-based; its values are tenths of HillShadeZFactor.
            _demZFactor = new LabelSlider(AppResources.VmsZfactor + Resources.TextFactor, 1, 0, 250, 0, false, false, LWS, 0, LabelSlider.ValueMode.Percent);
            _demZFactor.OnNewValue += Stp_OnNewValue;
            var helpButton = new WikiHelpButton(Resources.url_help_details_style);
            grpDem = new GroupBox {
                Text = Resources.TextHillshade,
                Content = StandardLayouts.StdLayoutVLRStd(StandardLayouts.StdLayoutV(_shaderPicker, helpButton), _demZFactor, _demSunAngle),
            };

            chkCyterixRenderAreasWhenOverlay = new LabelCheckbox(Resources.TextRenderAreasOverlays, LS, false) { Visible = false };
            chkCyterixRenderAreasWhenOverlay.OnNewValue += Stp_OnNewValue;
            chkMapsforgeRenderInternalPois = new LabelCheckbox(Resources.TextRenderPois, LS, false) { Visible = false };
            chkMapsforgeRenderInternalPois.OnNewValue += Stp_OnNewValue;

            stepperZoomoffset.OnNewValue += Stp_OnNewValue;
            stepperZoomoffsetPois.OnNewValue += Stp_OnNewValue;
            stepperLineFactor.OnNewValue += Stp_OnNewValue;
            stepperFontFactor.OnNewValue += Stp_OnNewValue;
            stepperIconFactor.OnNewValue += Stp_OnNewValue;
            // Only the layer stepper marks a draw-order change instead of a geometry change.
            stepperLevel.OnNewValue += stepperLevel_OnNewValue;
            sliderTransparency.OnNewValue += Stp_OnNewValue;
            transparenceColorPicker.OnNewValue += Stp_OnNewValue;
            _renderThemePicker.OnNewValue += renderThemePicker_OnNewValue;

            if (_renderThemeEdit != null) {
                content.Rows.Add(StandardLayouts.StdLayoutV(StandardLayouts.StretchV(_renderThemePicker), _renderThemeEdit.Button, _renderThemeReload.Button));
            }
            else {
                content.Rows.Add(StandardLayouts.StdLayoutV(StandardLayouts.StretchV(_renderThemePicker)));
            }

            content.Rows.Add(stepperZoomoffset);
            content.Rows.Add(stepperZoomoffsetPois);
            content.Rows.Add(stepperLineFactor);
            content.Rows.Add(stepperFontFactor);
            content.Rows.Add(stepperIconFactor);
            content.Rows.Add(chkMapsforgeRenderInternalPois);
            content.Rows.Add(chkCyterixRenderAreasWhenOverlay);
            content.Rows.Add(stepperLevel);
            content.Rows.Add(grpTransparency);
            content.Rows.Add(grpDem);

            content.Rows.Add(null);
            content.Padding = 6;
            return content;
        }


        /// <summary>
        /// After a yes/no prompt, exports the selected theme from the map database to the file name
        /// the map supplies for editing, then passes that file to Helper.StartProcess. File.Create
        /// overwrites any earlier export at that path.
        /// </summary>
        void renderThemePicker_Edit(object sender, EventArgs e) {
            string fnzip = _map.GetLocalFilename(out var fn2);
            // Nothing happens when the map yields no local file name.
            if (string.IsNullOrEmpty(fnzip)) {
                return;
            }

            using (VectorMap map = new VectorMap(new SQLiteConnectionEx(fnzip))) {
                string fn = map.GetFilenameForEditingRenderTheme(_renderThemePicker.SelectedItem);
                if (Helper.AskYesNo(_renderThemeEdit.ToolTip + " " + fn)) {
                    using (var stream = File.Create(fn)) {
                        map.ExportRenderTheme(stream, _renderThemePicker.SelectedItem);
                    }

                    Helper.StartProcess(fn);
                } 
            }
        }

        /// <summary>
        /// Reverse of the edit action: if the edited file exists, it is imported back into the
        /// selected theme inside the map database. The change is then reported as a geometry change
        /// through the picker handler, so the map is redrawn with the new theme.
        /// </summary>
        void renderThemePicker_RefreshTheme(object sender, EventArgs e) {
            string fnzip = _map.GetLocalFilename(out var fn2);
            if (string.IsNullOrEmpty(fnzip)) {
                return;
            }

            using (VectorMap map = new VectorMap(new SQLiteConnectionEx(fnzip, false))) {
                string fn = map.GetFilenameForEditingRenderTheme(_renderThemePicker.SelectedItem);
                if (!File.Exists(fn)) {
                    return;
                }

                using (var stream = File.OpenRead(fn)) {
                    map.ImportRenderTheme(stream, _renderThemePicker.SelectedItem);
                }

                _geometryChanged = true;
                renderThemePicker_OnNewValue(_renderThemePicker.SelectedItem);
            }
        }

        /// <summary>
        /// A shader change counts as a geometry change and then follows the shared path to
        /// afterChange.
        /// </summary>
        void _shaderPicker_OnNewValue(ColorShader.ShaderType t) {
            _geometryChanged = true;
            Stp_OnNewValue(null);
        }

        void stepperLevel_OnNewValue(Control arg1) {
            _draworderChanged = true;
            _details.afterChange(true);
        }
    }
}
