/*
 * Hosts a set of IControl views in one panel and rebuilds its content whenever that set or the
 * arrangement mode changes. Adding, replacing and removing all edit _controls and then call
 * UpdateContent. UpdateContent sorts by Order and shows nothing, the lone control, or tabs, nested
 * splitters or a table, depending on Mode. Changing Mode also saves it to the application
 * settings. In the tabbed layout, choosing a map tab makes that map the active one, and
 * AddPopUpMenuItems adds commands for map windows and arrangement.
 */
using Eto.Drawing;
using Eto.Forms;
using LanraVia.Localization;
using BelviVo.UI.Maps;
using FeatureManager = kG.Feature;

using System;
using System.Collections.Generic;
using System.Linq;



namespace BelviVo.UI
{
    public class MultiControlPanel : Panel
    {
        /// <summary>
        /// Re-sorted by Order on each UpdateContent; the list order is the order of tabs, splitter
        /// panes and table cells.
        /// </summary>
        internal List<IControl> _controls = new List<IControl>();
        MultiControlPanelMode _mode = MultiControlPanelMode.Tabbed;

        public MultiControlPanelMode Mode
        {
            get { return _mode; }
            set
            {
                // Returning early avoids rebuilding the layout and rewriting the setting when the
                // same mode is chosen again.
                if (_mode == value)
                    return;

                _mode = value;
                QvxApp.Settings.MainWindowLayout.MultiControlPanelMode = _mode;
                UpdateContent();
            }
        }

        public MultiControlPanel()
        {
            // Stays hidden until Set or RemoveControl(string) updates visibility; CacheAdd never
            // changes it.
            Visible = false;
        }

        public MultiControlPanel(MultiControlPanelMode p)
        {
            Visible = false;
            _mode = p;
        }

        /// <summary>
        /// Inserts a control that is not yet present at position, or appends it when position is at
        /// or past the end, then selects its tab. The sort in UpdateContent can still move it,
        /// since Order decides the final place.
        /// </summary>
        public void CacheAdd(IControl control, int position = int.MaxValue)
        {
            if (!_controls.Contains(control))
            {
                if (position < _controls.Count)
                {
                    _controls.Insert(position, control);
                }
                else
                {
                    _controls.Add(control);
                }

                UpdateContent();
            }

            // Always true here, because the control was either present already or has just been
            // added.
            if (_controls.Contains(control))
            {
                Activate(control);
            }
        }

        /// <summary>
        /// Replaces the whole set with this one control unless it is already part of it; in that
        /// case the set is kept and its tab is selected. The panel is shown either way.
        /// </summary>
        public void Set(IControl control)
        {
            if (!_controls.Contains(control))
            {
                _controls.Clear();
                _controls.Add(control);

                UpdateContent();
            }
            else
            {
                Activate(control);
            }

            Visible = true;
        }

        /// <summary>
        /// Finds the page whose content equals control. Does nothing in other modes, or when only
        /// one control is shown, because the content is then not a TabControl.
        /// </summary>
        private void Activate(IControl control)
        {
            if (_mode == MultiControlPanelMode.Tabbed && Content is TabControl tabs)
            {
                foreach (var tabpage in tabs.Pages)
                {
                    if (tabpage.Content.Equals(control))
                    {
                        tabs.SelectedPage = tabpage;
                        break;
                    }
                }
            }
        }

        public void RemoveControl(IControl control)
        {
            if (_controls.Contains(control))
            {
                _controls.Remove(control);
                UpdateContent();
            }
        }

        /// <summary>
        /// Removes the first control whose runtime type name equals controlTypeName, or simply the
        /// first control when the name is null or empty. The break is required because
        /// RemoveControl changes _controls while the foreach is enumerating it.
        /// </summary>
        public void RemoveControl(string controlTypeName)
        {
            foreach (var control in _controls)
            {
                if (controlTypeName == control.GetType().Name||
                    String.IsNullOrEmpty(controlTypeName) )
                {
                    RemoveControl(control);
                    break;
                }
            }

            Visible = _controls.Count > 0;
        }

        private void UpdateContent()
        {
            // No layout work is done during shutdown, so the content may no longer match
            // _controls.
            if (QvxApp.ShutDownInProgress)
                return;

            _controls.Sort((a, b) =>
            {
                return a.Order.CompareTo(b.Order);
            });

            if (_controls.Count == 0)
            {
                Content = null;
                return;
            }

            if (_controls.Count == 1)
            {
                // A single control is shown directly, without tabs or splitters, whatever the
                // mode.
                Content = _controls[0] as Control;
                return;
            }

            if (_mode == MultiControlPanelMode.Tabbed)
            {
                TabbedArrangement();
                return;
            }

            if (_mode == MultiControlPanelMode.SplitterHorizontal || _mode == MultiControlPanelMode.SplitterVertical)
            {
                SplitArrangement();
                return;
            }

            if (_mode == MultiControlPanelMode.TableHorizontal || _mode == MultiControlPanelMode.TableVertical)
            {
                TableArrangement();
                return;
            }
        }

        private void TableArrangement()
        {
            TableLayout layout = null;

            if (_mode == MultiControlPanelMode.TableHorizontal)
            {
                // TableLayout takes columns, then rows. Horizontal mode gives one row of n
                // columns, vertical mode one column of n rows, and every cell scales in both
                // directions.
                layout = new TableLayout(_controls.Count, 1);
                for (int i = 0; i < _controls.Count; i++)
                {
                    layout.Add(_controls[i] as Control, i, 0, true, true);
                }
            }
            else if (_mode == MultiControlPanelMode.TableVertical)
            {
                layout = new TableLayout(1, _controls.Count);
                for (int i = 0; i < _controls.Count; i++)
                {
                    layout.Add(_controls[i] as Control, 0, i, true, true);
                }
            }

            layout.Spacing = new Size(2, 2);
            Content = layout;
        }

        /// <summary>
        /// Chains splitters so that every control gets an equal share. The root gives control 0 a
        /// share of 1/n; each later splitter takes the previous Panel2 as its Panel1 and splits the
        /// remainder by 1/(remaining count). With 3 controls, the root at 1/3 holds c0 and c1; c1
        /// then moves into a new splitter at 1/2 beside c2, so each gets a third.
        /// </summary>
        private void SplitArrangement()
        {
            var count = (double)_controls.Count;
            var spos = 1 / count;

            Splitter lastsplitter = new Splitter()
            {
                Orientation = _mode == MultiControlPanelMode.SplitterHorizontal ? Orientation.Horizontal : Orientation.Vertical,
                FixedPanel = SplitterFixedPanel.None,
                RelativePosition = spos,
                Panel1 = _controls[0] as Control,
                Panel2 = _controls[1] as Control
            };

            var rootsplitter = lastsplitter;

            for (int index = 2; index < _controls.Count; index++)
            {
                var current = _controls[index];
                spos = 1 / (--count);
                var newsplitter = new Splitter()
                {
                    Orientation = _mode == MultiControlPanelMode.SplitterHorizontal ? Orientation.Horizontal : Orientation.Vertical,
                    FixedPanel = SplitterFixedPanel.None,
                    RelativePosition = spos,
                    Panel1 = lastsplitter.Panel2,
                    Panel2 = current as Control
                };
                // Putting the new splitter in place of the previous Panel2 nests it one level
                // deeper.
                lastsplitter.Panel2 = newsplitter;
                lastsplitter = newsplitter;
            }

            Content = rootsplitter;
        }

        private void TabbedArrangement()
        {
            // A new TabControl is built on every rebuild, so the selected tab is not kept;
            // Activate selects a specific tab afterwards.
            var tabcontrol = new TabControl();
            tabcontrol.SelectedIndexChanged += Tabcontrol_SelectedIndexChanged;
            foreach (var control in _controls)
            {
                tabcontrol.Pages.Add(new TabPage()
                {
                    Content = control as Control,
                    Text = control.Title
                });
            }
            Content = tabcontrol;
        }

        private void Tabcontrol_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Switches the active map only when the selected page holds exactly a
            // MapControlWithToolbar; subclasses and other controls leave it unchanged.
            var content = (sender as TabControl).SelectedPage.Content as IControl;

            if (content.GetType() == typeof(MapControlWithToolbar))
            {
                QvxApp.MapsManager.Active = content as MapControlWithToolbar;
            }
        }

        /// <summary>
        /// Adds separator-framed groups to baseitems: two new-map-window commands (the ellipsis one
        /// created disabled), check commands for the tabbed and the two table arrangements, and a
        /// close command. The arrangement commands go through the Mode setter, so choosing one
        /// rebuilds the content and saves the mode.
        /// </summary>
        public void AddPopUpMenuItems(ContextMenuEx baseitems, Action<bool> newaction, Action closeaction, MapControlWithToolbar selectedmap)
        {
            ContextMenuEx items = baseitems;

            items.Items.Add(new SeparatorMenuItem());

            PopupMenuCommandEx newItem = new PopupMenuCommandEx(delegate { newaction(false); })
            {
                Text = AppResources.TextNewMapWindow,
                AllowedInitially = FeatureManager.MultiMapwindows
            };
            items.Items.Add(newItem, 0);

            PopupMenuCommandEx newwithsi = new PopupMenuCommandEx(delegate { newaction(true); })
            {
                Text = AppResources.TextNewMapWindow + "…",
                Enabled = false,
                AllowedInitially = FeatureManager.MultiMapwindows
            };
            items.Items.Add(newwithsi, 0);

            items.Items.Add(new SeparatorMenuItem());

            PopupMenuCheckCommand ArrangeTabs = new PopupMenuCheckCommand(delegate { Mode = MultiControlPanelMode.Tabbed; })
            {
                Text = string.Format(AppResources.ArrangeIn, AppResources.ArrangeTabs),
                Checked = Mode == MultiControlPanelMode.Tabbed,
                AllowedInitially = FeatureManager.MultiMapwindows
            };
            items.Items.Add(ArrangeTabs, 0);

            PopupMenuCheckCommand ArrangeHorizontally = new PopupMenuCheckCommand(delegate { Mode = MultiControlPanelMode.TableHorizontal; })
            {
                Text = string.Format(AppResources.ArrangeIn, AppResources.ArrangeHorizonzal),
                Checked = Mode == MultiControlPanelMode.TableHorizontal,
                AllowedInitially = FeatureManager.MultiMapwindows
            };
            items.Items.Add(ArrangeHorizontally, 0);

            PopupMenuCheckCommand ArrangeVertical = new PopupMenuCheckCommand(delegate { Mode = MultiControlPanelMode.TableVertical; })
            {
                Text = string.Format(AppResources.ArrangeIn, AppResources.ArrangeVertical),
                Checked = Mode == MultiControlPanelMode.TableVertical,
                AllowedInitially = FeatureManager.MultiMapwindows
            };

            items.Items.Add(ArrangeVertical, 0);


            items.Items.Add(new SeparatorMenuItem());

            PopupMenuCommandEx closeitem = new PopupMenuCommandEx(delegate { closeaction(); })
            {
                Text = AppResources.TextCloseMapWindow
            };

            // Closing is offered only while more than one control is hosted.
            closeitem.Enabled = _controls.Count > 1;
            items.Items.Add(closeitem, 0);
        }



    }
}
