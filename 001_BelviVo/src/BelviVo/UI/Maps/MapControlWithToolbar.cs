/*
 * Hosts one map view with a toolbar above it and ties it to the app-wide map and explorer
 * managers. The constructor builds a native GL view, a world renderer that draws into it and a map
 * adapter over that renderer, then builds the toolbar. Most work is handed to the adapter: showing
 * selections, updating or removing marks after edits elsewhere, zooming and cursor actions. Drag
 * and drop first asks the DropAllow methods for an action, then DropSelection or DropFiles
 * downloads or imports the data, which ends in ShowInMap. Several actions first make this map the
 * manager's active map, or act on every map the manager holds.
 */
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.DragDrop;
using LanraVia.Files;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Maps;
using BelviVo.Import;
using BelviVo.Settings;
using BelviVo.UI.Controls;
using BelviVo.UI.Icons;
using BelviVo.UI.Map;
using BelviVo.UI.Xplorer;
using BelviVo.UI.Xplorer.Dialogs;
using SylaNor.Maps;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using eDatatypes = LanraVia.Db.EnumsConsts.eDatatypes;
using ShowInMapParameters = BelviVo.Settings.MapSettings.ShowInMapParameters;
using LicenseFeatures = kG.Feature;
using World = SylaNor.Maps.World;

namespace BelviVo.UI.Maps
{
	/// <summary>
	/// The layout has two rows: the wrapping toolbar and, below it, the native view, which takes
	/// the extra height.
	/// </summary>
	public class MapControlWithToolbar : TableLayout, IControl, kG.ISelectionUpdater, IDragDrop
	{
		/// <summary>
		/// Copied from the world renderer in the constructor, so this id and the renderer's id are
		/// the same value.
		/// </summary>
		public int UniqueId { get; private set; }

		public void SetFocus()
		{
			this._world.SetFocus();
		}

		/// <summary>
		/// Requests a render so the map redraws in its new state, and greys the map button's text
		/// while inactive. The manager is then told so it can refresh the titles it shows.
		/// </summary>
		public void ActiveChanged(bool active)
		{
			this._world.Active = active;
			this._world.RenderLoopController(World.eRenderLoopFlags.Render);
			this._mapButton.TextColor = (active ? Colors.Black : Colors.Gray);
			QvxApp.MapsManager.NotifyTitleChanged();
		}

		public async Task Init(UID content)
		{
			// Without content, or with a UID that resolves to no mark (the content of a window on
			// the empty world), the map starts with the empty world.
			IMarkEx item = StandardMaps.EmptyWorld;
			if (content != null)
			{
				string text;
				item = QvxApp.DatabaseFactory.CreateFromUid(content, out text) ?? item;
			}
			// Awaited, so Init finishes only after the start mark has been added to the adapter.
			await this._mapControlQvm3.AddMark(item);
		}

		public UID Content
		{
			get
			{
				// Only the first loaded mark of type Map identifies the content; other loaded maps
				// and marks of other types are not part of it.
				return UID.Create(this._mapControlQvm3.GetLoadedMarks(eDatatypes.Map).FirstOrDefault<IMarkEx>());
			}
		}

		public string Title
		{
			get
			{
				return this._mapButton.Text;
			}
			set
			{
				this._mapButton.Text = value;
			}
		}

		public int Order { get; set; }

		public void Close()
		{
			this._mapControlQvm3.Close();
		}

		public List<IMarkEx> GetLoadedMarks(eDatatypes datatype)
		{
			return this._mapControlQvm3.GetLoadedMarks(datatype);
		}

		/// <summary>
		/// Point marks are not removed; each one is updated in place with the Coordinate and Mark
		/// flags. All other marks are gathered and removed in a single RemoveSelection call.
		/// </summary>
		public async Task UpdateAfterDelete(Selection marks)
		{
			var selection = new Selection();
			foreach (var mark in marks)
			{
				bool isPoint = mark is IMarkPointEx;
				if (isPoint)
				{
					this._mapControlQvm3.UpdateMark(mark, WhatsChanging.Coordinate | WhatsChanging.Mark);
				}
				else
				{
					selection.Add(mark);
				}
			}
			await this._mapControlQvm3.RemoveSelection(selection);
		}

		/// <summary>
		/// This is async void, so callers cannot await it and go on before the marks are added. Any
		/// exception inside the body is caught here.
		/// </summary>
		public async void ShowInMap(Selection selection, ShowInMapParameters parameter)
		{
			try
			{
				// A selection that is a single project is handed to the manager to create from;
				// nothing is added to this map then.
				if (selection.IsSingleProject)
				{
					QvxApp.MapsManager.CreateProject(selection.MarkExFirstItem as ProjectEx);
				}
				else
				{
					QvxApp.MainWindow.EnsureMapVisible();
					// The Is3D command returns a boxed bool, which is cast here; its result
					// decides which layer-0 marks are raised.
					bool isLastLayer = (bool)this._mapControlQvm3.PerformCommand(MapHelpers.Commands.Is3D);
					foreach (IMarkEx current in selection)
					{
						// Example: in 3D, a mark on layer 0 moves to layer 1. In 2D, it moves only
						// when the target is CurrentOverlay; otherwise it keeps layer 0.
						bool raiseFromBaseLayer = isLastLayer && current.Mark.Layer == 0;
						if (raiseFromBaseLayer)
						{
							current.Mark.Layer = 1;
						}
						else
						{
							bool raiseInMainWindow = parameter.WhichWin == ShowInMapParameters.WhichWinEnum.CurrentOverlay && current.Mark.Layer == 0;
							if (raiseInMainWindow)
							{
								current.Mark.Layer = 1;
							}
						}
					}
					// Captured before anything is added, so that a main-map replacement can
					// restore this view at the end.
					LanraVia.Geo.LocationArea mapDetail = this._mapControlQvm3.CurrentVisibleMapDetail;
					bool replaceMainmap = parameter.ReplaceMainmap;
					if (replaceMainmap)
					{
						// Only a mark whose type is exactly MapItem matches; subclasses are not
						// found. If none is found, AddTemporarySearch receives null.
						IMarkEx item = selection.Find((IMarkEx s) => s.Mark.GetType() == typeof(MapItem));
						bool hasMap = item != null;
						if (hasMap)
						{
							// The replacing map goes to layer 0, even when the loop above had
							// raised it to layer 1.
							item.Mark.Layer = 0;
						}
						QvxApp.MapsManager.AddTemporarySearch(item);
					}
					// A single track, route or waypoint is also registered with the manager as a
					// temporary search, alongside any replacement map.
					bool isSingleMark = selection.IsSingleTrack || selection.IsSingleRoute || selection.IsSingleWp;
					if (isSingleMark)
					{
						QvxApp.MapsManager.AddTemporarySearch(selection.MarkExFirstItem);
					}
					// Adding runs on a worker task and is awaited, so the zoom steps below see the
					// added marks.
					await Task.Run(async delegate()
					{
						await this._mapControlQvm3.AddSelection(selection);
					});
					// Zoom choices, in order: Extent fits the selection's bounding box. Firstpoint
					// recentres on the start point only when the current view does not overlap the
					// box. Otherwise, a given detail for a new map is applied; failing that, a
					// replaced main map gets back the view captured before adding.
					bool zoomToExtent = parameter.InitialZoom == ShowInMapParameters.InitialZoomEnum.Extent;
					if (zoomToExtent)
					{
						this._mapControlQvm3.CurrentVisibleMapDetail = selection.BoundingBox;
					}
					else
					{
						bool showMarker = parameter.InitialZoom == ShowInMapParameters.InitialZoomEnum.Firstpoint;
						if (showMarker)
						{
							bool outsideView = !this._mapControlQvm3.CurrentVisibleMapDetail.IsIntersecting(selection.BoundingBox);
							if (outsideView)
							{
								this._mapControlQvm3.Center = selection.Startpoint;
							}
						}
						else
						{
							bool hasMapDetail = parameter.MapDetalForNewMap != null;
							if (hasMapDetail)
							{
								this._mapControlQvm3.CurrentVisibleMapDetail = parameter.MapDetalForNewMap;
							}
							else
							{
								bool replaceMainmap2 = parameter.ReplaceMainmap;
								if (replaceMainmap2)
								{
									this._mapControlQvm3.CurrentVisibleMapDetail = mapDetail;
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// A point mark is swapped for its parent, so the adapter updates the mark that contains
		/// it. Nothing is awaited, so this runs to completion synchronously.
		/// </summary>
		public async Task UpdateAfterChange(Selection marks, Control sender, WhatsChanging whatschanging)
		{
			var selection = new Selection();
			foreach (var mark in marks)
			{
				bool isPoint = mark is IMarkPointEx;
				if (isPoint)
				{
					selection.Add(mark.GetParent());
				}
				else
				{
					selection.Add(mark);
				}
			}
			this._mapControlQvm3.UpdateMarks(selection, whatschanging);
		}

		public async Task UpdateAfterNew(Selection selection, bool selectNew)
		{
		}

		public async Task UpdateAfterUnitsChange()
		{
			(this._mapControlQvm3.PerformCommand(MapHelpers.Commands.GetIMapControlQvx1) as IMapControlQvx1).RenderLoopController(World.eRenderLoopFlags.UnitsChanged);
		}

		/// <summary>
		/// Internal, so other maps and the drop code can act on another instance's adapter.
		/// </summary>
		internal IMapControlQvm3 _mapControlQvm3;

		private IMapControlQvx1 _world;

		private Button _mapButton;

		public StatusButtonEx SaveCursorCommand;

		public StatusButtonEx ShowCursorCommand;

		public CheckButtonEx Globe3DCheckButton;

		public WrappingGroupedButtonToolbar Toolbar;

		/// <summary>
		/// The data types this map accepts for dropped files and for file imports.
		/// </summary>
		private List<eDatatypes> _dtsAllowOpen;

		/// <summary>
		/// The native GL view, the world control drawing into it and the adapter over both; the
		/// toolbar above the view.
		/// </summary>
		public MapControlWithToolbar()
		{
			// The order matters: the view comes first, then the renderer drawing into it, then the
			// adapter over the renderer.
			var view = new BelviVo.RenderControls.MacCocoaOpenGLView(this, QvxApp.Settings.Maps.MultipassSamples);
			this._world = new World.WorldGlobeOGL(view);
			this._mapControlQvm3 = new WorldMapControl(this._world);
			// Set before InitToolbar, which reads Worldmode to set the globe button's initial
			// state.
			this._mapControlQvm3.Worldmode = QvxApp.Settings.Maps.ShowInMap.OpenNewMapWorldmode;
			this.UniqueId = this._world.UniqueId;
			this._dtsAllowOpen = new List<eDatatypes>
			{
				eDatatypes.Waypoint,
				eDatatypes.Route,
				eDatatypes.Track,
				eDatatypes.Map,
				eDatatypes.Drawing,
				eDatatypes.Photo
			};
			// Must come before the rows are added, because InitToolbar is what assigns Toolbar.
			this.InitToolbar();
			this.Rows.Add(new TableRow(this.Toolbar));
			this.Rows.Add(new TableRow(new NativeControlHost(view)) { ScaleHeight = true });
		}

		private void InitToolbar()
		{
			// Buttons carry a ToolbarGroup key, and UpdateToolbarVisibility shows or hides whole
			// groups by that key. AllowedInitially ties a button to a licence feature.
			this._mapButton = ToolbarExExtensions.CreateButton("cxCw", "?p0O", "58", "t+ya");
			this._mapButton.Click += new EventHandler<EventArgs>(this.MapButton_Click);
			this.SaveCursorCommand = new StatusButtonEx(new EventHandler<EventArgs>(this.SaveCursorCommand_Click))
			{
				Text = AppResources.AppBarSaveText + ": {0}",
				Image = IconFactory.GetToolbarIcon("S4Z", 0, 2),
				ToolbarGroup = "CdF",
				AllowedInitially = LicenseFeatures.EditInMap
			};
			this.ShowCursorCommand = new StatusButtonEx(new EventHandler<EventArgs>(this.ShowCursorCommand_Click))
			{
				Text = AppResources.CursorCenter + " {0}"
			};
			StatusButtonEx zoomSelection = new StatusButtonEx(new EventHandler<EventArgs>(this.ZoomSelection_Click))
			{
				ToolTip = "A4N" + AppResources.TextWindowSelection,
				Image = IconFactory.GetToolbarIcon("m4G", 0, 2),
				ToolbarGroup = "I4k"
			};
			StatusButtonEx zoomOriginal = new StatusButtonEx(new EventHandler<EventArgs>(this.ZoomOriginal_Click))
			{
				ToolTip = AppResources.ZoomOriginal + "\u0383",
				Image = IconFactory.GetToolbarIcon("S4x", 0, 2),
				ToolbarGroup = "I4k"
			};
			StatusButtonEx zoomIn = new StatusButtonEx(new EventHandler<EventArgs>(this.ZoomIn_Click))
			{
				ToolTip = AppResources.ZoomIn + ": LU3n",
				Image = IconFactory.GetToolbarIcon("C4-", 0, 2),
				ToolbarGroup = "I4k"
			};
			StatusButtonEx zoomOut = new StatusButtonEx(new EventHandler<EventArgs>(this.ZoomOut_Click))
			{
				ToolTip = AppResources.ZoomIn + ": WC3n",
				Image = IconFactory.GetToolbarIcon("m4f", 0, 2),
				ToolbarGroup = "I4k"
			};
			StatusButtonEx zoomMap = new StatusButtonEx(new EventHandler<EventArgs>(this.ZoomMap_Click))
			{
				ToolTip = AppResources.ZoomMap + "b4v",
				Image = IconFactory.GetToolbarIcon("S4i", 0, 2),
				ToolbarGroup = "I4k"
			};
			StatusButtonEx zoomMarks = new StatusButtonEx(new EventHandler<EventArgs>(this.ZoomMarks_Click))
			{
				ToolTip = AppResources.ZoomMarks + ": i4y",
				Image = IconFactory.GetToolbarIcon("F4q", 0, 2),
				ToolbarGroup = "I4k"
			};
			StatusButtonEx layers = new StatusButtonEx(new EventHandler<EventArgs>(this.Layers_Click))
			{
				ToolTip = "E4Q",
				Image = IconFactory.GetToolbarIcon("v4o", 0, 2),
				ToolbarGroup = "v4j",
				AllowedInitially = LicenseFeatures.OnlyQvNotEr
			};
			StatusButtonEx more = new StatusButtonEx(new EventHandler<EventArgs>(this.More_Click))
			{
				ToolTip = "q4M",
				Image = IconFactory.GetToolbarIcon("U2-v1-XF.svgc", 0, 2),
				ToolbarGroup = "v4j",
				AllowedInitially = LicenseFeatures.OnlyQvNotEr
			};
			this.Globe3DCheckButton = new CheckButtonEx(new Action<bool>(this.Globe3D_Changed), AppResources.SettingGlobe, Keys.None, "Y4W", "Z4J", LicenseFeatures.None);
			// Set silently, so the initial state does not trigger Globe3D_Changed and write the
			// setting back.
			this.Globe3DCheckButton.SetCheckedSilently(this._mapControlQvm3.Worldmode == Worldmodes.Globe);
			SylaNor.Maps.World.Draw.DrawManager draw = (this._mapControlQvm3.PerformCommand(MapHelpers.Commands.GetIMapControlQvx1) as IMapControlQvx1).DrawInMap;
			// Must run before the draw command buttons are read below, since those commands are
			// created here.
			draw.CreateEditCommands(this);
			new GoogleEarth(this._mapControlQvm3);
			StatusButtonEx recentItems = new StatusButtonEx(new EventHandler<EventArgs>(this.RecentItems_Click))
			{
				Text = AppResources.RecentItems + ": wy0",
				Image = IconFactory.GetToolbarIcon("t4r", 0, 2),
				ToolbarGroup = "y4X",
				AllowedInitially = LicenseFeatures.OnlyQvNotEr
			};
			StatusButtonEx automap = new StatusButtonEx(new EventHandler<EventArgs>(this.Automap_Click))
			{
				Text = QvLoc.Resources.Resources7.r3426 + ": wy0",
				ToolTip = QvLoc.Resources.Resources7.r3426 + ": H4C",
				Shortcut = Keys.F5,
				Image = IconFactory.GetToolbarIcon("F4H", 0, 2),
				ToolbarGroup = "y4X"
			};
			StatusButtonEx setCursorAllMaps = new StatusButtonEx(new EventHandler<EventArgs>(this.SetCursorAllMaps_Click))
			{
				Text = AppResources.CursorSetAllMaps,
				Image = IconFactory.GetToolbarIcon("K4Q", 0, 2),
				ToolbarGroup = "d4-",
				AllowedInitially = LicenseFeatures.OnlyQvNotEr
			};
			StatusButtonEx copyMarksAllMaps = new StatusButtonEx(new EventHandler<EventArgs>(this.CopyMarksAllMaps_Click))
			{
				Text = QvLoc.Resources.Resources7.r0143,
				Image = IconFactory.GetToolbarIcon("f4e", 0, 2),
				ToolbarGroup = "d4-",
				AllowedInitially = LicenseFeatures.OnlyQvNotEr
			};
			// The order of this list is the order of the buttons in the toolbar.
			List<Control> list = new List<Control>();
			list.Add(this._mapButton);
			list.Add(more.Button);
			list.Add(layers.Button);
			list.Add(recentItems.Button);
			list.Add(automap.Button);
			list.Add(zoomOriginal.Button);
			list.Add(zoomIn.Button);
			list.Add(zoomOut.Button);
			list.Add(zoomMap.Button);
			list.Add(zoomSelection.Button);
			list.Add(zoomMarks.Button);
			list.Add(this.SaveCursorCommand.Button);
			list.Add(draw.DrawAppendCommand.Button);
			list.Add(draw.DrawMoveCommand.Button);
			list.Add(draw.DrawInsertCommand.Button);
			list.Add(draw.DrawDeleteCommand.Button);
			list.Add(draw.DrawCutCommand.Button);
			list.Add(draw.DrawJoinCommand.Button);
			list.Add(draw.DrawSelectionCommand.Button);
			list.Add(draw.DrawMagnetCommand.Button);
			list.Add(setCursorAllMaps.Button);
			list.Add(copyMarksAllMaps.Button);
			// Visibility is applied at once, so the toolbar starts out matching the toolbar
			// settings.
			this.Toolbar = new WrappingGroupedButtonToolbar(0.85f, list.ToArray());
			this.UpdateToolbarVisibility();
		}

		/// <summary>
		/// Each settings flag drives one or more groups: MapDefault covers two groups, and every
		/// other flag covers one.
		/// </summary>
		public void UpdateToolbarVisibility()
		{
			ToolbarSettings toolbars = QvxApp.Settings.Toolbars;
			this.Toolbar.SetToolbarButtonVisibility("y4X", toolbars.MapDefault);
			this.Toolbar.SetToolbarButtonVisibility("v4j", toolbars.MapDefault);
			this.Toolbar.SetToolbarButtonVisibility("I4k", toolbars.MapZoom);
			this.Toolbar.SetToolbarButtonVisibility("CdF", toolbars.MapEdit);
			this.Toolbar.SetToolbarButtonVisibility("k4V", toolbars.MapGoogleEarthToolbar);
			this.Toolbar.SetToolbarButtonVisibility("d4-", toolbars.MapMultimapToolbar);
		}

		/// <summary>
		/// Enabled is computed once, when the item is built: true only while the manager holds more
		/// than one map. It does not follow later changes.
		/// </summary>
		public MenuItem CreateSetCursorAllMapsMenuItem()
		{
			return new Command(new EventHandler<EventArgs>(this.SetCursorAllMapsMenu_Click))
			{
				MenuText = AppResources.CursorSetAllMaps,
				ToolTip = AppResources.CursorSetAllMaps,
				Enabled = (QvxApp.MapsManager.Count > 1)
			}.CreateMenuItem();
		}

		/// <summary>
		/// This map becomes active first. If its cursor is not a valid coordinate, nothing happens.
		/// </summary>
		private void SetCursorInAllMaps()
		{
			QvxApp.MapsManager.Active = this;
			bool noCursor = !Coordinate.IsCoordinateOk(this._mapControlQvm3.CursorLocation);
			if (!noCursor)
			{
				// The loop includes this map, which just recentres on its own cursor. Every other
				// map gets the same cursor and is centred on it.
				foreach (MapControlWithToolbar current in QvxApp.MapsManager)
				{
					current._mapControlQvm3.CursorLocation = this._mapControlQvm3.CursorLocation;
					current._mapControlQvm3.Center = this._mapControlQvm3.CursorLocation;
				}
			}
		}

		/// <summary>
		/// The waypoints, tracks and routes are read once, before the loop, and every other map
		/// gets the same three lists.
		/// </summary>
		private void CopyMarksToAllMaps()
		{
			QvxApp.MapsManager.Active = this;
			List<IMarkEx> waypoints = this._mapControlQvm3.GetLoadedMarks(eDatatypes.Waypoint);
			List<IMarkEx> tracks = this._mapControlQvm3.GetLoadedMarks(eDatatypes.Track);
			List<IMarkEx> routes = this._mapControlQvm3.GetLoadedMarks(eDatatypes.Route);
			foreach (MapControlWithToolbar current in QvxApp.MapsManager)
			{
				bool isOther = current != this;
				if (isOther)
				{
					// The returned tasks are not awaited, so this method returns while the other
					// maps may still be adding.
					current._mapControlQvm3.AddSelection(new Selection(waypoints));
					current._mapControlQvm3.AddSelection(new Selection(tracks));
					current._mapControlQvm3.AddSelection(new Selection(routes));
				}
			}
		}

		private void CenterOnCursor()
		{
			QvxApp.MapsManager.Active = this;
			bool noCursor = !Coordinate.IsCoordinateOk(this._mapControlQvm3.CursorLocation);
			if (!noCursor)
			{
				this._mapControlQvm3.Center = this._mapControlQvm3.CursorLocation;
			}
		}

		private void SaveCursor()
		{
			QvxApp.MapsManager.Active = this;
			bool noCursor = !Coordinate.IsCoordinateOk(this._mapControlQvm3.CursorLocation);
			if (!noCursor)
			{
				this.CreateWaypointAt(this._mapControlQvm3.CursorLocation);
			}
		}

		/// <summary>
		/// The waypoint is not added directly. It opens a new-info dialog, and OnWaypointCreated
		/// shows the result in the current map view.
		/// </summary>
		public void CreateWaypointAt(Coordinate coordinate)
		{
			Action<Selection> selectionAction = new Action<Selection>(this.OnWaypointCreated);
			Waypoint waypoint = coordinate.ToWp("waypointName");
			// An altitude of -1.0 is replaced by 0.0 before the dialog opens.
			bool noAltitude = waypoint.Alt == -1.0;
			if (noAltitude)
			{
				waypoint.Alt = 0.0;
			}
			WaypointEx markEx = new WaypointEx(waypoint, null);
			DefaultTables.AssignDefaultViewmodelAndCat(markEx);
			QvxApp.XplorerManager.InfoDialogs.NewInfo(markEx, selectionAction, AppResources.NewMarkHintCursor);
		}

		/// <summary>
		/// Finishes a download started by DropSelection: the saved files take the same path as
		/// dropped files.
		/// </summary>
		private async void OnDownloadCompleted(List<string> downloadedfiles)
		{
			await this.DropFiles(downloadedfiles.ToArray(), null);
		}

		/// <summary>
		/// Redraws every tile of this map.
		/// </summary>
		public void RefreshMap()
		{
			this._world.RenderLoopController(World.eRenderLoopFlags.RedrawAllTiles);
		}

		public void ShowDebugTileInfo(bool show)
		{
			// AddMark and RemoveMark are not awaited, so the debug overlay may appear or disappear
			// after this call returns.
			if (show)
			{
				this._mapControlQvm3.AddMark(StandardMaps.DebugTileInfo);
			}
			else
			{
				this._mapControlQvm3.RemoveMark(StandardMaps.DebugTileInfo);
			}
		}

		public void Resume()
		{
			this._mapControlQvm3.Resume();
		}

		bool IDragDrop.AllowInsert
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// From a map: if the active map is this one, no drop is allowed. Otherwise Paste stays
		/// Paste and every other action becomes Move. From elsewhere: database marks and categories
		/// are accepted. Cloud, FTP or file sources are accepted only when their content matches
		/// waypoints. Anything else is refused.
		/// </summary>
		DropAction IDragDrop.DropAllowSelection(Selection sourceselection, IMarkEx target, DropAction dropaction)
		{
			bool fromMap = sourceselection.Creator == SelectionCreator.Map;
			DropAction result;
			if (fromMap)
			{
				bool isActive = QvxApp.MapsManager.Active.Equals(this);
				if (isActive)
				{
					result = DropAction.None;
				}
				else
				{
					bool notPaste = dropaction != DropAction.Paste;
					if (notPaste)
					{
						result = DropAction.Move;
					}
					else
					{
						result = DropAction.Paste;
					}
				}
			}
			else
			{
				bool isDatabase = sourceselection.IsBasicDatabaseMark || sourceselection.IsCategories;
				if (isDatabase)
				{
					result = DropAction.Default;
				}
				else
				{
					bool matchingFiles = sourceselection.IsCloudOrFtpOrFile && Filetypes.MatchContent(sourceselection.Filenames, new List<eDatatypes>
					{
						eDatatypes.Waypoint
					});
					if (matchingFiles)
					{
						result = DropAction.Default;
					}
					else
					{
						result = DropAction.None;
					}
				}
			}
			return result;
		}

		DropAction IDragDrop.DropAllowFiles(string[] files, IMarkEx target)
		{
			// A failed tBxI licence check refuses every file. Otherwise the files must match one
			// of the types in _dtsAllowOpen.
			bool notAllowed = !QvxApp.ActualVersion.tBxI(LicenseFeatures.PM);
			DropAction result;
			if (notAllowed)
			{
				result = DropAction.None;
			}
			else
			{
				bool matchingFiles = Filetypes.MatchContent(files, this._dtsAllowOpen);
				if (matchingFiles)
				{
					result = DropAction.Default;
				}
				else
				{
					result = DropAction.None;
				}
			}
			return result;
		}

		/// <summary>
		/// Remote or file sources are downloaded into the downloads folder, and the callback passes
		/// the files on to DropFiles. Other sources are shown here at once.
		/// </summary>
		async Task IDragDrop.DropSelection(Selection sourceselection, IMarkEx target, DropAction pasteaction, int position)
		{
			bool isCloudOrFtpOrFile = sourceselection.IsCloudOrFtpOrFile;
			if (isCloudOrFtpOrFile)
			{
				Action<List<string>> downloadCompletedAction = new Action<List<string>>(this.OnDownloadCompleted);
				ExternalData.Download(sourceselection, QvxApp.DownloadsDir, downloadCompletedAction);
			}
			else
			{
				// On a move from a map, the marks are first removed from the active map, which is
				// taken to be the drag's source.
				bool moveFromMap = sourceselection.Creator == SelectionCreator.Map && pasteaction == DropAction.Move;
				if (moveFromMap)
				{
					await QvxApp.MapsManager.Active._mapControlQvm3.RemoveSelection(sourceselection);
				}
				// Marks without a coordinate get the active map's mouse position. Only when that
				// happened are the explorers told about the new coordinates.
				bool coordinateApplied = sourceselection.ApplyCoordinateIfEmpty(QvxApp.MapsManager.Active._world.GeoMouse);
				// ShowInMap is not awaited, so the explorer updates below can run while the map is
				// still adding.
				this.ShowInMap(sourceselection, this.GetDropShowInMapParameters());
				if (coordinateApplied)
				{
					foreach (XplorerControlWithToolbar xplorer in QvxApp.XplorerManager)
					{
						await xplorer.UpdateAfterChange(sourceselection, this, WhatsChanging.Coordinate | WhatsChanging.Mark);
					}
				}
			}
		}

		/// <summary>
		/// The ZoomMarkAfterDrop setting chooses between adding and fitting the view to the extent,
		/// or adding and keeping the current view.
		/// </summary>
		internal ShowInMapParameters GetDropShowInMapParameters()
		{
			bool zoomMarkAfterDrop = QvxApp.Settings.Maps.ZoomMarkAfterDrop;
			ShowInMapParameters result;
			if (zoomMarkAfterDrop)
			{
				result = ShowInMapParameters.JustAddToMapExtent;
			}
			else
			{
				result = ShowInMapParameters.JustAddToMapCurrent;
			}
			return result;
		}

		public async Task DropFiles(string[] files, IMarkEx target)
		{
			bool hasFiles = files?.Length != 0;
			if (hasFiles)
			{
				// The import dialog is limited to the same types that DropAllowFiles accepts. A
				// null or empty result shows nothing.
				Selection selection = await ImportDialogs.ImportFiles(files, this._dtsAllowOpen, null);
				bool hasSelection = selection != null && selection.Count > 0;
				if (hasSelection)
				{
					this.ShowInMap(selection, this.GetDropShowInMapParameters());
				}
			}
		}

		private void MapButton_Click(object sender, EventArgs e)
		{
			// Activates this map so that the context menu, anchored at the map button, acts on it.
			QvxApp.MapsManager.Active = this;
			QvxApp.MapsManager.ShowMapContextMenu(this, this._mapButton);
		}

		private void SaveCursorCommand_Click(object sender, EventArgs e)
		{
			this.SaveCursor();
		}

		private void ShowCursorCommand_Click(object sender, EventArgs e)
		{
			this.CenterOnCursor();
		}

		/// <summary>
		/// Each zoom button writes a fixed value to Zoom, and the adapter decides what each value
		/// does.
		/// </summary>
		private void ZoomSelection_Click(object sender, EventArgs e)
		{
			this._mapControlQvm3.Zoom = 995f;
		}

		private void ZoomOriginal_Click(object sender, EventArgs e)
		{
			this._mapControlQvm3.Zoom = 1f;
		}

		private void ZoomIn_Click(object sender, EventArgs e)
		{
			this._mapControlQvm3.Zoom = 1001f;
		}

		private void ZoomOut_Click(object sender, EventArgs e)
		{
			this._mapControlQvm3.Zoom = 999f;
		}

		private void ZoomMap_Click(object sender, EventArgs e)
		{
			this._mapControlQvm3.Zoom = 0f;
		}

		private void ZoomMarks_Click(object sender, EventArgs e)
		{
			this._mapControlQvm3.Zoom = -1f;
		}

		private void Layers_Click(object sender, EventArgs e)
		{
			MoreLayer.GetPopup(sender as Control, this._mapControlQvm3);
		}

		private void More_Click(object sender, EventArgs e)
		{
			MoreLayer.GetPopupInternal(sender as Control, this._mapControlQvm3);
		}

		/// <summary>
		/// The setting is written first and the mode is then read back from the settings, the same
		/// way the constructor sets it.
		/// </summary>
		private void Globe3D_Changed(bool isChecked)
		{
			QvxApp.Settings.Maps.ShowInMap.Globe = isChecked;
			this._mapControlQvm3.Worldmode = QvxApp.Settings.Maps.ShowInMap.OpenNewMapWorldmode;
		}

		private void RecentItems_Click(object sender, EventArgs e)
		{
			QvxApp.MapsManager.Active = this;
			QvxApp.MapsManager._ShowRecent();
		}

		private async void Automap_Click(object sender, EventArgs e)
		{
			// Activated first, like the other manager-level toolbar actions, before the other maps
			// are opened.
			QvxApp.MapsManager.Active = this;
			await BelviVo.UI.Map.Automap.OpenOtherMap(BelviVo.UI.Map.Automap.WhatMap.All);
		}

		private void SetCursorAllMaps_Click(object sender, EventArgs e)
		{
			this.SetCursorInAllMaps();
		}

		private void CopyMarksAllMaps_Click(object sender, EventArgs e)
		{
			this.CopyMarksToAllMaps();
		}

		private void SetCursorAllMapsMenu_Click(object sender, EventArgs e)
		{
			this.SetCursorInAllMaps();
		}

		/// <summary>
		/// Callback from the new-waypoint dialog: the created selection is added without changing
		/// the view.
		/// </summary>
		private void OnWaypointCreated(Selection selection)
		{
			this.ShowInMap(selection, ShowInMapParameters.JustAddToMapCurrent);
		}
	}
}
