/*
 * Edits the two style colours and, for GPS, analysis and non-photo point data, the data-driven
 * segment colouring of every mark in the details selection. The constructor builds the widgets
 * from the selection's datatype. LoadSelection fills them from the marks, and SaveChanges writes
 * the chosen values back to each mark. Every widget change calls the caller's action. The radio
 * buttons switch between the plain colour pickers and the data-colour option picker with its
 * legend image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;

namespace BelviVo.UI.Xplorer
{
    using LanraVia.Db;
    using LanraVia.Db.Style;
    using LanraVia.Localization;
using BelviVo.UI.Controls;
    public class ColorsControl
    {
        /// <summary>
        /// Supplies the current selection: its datatype in the constructor, its marks in
        /// SaveChanges and its first item for the legend.
        /// </summary>
        DetailsControl _details;
        public Control Control { get; private set; }

        LabelCheckboxColorpicker _color1;
        LabelCheckboxColorpicker _color2;
        OptionPicker<EnumsConsts.eFlagsStyle> _pickerSegmentColors;
        ImageView _segmentColorsLegend;
        /// <summary>
        /// Fixed once in the constructor. When false, the option picker and legend are never
        /// created, so the methods below check this flag before touching them.
        /// </summary>
        bool _hasDataColors;

        RadioButton _rbColors1;
        RadioButton _rbColors2;

        public ColorsControl(DetailsControl details, Action onnewvalueaction)
        {
            int colw = 80;
            _details = details;
           var layout = new TableLayout() { Spacing = new Eto.Drawing.Size(3,3) };

            // && binds tighter than ||, so the Photo test applies only to Points; for example, Gps
            // gives true, while Points whose first item is a photo entity gives false.
            _hasDataColors = _details._selection.Datatype == EnumsConsts.eDatatypes.Gps ||
                 _details._selection.Datatype == EnumsConsts.eDatatypes.Analysis ||
                 _details._selection.Datatype == EnumsConsts.eDatatypes.Points && (_details._selection.MarkFirstItem as DrawingEntity).EntityType != DrawingEntityType.Photo;

            _rbColors1 = new Eto.Forms.RadioButton() { Text = AppResources.AppBarSelect + ":", Width = colw };
            // Passing _rbColors1 as the controller puts both buttons in one group, so checking one
            // unchecks the other.
            _rbColors2 = new RadioButton(_rbColors1) { Text = AppResources.ColormodeData + ":", Width = colw };

            _color1 = new LabelCheckboxColorpicker(null, 0, true);

            _color1.OnNewValue += (v) => { onnewvalueaction(); };
            _color2 = new LabelCheckboxColorpicker(AppResources.TextOutline, 0, true);
            _color2.OnNewValue += (v) => { onnewvalueaction(); };
            layout.Rows.Add(StandardLayouts.StdLayoutV(_rbColors1, _color1, _color2));

            if (_hasDataColors)
            {
                List<string> pickerLabels = new List<string>();
                List<EnumsConsts.eFlagsStyle> pickerValues = new List<EnumsConsts.eFlagsStyle>();

                if (_details._selection.Datatype == EnumsConsts.eDatatypes.Gps)
                {
                    pickerLabels = new List<string> { AppResources.ParameterAlt,
                                                       AppResources.ParameterSpeed,
                                                       AppResources.ParameterTemp,
                                                       AppResources.Cadenz,
                                                       AppResources.TextHeartbeats };
                    pickerValues = new List<EnumsConsts.eFlagsStyle> { EnumsConsts.eFlagsStyle.FSAlt,
                                                                    EnumsConsts.eFlagsStyle.FSSpeed,
                                                                    EnumsConsts.eFlagsStyle.FSTemp,
                                                                    EnumsConsts.eFlagsStyle.FSCadence,
                                                                    EnumsConsts.eFlagsStyle.FSHeartbeat
                    };

                }
                else
                {
                    pickerLabels = new List<string> { AppResources.ParameterAlt,
                                                      AppResources.ParameterSpeed};
                    pickerValues = new List<EnumsConsts.eFlagsStyle> { EnumsConsts.eFlagsStyle.FSAlt,
                                                                       EnumsConsts.eFlagsStyle.FSSpeed
                                                                    };

                }
                // The surface option goes last in both lists, so a GPS selection offers six
                // options and others three, and labels and values stay index-aligned.
                pickerLabels.AddRange(new[] { AppResources.enum_PoiGroup_Road_Surface + ":"});
                pickerValues.AddRange(new[] { EnumsConsts.eFlagsStyle.SPSurface });

                _pickerSegmentColors = new OptionPicker<EnumsConsts.eFlagsStyle>(null, 0, 0, 0);
                _pickerSegmentColors.ValueLabels = pickerLabels;
                _pickerSegmentColors.Values = pickerValues;
                _pickerSegmentColors.OnNewValue += (v) => { onnewvalueaction(); };
                _segmentColorsLegend = new ImageView();

                // Both buttons share this handler, so checking either one from a mixed state
                // (both unchecked) also updates both sides and reports the change.
                EventHandler<EventArgs> onModeChanged = (sender, e) =>
                {
                    _pickerSegmentColors.Enabled = _rbColors2.Checked;
                    _segmentColorsLegend.Enabled = _rbColors2.Checked;

                    _color1.Enabled = _rbColors1.Checked;
                    _color2.Enabled = _rbColors1.Checked;

                    onnewvalueaction();
                };
                _rbColors1.CheckedChanged += onModeChanged;
                _rbColors2.CheckedChanged += onModeChanged;

                var s = StandardLayouts.StdLayoutV( _rbColors2, _pickerSegmentColors, _segmentColorsLegend   );
                layout.Rows.Add(s);
            }
            else
            {
                // Without data colours, the plain pickers are the only mode; the button stays
                // checked but hidden, and no handler is attached, so the pickers are never
                // disabled.
                _rbColors1.Checked = true;
                _rbColors1.Visible = false;
            }

            layout.Rows.Add((TableRow)null);
            Control = new ExpanderEx("linkOutline", true, true) { Header = new Label() { Text = AppResources.ParameterColor }, Content=layout };
        }

        /// <summary>
        /// The legend is drawn from the first selected item only, and only when the legend control
        /// exists.
        /// </summary>
        void UpdateSegmentLegend()
        {
            if (_hasDataColors && _segmentColorsLegend != null) _segmentColorsLegend.Image = EtoHelper.GetColorsetLegendImage(_details._selection.MarkExFirstItem);
        }

        public void LoadSelection(Selection sel)
        {

            // One entry per distinct colour-and-use value in the slot, so a uniform selection
            // hands Init a single item.
            var col = sel.Select(s => (s.Mark as IMarkStyle).GetColorAndUse(1)).ToList().Distinct().ToList();
            _color1.Init(col);
            col = sel.Select(s => (s.Mark as IMarkStyle).GetColorAndUse(2)).ToList().Distinct().ToList();
            _color2.Init(col);


            if (_hasDataColors)
            {
                // The same mask that SaveChanges clears is read here. If every mark has none of
                // these bits, the single value 0 is replaced by FSAlt so the picker still shows an
                // option; for example, three marks that all mask to 0 show Altitude.
                var flags = sel.Select(s => (EnumsConsts.eFlagsStyle)((s.Mark as IMarkStyle).Flagstyle & 0x1F800)).ToList().Distinct().ToList();
                if ((flags.Count == 1) && (flags[0] == 0)) flags = new List<EnumsConsts.eFlagsStyle> { EnumsConsts.eFlagsStyle.FSAlt };
                _pickerSegmentColors.SetValue(flags);
                _segmentColorsLegend.Image = null;
                var stepcs = sel.Select(s => SegmentColors.UseSegmentColor(s.Mark)).ToList().Distinct().ToList();
                // If all marks agree on segment colouring, the matching button is checked. A mixed
                // selection leaves both unchecked, and SaveChanges then keeps each mark's flags.
                if (stepcs.Count == 1)
                {
                    _rbColors1.Checked = !stepcs.First();
                    _rbColors2.Checked = stepcs.First();
                }
                else
                {
                    _rbColors1.Checked = false;
                    _rbColors2.Checked = false;
                }
                UpdateSegmentLegend();

            }
        }

        /// <summary>
        /// Each colour is written only when its picker HasValue, so untouched pickers leave
        /// per-mark colours as they are.
        /// </summary>
        public void SaveChanges(ref WhatsChanging whatsChanging)
        {

            for (int i = 0; i < _details._selection.Count; i++)
            {
                var mark = _details._selection[i].Mark as IMarkStyle;

                if (_color1.HasValue) mark.SetColorAndUSe(1, _color1.Value);
                if (_color2.HasValue) mark.SetColorAndUSe(2, _color2.Value);

                // For example, with data mode checked and the surface option picked, the new bits
                // are SPSurface plus StyleSegmentColorsOnly; with the first mode checked, only the
                // picked option is set.
                if (_hasDataColors && (_rbColors1.Checked || _rbColors2.Checked))
                {
                    // This replaces the data-colour bits of Flagstyle with the picked option, plus
                    // StyleSegmentColorsOnly when data colouring is chosen. Other style bits are
                    // kept.
                    mark.Flagstyle = (mark.Flagstyle & ~(0x1F800 | (int)EnumsConsts.eFlagsStyle.FSTemp | (int)EnumsConsts.eFlagsStyle.StyleSegmentColorsOnly)) | (int)_pickerSegmentColors.SelectedItem | (_rbColors2.Checked ? (int)(EnumsConsts.eFlagsStyle.StyleSegmentColorsOnly) : 0);
                }

            }
            // Runs after the flags are written, so the legend reflects the saved style of the
            // first item.
            UpdateSegmentLegend();
        }
    }
}
