/*
 * Builds a search options panel and turns its state into a SearchParameter and back. Pickers
 * choose the search type, location, filters and categories, with a radius stepper, a text box and
 * a search button; Init stacks them into UiControl. The pickers cascade: choosing what to search
 * refills the location and filter choices, choosing a location loads categories from an online
 * portal, and filter changes show or hide the radius. A separate combo box, built by
 * CreateSearchHistory, mirrors the search history kept in the app settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using BelviVo.UI;
using BelviVo.UI.Controls;
using BelviVo.UI.Icons;
using LanraVia;
using LanraVia.Localization;
using LanraVia.Search;
using LanraVia.Portal;

namespace BelviVo.Search
{
    public class SearchParameterControl
    {
        OptionPicker<SearchParameter.eWhat> _pickWhat;
        OptionPicker<SearchParameter.eWhere> _pickWhere;
        FlagsPicker<SearchParameter.eFilter> _pickFilter;
        OptionPicker<Category> _pickCategorie;
        OptionPicker<Category> _pickCategorie2;
        ExpanderEx _expander;
        LabelNumericStepper _radius;
        internal TextBox _searchterm;
        internal Button _searchButton;
        Control _extraButton;
        /// <summary>
        /// Kept from the constructor. Its visibility flags still decide later, in
        /// _pickWhat_OnValueChanged, whether the location and filter pickers may be shown.
        /// </summary>
        SearchParameter _defaultvalues;
        ComboBox _combo;
        public Control UiControl { get; private set; }

        public SearchParameterControl(SearchParameter initvalues, Control extraButton)
        {
            _extraButton = extraButton;
            Init(initvalues);
        }

        public void Clear()
        {
            _searchterm.Text = "";
        }

        public SearchParameter Parameter
        {
            get
            {
                // Smart searches and the deleted-objects filter start from preset parameters. Any
                // other choice builds a fresh parameter from every picker.
                SearchParameter sp;
                if (_pickWhat.SelectedItem == SearchParameter.eWhat.PlacesSmart)
                    sp = SearchParameter.PlacesSmartSearch;
                else if (_pickWhat.SelectedItem == SearchParameter.eWhat.MyDataSmart)
                    sp = SearchParameter.MyDataSmartSearch;
                else if (_pickFilter.Value == SearchParameter.eFilter.DeletedObjects)
                {
                    sp = SearchParameter.DeletedItems;
                    sp.What = _pickWhat.SelectedItem;
                }
                else
                {
                    sp = new SearchParameter()
                    {
                        What = _pickWhat.SelectedItem,
                        Where = _pickWhere.SelectedItem,
                        Filter = _pickFilter.Value,
                        Category = _pickCategorie.SelectedItem,
                        Category2 = _pickCategorie2.SelectedItem,
                        RadiusMeter = (int)(_radius.Value * 1000)
                    };
                }

                sp.TextToSearch = _searchterm.Text;
                // Gives the fallback search the same term, so a second attempt looks for the same
                // text.
                if (sp.SecondTry != null)
                    sp.SecondTry.TextToSearch = sp.TextToSearch;
                return sp;
            }
            set
            {
                // fixes a bug with empty settings
                if (value.What == 0) value.What = SearchParameter.eWhat.PlaceOrAddress;

                _pickWhat.SelectValue(value.What);
                _pickWhere.SelectValue(value.Where);
                _pickFilter.Value = value.Filter;
                _pickCategorie.SelectValue(value.Category);
                _pickCategorie2.SelectValue(value.Category2);
                _searchterm.Text = value.TextToSearch;
                // Converts metres back to kilometres rounded to three decimals. For example, 1500
                // becomes 1.5.
                _radius.Value = Math.Round(value.RadiusMeter / 1000f, 3);
                // These steps run after the filter value is set, because both the header summary
                // and the radius visibility read the current picker state.
                InitExpanderText();
                SetPickerVisibility();
            }
        }

        /// <summary>
        /// The order of steps matters. Every picker and the text box must exist before the
        /// Parameter setter runs. _expander is created afterwards, so InitExpanderText does nothing
        /// during this first assignment.
        /// </summary>
        void Init(SearchParameter initvalues)
        {
            var defaultwidth = 50;
            var defaulheight = 130;
            _defaultvalues = initvalues;
            _pickWhat = new OptionPicker<SearchParameter.eWhat>(AppResources.FindWhat, defaultwidth, defaulheight) { Values = initvalues.WhatPickerOptions, Visible = initvalues.WhatPickerOptionsVisible, Padding = new Padding(3) };
            _pickWhat.OnNewValue += _pickWhat_OnValueChanged;
            _pickWhere = new OptionPicker<SearchParameter.eWhere>(AppResources.FindWhere, defaultwidth, defaulheight) { Values = initvalues.WherePickerOptions, Visible = initvalues.WherePickerOptionsVisible, Padding = new Padding(3) };
            _pickWhere.OnNewValue += _pickWhere_OnValueChanged;
            _pickFilter = new FlagsPicker<SearchParameter.eFilter>("Einschränkungen", defaultwidth, defaulheight) { Values = initvalues.FilterPickerOptions, Visible = initvalues.FilterPickerOptionsVisible, Padding = new Padding(3) };
            _pickFilter.OnNewValue += _pickFilter_OnValueChanged;
            _pickCategorie = new OptionPicker<Category>(AppResources.TextCategorie, defaultwidth, defaulheight) { Visible = false, Padding = new Padding(3) };
            _pickCategorie.OnNewValue += _pickCategorie_OnValueChanged;
            _pickCategorie2 = new OptionPicker<Category>("", defaultwidth, defaulheight) { Visible = false, Padding = new Padding(3) };
            _pickCategorie2.OnNewValue += _pickCategorie2_OnValueChanged;
            _searchterm = new TextBox { Width = 180, Visible = initvalues.TextToSearchVisible };
            _searchButton = new HDButton { Style = "Button_Search", ToolTip = AppResources.TextSearch, Image = IconFactory.GetFontIcon("\uF002", DayNightStyle.Normal, 2), Size = EtoHelper.ButtomImageSize };
            _searchterm.Focus();
            _searchterm.KeyUp += Search_KeyUp;

            _radius = new LabelNumericStepper("Abstand [km]", initvalues.RadiusMeter / 1000f, 0, 1000, 1, defaultwidth, defaultwidth, "0", 1);

            if (initvalues != null)
                Parameter = initvalues;

            _expander = new ExpanderEx("Blendet alle Suchoptionen aus/ein", false, true)
            {
                Header = new Label { Text = AppResources.FindOptions },
                Content = StandardLayouts.StdLayoutVLRStd(new Padding(0), 0, _pickWhat, _pickWhere, _pickCategorie, _pickCategorie2, new StackLayoutItem(_pickFilter, true), _radius)
            };

            UiControl = new TableLayout
            {
                Spacing = new Size(3, 3),
                Padding = new Padding(6, 6, 0, 0),
                Rows =
                {
                    _expander,
					StandardLayouts.StdLayoutV(new Padding(0), StandardLayouts.StdLayoutVLRStd(_searchterm), _searchButton, _extraButton, Colors.Yellow)
                }
            };
        }

        /// <summary>
        /// Enter always starts a search. Otherwise the search starts on its own once the text
        /// reaches the configured length. For example, with a setting of 3, "ab" does nothing,
        /// while "abc" and every later key press start a search. A setting of 0 turns this off.
        /// </summary>
        void Search_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Keys.Enter)
            {
                _searchButton.PerformClick();
                return;
            }

            if (QvxApp.Settings.Search.AutoStartSearchCharacters > 0 && _searchterm.Text.Length >= QvxApp.Settings.Search.AutoStartSearchCharacters)
                _searchButton.PerformClick();
        }

        void SetPickerVisibility()
        {
            // The radius only makes sense when the filter set offers a location-based option and
            // one of them is selected. If it is selected but not offered, the stepper is enabled
            // yet stays hidden.
            bool available = _pickFilter.Values.Contains(SearchParameter.eFilter.MyLocation) || _pickFilter.Values.Contains(SearchParameter.eFilter.Cursor);
            bool active = _pickFilter.Value.HasFlag(SearchParameter.eFilter.Cursor) || _pickFilter.Value.HasFlag(SearchParameter.eFilter.MyLocation);
            _radius.Enabled = active;
            _radius.Visible = available && active;
        }

        void _pickFilter_OnValueChanged(SearchParameter.eFilter value)
        {
            SetPickerVisibility();
        }

        void InitExpanderText()
        {
            if (_expander != null)
                (_expander.Header as Label).Text = _expander.Expanded ? AppResources.FindOptions : AppResources.FindOptions + " [" + BuildSearchText();
        }

        void _pickCategorie_OnValueChanged(Category value)
        {
            _pickCategorie.ToolTip = value?.Hint;
        }

        void _pickCategorie2_OnValueChanged(Category value)
        {
            _pickCategorie2.ToolTip = value?.Hint;
        }

        string BuildSearchText()
        {
            // With no location chosen, the summary is just the search type name. Otherwise both
            // names are put into the localized format string.
            if (_pickWhere.SelectedItem == SearchParameter.eWhere.None)
                return _pickWhat.SelectedItem.ToString();
            else
                return string.Format(AppResources.FindHintWhatWhere, _pickWhat.SelectedItem.ToString(), _pickWhere.SelectedItem.ToString());
        }

        /// <summary>
        /// This refresh is skipped when the filter list starts with DeletedObjects, so that mode
        /// keeps its fixed pickers. The placeholder text is updated in every case.
        /// </summary>
        void _pickWhat_OnValueChanged(SearchParameter.eWhat what)
        {
            if (_pickFilter.Values.FirstOrDefault() != SearchParameter.eFilter.DeletedObjects)
            {
                var currvalue = _pickWhere.SelectedItem;

                // Clears labels from the previous value list, so they are not paired with the new
                // values.
                _pickWhere.ValueLabels = null;
                _pickWhere.Values = SearchParameter.GetWhere(what);
                // The earlier location stays selected if the new list still offers it. Otherwise
                // the first entry is chosen, or the type default if the list is empty.
                _pickWhere.SelectedItem = (_pickWhere.Values.Contains(currvalue)) ? currvalue : _pickWhere.Values.FirstOrDefault();
                // The picker shows only when the defaults allow it and there is at least one
                // choice.
                _pickWhere.Visible = _defaultvalues.WherePickerOptionsVisible && _pickWhere.Values.Count > 0;

                _pickFilter.Values = SearchParameter.GetFilter(what);
                _pickFilter.Visible = _defaultvalues.FilterPickerOptionsVisible && _pickFilter.Values.Count > 0;

                SetPickerVisibility();
            }
            _searchterm.PlaceholderText = BuildSearchText();
        }

        /// <summary>
        /// Category pickers are filled only for locations backed by an online portal. For any other
        /// location, both pickers are hidden and emptied, so stale categories cannot appear in
        /// Parameter.
        /// </summary>
        void _pickWhere_OnValueChanged(SearchParameter.eWhere where)
        {
            IOnlinePortal iop = SearchParameter.GetIOnlinePortal(where);
            if (iop != null)
            {
                // Jetzt Kategorien
                var cats1 = iop.Categories;
                // A category without a label shows its key instead. The labels are built from the
                // same list as Values, so they line up by position.
                _pickCategorie.ValueLabels  = cats1.Select(c => (string.IsNullOrEmpty(c.Label)) ? c.Key : c.Label).ToList();
                _pickCategorie.Values = cats1;
                _pickCategorie.SelectedItem = cats1.FirstOrDefault();
                _pickCategorie.Visible = true;

                // Jetzt Kategorien-2
                var cats2 = iop.Categories2;
                // A second category level exists only when the portal provides one. It then gets
                // its caption from the portal's Label2.
                if (cats2 != null)
                {
                    _pickCategorie2.SetLabel(iop.Label2);
                    _pickCategorie2.ValueLabels = cats2.Select(c => (string.IsNullOrEmpty(c.Label)) ? c.Key : c.Label).ToList();
                    _pickCategorie2.Values = cats2;
                    _pickCategorie2.SelectedItem = cats2.FirstOrDefault();
                    _pickCategorie2.Visible = true;
                }
                else
                    _pickCategorie2.Visible = false;
            }
            else
            {
                _pickCategorie.Visible = false;
                _pickCategorie.Values = new List<Category>();
                _pickCategorie2.Visible = false;
                _pickCategorie2.Values = new List<Category>();
            }
            _searchterm.PlaceholderText = BuildSearchText();

            OssEnableUse();
        }

        /// <summary>
        /// Sets the location tooltip to the currently loaded table or database name, held
        /// statically on MultiSearchControl. The inactive text appears when none is loaded. It is
        /// internal, so other code can refresh the tooltip after loading data.
        /// </summary>
        internal void OssEnableUse()
        {

            if (_pickWhere.SelectedItem == SearchParameter.eWhere.InShapefiles)
                _pickWhere.ToolTip = MultiSearchControl._currTableName ?? AppResources.OssInactive;
            else if (_pickWhere.SelectedItem == SearchParameter.eWhere.InMbTiles)
                _pickWhere.ToolTip = MultiSearchControl._currDbName ?? AppResources.OssInactive;
            else
                _pickWhere.ToolTip = null;
        }

        /// <summary>
        /// Must run before ClearSearchHistory or AddToSearchHistory, because they use _combo. The
        /// combo starts with the entries stored in the settings.
        /// </summary>
        public StackLayout CreateSearchHistory()
        {
            _combo = new ComboBox { AutoComplete = true, ToolTip = AppResources.TextSearch, Width = 200 };
            _combo.DropDownOpening += _combo_DropDownOpening;
            foreach (var item in QvxApp.Settings.Search.SearchHistory)
                _combo.Items.Add(item);

            var stack = new StackLayout()
            {
                Padding = 0,
                Spacing = 0,
                Orientation = Orientation.Horizontal,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            stack.Items.Add(_combo);

            return stack;
        }

        /// <summary>
        /// If the stored history was emptied elsewhere, the combo entries are dropped when the list
        /// opens, so both stay in step.
        /// </summary>
        void _combo_DropDownOpening(object sender, EventArgs e)
        {
            if (QvxApp.Settings.Search.SearchHistory.Count == 0)
                _combo.Items.Clear();
        }

        void ClearSearchHistory()
        {
            _combo.Text = "";
        }

        /// <summary>
        /// Empty text is ignored. Text is also skipped when any entry already contains it, ignoring
        /// case. For example, with "Berlin" stored, "ber" is not added.
        /// </summary>
        void AddToSearchHistory(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            foreach (var item in _combo.Items)
            {
                if (item.Text.ContainsCaseInvariant(text))
                    return;
            }
            // New entries go to the front. The settings list is then rewritten from the combo, so
            // it is also kept newest first.
            _combo.Items.Insert(0, new ListItem { Text = text });
            QvxApp.Settings.Search.SearchHistory.Clear();
            foreach (var item in _combo.Items)
            {
                QvxApp.Settings.Search.SearchHistory.Add(item.Text);
            }
        }
    }
}
