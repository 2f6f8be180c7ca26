/*
 * Builds an explorer panel with a wrapping button toolbar above two nested splitters: the outer
 * one holds the tree (or the list) beside the inner one, which holds the list above the details.
 * Setting Selection recomputes which toolbar commands are enabled and what their texts say. The
 * Update methods refresh the tree, the list and the details after records are deleted, changed or
 * added. Splitter positions are read from settings in the constructor and written back only in
 * Close, so Close must run for the layout to persist. Several toolbar buttons build a fresh
 * context menu on each click.
 */
using Eto.Drawing;
using Eto.Forms;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Navi.Profiles;
using BelviVo.Import;
using BelviVo.UI.Controls;
using BelviVo.UI.Dialogs;
using BelviVo.UI.Icons;
using BelviVo.UI.Xplorer.Dialogs;
using IsAllowed = kG.Feature;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BelviVo.UI.Xplorer
{
    public class XplorerControlWithToolbar : TableLayout, IControl
    {
        /// <summary>
        /// The layouts SetPanelsDistribution can switch between: tree beside the list-over-details,
        /// details alone, or the list beside the details without the tree.
        /// </summary>
        public enum XplorerPanelsMode { Normal, DetailsOnly, ListDetailsSideBySide }

        /// <summary>
        /// _splitContainer1 is the outer horizontal splitter, and its Panel2 is always
        /// _splitContainer2. The inner splitter holds the list in Panel1 and DetailsControl in
        /// Panel2.
        /// </summary>
        Splitter _splitContainer1;
        Splitter _splitContainer2;
        WrappingGroupedButtonToolbar _toolbar;
        public TreeControl TreeControl;
        public ListControl ListControl;
        public DetailsControl DetailsControl;
        /// <summary>
        /// Backing field of Selection; assign through the property so the toolbar state is
        /// recomputed.
        /// </summary>
        Selection _selection;

        public StatusButtonEx ActiveTableCommand;
        public StatusButtonEx AddCommand;
        public StatusButtonEx RefreshCommand;
        public StatusButtonEx ImportCommand;
        public StatusButtonEx ShowTablesCommand;
        StatusButtonEx _arrangePanels;
        public CheckCommand ConnectedCheckCommand;
        Button _xplorerButton;
        /// <summary>
        /// Reads and writes the caption of the explorer button, which is the first button placed on
        /// the toolbar.
        /// </summary>
        public string Title { get => _xplorerButton.Text; set => _xplorerButton.Text = value; }

        public int Order { get; set; }
        public int UniqueId { get; private set; }

        /// <summary>
        /// The toolbar above the tree on the left and the list over the details on the right; the
        /// explorer button opens the connections menu, the splitters start where they were left.
        /// </summary>
        public XplorerControlWithToolbar()
        {
            // Commands must exist before the toolbar is built, because the toolbar takes their
            // Button objects directly.
            initCommands();

            _xplorerButton = new Button { Tag = "" };
            _xplorerButton.Click += connectButton_Click;
            // Button order here is the toolbar order. RefreshCommand and ConnectedCheckCommand are
            // created but not placed on this toolbar; they are reachable only through their public
            // fields.
            _toolbar = new WrappingGroupedButtonToolbar(0.85f, _xplorerButton, _arrangePanels.Button, ShowTablesCommand.Button, AddCommand.Button, ActiveTableCommand.Button, ImportCommand.Button);

            TreeControl = new TreeControl(this);
            ListControl = new ListControl(this);
            DetailsControl = new DetailsControl(this, null, null);

            // The inner splitter starts with only Panel2 set; SetPanelsDistribution fills Panel1
            // below. Both relative positions come from the settings that Close writes back.
            _splitContainer2 = new Splitter { Orientation = Orientation.Vertical, Panel2 = DetailsControl, RelativePosition = QvxApp.Settings.XPlorer.ListDetailsRelativePosition };
            _splitContainer1 = new Splitter { Orientation = Orientation.Horizontal, Panel2 = _splitContainer2, RelativePosition = QvxApp.Settings.XPlorer.TreeListRelativePosition };
            // Starting in the normal layout keeps the restored positions, because
            // SetPanelsDistribution changes only panels, visibility and minimum sizes.
            SetPanelsDistribution(XplorerPanelsMode.Normal);
            // Applies the per-group toolbar visibility from settings.
            UpdateToolbarSettings();

            Rows.Add(new TableRow(_toolbar));
            // ScaleHeight gives the splitter row all remaining height, while the toolbar row keeps
            // its own height.
            Rows.Add(new TableRow(_splitContainer1) { ScaleHeight = true });
        }

        /// <summary>
        /// Reassigns the splitter panels for the chosen mode. DetailsOnly hides the tree and the
        /// list and drops their minimum sizes to 0, so the details fill the area.
        /// ListDetailsSideBySide moves the list into the outer splitter and empties the inner
        /// Panel1, which detaches the tree and places the details beside the list. Normal restores
        /// the tree with a minimum of 50 and the list with a minimum of 100. Visible is set back to
        /// true in the other modes because DetailsOnly leaves these controls hidden.
        /// </summary>
        public void SetPanelsDistribution(XplorerPanelsMode p)
        {
            if (p == XplorerPanelsMode.DetailsOnly)
            {
                _splitContainer1.Panel1 = TreeControl;
                _splitContainer1.Panel1MinimumSize = 0;
                _splitContainer1.Panel1.Visible = false;
                _splitContainer2.Panel1 = ListControl;
                _splitContainer2.Panel1MinimumSize = 0;
                _splitContainer2.Panel1.Visible = false;
            }
            else if(p == XplorerPanelsMode.ListDetailsSideBySide)
            {
                _splitContainer1.Panel1 = ListControl;
                _splitContainer1.Panel1.Visible = true;
                _splitContainer1.Panel1MinimumSize = 50;
                _splitContainer2.Panel1 = null;
                _splitContainer2.Panel1MinimumSize = 0;
            }
            else
            {
                _splitContainer1.Panel1 = TreeControl;
                _splitContainer1.Panel1MinimumSize = 50;
                _splitContainer1.Panel1.Visible = true;
                _splitContainer2.Panel1 = ListControl;
                _splitContainer2.Panel1MinimumSize = 100;
                _splitContainer2.Panel1.Visible = true;
            }
        }
        public void ActiveChanged(bool a)
        {
        }

        /// <summary>
        /// Picks the starting node in order: the given uid, then the uid stored in settings as
        /// TreeCurrentUid, then the connection root. Only the root case passes true as the third
        /// argument of ExpandAndSelect.
        /// </summary>
        public async Task Init(UID content)
        {
            if (content == null)
            {
                content = UID.Create(QvxApp.Settings.XPlorer.TreeCurrentUid, QvxApp.DatabaseFactory);
            }

            if (content == null)
                await TreeControl.ExpandAndSelect(QvxApp.ConnectionManager.RootNodeUid, null, true);
            else await TreeControl.ExpandAndSelect(content, null, false);
        }
        /// <summary>
        /// Null when no selection has been set.
        /// </summary>
        public UID Content { get => Selection?.UidFirstItem; }
        /// <summary>
        /// Stores both splitter positions in settings so the next constructor restores them.
        /// </summary>
        public void Close()
        {
            QvxApp.Settings.XPlorer.ListDetailsRelativePosition = _splitContainer2.RelativePosition;
            QvxApp.Settings.XPlorer.TreeListRelativePosition = _splitContainer1.RelativePosition;
        }
        public void SetFocus()
        {
        }
        /// <summary>
        /// Refreshes the tree from the parent of the deleted selection, then tries to refresh the
        /// list for the deleted selection itself. When that RefreshList returns false, the list is
        /// refreshed for the parent instead.
        /// </summary>
        public async Task UpdateAfterDelete(Selection selection)
        {
            var parentselection = selection.Parent;
            await TreeControl.Refresh(parentselection, true);
            if (!await ListControl.RefreshList(selection, null, true))
                await ListControl.RefreshList(parentselection, null, true);
        }
        /// <summary>
        /// Does nothing when the selection is marked new, or when the change came from the tree
        /// control itself. Otherwise the tree and the list are refreshed on the UI thread through
        /// Application.Instance.Invoke. The details are also updated unless they are where the
        /// change came from.
        /// </summary>
        public async Task UpdateAfterChange(Selection selection, Control control, WhatsChanging changed)
        {
            if (!selection.IsNewMark && !TreeControl._tree.Equals(control))
                await Eto.Forms.Application.Instance.Invoke(async () =>
                {
                    await TreeControl.Refresh(selection);
                    await ListControl.RefreshList(selection);
                    if (control != DetailsControl)
                        DetailsControl.UpdateSelection(selection);
                });
        }
        /// <summary>
        /// When the selection is the parent of the new data, that node's branch is refreshed;
        /// otherwise its parent's branch is. The list is refreshed for the selection with false as
        /// the third argument, and for the parent with true if that returns false.
        /// </summary>
        public async Task UpdateAfterNew(Selection selection, bool selectionisparentofnewdata)
        {
            if (selectionisparentofnewdata)
                await TreeControl.Refresh(selection, true);
            else
                await TreeControl.Refresh(selection.Parent, true);
            if (!await ListControl.RefreshList(selection, null, false))
                await ListControl.RefreshList(selection.Parent, null, true);
        }

        /// <summary>
        /// Refreshes only the list for the current selection, leaving the tree and the details
        /// unchanged.
        /// </summary>
        public async Task UpdateAfterUnitsChange()
        {
            await ListControl.RefreshList(Selection, null, true);
        }

        /// <summary>
        /// Every assignment, even of the same value, calls updateButtons, which reads the new
        /// value.
        /// </summary>
        public Selection Selection
        {
            get => _selection;
            set { _selection = value; updateButtons(); }
        }

        /// <summary>
        /// For style, point, file and image marks, the tree expands the mark's parent uid with the
        /// mark as the second argument, and the list takes focus. Any other datatype is expanded by
        /// its own uid, and the tree takes focus. Focus moves only when ExpandAndSelect returns
        /// true.
        /// </summary>
        public async Task SelectMark(IMarkEx markex)
        {
            try
            {
                var uid = UID.Create(markex);
                if (markex.Datatype == EnumsConsts.eDatatypes.Style
                    || markex.Datatype == EnumsConsts.eDatatypes.Point
                    || markex.Datatype == EnumsConsts.eDatatypes.File
                    || markex.Datatype == EnumsConsts.eDatatypes.Image)
                {
                    if (await TreeControl.ExpandAndSelect(uid.Parent, markex, false))
                        ListControl._list.Focus();
                }
                else
                {
                    if (await TreeControl.ExpandAndSelect(uid, null, false))
                        TreeControl._tree.Focus();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Finds the node to expand: a point mark with a non-null Parent uses that parent object,
        /// and any other mark uses the parent of its own uid. The mark is handed to
        /// ExpandAndSelect, and on success the list takes focus if it exists.
        /// </summary>
        public async Task SelectMarkInParent(IMarkEx markex)
        {
            try
            {
                UID uid;
                var parent = (markex as IMarkPointEx)?.Parent;
                if (parent != null)
                    uid = UID.Create(parent);
                else
                    uid = UID.Create(markex).Parent;
                if (await TreeControl.ExpandAndSelect(uid, markex, false))
                    ListControl._list?.Focus();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Creates only the active-table command; initCommands calls it last.
        /// </summary>
        void initActiveTable()
        {
            ActiveTableCommand = new StatusButtonEx(ActiveTableCommand_Click)
            {
                Text = AppResources.ActiveTableActivate,
                Image = IconFactory.GetIcon(Icons.IconFactory.ActiveTable32Png),
                ToolbarGroup = "Table",
                Allowed = IsAllowed.WriteableDbs
            };
        }
        /// <summary>
        /// Swaps Selection to the given mark so the active-table command acts on it, then restores
        /// the previous selection. Both assignments go through the property, so the toolbar state
        /// is recomputed twice.
        /// </summary>
        public void SetActiveTable(IMarkEx markex)
        {
            var s = Selection;
            Selection = new Selection(markex);
            QvxApp.XplorerManager.ActiveInstance.ActiveTableCommand.Execute();
            Selection = s;
        }
        /// <summary>
        /// Marks the button checked, makes the first selected mark the default table and receives
        /// the previous default back. When the old and new defaults differ, both go into one
        /// selection so the tree and the list refresh them together. When they are the same,
        /// nothing is refreshed.
        /// </summary>
        async void ActiveTableCommand_Click(object sender, EventArgs e)
        {
            ActiveTableCommand.Button.Status = StatusButton.eStatus.Checked;
            try
            {
                var to = Selection.MarkExFirstItem;
                var from = DefaultTables.SetNewDefaultTable(to);
                if (!from.IsSame(to))
                {
                    var sel = new Selection
                    {
                        to,
                        from
                    };
                    await TreeControl.Refresh(sel);
                    await ListControl.RefreshList(sel, null, true);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The command is enabled only for a single-category selection and only when the selection
        /// is of basic database mark categories. It is highlighted green when that category is the
        /// current default table, and the tooltip names its datatype. Any other selection,
        /// including null, resets the button and disables it.
        /// </summary>
        void updateActiveTableCommand()
        {
            if (Selection != null && Selection.IsSingleCategorie)
            {
                ActiveTableCommand.Enabled = Selection.IsBasicDatabaseMarkCategories;
                ActiveTableCommand.Button.Status = DefaultTables.Match(Selection.MarkExFirstItem) ? StatusButton.eStatus.HighlightedGreen : StatusButton.eStatus.Normal;
                ActiveTableCommand.Button.ToolTip = string.Format(AppResources.ActiveTableTooltip, DbHelper.DatatypesToString(Selection.CategorieDatatype));
            }
            else
            {
                ActiveTableCommand.Button.Status = StatusButton.eStatus.Normal;
                ActiveTableCommand.Enabled = false;
            }
        }

        /// <summary>
        /// Creates the toolbar and menu commands. The ToolbarGroup strings must match the names
        /// used in UpdateToolbarSettings, because visibility is switched per group.
        /// </summary>
        void initCommands()
        {
            _arrangePanels = new StatusButtonEx(ArrangePanels_Click)
            {
                Image = IconFactory.GetIcon(Icons.IconFactory.ArrangeXPlorerPanels32Png),
                ToolTip = "Arrange panels (Show/Hide Table list)",
                ToolbarGroup = "Table List",
                AllowedInitially = IsAllowed.OnlyQvNotEr
            };

            ShowTablesCommand = new StatusButtonEx(ShowTablesCommand_Click)
            {
                Image = IconFactory.GetIcon(Icons.IconFactory.ShowTables32Png),
                ToolTip = LanraVia.Localization.AppResources.ActiveTableShortcut,
                ToolbarGroup = "Table List"
            };

            AddCommand = new StatusButtonEx(AddCommand_Click)
            {
                Shortcut = CommandManager.ControlKey | Keys.N,
                Image = IconFactory.GetIcon(Icons.IconFactory.AddM32Png),
                ToolbarGroup = "Table",
                Allowed = IsAllowed.WriteableDbs
            };

            // Starts disabled. updateButtons enables it only for a single folder or a single
            // category, and only with write access.
            ImportCommand = new StatusButtonEx(ImportCommand_Click)
            {
                Text = "Datei importieren, " + AppResources.Fill,
                Enabled = false,
                Image = IconFactory.GetIcon(Icons.IconFactory.ImportFromFile32Png),
                ToolbarGroup = "Data",
                Allowed = IsAllowed.WriteableDbs
            };

            ConnectedCheckCommand = new CheckCommand(ConnectedCheckCommand_Click)
            {
                MenuText = AppResources.CloudConnected
            };

            RefreshCommand = new StatusButtonEx(RefreshCommand_Click)
            {
                Text = AppResources.TextRefresh,
                Image = IconFactory.GetIcon(Icons.IconFactory.Reload16KPng)
            };

            initActiveTable();
        }
        /// <summary>
        /// All three groups follow the same XplorerDefault setting, so they are shown or hidden
        /// together. Call this again after the toolbar settings change.
        /// </summary>
        public void UpdateToolbarSettings()
        {
            var settings = QvxApp.Settings.Toolbars;
            _toolbar.SetToolbarButtonVisibility("Table", settings.XplorerDefault);
            _toolbar.SetToolbarButtonVisibility("Table List", settings.XplorerDefault);
            _toolbar.SetToolbarButtonVisibility("Data", settings.XplorerDefault);
        }
        /// <summary>
        /// Copies the check state to the selected tree item when that item is a
        /// ListPresenterTreeItem; any other selection is left untouched.
        /// </summary>
        void ConnectedCheckCommand_Click(object sender, EventArgs e)
        {
            if (TreeControl._tree.SelectedItem is ListPresenterTreeItem selected)
            {
                selected.Connected = ConnectedCheckCommand.Checked;
            }
        }

        /// <summary>
        /// Builds a menu with the default table of six datatypes, skipping any datatype for which
        /// GetDefaultTableForMenu returns null. Each item shows the tuple's text and, when chosen,
        /// asks the explorer manager to show the tuple's mark. The menu opens at the sender
        /// control.
        /// </summary>
        void SetActiveTableCommand_Click(object sender, EventArgs e)
        {
            var menu = new ContextMenuEx();
            var defaultTables = new List<Tuple<string, IMarkEx>>
                {
                    DefaultTables.GetDefaultTableForMenu(EnumsConsts.eDatatypes.Point),
                    DefaultTables.GetDefaultTableForMenu(EnumsConsts.eDatatypes.Polyline),
                    DefaultTables.GetDefaultTableForMenu(EnumsConsts.eDatatypes.Polygon),
                    DefaultTables.GetDefaultTableForMenu(EnumsConsts.eDatatypes.Route),
                    DefaultTables.GetDefaultTableForMenu(EnumsConsts.eDatatypes.Legend),
                    DefaultTables.GetDefaultTableForMenu(EnumsConsts.eDatatypes.File),
                };
            foreach (var kv in defaultTables)
            {
                if (kv == null) continue;
                // The local function captures this iteration's kv, so each menu item shows its own
                // table.
                async void kv_Command(object s, EventArgs e1) => await QvxApp.XplorerManager.ShowSomething(kv.Item2);
                var menuitem = new ButtonMenuItem { Text = kv.Item1, Command = new Command(kv_Command) };
                menu.Items.Add(menuitem);
            }
            menu.Show(sender as Control);
        }

        /// <summary>
        /// Takes one of three paths for the current selection. A single file category opens the map
        /// dialog and shows info for the files picked. Any other single category creates a record
        /// named by NewRecord, gives a route the navigation profile from settings and opens the
        /// new-info dialog. Everything else opens the add dialog, whose OK callback refreshes
        /// through the command manager with the selection as the parent of the new data.
        /// </summary>
        private async void AddCommand_Click(object sender, EventArgs e)
        {
            try
            {
                {
                    if (Selection.IsSingleCategorie && Selection.CategorieDatatype == EnumsConsts.eDatatypes.File)
                    {
                        var files = await AddMap.Dialog(Selection);
                        // The test is false for both null and an empty list, so nothing is shown
                        // when no file comes back.
                        if (files?.Count > 0)
                        {
                            var s = string.Format(AppResources.NewMarkHint, DbHelper.DatatypeToString(Selection.CategorieDatatype));
                            QvxApp.XplorerManager.InfoDialogs.ShowInfo(files, null, s, typeof(MapInfoPage), null, null, null);
                        }
                        return;
                    }
                    if (Selection.IsSingleCategorie)
                    {
                        var name = DbHelper.NewRecord(Selection.CategorieDatatype);
                        var newmark = DbHelper.NewMark(Selection.MarkFirstItem as Categorie, name, null);
                        if (newmark is Route)
                            (newmark as Route).Profile = new Profile(QvxApp.Settings.Navi.ProfileFlags, QvxApp.Settings.Navi.RouterDb, QvxApp.Settings.Navi.Truck);
                        var sel = DbHelper.NewMarkEx(newmark, Selection.DestViewmodel);
                        var name2 = string.Format(AppResources.NewMarkHint, DbHelper.DatatypeToString(sel.Datatype));

                        // The closing callback does nothing.
                        Action onClosingForm = () => { };
                        QvxApp.XplorerManager.InfoDialogs.NewInfo(sel, null, name2, null, null, onClosingForm);
                        return;
                    }
                }

                Action<Selection> onNewRecordOK = async (Selection s) =>
                {
                    await QvxApp.CommandManager.UpdateAfterNew(s, true);
                };
                await Dialogs.Add.ShowDialog(Selection, onNewRecordOK);
            }
            catch (Exception) { }
        }

        async void ImportCommand_Click(object sender, EventArgs e)
        {
            // Passes the current selection to the import dialogs; the button is enabled only for
            // single folders and categories.
            await ImportDialogs.Import(Selection);
        }

        /// <summary>
        /// Clears the cached children of the selected tree item and reloads it, then runs
        /// UpdateAfterNew with that item as the parent so the tree and the list refresh. Nothing
        /// happens when the selected item is not a ListPresenterTreeItem.
        /// </summary>
        async void RefreshCommand_Click(object sender, EventArgs e)
        {
            if(TreeControl._tree.SelectedItem is ListPresenterTreeItem selected)
            {
                selected.Children.Clear();
                TreeControl._tree.ReloadItem(selected, true);
                await UpdateAfterNew(new Selection(selected.MarkEx), true);
            }
        }

        /// <summary>
        /// Recomputes the toolbar state on the UI thread, and returns at once while the manager has
        /// no active instance.
        /// </summary>
        void updateButtons()
        {
            if(QvxApp.XplorerManager.ActiveInstance==null)
            {
                return;
            }

            Eto.Forms.Application.Instance.Invoke(() =>
            {

                // Each command is first reset to disabled, so only the branches below can turn it
                // on. The remove-connection command belongs to the connection manager and is
                // re-evaluated only for connection selections.
                QvxApp.ConnectionManager.RemoveConnectionCommand.Enabled = false;
                AddCommand.SetAllowed(QvxApp.ActualVersion);
                AddCommand.Enabled = false;
                ImportCommand.Enabled = false;

                updateActiveTableCommand();
                // Only the first matching branch runs. Folders always enable Add, while Import
                // needs write access. Databases enable Add only when writable and not cloud, FTP
                // or file. Categories need write access for both Add and Import. Among other
                // selections, only a polygon enables Add, offering a new style.
                if (Selection is Selection s && s.Count > 0)
                {
                    var isallowedwrite = Selection.IsWritable;
                    if (Selection.IsConnection)
                    {
                        QvxApp.ConnectionManager.UpdateRemoveButton(Selection.MarkExFirstItem);
                    }

                    if (Selection.IsSingleFolder)
                    {
                        ImportCommand.Enabled = isallowedwrite;
                        ImportCommand.ToolTip = AppResources.FillDatabase + AppResources.DatabaseText + ".";
                        AddCommand.Enabled = true;
                        AddCommand.MenuText = DbHelper.NewRecord(EnumsConsts.eDatatypes.Database) + ".";
                    }
                    else if (Selection.IsSingleDatabase)
                    {
                        var canadd = !Selection.IsCloudOrFtpOrFile;
                        AddCommand.Enabled = canadd && isallowedwrite;
                        AddCommand.MenuText = DbHelper.NewRecord(Selection.Datatype) + ".";
                    }
                    else if (Selection.IsSingleCategorie)
                    {
                        AddCommand.Enabled = isallowedwrite;
                        AddCommand.MenuText = DbHelper.NewRecord(Selection.CategorieDatatype) + ".";
                        ImportCommand.ToolTip = AppResources.FillDatabase + DbHelper.DatatypesToString(Selection.CategorieDatatype) + ".";
                        ImportCommand.Enabled = isallowedwrite;
                    }
                    else 
                    {
                        switch (Selection.Datatype)
                        {
                            case EnumsConsts.eDatatypes.Point:
                                break;
                            case EnumsConsts.eDatatypes.Polygon:
                                AddCommand.Enabled = isallowedwrite;
                                AddCommand.MenuText = DbHelper.NewRecord(EnumsConsts.eDatatypes.Style) + ".";
                                break;
                            case EnumsConsts.eDatatypes.Polyline:
                                break;
                        }
                    }
                }
                // The tooltip copies MenuText, which keeps its last value when no branch above set
                // a new one.
                AddCommand.ToolTip = AddCommand.MenuText;
            });
        }

        /// <summary>
        /// Builds the three-entry layout menu anew on each click. The entry labelled Left &amp;
        /// Right selects Normal, Details Only selects DetailsOnly, and Top &amp; Left selects
        /// ListDetailsSideBySide.
        /// </summary>
        void ArrangePanels_Click(object sender, EventArgs e)
        {
            var arrangeLayoutLeftRight = new PopupMenuCommandEx(ArrangeLayoutLeftRight_Click)
            {
                Text = AppResources.Left + " & " + AppResources.Right,
                Image = IconFactory.GetIcon(Icons.IconFactory.ArrangeXPlorerPanels32Png),
                AllowedInitially = IsAllowed.WriteableDbs,
                Enabled = true
            };

            var arrangeLayoutDetailsOnly = new PopupMenuCommandEx(ArrangeLayoutDetailsOnly_Click)
            {
                Text = "Details " + AppResources.Only,
                Image = IconFactory.GetIcon(Icons.IconFactory.LayoutPanelsDetailsOnly32Png),
                AllowedInitially = IsAllowed.WriteableDbs,
                Enabled = true
            };


            var arrangeLayoutTopLeft = new PopupMenuCommandEx(ArrangeLayoutTopLeft_Click)
            {
                Text = AppResources.Top + " & " + AppResources.Left,
                Image = IconFactory.GetIcon(Icons.IconFactory.LayoutPanelsListRightAndBelowOr32Png),
                AllowedInitially = IsAllowed.WriteableDbs,
                Enabled = true
            };

            var contextmenu = new ContextMenuEx();
            contextmenu.Items.Add(arrangeLayoutLeftRight, 0);
            contextmenu.Items.Add(arrangeLayoutDetailsOnly, 0);
            contextmenu.Items.Add(arrangeLayoutTopLeft, 0);
            contextmenu.Show(_arrangePanels.Button);
        }

        private void ArrangeLayoutLeftRight_Click(object sender, EventArgs e)
        {
            SetPanelsDistribution(XplorerPanelsMode.Normal);
        }

        private void ArrangeLayoutDetailsOnly_Click(object sender, EventArgs e)
        {
            SetPanelsDistribution(XplorerPanelsMode.DetailsOnly);
        }

        private void ArrangeLayoutTopLeft_Click(object sender, EventArgs e)
        {
            SetPanelsDistribution(XplorerPanelsMode.ListDetailsSideBySide);
        }

        /// <summary>
        /// Opens the same default-table menu as SetActiveTableCommand_Click, anchored at this
        /// button.
        /// </summary>
        void ShowTablesCommand_Click(object sender, EventArgs e)
        {
            SetActiveTableCommand_Click(sender, e);
        }

        /// <summary>
        /// Opens a menu of the connection manager's add-connection, FTP server and remove commands,
        /// followed by a collapse-all item handled here.
        /// </summary>
        void connectButton_Click(object sender, EventArgs e)
        {
            var b = sender as Button;
            var contextmenu = new ContextMenuEx();
            contextmenu.Items.Add(QvxApp.ConnectionManager.AddFolderConnectionCommand.CreateMenuItem());
            contextmenu.Items.Add(QvxApp.ConnectionManager.AddCloudConnectionCommand.CreateMenuItem());
            contextmenu.Items.Add(QvxApp.ConnectionManager.AddFtpConnectionCommand.CreateMenuItem());
            contextmenu.Items.Add(new SeparatorMenuItem());
            contextmenu.Items.Add(QvxApp.ConnectionManager.FtpServerCommand.CreateMenuItem());
            contextmenu.Items.Add(new SeparatorMenuItem());
            contextmenu.Items.Add(QvxApp.ConnectionManager.RemoveConnectionCommand.CreateMenuItem());

            var menuitem = new ButtonMenuItem { Text = AppResources.TextCollapseAll };
            menuitem.Click += CollapseAll_Click;
            contextmenu.Items.Add(new SeparatorMenuItem());
            contextmenu.Items.Add(menuitem);
            contextmenu.Show(b);

        }

        /// <summary>
        /// Collapses only the first-level items of the tree.
        /// </summary>
        void CollapseAll_Click(object sender, EventArgs e)
        {
            TreeControl._tree.CollapseAllFirstLevelItems();
        }
    }
}
