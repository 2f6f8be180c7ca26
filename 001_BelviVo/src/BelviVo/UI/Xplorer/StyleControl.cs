using System;
using System.Collections.Generic;
using System.Linq;
using LanraVia.Db;
using LanraVia.Localization;
using Eto;
using Eto.Forms;
using Eto.Drawing;
using LanraVia;
using LanraVia.Db.Style;
using Resources = LanraVia.Localization.AppResources;

namespace BelviVo.UI.Xplorer {
    /// <summary>
    /// Style page for drawn marks. It works either on the current selection or, when _isDefaults is
    /// set, on a temporary mark whose edits are stored straight away as the default style.
    /// </summary>
    public class StyleControl : LazyTabPage, IDetails {
        DetailsControl _details;
        LabelNumericStepper _size1;
        SymbolPicker _symbolPicker = null;
        LabelStyleControl _labelStyleControl;
        DotsArrowsStyleControl _dotsArrowsStyleControl;
        ColorsControl _colorsControl;
        /// <summary>
        /// Lines, polygons and non-point drawing entities have no symbol. For them, size means line
        /// width.
        /// </summary>
        bool _dontHasSymbols = false;
        internal bool _isDefaults = false;
        LanraVia.Db.Style.DefaultStyles.StyleTypes _defaultStyletyp;
        Button btnApplyDefault, btnSetDefault;

        public StyleControl(DetailsControl a) {
            Text = AppResources.StylePageTitle;
            _details = a;
            _isScrollable = true;
            CreateContentFunc = CreateContent;
        }

        List<Command> IDetails.ToolbarCommands {
            get {
                return new List<Command> { };
            }
        }

        /// <summary>
        /// In defaults mode, every edit is saved as the default straight away. Otherwise only the
        /// details tabs are refreshed.
        /// </summary>
        void listen(Control sender) {
            if (_isDefaults) {
                ApplyDefaultstyle();
            }
            else {
                _details.afterChange(true);
            }
        }

        internal override void LazyLoad() {
            base.LazyLoad();
            Refresh();
        }

        public void Refresh() {
            if (NeedLazyLoad) return;
            // this has to happen because before setting new selection i need to be sure there is no defaultstyleset from previous selection
            _details._selection.ForEach(s =>
            {
                (s.Mark as IMarkStyle).SetDefaultStyle(black_if_new: false); ;
            });

            // Each control gets all distinct values of the selection. More than one distinct value
            // presumably shows as mixed.
            RefreshAllControlls(_details._selection);
        }

        void RefreshAllControlls(Selection sel) {
            var symbols = sel.Select(s => (s.Mark as IMarkStyle).Symbol).Distinct().ToList();
            if (_symbolPicker != null) {
                _symbolPicker.InitializeIcon(symbols);
            }

            var sizes = sel.Select(s => (double)(s.Mark as IMarkStyle).Size1).Distinct().ToList();
            _size1.SetState(sizes);

            _colorsControl.RefreshControls(sel);
            _labelStyleControl.Refresh(sel);
            _dotsArrowsStyleControl.Refresh(sel);
            // A default can only be taken from a single mark.
            btnSetDefault.Enabled = sel.IsSingle;
        }

        public void SaveChanges(ref WhatsChanging whatsChanging) {
            // In defaults mode, the save runs even before the lazy load.
            if (!_isDefaults && NeedLazyLoad) return;
            for (int i = 0; i < _details._selection.Count; i++) {
                IMarkStyle m = _details._selection[i].Mark as IMarkStyle;
                // A control with no value, for example because the selection has mixed values,
                // leaves each mark's own value unchanged.
                if (_symbolPicker != null && _symbolPicker.HasValue) {
                    m.Symbol = _symbolPicker.Value;
                }
                if (_size1.HasValue) {
                    m.Size1 = (int)_size1.Value;
                }
            }

            _colorsControl.SaveChanges(ref whatsChanging);
            _labelStyleControl.SaveChanges(ref whatsChanging);
            _dotsArrowsStyleControl.SaveChanges(ref whatsChanging);
        }

        /// <summary>
        /// Builds a standalone editor for the default style of one type, using a temporary mark.
        /// Types without a mark get a notice instead.
        /// </summary>
        public static Control CreateDefault(DefaultStyles.StyleTypes a) {
            var m = DefaultStyles.CreateMark(a);
            if (m == null) {
                return new Label() { Text = Resources.StyleOnlyEntitiesSupported };
            }

            StyleControl sc = new StyleControl(new DetailsControl(new Selection(DbHelper.NewMarkEx(m))));
            // This has to happen before LazyLoad, because CreateContent reads _isDefaults to hide
            // the default buttons.
            sc.SetDefaultstyle(a);
            sc.LazyLoad();
            return sc.Content;
        }

        internal void SetDefaultstyle(DefaultStyles.StyleTypes a) {
            _isDefaults = true;
            _defaultStyletyp = a;
        }

        /// <summary>
        /// Saves the control values to the marks first, then stores the first mark as the default.
        /// </summary>
        void ApplyDefaultstyle() {
            WhatsChanging wc = WhatsChanging.DefaultStyle;
            SaveChanges(ref wc);
            DefaultStyles.ChangeDefaultStyle(_defaultStyletyp, _details._selection.MarkFirstItem);
        }

        void btnSetDefault_Click(object sender, EventArgs e) {
            if (Helper.AskYesNo(btnSetDefault.Text)) {
                ApplyDefaultstyle();
            }
        }

        /// <summary>
        /// Applies the default to a clone, so only the controls show the default values. The marks
        /// themselves change only if the page is saved afterwards.
        /// </summary>
        void btnApplyDefault_Click(object sender, EventArgs e) {
            var m = _details._selection.MarkFirstItem.Clone;
            DefaultStyles.ApplyDefaultStyle(m);
            RefreshAllControlls(new Selection(DbHelper.NewMarkEx(m)));
            _details.afterChange(true);
        }

        Control CreateContent() {
            const int LS = 90;

            var content = new TableLayout {
                Spacing = new Size(3, 3)
            };

            var act = (Action)StyleControl_OnNewValue;
            // This is decided once, from the selection at build time. A later selection of another
            // kind keeps this layout.
            _dontHasSymbols = _details._selection.Datatype == EnumsConsts.eDatatypes.Polyline
                || _details._selection.Datatype == EnumsConsts.eDatatypes.Polygon
                || (_details._selection.Datatype == EnumsConsts.eDatatypes.DrawingEntity
                   && (_details._selection.MarkFirstItem as DrawingEntity).EntityType != DrawingEntityType.Point);

            if (_dontHasSymbols) {
                var t = AppResources.ParameterLineWidth;
                // Sizes are percentages with 100 as the start value. Line width may go down to 0,
                // while symbols must be at least 10.
                _size1 = new LabelNumericStepper(t + Resources.TextFactor, 100, 0, 2000, 10, LS);
                _size1.OnNewValue += listen;
            }
            else {
                _symbolPicker = new SymbolPicker(LS, 24);
                _symbolPicker.OnNewValue += listen;
                var t = AppResources.ParameterSymbolSize;
                _size1 = new LabelNumericStepper(t + Resources.TextFactor, 100, 10, 500, 10, LS);
                _size1.OnNewValue += listen;
                content.Rows.Add(_symbolPicker);
            }

            btnSetDefault = new ButtonEx { Text = AppResources.MarksSetAsDefault, Visible = !_isDefaults };
            btnSetDefault.Click += btnSetDefault_Click;
            btnApplyDefault = new ButtonEx { Text = AppResources.StyleApplyDefault, Visible = !_isDefaults };
            btnApplyDefault.Click += btnApplyDefault_Click;

            _labelStyleControl = new LabelStyleControl(_details, act);
            _dotsArrowsStyleControl = new DotsArrowsStyleControl(_details, act);
            _colorsControl = new ColorsControl(_details, act);

            content.Rows.Add(_size1);
            content.Rows.Add(_colorsControl.Control);
            content.Rows.Add(_labelStyleControl.Control);
            if (_details._selection.Datatype == EnumsConsts.eDatatypes.Polyline
                || _details._selection.Datatype == EnumsConsts.eDatatypes.Polygon) {
                content.Rows.Add(_dotsArrowsStyleControl.Control);
            }

            content.Rows.Add(new Label());
            content.Rows.Add(StandardLayouts.DVBox(btnApplyDefault));
            content.Rows.Add(StandardLayouts.DVBox(btnSetDefault));
            content.Rows.Add(null);
            return content;
        }

        void StyleControl_OnNewValue() {
            listen(null);
        }
    }
}
