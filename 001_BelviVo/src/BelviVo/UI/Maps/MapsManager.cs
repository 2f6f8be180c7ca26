/*
 * Keeps the list of map windows held by its base collection: it creates and closes them, titles
 * them by position and sends render-loop flags to each one. It also builds the toolbar commands
 * for recent items and for switching to another map, shows a context menu for a map, and records
 * recently shown items in the map settings. Project state goes both ways. CreateProject fills
 * windows by index with each window's main map, cursor and marks; GetProjectExFromMaps walks the
 * windows in order and turns them back into ProjectItems keyed by window index. SaveSettings
 * stores that result as the last session, and InitializeFirstMapWindow loads it again at startup.
 */
using Eto.Drawing;
using Eto.Forms;
using QvLoc.Resources;
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Maps;
using BelviVo;
using BelviVo.Settings;
using BelviVo.UI.Controls;
using BelviVo.UI.Icons;
using BelviVo.UI.Map;
using BelviVo.UI.Xplorer;
using SylaNor;
using SylaNor.Maps;
using SylaNor.Maps.OTK;
using SylaNor.Maps.World;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppEditions = kG.Feature;

namespace BelviVo.UI.Maps
{
    /// <summary>
    /// Selected Control and all mapcontrols
    /// </summary>
    public class MapsManager : AllControls<MapControlWithToolbar>
    {
        /// <summary>
        /// Command objects built once in InitializeCommands, which the constructor calls. The four
        /// scale variants differ only in the Automap.WhatMap value and the shortcut they pass.
        /// </summary>
        public StatusButtonEx OpenOtherMapLargerScaleCommand;
        public StatusButtonEx OpenOtherMapLargestScaleCommand;
        public StatusButtonEx OpenOtherMapSmallerScaleCommand;
        public StatusButtonEx OpenOtherMapSmallestScaleCommand;
        public StatusButtonEx OpenOtherMapCommand;
        public StatusButtonEx ShowRecentCommand;

        /// <summary>
        /// OpenGL diagnosis is run before the commands are built, and every command field is
        /// assigned before the constructor returns.
        /// </summary>
        public MapsManager()
        {
            GLDiagnose.InitOpenGl(QvxApp.Diagnose);
            InitializeCommands();
        }

        /// <summary>
        /// The base creates and adds the control, and its position then sets the title. For
        /// example, a window at index 2 is titled with the map text followed by " 3". The control
        /// is cached in ControlContainer under that same index. Any exception is shown as an error
        /// box, and null is returned.
        /// </summary>
        public override async Task<MapControlWithToolbar> CreateNew(UID content = null)
        {
            if (!GLDiagnose.HasInitError()) { return null; }

            try
            {
                var newmap = await base.CreateNew(content);
                var windowindex = IndexOf(newmap);
                newmap.Title = AppResources.TextDbMap + " " + (windowindex + 1);
                // Both notifications come after the control has been added, so the project manager
                // and each render loop see the new count.
                NotifyTitleChanged();
                NotifyMapWindowCountChanged(); // windowscount changed
                ControlContainer.CacheAdd(newmap, windowindex);
                return newmap;
            }
            catch (Exception e)
            {
                Helper.ShowMessageBox(e.CreateExeptionMessage(), MessageBoxType.Error);
                return null;
            }
        }
        /// <summary>
        /// Works like CreateNew, but it hosts the new map in its own 700x550 FormEx window and does
        /// not put it into the ControlContainer cache. The context menu calls it when the external
        /// flag is true.
        /// </summary>
        private async Task CreateNewTraceroute()
        {
            if (!GLDiagnose.HasInitError()) { return; }

            try
            {
                var newmap = await base.CreateNew(null);
                var windowindex = IndexOf(newmap);
                newmap.Title = AppResources.TextDbMap + " " + (windowindex + 1);
                NotifyTitleChanged();
                NotifyMapWindowCountChanged(); // windowscount changed
                var container = new FormEx("New Map", newmap, true, true)
                {
                    Size = new Size(700, 550),
                    Maximizable = true,
                    Minimizable = true
                };
                // Closing the floating form removes the map from the manager through
                // Close(control), which then refreshes the titles and the window count.
                container.Closed += (_s, _e) => { Close(newmap); };
                container.Show();
            }
            catch (Exception e)
            {
                Helper.ShowMessageBox(e.CreateExeptionMessage(), MessageBoxType.Error);
            }
        }

        public override void Close()
        {
            // The project manager instance is cleared before the base closes the windows.
            ProjectManagerControl.Instance = null; // close search tool with project
            base.Close();
        }

        public override void Close(IControl control)
        {
            base.Close(control);
            // While the base reports termination, no title refresh or render flag is sent to the
            // remaining windows.
            if (_terminating) return;

            NotifyTitleChanged();
            NotifyMapWindowCountChanged(); // windowscount changed
        }

        private void NotifyMapWindowCountChanged()
        {
            NotifyUpdate(SylaNor.Maps.World.eRenderLoopFlags.MapWindowCountChanged);
        }

        /// <summary>
        /// Finds the first control whose UniqueId matches; when none does, null is passed to the
        /// base IndexOf.
        /// </summary>
        public int IndexOf(int mapcontroluid)
        {
            var control=this.FirstOrDefault(m => m.UniqueId == mapcontroluid);

            return base.IndexOf(control);
        }

        /// <summary>
        /// Rebuild map title in Search combobox and in mapcontrols
        /// </summary>
        public void NotifyTitleChanged()
        {
            ProjectManagerControl.Instance?.RefreshDisplay();
        }

        /// <summary>
        /// update symbols in the project manager
        /// </summary>
        public void InMapManadgerUiSymbolWasChanged()
        {
            ProjectManagerControl.Instance?.TreeReload();
        }

        /// <summary>
        /// Builds the shared popup items with two callbacks: one creates a map (floating when
        /// external is true, in the container otherwise), and one closes this map. It selects the
        /// map's base MarkEx in the command manager so the added commands act on it, then inserts
        /// its own items. Any exception is caught, and the menu is then not shown.
        /// </summary>
        public void ShowMapContextMenu(MapControlWithToolbar mapcontrol, Control control)
        {
            try
            {
                var mcmenu = new ContextMenuEx();
                ControlContainer.AddPopUpMenuItems(mcmenu, 
                    async external => { if (external) { await CreateNewTraceroute(); } else { await CreateNew(); } }, 
                    () => Close(mapcontrol), mapcontrol);

                // select mapwindow markEx
                var maprefreshed = mapcontrol._mapControlQvm3.PerformCommand(LanraVia.Maps.MapHelpers.Commands.GetIMapControlQvx1) as IMapControlQvx1;
                var mapwindowfound = maprefreshed.Layer.Basemap;
                var cmdrepo = QvxApp.CommandManager;
                // The selection is updated before the menu opens, so the inserted commands reflect
                // this map's base map.
                cmdrepo.UpdateAfterSelectionChanged(new Selection(mapwindowfound.MarkEx), null, SelectionCreator.ContextMenu);

                // external commands
                var count = mcmenu.Items.Count;
                // The remove command goes before the current last item: with 5 items it lands at
                // index 4, and the old last item becomes sixth. Info is inserted at 0 afterwards,
                // so it becomes the first entry and every other entry shifts down by one.
                mcmenu.Items.Insert(count - 1, cmdrepo.RemoveAllFromMapCommand);
                mcmenu.Items.Insert(0, cmdrepo.InfoCommand);

                mcmenu.Show(control); // open general contextmenu
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Open map to mark item in MapsManager and ListManager
        /// </summary>
        /// <param name="content"></param>
        public void ElementMarkex(IMarkEx content)
        {
            // Only maps that contain the mark are moved. A point mark centres the map on its
            // coordinate; any other mark fits the map to its bounding box.
            foreach (var mapcontrol in this)
            {
                if (mapcontrol._mapControlQvm3.ContainsMark(content))
                {
                    if (content.Mark is IMarkPoint marke)
                    {
                        mapcontrol._mapControlQvm3.Center = (content.Mark as IMarkPoint).Coordinate;
                    }
                    else
                    {
                        mapcontrol._mapControlQvm3.CurrentVisibleMapDetail = content.BoundingBox;
                    }
                }
            }
        }

        /// <summary>
        /// The first window whose FindLayer command returns a MapItem wins, and its control is
        /// passed out. Null content, or no match in any window, gives null for both the result and
        /// the out parameter.
        /// </summary>
        public MapItem SelectMarkEx(IMarkEx content, out IMapControlQvm3 mapcontrol)
        {
            if (content != null)
	            foreach (var mapcontrol2 in this)
	            {
                    var result = mapcontrol2._mapControlQvm3.PerformCommand(LanraVia.Maps.MapHelpers.Commands.FindLayer, content) as MapItem;
                    if (result != null)
                    {
                        mapcontrol = mapcontrol2._mapControlQvm3;
                        return result;
                    }
	            }
            mapcontrol = null;
            return null;
        }

        private void InitializeCommands()
        {
            // The handler goes through QvxApp.MapsManager rather than this instance.
            ShowRecentCommand = new StatusButtonEx((s, e) => QvxApp.MapsManager._ShowRecent())
            {
                Text = AppResources.RecentItems + q5e.SpY,
                Image = IconFactory.GetToolbarIcon(fi21._9VA, 0, 2),
                ToolbarGroup = fi21.Am6,
                AllowedInitially = AppEditions.OnlyQvNotEr

            };
            OpenOtherMapCommand = new StatusButtonEx(async (s, e) => await Automap.OpenOtherMap(Automap.WhatMap.All))
            {
                Text = QvLoc.Resources.Resources7.r3426 + q5e.SpY,
                ToolTip = QvLoc.Resources.Resources7.r3426 + q5e.RH_,
                Shortcut = Keys.F5,
                Image = IconFactory.GetToolbarIcon(fi21.Q9D, 0, 2),
                ToolbarGroup = fi21.Am6,
            };

            OpenOtherMapLargerScaleCommand = new StatusButtonEx(async (s, e) => await Automap.OpenOtherMap(Automap.WhatMap.LargerScale))
            {
                Text = QvLoc.Resources.Resources7.r0932,
                Shortcut = Keys.I | CommandManager.ControlKey,
            };
            OpenOtherMapLargestScaleCommand = new StatusButtonEx(async (s, e) => await Automap.OpenOtherMap(Automap.WhatMap.LargestScale))
            {
                Text = QvLoc.Resources.Resources7.r0973,
                Shortcut = Keys.I | CommandManager.ControlKey | Keys.Shift,
            };
            OpenOtherMapSmallerScaleCommand = new StatusButtonEx(async (s, e) => await Automap.OpenOtherMap(Automap.WhatMap.SmallerScale))
            {
                Text = QvLoc.Resources.Resources7.r0931,
                Shortcut = Keys.O | CommandManager.ControlKey,
            };
            OpenOtherMapSmallestScaleCommand = new StatusButtonEx(async (s, e) => await Automap.OpenOtherMap(Automap.WhatMap.SmallestScale))
            {
                Text = QvLoc.Resources.Resources7.r0972,
                Shortcut = Keys.O | CommandManager.ControlKey | Keys.Shift,
            };
            }

        /// <summary>
        /// Close all maps and open a new one without a session
        /// </summary>
        public void CreateCurrentMap()
        {
            // Closing index 0 until Count reaches zero empties the manager. This calls base.Close
            // directly, so the per-window notifications of the override are not sent during the
            // loop.
            while (Count > 0)
            {
                base.Close(this[0]);
            }
            // Clearing LastSession makes the next save or start begin without a stored session.
            QvxApp.Settings.Maps.LastSession = null;
            // CreateNew is started without awaiting, so the notifications below run right after it
            // starts.
            CreateNew();
            NotifyTitleChanged();
            NotifyMapWindowCountChanged(); // windowscount changed
        }

        /// <summary>
        /// Add all mapwindows from current project-file to Manager
        /// Add Marks
        /// </summary>
        /// <param name="projectex"></param>
        public async Task CreateProject(ProjectEx projectex)
        {
            // Project loading is marshalled to the UI thread through Application.Instance.Invoke,
            // and the caller can await the whole load.
            await Task.Run(() => Application.Instance.Invoke(() => CreateProjectInThread(projectex)));
        }

        /// <summary>
        /// Add all mapwindows from current project-file to Manager
        /// Add Marks
        /// </summary>
        /// <param name="projectex"></param>
        private void CreateProjectInThread(ProjectEx projectex)
        {
            try
            {
                // Suspends the project manager during the load; the finally block resumes it even
                // when the load fails or returns early.
                ProjectManagerControl.Instance?.Suspend(true);
                var mapwindowsIds = projectex.GetMapwindows();
                foreach (var mapwindow in mapwindowsIds)
                {
                    // An index at or beyond the current count opens one more window. For example,
                    // with one window open and indices [0, 1], index 1 is not below a count of 1,
                    // so a second window is created.
                    if (mapwindow >= Count)
                    {
                        Application.Instance.Invoke<Task<MapControlWithToolbar>>(OnCreateNew);
                    }
                    // If no window exists after that attempt, the load stops here, CurrentProject
                    // is left unchanged, and the finally block still resumes the project manager.
                    if (Count == 0)
                        return;

                    MapControlWithToolbar mapcontrol3 = this[mapwindow];

                    var mainMap = projectex.GetMainMap(mapwindow);

                    if (mainMap != null)
                    {
                        // The stored world mode is applied, and the globe button is checked
                        // exactly when that mode is Globe.
                        mapcontrol3._mapControlQvm3.Worldmode = mainMap.Worldmode;
                        mapcontrol3.Globe3DCheckButton.SetCheckedSilently(mainMap.Worldmode == Worldmodes.Globe);

                        var mapwindow_markEx = projectex.GetOriginalItem(mainMap);
                        if (mapwindow_markEx != null)
                        {
                            // The main map's mark is made visible, put on layer 0 and selected in
                            // the window.
                            mapwindow_markEx.Hidden = false;
                            mapwindow_markEx.Mark.Layer = 0; // Base
                            mapcontrol3._mapControlQvm3.AddSelection(new Selection(mapwindow_markEx));

                            // The saved centre and altitude are used only when the centre lies
                            // inside the map's bounding box; otherwise the whole extent of the map
                            // is shown.
                            if (mapwindow_markEx.BoundingBox.IsPointIn(mainMap.Coordinate)) // restore last position
                            {
                                mapcontrol3._mapControlQvm3.AltWorld = (float)mainMap.Alt;
                                mapcontrol3._mapControlQvm3.Center = mainMap.Coordinate; // is not projectCenter
                            }
                            else
                            {
                                mapcontrol3._mapControlQvm3.CurrentVisibleMapDetail = mapwindow_markEx.BoundingBox;
                            }
                        }
                    }
                    var cursor = projectex.GetCursor(mapwindow);
                    if (cursor != null)
                    {
                        mapcontrol3._mapControlQvm3.CursorLocation = cursor.Cursor;
                    }

                    // The window's stored marks are added after the main map, whether or not a
                    // main map was found.
                    var markpoints = projectex.GetMarks(mapwindow);

                    mapcontrol3._mapControlQvm3.AddSelection(markpoints);

                    // The check sits inside the loop, so a load error is shown once for each
                    // window that is processed.
                    if (!string.IsNullOrEmpty(projectex.LoadError))
                    {
                        Helper.ShowMessageBox(projectex.LoadError + " ", MessageBoxType.Warning);
                    }
                }

                // Set only after every window has been loaded without an exception.
                ProjectManagerControl.CurrentProject = projectex;
            }
            catch (Exception)
            {
            }
            finally
            {
                ProjectManagerControl.Instance?.Suspend(false);
            }
        }

        /// <summary>
        /// Get informations of Project into ProjectEx
        /// </summary>
        /// <returns></returns>
        public ProjectEx GetProjectExFromMaps()
        {
            List<ProjectItem> projectItems = new List<ProjectItem>();

            // id is the window's position in the manager, so saved MapwindowIndex values match the
            // indices that CreateProjectInThread reads back. The order of datatypes fixes the
            // order of the items, and each window ends with one cursor item.
            var id = 0;
            foreach (var mapcontrol in this)
            {
                InsertMarkex(EnumsConsts.eDatatypes.Map, mapcontrol, projectItems, id);
                InsertMarkex(EnumsConsts.eDatatypes.quicklinks, mapcontrol, projectItems, id);
                InsertMarkex(EnumsConsts.eDatatypes.Routes, mapcontrol, projectItems, id);
                InsertMarkex(EnumsConsts.eDatatypes.Trace, mapcontrol, projectItems, id);
                InsertMarkex(EnumsConsts.eDatatypes.sightingpoints, mapcontrol, projectItems, id);

                AddCursorLocation(mapcontrol, projectItems, id);
                id++;
            }
            // An open project gets its items replaced and is returned as that same object;
            // otherwise a new project is built under a name generated by DbHelper.NewRecord.
            if (ProjectManagerControl.CurrentProject != null)
            {
                ProjectManagerControl.CurrentProject.ProjectItems = projectItems;
                return ProjectManagerControl.CurrentProject;
            }
            var name = LanraVia.Db.DbHelper.NewRecord(EnumsConsts.eDatatypes.projects);
            var projectex3 = new ProjectEx(new LanraVia.Db.Project { Name = name }, null, projectItems, QvxApp.DatabaseFactory);
            return projectex3;
        }

        /// <summary>
        /// Adds an item that carries only the window index and the cursor location, which
        /// CreateProjectInThread reads back through GetCursor.
        /// </summary>
        private void AddCursorLocation(MapControlWithToolbar control, List<ProjectItem> projectItems3, int windowindex)
        {
            var projectitem = new ProjectItem()
            {
                MapwindowIndex = windowindex,
                Cursor = control._mapControlQvm3.CursorLocation
            };
            projectItems3.Add(projectitem);
        }

        /// <summary>
        /// Add links and marks of a datatype to ProjectItems 
        /// </summary>
        /// <param name="datatype"></param>
        /// <param name="control"></param>
        /// <param name="projectItems"></param>
        /// <param name="windowindex"></param>
        private void InsertMarkex(EnumsConsts.eDatatypes datatype, MapControlWithToolbar control, List<ProjectItem> projectItems, int windowindex)
        {
            try
            {
                // pos counts the items of this datatype added for this window, starting at 0.
                // Skipped and duplicate marks do not advance it.
                var pos = 0;
                foreach (var markex in control.GetLoadedMarks(datatype))
                {
                    // Marks with both Flags and Id at zero are skipped, as are marks without a
                    // view model or with a temporary one.
                    if (markex.Mark.Flags == 0 && markex.Mark.Id == 0)
                        continue;
                    if (markex.Viewmodel == null || markex.Viewmodel.IsTemp)
                        continue;

                    var uid = UID.Create(markex);

                    var projectitem = new ProjectItem
                    {
                        RelativeUid = uid.ToStringRelativePath(QvxApp.DatabaseFactory),
                        Name = markex.Mark.Name,
                        MapwindowIndex = windowindex,
                        Visible = !markex.Hidden,
                        Pos = pos
                    };

                    // The first Map item added (pos 0) carries the view's centre, altitude and
                    // world mode. CreateProjectInThread reads these back to restore the position
                    // of the main map.
                    if (datatype == EnumsConsts.eDatatypes.Map && pos == 0) // restore last (map or project) position
                    {
                        projectitem.Coordinate = control._mapControlQvm3.Center;
                        projectitem.Alt = control._mapControlQvm3.AltWorld;
                        projectitem.Worldmode = control._mapControlQvm3.Worldmode;
                    }
                    else if (datatype == EnumsConsts.eDatatypes.Trace && StandardMaps.IsCursor(markex.Mark) || datatype == EnumsConsts.eDatatypes.Routes && projectitem.RelativeUid == QvxApp.Settings.Navi.ActiveRouteUid || StandardMaps.IsInternal(markex.Mark)) // don't save cursor in database or active route. internal used for current map
                    {
                        continue;
                    }

                    // An item with the same RelativeUid and window index is not added twice, and a
                    // skipped duplicate leaves pos unchanged.
                    if (projectItems.Find(p => p.RelativeUid == projectitem.RelativeUid && p.MapwindowIndex == projectitem.MapwindowIndex) == null) // noconflict of unique index
                    {
                        projectItems.Add(projectitem);
                        pos++;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void AddTemporarySearch(IMarkEx markex)
        {
            // Marks with Id 0 are not recorded.
            if (markex.Mark.Id == 0)
                return;

            if (QvxApp.Settings.Maps.RecentShown == null)
            {
                QvxApp.Settings.Maps.RecentShown = new List<Tuple<string, string, int>>();
            }
            var newitem = Tuple.Create(UID.Create(markex).ToString(), markex.Mark.Name, (int)markex.Datatype);

            // Entries are matched by name, not by uid. An older entry with the same name is
            // removed and the new one is appended, so the newest entry is last; two different
            // items sharing a name keep only the later one.
            var olditem = QvxApp.Settings.Maps.RecentShown.FirstOrDefault(f => f.Item2 == markex.Mark.Name);
            if (olditem != null)
            {
                QvxApp.Settings.Maps.RecentShown.Remove(olditem);
            }
            QvxApp.Settings.Maps.RecentShown.Add(newitem);
        }

        /// <summary>
        /// Show recently shown items
        /// </summary>
        public void _ShowRecent()
        {
            // Nothing is shown when there is no history.
            if (QvxApp.Settings.Maps.RecentShown == null || QvxApp.Settings.Maps.RecentShown.Count == 0)
            {
                return;
            }
            var list3 = new List<MenuItem>();

            foreach (var recentshown in QvxApp.Settings.Maps.RecentShown)
            {
                var item = new ButtonMenuItem()
                {
                    Text = recentshown.Item2,
                    Tag = recentshown
                };
                item.Image = GridImages.GetDefaultImageForDataType((EnumsConsts.eDatatypes)recentshown.Item3);
                // The click rebuilds the mark from the stored uid string. Maps open through the
                // ShowInMap dialog, and other types open through Active.ShowInMap. An entry that
                // can no longer be created is removed from the settings.
                item.Click += async (s, e) =>
                {
                    var item2 = item.Tag as Tuple<string, string, int>;
                    var uid_str_ = UID.Create(item2.Item1, QvxApp.DatabaseFactory);
                    var furtherinfo = string.Empty;
                    var markex01 = QvxApp.DatabaseFactory.CreateFromUid(uid_str_, out furtherinfo);
                    if (markex01 != null)
                    {
                        switch (markex01.Datatype)
                        {
                            case EnumsConsts.eDatatypes.Map:
                                await Xplorer.Dialogs.ShowInMap.ShowSelection(new Selection(markex01));
                                break;
                            default:
                                Active.ShowInMap(new Selection(markex01), Active.GetDropShowInMapParameters());
                                break;
                        }
                    }
                    else
                    {
                        QvxApp.Settings.Maps.RecentShown.Remove(item2); // not found maybe corresponding mapindex was closed
                    }
                };
                list3.Add(item);
            }
            // The list is built oldest first and then reversed, so Take(20) keeps the newest
            // twenty. With 25 stored entries, 20 are shown, and the stored list keeps all 25.
            list3.Reverse();
            var list2 = list3.Take(20).ToList();
            var clearlistcommand = new ButtonMenuItem()
            {
                Text = AppResources.TextClearHistory
            };
            clearlistcommand.Click +=
                (_s, _e) =>
                {
                    // The history is cleared only after the confirmation returns true.
                    if (Helper.AskCancel(clearlistcommand.Text, null, MessageBoxDefaultButton.OK))
                    {
                        QvxApp.Settings.Maps.RecentShown.Clear();
                    }
                };

            list2.Add(new SeparatorMenuItem());
            list2.Add(clearlistcommand);
            var menucontexmenu = new ContextMenuEx();
            menucontexmenu.Items.AddRange(list2);
            // The menu is shown without an anchor control.
            menucontexmenu.Show();
        }

        /// <summary>
        /// Redraw all visible Maps in Manager
        /// </summary>
        public void RefreshMaps()
        {
            foreach (var mapcontrol in this)
            {
                mapcontrol.RefreshMap();
            }
        }

        /// <summary>
        /// Lets every map window draw its map sources again, once the account update may have
        /// changed which of them the licence allows.
        /// </summary>
        public Task MapSourcesRefreshAsync()
        {
            return Application.Instance.InvokeAsync(RefreshMaps);
        }

        /// <summary>
        /// Shows or hides the map windows' toolbar groups as the toolbar settings say.
        /// </summary>
        public void UpdateToolbarVisibility()
        {
            foreach (var mapcontrol in this)
            {
                mapcontrol.UpdateToolbarVisibility();
            }
        }

        /// <summary>
        /// Every window receives the same flags, and LayerDirty is the default when none are given.
        /// </summary>
        public void NotifyUpdate(SylaNor.Maps.World.eRenderLoopFlags flags = eRenderLoopFlags.LayerDirty)
        {
            foreach (var mapcontrol in this)
            {
                var map = mapcontrol._mapControlQvm3.PerformCommand(LanraVia.Maps.MapHelpers.Commands.GetIMapControlQvx1) as IMapControlQvx1;
                // The result of GetIMapControlQvx1 is used without a null check, so a map control that
                // returns null makes this throw.
                map.RenderLoopController(flags);
            }
        }

        /// <summary>
        /// Returns null when there is no active window, or when the command's result is not an
        /// IMapControlQvx1.
        /// </summary>
        public IMapControlQvx1 GetCurrentMapControlQvx()
        {
            return ActiveInstance?._mapControlQvm3.PerformCommand(LanraVia.Maps.MapHelpers.Commands.GetIMapControlQvx1) as IMapControlQvx1;
        }

        public override void SaveSettings()
        {
            // With no windows, or when sessions are not remembered, any stored session is removed.
            if (IsEmpty || !QvxApp.Settings.Maps.RememberSession)
            {
                QvxApp.Settings.Maps.LastSession = null;
                return;
            }
            // This may be the open project itself, so its ProjectItems are replaced here as well.
            var projectFile = GetProjectExFromMaps();
            // An empty project name becomes "proj_0" before the uid is built from the project.
            if (string.IsNullOrEmpty(projectFile.Mark.Name)) projectFile.Mark.Name = "proj_0";
            QvxApp.Settings.Maps.LastSession = new MapSettings.Session
            {
                Uid = UID.Create(projectFile).ToStringRelativePath(QvxApp.DatabaseFactory),
                Project = (Project)projectFile.Mark,
                ProjectItems = projectFile.ProjectItems
            };
        }

        public async Task InitializeFirstMapWindow()
        {
            // When sessions are remembered but none is stored, the default session is used, so
            // startup still loads a project layout.
            if (QvxApp.Settings.Maps.RememberSession && QvxApp.Settings.Maps.LastSession == null)
            {
                QvxApp.Settings.Maps.LastSession = MapSettings.Session.DefaultSession; // not close immediatly
            }
            if (QvxApp.Settings.Maps.LastSession != null)
            {
                await CreateProject(new ProjectEx(QvxApp.Settings.Maps.LastSession.Project, null, QvxApp.Settings.Maps.LastSession.ProjectItems, QvxApp.DatabaseFactory));
                var uid = UID.Create(QvxApp.Settings.Maps.LastSession.Uid, QvxApp.DatabaseFactory);
                var furtherinfo = "";
                // After loading, CurrentProject is replaced by the project created from the stored
                // uid, overriding the one CreateProjectInThread set.
                ProjectManagerControl.CurrentProject = (ProjectEx)QvxApp.DatabaseFactory.CreateFromUid(uid, out furtherinfo);
            }
        }

        /// <summary>
        /// A parameterless method group used as the Invoke delegate in CreateProjectInThread, where
        /// it creates a window with no content.
        /// </summary>
        private Task<MapControlWithToolbar> OnCreateNew()
        {
            return CreateNew(null);
        }
    }
}
