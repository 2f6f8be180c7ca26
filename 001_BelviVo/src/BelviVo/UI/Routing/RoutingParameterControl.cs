/*
 * Builds a routing-options panel: engine, routing-file, profile and avoid-option pickers plus
 * truck parameters, inside an expander. Choosing an engine cascades: db5 loads that engine's
 * routing files, refreshProfiles asks a RouteEx navigator for supported profiles, and
 * refreshOptions loads that profile's options. Each handler detaches every listener while the
 * cascade changes selections in code, then raises OnParameterChanged with the Profile built from
 * the current picks and reattaches them. The Profile setter pushes a stored profile through the
 * same cascade. All instances share lastrdb, the last routing file, and _checked, which limits the
 * routing-file check to one run.
 */
using Eto;
using Eto.Drawing;
using Eto.Forms;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Navi;
using LanraVia.Navi.Profiles;
using BelviVo.Settings;
using BelviVo.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelviVo.UI.Routing
{
    public class RoutingParameterControl
    {
        TruckParameterControl _truckParamsControl = null;

        OptionPicker<Profile> _pickProfile = null;
        OptionPicker<Profile> _pickEngine = null;
        OptionPicker<string> _pickRoutingfile = null;
        FlagsPickerCheckbox<MoreOptionFlags> _pickOptions;

        ExpanderEx _expander;
        LinkButton _help;

        readonly int _w1;
        readonly int _w2;

        /// <summary>
        /// Navigator wrapper created by refreshProfiles; refreshOptions reads it, so it has to be
        /// set first.
        /// </summary>
        RouteEx rtx = null;

        /// <summary>
        /// db5 falls back to this file when the profile names none, including in instances created
        /// later.
        /// </summary>
        static string lastrdb = null;

        static bool _checked = false;

        public RoutingParameterControl(bool blank)
        {
            _w1 = 65;
            _w2 = 180;

            RouterDbFactory.RefresRoutingFiles();
            // Whenever the set of router databases changes, RefreshRouterDbs reloads the file list
            // for the current engine.
            RouterDbFactory.OnRouterDbsChanged += RefreshRouterDbs;

            // Profile text includes the engine; refreshProfiles strips it back out for the profile
            // labels.
            Profile.IncludeEgineInToString = true;

            var options = AppResources.NaviProfile.Split('|');

            _pickEngine = new OptionPicker<Profile>(AppResources.RoutingProvider, _w1, _w2);
            // When IsSubscribed is true the list is RoutingProfilesNoSubscription, otherwise
            // RoutingProfiles; with blank set, the list is instead empty or holds a single
            // EngineNone profile.
            if (QvxApp.ActualVersion.DBxr().IsSubscribed())
            {
                if (blank)
                {
                    _pickEngine.Values = new List<Profile>();
                }
                else
                {
                    _pickEngine.Values = QvxApp.OemConfig.RoutingProfilesNoSubscription;
                }
            }
            else
            {
                if (blank)
                    _pickEngine.Values = new List<Profile>() { new Profile(OptionFlags.EngineNone) };
                else
                    _pickEngine.Values = QvxApp.OemConfig.RoutingProfiles;
            }



            _pickProfile = new OptionPicker<Profile>(AppResources.RoutingProviderOptions, _w1, _w2);
            // In the label text each space becomes a line break and "(D:" becomes "(".
            _pickRoutingfile = new OptionPicker<string>(AppResources.NaviOfflineDataPicker.Replace(' ', '\n').Replace("(D:", "("), _w1, _w2);
            _pickOptions = new FlagsPickerCheckbox<MoreOptionFlags>(AppResources.TextAvoid);

            _truckParamsControl = new TruckParameterControl()
            {
                Visible = false
            };

            _help = new LinkButton()
            {
                Text = "Wiki",
                Visible = true
            };

            _help.Click += _help_Click;
        }

        /// <summary>
        /// Runs at most once per process, on a UITimer tick that stops itself at once. It first
        /// offers to delete an old routing file and shows the resulting message, then warns when
        /// CheckIsThereAnyQmr fails.
        /// </summary>
        private void CheckRouterDBFile()
        {
            if (_checked)
                return;

            _checked = true;

            var timer = new UITimer
            {
                Interval = 2
            };

            timer.Elapsed += (s, e) =>
            {
                timer.Stop();

                if (RouterDbFactory.CheckDeleteOldQmr(out var defilename))
                {
                    if (Helper.AskCancel(defilename, null, MessageBoxDefaultButton.OK))
                    {
                        string errormsg;

                        RouterDbFactory.DeleteOldQmr(out errormsg);
                        Helper.ShowMessageBox(errormsg, MessageBoxType.Warning);
                    }
                }

                if (!RouterDbFactory.CheckIsThereAnyQmr(out var errormsg2))
                {
                    Helper.ShowMessageBox(errormsg2, MessageBoxType.Warning);
                }
            };

            timer.Start();
        }

        /// <summary>
        /// Listeners are off, so refilling the file picker raises no change events; profiles are
        /// not refreshed here.
        /// </summary>
        private void RefreshRouterDbs()
        {
            RemoveEventsListener();

            db5();

            AddEventsListener();
        }

        /// <summary>
        /// Routes the saved flags, routing file, truck and more-options through the Profile setter
        /// so every picker is filled.
        /// </summary>
        public RoutingParameterControl(NaviSettings naviSettings, bool blank) : this(blank)
        {
            Profile = new Profile(naviSettings.ProfileFlags, naviSettings.RouterDb, naviSettings.Truck)
            {
                MoreOptions = naviSettings.ProfileMoreOptions
            };
        }

        public bool Enabled
        {
            set
            {
                _pickRoutingfile.Enabled = _pickOptions.Enabled = _pickEngine.Enabled = _pickProfile.Enabled = value;
            }
        }

        /// <summary>
        /// The header is a plain Label so UpdateExpanderHeader can rewrite it. The expander exists
        /// only after this call, so earlier header updates do nothing.
        /// </summary>
        public Control EtoGui(bool expand)
        {
            var _stack = new StackLayout
            {
                Spacing = 3,
                Orientation = Orientation.Vertical
            };

            _stack.Items.Add(_pickEngine);
            _stack.Items.Add(_pickRoutingfile);

            _stack.Items.Add(StandardLayouts.StdLayoutV(_pickProfile, _help));

            _stack.Items.Add(_truckParamsControl);
            _stack.Items.Add(_pickOptions);

            _expander = new ExpanderEx(AppResources.NaviRoutingOptions, expand, true)
            {
                Header = new Label(),
                Content = _stack
            };

            _expander.ExpandedChanged += _expander_ExpandedChanged;

            UpdateExpanderHeader();

            return _expander;
        }

        #region Event

        public event ParameterChangedDelegate OnParameterChanged;

        /// <summary>
        /// Reading Profile also refreshes _p and lastrdb; nothing is raised while no profile is
        /// selected.
        /// </summary>
        void FireOnParameterChanged()
        {
            var handler = OnParameterChanged;

            var p = Profile;
            if (p != null)
                handler?.Invoke(p);
        }

        private void RemoveEventsListener()
        {
            _pickEngine.OnNewValue -= _pickEngine_OnNewValue;
            _pickRoutingfile.OnNewValue -= _pickRoutingfile_OnNewValue;
            _pickProfile.OnNewValue -= _pickProfile_OnNewValue;
            _pickOptions.OnNewValue -= _pickOptions_OnNewValue;
            _truckParamsControl.OnNewValue -= _TruckParamsControl_OnNewValue;
        }

        private void AddEventsListener()
        {
            _pickEngine.OnNewValue += _pickEngine_OnNewValue;
            _pickRoutingfile.OnNewValue += _pickRoutingfile_OnNewValue;
            _pickProfile.OnNewValue += _pickProfile_OnNewValue;
            _pickOptions.OnNewValue += _pickOptions_OnNewValue;
            _truckParamsControl.OnNewValue += _TruckParamsControl_OnNewValue;
        }

        /// <summary>
        /// The order matters: each step reads the selection the previous one just made.
        /// </summary>
        private void _pickEngine_OnNewValue(Profile p)
        {
            if (p == null)
                return;

            RemoveEventsListener();

            db5();

            refreshProfiles();

            refreshOptions();

            FireOnParameterChanged();

            AddEventsListener();
        }

        /// <summary>
        /// A different routing file can change which profiles the navigator supports, so profiles
        /// and options are rebuilt.
        /// </summary>
        private void _pickRoutingfile_OnNewValue(string _)
        {
            RemoveEventsListener();

            refreshProfiles();

            refreshOptions();

            FireOnParameterChanged();

            AddEventsListener();
        }

        private void _pickProfile_OnNewValue(Profile p)
        {
            if (p == null)
                return;

            RemoveEventsListener();

            _truckParamsControl.SetParameters(p);

            refreshOptions();

            updatehint();

            FireOnParameterChanged();

            AddEventsListener();
        }

        private void _pickOptions_OnNewValue(MoreOptionFlags _)
        {
            RemoveEventsListener();

            FireOnParameterChanged();

            AddEventsListener();
        }

        private void _TruckParamsControl_OnNewValue(Truck _)
        {
            RemoveEventsListener();

            FireOnParameterChanged();

            AddEventsListener();
        }
        #endregion

        Profile _p = null;

        /// <summary>
        /// The getter writes the current option, file and truck picks into the selected Profile
        /// object, stores it in _p and remembers the file in lastrdb. It returns null when no
        /// profile is selected, and it empties RouterDb when the profile has no routing database.
        /// </summary>
        public Profile Profile
        {
            get
            {
                var p = _pickProfile.SelectedItem;

                if (p != null)
                {
                    p.MoreOptions = _pickOptions.Value;
                    p.RouterDb = p.HasRouterDb ? _pickRoutingfile.SelectedItem : string.Empty;

                    if (p.HasRouterDb)
                        lastrdb = _pickRoutingfile.SelectedItem;

                    p.Truck = _truckParamsControl.Parameter;
                }

                _p = p;

                return p;
            }
            set
            {
                // value must not be null, and a profile equal to _p skips the whole refresh.
                if (value.Equals(_p))
                    return;

                RemoveEventsListener();

                _p = value;

                try
                {
                    // An engine-less profile clears the engine picker, so db5 and refreshProfiles
                    // then return early.
                    if ((_p.Engine == OptionFlags.NoFlags))
                        _pickEngine.SelectedItem = null;
                    else
                    {
                        _pickEngine.SelectItemOrFirstIfnotExists(_pickEngine.Values.FirstOrDefault((x) => x.Engine == value.Engine));
                    }

                    db5();

                    refreshProfiles();

                    refreshOptions();

                    _truckParamsControl.SetParameters(value);

                    // If the stored file differs from the picker's selection, the selection
                    // replaces it. OnParameterChanged is raised directly here because the
                    // listeners are detached.
                    if (value.HasRouterDb && value.RouterDb != _pickRoutingfile.SelectedItem)
                    {
                        _p.RouterDb = _pickRoutingfile.SelectedItem;

                        OnParameterChanged?.Invoke(_p);
                    }

                    UpdateExpanderHeader();

                    updatehint();
                }
                catch (Exception)
                {
                }

                AddEventsListener();
            }
        }

        /// <summary>
        /// Loads the engine's routing files and selects _p.RouterDb, else lastrdb, else an empty
        /// name. If that call returns false, FindFile supplies a replacement stored in _p; if that
        /// fails too, the picker is cleared. With _p null the lists still load, but the exception
        /// at the selection is swallowed.
        /// </summary>
        void db5()
        {

            try
            {
                var engine = _pickEngine.SelectedItem;

                if (engine == null)
                    return;


                // Only the QMR engine triggers the one-time routing-file check.
                if (engine.Engine == OptionFlags.EngineOnroadQMR)
                    CheckRouterDBFile();

                _pickRoutingfile.ValueLabels = RouterDbFactory.GetNames(engine.Engine);
                _pickRoutingfile.Values = RouterDbFactory.GetFiles(engine.Engine);


                _pickRoutingfile.Visible = engine.HasRouterDb;


                var n = !string.IsNullOrEmpty(_p.RouterDb) ? _p.RouterDb : (!string.IsNullOrEmpty(lastrdb) ? lastrdb : "");
                if (!_pickRoutingfile.SelectItemOrFirstIfnotExists(n))
                {
                    _p.RouterDb = RouterDbFactory.FindFile(_p.RouterDb, engine.Engine, "");
                    if (!_pickRoutingfile.SelectItemOrFirstIfnotExists(_p.RouterDb))
                        _pickRoutingfile.SelectedItem = null;
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Sets the engine entry's RouterDb in place, builds a RouteEx for it, lists its
        /// navigator's profiles and selects the one whose Flags match _p. Labels remove the
        /// engine's text: for engine text "E" and profile text "E Car", the label is "Car".
        /// </summary>
        void refreshProfiles()
        {
            try
            {
                var engine = _pickEngine.SelectedItem;
                if (engine == null)
                    return;

                engine.RouterDb = _pickRoutingfile.SelectedItem;

                rtx = new RouteEx()
                {
                    Profile = engine
                };

                var profiles = rtx.Navi.GetSupportedProfiles();
                var labels = new List<string>();

                foreach (var profile in profiles)
                {
                    labels.Add(profile.ToString().Replace(_pickEngine.SelectedItem?.ToString(), "").Trim());
                }

                _pickProfile.ValueLabels = labels;

                _pickProfile.Values = profiles;

                var profile1 = profiles.FirstOrDefault(x => x.Flags == _p.Flags);
                _pickProfile.SelectItemOrFirstIfnotExists(profile1);

            }
            catch (Exception ex)
            {
                Helper.ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// The options picker is shown only when the profile supports at least one option, and _p's
        /// options are then reselected.
        /// </summary>
        void refreshOptions()
        {
            var p = _pickProfile.SelectedItem;
            if (p != null)
            {
                var moreOptions = rtx.Navi.GetSupportedOptions(p);

                _pickOptions.Values = moreOptions;

                _pickOptions.Visible = moreOptions.Count > 0;

                if (_p != null)
                    _pickOptions.Value = _p.MoreOptions;
            }
            else
                _pickOptions.Visible = false;
        }

        /// <summary>
        /// _help_Click opens the engine's wiki page only when Tag is set.
        /// </summary>
        void updatehint()
        {
            _help.ToolTip = _pickProfile.SelectedItem?.Hint;
            _help.Tag = _pickEngine.SelectedItem?.EngineWiki;
        }

        /// <summary>
        /// When collapsed, the header appends the current profile text; reading Profile here also
        /// updates _p and lastrdb.
        /// </summary>
        void UpdateExpanderHeader()
        {
            if (_expander != null)
            {
                if (_expander.Header is Label label)
                    label.Text = _expander.Expanded ? AppResources.NaviRoutingOptions : AppResources.NaviRoutingOptions + " " + Profile?.ToString();
            }
        }

        private void _help_Click(object sender, EventArgs e)
        {
            if (_help.Tag != null)
                Helper.WikiPageBrowse((string)_help.Tag);
        }

        private void _expander_ExpandedChanged(object sender, EventArgs e)
        {
            UpdateExpanderHeader();
        }
    }
}
