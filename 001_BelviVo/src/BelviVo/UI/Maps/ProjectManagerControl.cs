/*
 * Builds a side panel that shows, for each open map window, a tree of the marks loaded in it,
 * grouped either by datatype or by data source, with an internal-layer node first under each
 * window. RefreshDisplay rebuilds the whole tree on the UI thread from the maps manager, and
 * reuses node objects through a cache keyed by name and window id, so nodes survive across
 * rebuilds. Change notifications coming in through UpdateAfterChange and its siblings either
 * reselect items or trigger that rebuild. A single static Instance holds the current project; its
 * name shows in a label, with an asterisk while Dirty is set, and saving writes the maps' items
 * into it or opens a new-info dialog. Selecting in the tree drives highlighting in the active map
 * and, when the draw-only-selected button is checked, limits which marks count as selectable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Eto.Forms;

using Eto.Drawing;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using BelviVo.UI.Controls;
using BelviVo.UI.Xplorer;
using SylaNor.Maps;
using LanraVia.DragDrop;
using LanraVia.Maps;
using static LanraVia.Db.DbExtensions;

using Command = Eto.Forms.Command;
using MenuItem = Eto.Forms.MenuItem;
using SeparatorMenuItem = Eto.Forms.SeparatorMenuItem;
using static BelviVo.UI.Xplorer.PresenterExtensions;
using static LanraVia.Db.EnumsConsts;
using eToolbar = kG.Feature;
using World = SylaNor.Maps.World;

namespace BelviVo.UI.Maps
{
  public partial class ProjectManagerControl : TableLayout, kG.ISelectionUpdater, IPresenterExtra, IControl, IDragDrop
  {
    /// <summary>
    /// Name given to the internal-layer category node of every map window; it is static, so all
    /// instances share it, and each rebuild resets it.
    /// </summary>
    internal static string _internal = "#Internal#";
    public static ProjectManagerControl Instance  { get; set; }
    /// <summary>
    /// Created on first access with the application's maps manager and stored in Instance, so later
    /// reads return the same panel.
    /// </summary>
    public static ProjectManagerControl InstanceCreate { get => Instance ?? (Instance = new ProjectManagerControl(QvxApp.MapsManager)); }
    /// <summary>
    /// Shows or hides the panel in the main window's right slot and sets the toolbar check button
    /// to match.
    /// </summary>
    public static void InstanceChange(bool b) { QvxApp.MainWindow.ShowPanel(MainWindowLayoutPosition.Right, nameof(ProjectManagerControl), b); QvxApp.MainWindow.ProjectManagerCheckButton.SetCheckedSilently(b); }
    public int UniqueId { get; private set; }

    private ListPresenter _tree;

    private MapsManager _mapsManager;
    /// <summary>
    /// Key is mark name + "#" + map window UniqueId, plus "#" + datatype for category nodes, e.g.
    /// "Roads#3#track", so the same name in two windows gets two nodes.
    /// </summary>
    private Dictionary<string, PmTreeGridItem> _treenodeCache = new Dictionary<string, PmTreeGridItem>();
    /// <summary>
    /// While true, RefreshDisplay returns at once; leaving suspension triggers one rebuild.
    /// </summary>
    private bool _suspended;
    /// <summary>
    /// When checked, only marks selected in this tree count as selectable (see
    /// SelectableInPmUiInternal).
    /// </summary>
    private CheckButtonEx _editSelectedInPmOnly;
    /// <summary>
    /// Marks highlighted by the last tree selection, kept so their style can be restored before the
    /// next highlight.
    /// </summary>
    private Selection _prevSelection = new Selection();
    private Label _projectLabel;
    ProjectEx _project = null;
    private bool _dirty = false;

    /// <summary>
    /// The panel: its button bar above the tree of the map windows and their layers.
    /// </summary>
    public ProjectManagerControl(MapsManager mapsManager)
    {
      _mapsManager = mapsManager;
      _tree = new ListPresenter(SelectionCreator.TreegridView, this, this, true, true, false, null, _tree_DataStoreChanged) { ShowHeader = false };
      _tree.Columns.Add(new PresenterGridColumn { DataCell = new CheckboxImageTextCell(), HeaderText = "Data" });
      Rows.Add(new TableRow(CreateButtons()));
      Rows.Add(new TableRow(_tree) { ScaleHeight = true });
      // CreateButtons must run before this, because the rebuild may update _projectLabel through
      // Dirty.
      RefreshDisplay();
    }

    /// <summary>
    /// Row formatting: selected rows keep their normal colours, and rows belonging to a map window
    /// other than the active one are drawn gray.
    /// </summary>
    private void _tree_DataStoreChanged(object sender, GridCellFormatEventArgs e)
    {
      if (_tree.SelectedItems.Contains(e.Item))
        return;
      var treeGridItem = e.Item as PmTreeGridItem;
      if (QvxApp.MapsManager.Active.UniqueId != treeGridItem.MapcontrolId)
        e.ForegroundColor = Colors.Gray;
    }

    public void LocationChanged(LocationArea la) { }

    /// <summary>
    /// Any delete rebuilds the whole tree rather than removing single nodes.
    /// </summary>
    public async Task UpdateAfterDelete(Selection selection) // delete is not included in ChangeWay enum
    {
      RefreshDisplay();
    }
    /// <summary>
    /// Visibility changes rebuild the tree. Project selections refresh CurrentProject only when it
    /// is among them. Database marks (or any mark in datatype mode) are selected in place.
    /// Everything else rebuilds.
    /// </summary>
    public async Task UpdateAfterChange(Selection selection, Control exceptMe, WhatsChanging whatschanging)
    {
      if (whatschanging == WhatsChanging.Visibility)
      {
        RefreshDisplay();
      }
      else if (selection.IsProjects)
      {
        if (selection.Find(m => m.IsSame(CurrentProject)) != null)
          CurrentProject = selection.MarkExFirstItem as ProjectEx;
      }
      else if (selection.IsBasicDatabaseMark || QvxApp.Settings.Maps.PMTreemodeDatatype)
      {
        await _tree.SelectSelection(selection);

        foreach (var markEx in selection.Where(m => m.IsPoiSource()))
        {
          // POI category rows hold their own MarkEx, so the changed source mark is pushed down to
          // them; a source not found in the tree gives null and is skipped.
          var pmItem = _tree.GetTreeItemFromMarkEx(markEx, false)?.Result;
          if (pmItem != null)
            foreach (ListPresenterItem child in pmItem.Children)
              child.MarkEx = markEx;
        }
      }
      else
        RefreshDisplay();
    }
 

    /// <summary>
    /// A new item is handled like a change that alters nothing.
    /// </summary>
    public async Task UpdateAfterNew(Selection selection, bool selectInTree)
    {
      await UpdateAfterChange(selection, null, WhatsChanging.Nothing);
    }

    /// <summary>
    /// Returns the cached node for this mark and window, creating it on first use, and normally
    /// empties its children so the caller can refill them.
    /// </summary>
    PmTreeGridItem UpdateNode(IMarkEx markex, MapControlWithToolbar mapcontrol, PmTreeGridItem parentnode = null)
    {
      var nodeindex = markex.Mark.Name+"#"+ mapcontrol.UniqueId.ToString();
      if (markex is CatEx)
        nodeindex += "#" + (markex.Mark as Categorie).Datatype.ToString();
      if (!_treenodeCache.ContainsKey(nodeindex))
        _treenodeCache.Add(nodeindex, new PmTreeGridItem(markex) {Expanded = nodeindex != _internal, MapcontrolId = mapcontrol.UniqueId});
      var node = _treenodeCache[nodeindex];
      // Children are kept when the node is already under the given parent in this rebuild: in
      // datasource mode a sequence A, B, A finds A's node already under root the second time and
      // appends to it instead of wiping it.
      if (parentnode == null || !parentnode.Children.Contains(node))
        node.Children.Clear();
      return node;
    }

    public void Suspend(bool b)
    {
      if (b != _suspended)
      {
        _suspended = b;
        if (!_suspended)
          RefreshDisplay();
      }
    }

    internal void TreeReload()
    {
      _tree.ReloadData();
    }
    /// <summary>
    /// Rebuilds the tree inside Application.Instance.Invoke. For each window it adds a folder node
    /// titled with the window title, an internal node, then one group per datatype, sorts the
    /// children by SortName (culture-aware, case-insensitive) and expands the root. The new
    /// collection is then assigned to DataStore in one step.
    /// </summary>
    internal void RefreshDisplay()
    {
      if (_suspended)
        return;
      Application.Instance.Invoke(() =>
      {
        var root = new TreeGridItemCollection();
        _internal = "#Internal#"; // make sure it does not remain empty when assigning to cache
        
        // Top-level count before the rebuild, one per map window; a change (e.g. opening a second
        // window, 1 to 2) marks the project as unsaved.
        var initialCount = _tree.DataStore?.Count ?? 0;
        foreach (var mapcontrol in _mapsManager)
        {
          var rootproject = new FolderEx(new FolderItem() { Name = mapcontrol.Title }, QvxApp.DatabaseFactory);
          var rootnode = UpdateNode(rootproject, mapcontrol);
          root.Add(rootnode);
          // The internal node has no checkbox; it gathers internal marks that StandardMaps allows
          // into the panel.
          var internalnode = UpdateNode(new CatEx(new Categorie() { Datatype = 0, Name = _internal, Flags = int.MinValue }), mapcontrol);
          internalnode.CheckBoxVisible = false;
          rootnode.Children.Add(internalnode);

          // Each call appends its groups to rootnode; the sort below decides their final order.
          AddLabelsToTree(eDatatypes.poi, mapcontrol, rootnode, internalnode);
          AddLabelsToTree(eDatatypes.track, mapcontrol, rootnode, internalnode);
          AddLabelsToTree(eDatatypes.route, mapcontrol, rootnode, internalnode);
          AddLabelsToTree(eDatatypes.waypoint, mapcontrol, rootnode, internalnode);
          AddLabelsToTree(eDatatypes.photo, mapcontrol, rootnode, internalnode);
          AddLabelsToTree(eDatatypes.queryresult, mapcontrol, rootnode, internalnode);
          AddLabelsToTree(eDatatypes.waypoint_shared, mapcontrol, rootnode, internalnode);
          AddLabelsToTree(eDatatypes.selection, mapcontrol, rootnode, internalnode);
          //sort
          rootnode.Children.Sort((x, y) => string.Compare((x as PmTreeGridItem).SortName, (y as PmTreeGridItem).SortName, StringComparison.CurrentCultureIgnoreCase));
          rootnode.Expanded = true;
        }
        // While the panel has focus, the command manager is told to recompute its state from this
        // panel.
        if (this.HasFocus)
          QvxApp.CommandManager.UpdateAfterSelectionChanged(null, this, SelectionCreator.AppInterface);
        try
        {
          _tree.DataStore = root;
        }
        catch (Exception dd) { }

        // Only a change in the number of map windows sets Dirty here; changes deeper in the tree
        // do not.
        if ((_tree.DataStore?.Count ?? 0) != initialCount)
          Dirty = true;
      });

    }

    /// <summary>
    /// Adds one datatype's loaded marks of a window. Waypoints exclude shared locations and Id 0;
    /// photo keeps Photo marks; queryresult keeps Id 0 marks; waypoint_shared keeps only shared
    /// waypoints; other types are unfiltered. An exception leaves this datatype's group partial
    /// while the remaining calls still run.
    /// </summary>
    void AddLabelsToTree(eDatatypes datatype, MapControlWithToolbar mapcontrol, PmTreeGridItem rootnode, PmTreeGridItem internalnode)
    {
      try
      {
        var list = mapcontrol.GetLoadedMarks(datatype);
        if (datatype == (eDatatypes.waypoint))
          list = list.Where(w => (w.Mark is Waypoint && !(w.Mark as Waypoint).IsSharedLocation && w.Mark.Id != 0)).ToList();
        else if (datatype == eDatatypes.photo)
          list = list.Where(w => (w.Mark is Photo)).ToList();
        else if (datatype == eDatatypes.queryresult)
          list = list.Where(w => (w.Mark.Id == 0)).ToList();
        else if (datatype == eDatatypes.waypoint_shared)
          list = list.Where(w => (w.Mark is Waypoint && (w.Mark as Waypoint).IsSharedLocation)).ToList();
        
        // For a POI source, adds one row per POI category except IsQVWP ones; with no categories
        // loaded, no rows are added.
        Action<PmTreeGridItem, IMarkEx> addsubnodes = (parentnode, markex) => {
          if (markex.IsPoiSource())
          {
            var cats = (markex as MapEx).PoiSource.PoiCategories; //only poi categories
            if (cats == null)
              return; // this can happen if there is no po-data available and,apparently,  the poi manager is unable to load cats
            foreach (var cat in cats)
            {
              if (cat.IsQVWP) continue;
              parentnode.Children.Add(new PmCatTreeGridItem(markex, cat) { MapcontrolId = mapcontrol.UniqueId });
            }
          }
        };
        // Internal marks go under the internal node only when InternalIncludePm allows them; all
        // others go under the parent with their POI category rows.
        Action<PmTreeGridItem, IMarkEx> addlabels = (parentnode, markex) => {
          var childnode = new PmTreeGridItem(markex) {MapcontrolId = mapcontrol.UniqueId};
          if(StandardMaps.IsInternal(markex.Mark))
          {
            if(StandardMaps.InternalIncludePm(markex.Mark))
              internalnode.Children.Add(childnode);
          }
          else
          { 
            parentnode.Children.Add(childnode); 
            addsubnodes(childnode, markex); 
          }
        };

        if (list.Count > 0)
        {
          //datatype group
          if (QvxApp.Settings.Maps.PMTreemodeDatatype)
          {
            // Datatype mode: one group node per datatype, named by DatatypesToString, with marks
            // in Layer order; it is added only if some non-internal mark landed in it.
            var poinode = UpdateNode(new CatEx((new Categorie() { Datatype = datatype, Name = DbHelper.DatatypesToString(datatype)})), mapcontrol);
            foreach (var markex in list.OrderBy(m => m.Mark.Layer).ToList())
              addlabels(poinode, markex);
            if (poinode.Children.Count > 0)
              rootnode.Children.Add(poinode);
          }
          //datasource group
          else
          {
            var prevName = string.Empty;
            PmTreeGridItem datasourcenode = null;
            // Datasource mode: sorting by UID string keeps marks of one source together, and
            // consecutive marks with the same catname share a single group node.
            foreach (var markex in list.OrderBy(m => UID.Create(m).ToString()).ToList())
            {
              var childnode = new PmTreeGridItem(markex) {MapcontrolId = mapcontrol.UniqueId};
              if (StandardMaps.IsInternal(markex.Mark))
              {
                if (StandardMaps.InternalIncludePm(markex.Mark))
                  internalnode.Children.Add(childnode);
              }
              else
              {
                // Marks with a viewmodel are grouped by database name; marks without one are
                // grouped by their Source plus the "new" text, shown with the memostuff datatype.
                var catname = markex.Viewmodel != null ? DbHelper.GetDatabaseName(markex, false) : markex.Mark.Source + ": " + AppResources.AppBarNewText;
                var catdatatype = markex.Viewmodel != null ? markex.Datatype : eDatatypes.memostuff; // only for labels with viewmodel we want to indicate the database
                if (catname != prevName)
                {
                  //datasource
                  datasourcenode = UpdateNode(new CatEx(new Categorie() { Datatype = catdatatype, Name = catname }), mapcontrol, rootnode);
                  prevName = catname;
                  if (!rootnode.Children.Contains(datasourcenode))
                    rootnode.Children.Add(datasourcenode);
                }
                datasourcenode.Children.Add(childnode);
                addsubnodes(childnode, markex);
              }
            }
          }
        }
      }
      catch (Exception e){}
    }

    Control CreateButtons()
    {
      // The menu is rebuilt on every click, so Enabled and Checked reflect the state at that
      // moment.
      var pmbutton = ToolbarExExtensions.CreateButton(null, "project_menu", "btn_project_menu");
      pmbutton.Click += async (a, b) =>
      {
        ContextMenuEx menu = new ContextMenuEx();
        var opendbcommand = new PopupMenuCommandEx(async (s, e) => await QvxApp.XplorerManager.ShowSomething(CurrentProject))
          { Text = AppResources.TextShowInDb, AllowedInitially = eToolbar.Projects, Enabled = CurrentProject != null };
        // Items are inserted at index 0, so the final order is reversed: after open, save and new
        // the menu reads new, save, show-in-db.
        menu.Items.Add(opendbcommand, 0);

        var savecommand = new PopupMenuCommandEx((s, e) => SaveProject_clicked()) { Text =  AppResources.AppBarSaveText, AllowedInitially = eToolbar.Projects };
        menu.Items.Add(savecommand, 0);
        var newcommand = new PopupMenuCommandEx(NewProject_clicked) { Text = $"{AppResources.TextNewProject}...", AllowedInitially = eToolbar.Projects };
        menu.Items.Add(newcommand, 0);

        menu.Items.Add(new SeparatorMenuItem());
        var byDatatype = new CheckMenuItem() { Text = AppResources.PmTextGroupByDatatype, Checked = QvxApp.Settings.Maps.PMTreemodeDatatype };
        // The two grouping items act as a pair: clicking the active mode does nothing, and
        // switching stores the setting and rebuilds.
        byDatatype.Click += (s, e) =>
        {
          if (!QvxApp.Settings.Maps.PMTreemodeDatatype)
          {
            QvxApp.Settings.Maps.PMTreemodeDatatype = true;
            RefreshDisplay();
          }
        };
        menu.Items.Add(byDatatype);

        var byDatasource = new CheckMenuItem() { Text = AppResources.PmTextGroupByDatasource, Checked = !QvxApp.Settings.Maps.PMTreemodeDatatype };
        byDatasource.Click += (s, e) =>
        {
          if (QvxApp.Settings.Maps.PMTreemodeDatatype)
          {
            QvxApp.Settings.Maps.PMTreemodeDatatype = false;
            RefreshDisplay();
          }
        };
        menu.Items.Add(byDatasource);
        var collapseproject = new ButtonMenuItem() { Text = AppResources.TextCollapseAll };
        collapseproject.Click += (object sender, EventArgs e) => _tree.CollapseAllFirstLevelItems();

        menu.Items.Add(new SeparatorMenuItem());
        menu.Items.Add(collapseproject);
        menu.Items.Add(new SeparatorMenuItem());

        var close = new ButtonMenuItem() { Text = AppResources.CloseButton };
        close.Click += (object sender, EventArgs e) => InstanceChange(false);
        menu.Items.Add(close);

        menu.Show(pmbutton);
      };

      // This button has no callback; its state is read in SelectableInPmUiInternal.
      _editSelectedInPmOnly = new CheckButtonEx(null, AppResources.PmDrawOnlySelected, Keys.None, "project_draw_selected", "check", eToolbar.None);
      // Toggling stores the setting and reapplies the current tree selection to the maps right
      // away.
      var selectonlyinpm = new CheckButtonEx(b => { QvxApp.Settings.Maps.PMHighlightSelectedInMap = b; SetSelectionInMaps(_tree.Selection); }, AppResources.PmTextHighlightSelectedInMap, Keys.None, "project_highlight", "check", eToolbar.None);
      selectonlyinpm.SetCheckedSilently(QvxApp.Settings.Maps.PMHighlightSelectedInMap);
      return new GroupedButtonToolbar(.85f, pmbutton, selectonlyinpm.Button, _editSelectedInPmOnly.Button,  _projectLabel=new Label() { Text="", VerticalAlignment = VerticalAlignment.Top});
    }
    /// <summary>
    /// With no panel every mark is selectable; otherwise the mark or its database mark must pass,
    /// and a null dbmark counts as failing.
    /// </summary>
    public static bool SelectableInPmUi(IMarkEx markex, IMarkEx dbmark = null)
    {
      if (Instance == null)
        return true;
      return Instance.SelectableInPmUiInternal(markex) || Instance.SelectableInPmUiInternal(dbmark);
    }

    bool SelectableInPmUiInternal(IMarkEx markex)
    {
      if (markex == null)
        return false;
      if (!_editSelectedInPmOnly.IsChecked)
        return true;
      return _tree.Selection.Any(s => s.IsSame(markex));
    }

    /// <summary>
    /// Static access to the panel's project; setting it without an Instance is ignored, otherwise
    /// the label is refreshed.
    /// </summary>
    public static ProjectEx CurrentProject
    {
      get => Instance?._project;
      set
      {
        if (Instance == null)
          return;
        Instance._project = value;
        Instance.UpdateProjectViewSymbol();
      }
    }
    void UpdateProjectViewSymbol()
    {
      Application.Instance.Invoke(() =>
      {
        // Shows the project name with "*" while unsaved, e.g. "Alps*", and an empty label when no
        // project is open.
        Instance._projectLabel.Text = CurrentProject != null ? CurrentProject.Mark.Name + (Dirty ? "*" : "") : "";
      });
    }
    /// <summary>
    /// The hidden flags go with the project when it is saved; until then it counts as unsaved.
    /// </summary>
    internal void StoreMarkHiddenFlag()
    {
      Dirty = true;
    }

    /// <summary>
    /// Every assignment refreshes the project label, even when the value is unchanged.
    /// </summary>
    bool Dirty { 
      get => _dirty;
      set 
      { 
        _dirty = value;
        Instance?.UpdateProjectViewSymbol();
      }
    }

    void NewProject_clicked(object s, EventArgs e)
    {
      // The prompt gets "(*)" appended while unsaved; on yes a new current map is created and the
      // project is cleared.
      if (Helper.AskYesNo(AppResources.AskNewProject + (Dirty ? "(*)" : ""), null, MessageBoxDefaultButton.Yes))
      {
        QvxApp.MapsManager.CreateCurrentMap();
        CurrentProject = null;
      }
    }
    /// <summary>
    /// With no open project, a project is built from the maps. If it is not the current one,
    /// default viewmodel and category are assigned and a new-info dialog opens; its callback makes
    /// the result current and nothing is saved here.
    /// </summary>
    async Task SaveProject_clicked()
    {
      //if nonew select project and load and move to pos 0
      // An open project takes the map windows' items as they are now (GetProjectExFromMaps writes
      // them into it), so it is saved as it is shown.
      var proj = CurrentProject == null ? null : _mapsManager.GetProjectExFromMaps();
      if (proj == null)
      {
        proj = _mapsManager.GetProjectExFromMaps();
        if (!proj.IsSame(CurrentProject))
        {
          Action<Selection> ProjectEditorFinished = s => CurrentProject = s.MarkExFirstItem as ProjectEx;
          DefaultTables.AssignDefaultViewmodelAndCat(proj);
          QvxApp.XplorerManager.InfoDialogs.NewInfo(proj, ProjectEditorFinished);
          return;
        }
      }
      // After saving, the unsaved marker is cleared and the command manager is notified about the
      // current project, with this panel passed as the control to skip.
      proj.Save(true);
      Dirty = false;
      await QvxApp.CommandManager.UpdateAfterChange(new Selection(CurrentProject), this, WhatsChanging.Nothing);
    }

    async Task<bool> IPresenterExtra.ProcessSelectionChanged(Selection selection) //sets the maps and xplorer window
    {
      // Selection in this tree only drives map highlighting.
      SetSelectionInMaps(selection);
      return false;
    }
    
    bool IPresenterExtra.ProcessDoubleClick()
    {
      return false;
    }

    /// <summary>
    /// Restores the style of previously highlighted tracks, routes or waypoints, then, if
    /// highlighting is enabled, sends a location change for the new ones and forces a render. The
    /// selection is remembered as a clone, so later changes to the tree selection do not alter it.
    /// </summary>
    async void SetSelectionInMaps(Selection selection)
    {
      if (selection == null)
        return;
      if (_prevSelection.HasTracksOrRoutesOrWps)
        await QvxApp.MapsManager.Active.UpdateAfterChange(_prevSelection, null, WhatsChanging.StyleModified);
      _prevSelection.Clear();
      if (QvxApp.Settings.Maps.PMHighlightSelectedInMap)
      {
        if (selection.HasTracksOrRoutesOrWps)
        {
          await QvxApp.MapsManager.Active.UpdateAfterChange(selection, null, WhatsChanging.Location);
          // to get it to position_overlay thru touch changed (otherwise is missing above labels!)
          var map = QvxApp.MapsManager.GetCurrentMapControlQvx();
          // Touching the layer and requesting a render makes the highlight appear above the
          // labels.
          map.Layer.TouchLayer();
          map.RenderLoopController(World.eRenderLoopFlags.Render);
        }
        _prevSelection = selection.Clone;
      }
    }
    void IPresenterExtra.GotFocus() { }
    void IPresenterExtra.ContextmenuOpening(MenuItemCollection m, ListPresenterItem item)
    {
      // For the internal layer, only a single drawing gets a menu: info when it has details, then
      // remove-from-map; all other selections get the full command list.
      if (QvxApp.CommandManager.Selection.IsInternalLayer)
      {
        if (QvxApp.CommandManager.Selection.IsSingleDrawing)
        {
          if (QvxApp.CommandManager.Selection.HasAnyDetailsFlag())
          {
            m.Add(QvxApp.CommandManager.InfoCommand.CreateMenuItem());
            m.Add(new SeparatorMenuItem());
          }
          m.Add(QvxApp.CommandManager.RemoveFromMapCommand.CreateMenuItem());
        }
      }
      else
      {
        m.AddRange(new List<MenuItem> {
          QvxApp.CommandManager.InfoCommand.CreateMenuItem(),
          QvxApp.CommandManager.SaveNewCommand.CreateMenuItem(),
          QvxApp.CommandManager.ShowInXplorerCommand.CreateMenuItem(),
          new SeparatorMenuItem(),
          QvxApp.CommandManager.ShowInMapCommand.CreateMenuItem(),
          QvxApp.CommandManager.RemoveFromMapCommand.CreateMenuItem(),
          new SeparatorMenuItem(),
          QvxApp.MyLocationManager.GotoSelectionCommand.CreateMenuItem(),
          new SeparatorMenuItem(),
          QvxApp.CommandManager.CopyCommand.CreateMenuItem(),
          new SeparatorMenuItem(),
          QvxApp.CommandManager.DeleteCommand.CreateMenuItem(),
          QvxApp.CommandManager.RenameCommand.CreateMenuItem(),
          new SeparatorMenuItem(),
          QvxApp.CommandManager.PrintListCommand.CreateMenuItem(),
          QvxApp.CommandManager.ExportCommand.CreateMenuItem(),
          QvxApp.CommandManager.SendCommand.CreateMenuItem(),
        });

      }
    }

    // IPresenter interface

    public string Title { get; set; }
    public int Order { get; set; }
    public UID Content { get; }
    /// <summary>
    /// Presenter members with no behaviour here; Init completes immediately.
    /// </summary>
    public void Close()
    {
    }

    public void ActiveChanged(bool b)
    {
    }

    public Task Init(UID uid)
    {
      return Task.CompletedTask;
    }

    public void SetFocus()
    {
    }

    // IDragDrop interface

    bool IDragDrop.AllowInsert => false;

    /// <summary>
    /// The panel accepts no drops: both allow-checks return None, and the drop handlers do nothing.
    /// </summary>
    DropAction IDragDrop.DropAllowSelection(Selection source, IMarkEx target, DropAction dropaction)
    {
      return DropAction.None;
    }

    async Task IDragDrop.DropSelection(Selection source, IMarkEx target, DropAction dropaction, int treeindex)
    {
    }

    DropAction IDragDrop.DropAllowFiles(string[] files, IMarkEx target)
    {
      return DropAction.None;
    }

    async Task IDragDrop.DropFiles(string[] files, IMarkEx target)
    {
    }

    /// <summary>
    /// Nothing in this tree depends on units, so there is nothing to update.
    /// </summary>
    public Task UpdateAfterUnitsChange()
    {
      return Task.CompletedTask;
    }
  }
}
