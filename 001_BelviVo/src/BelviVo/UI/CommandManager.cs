/*
 * Central command hub for the main UI. It builds the command objects for toolbar and menu, each
 * with its handler, shortcut, icon, toolbar group and feature gate. On every selection change it
 * recomputes which commands are enabled, and the handlers then act on the stored selection:
 * copy/paste, dialogs, map display, export and deletion. It also broadcasts delete, change, new
 * and unit notifications to explorer instances, maps, info dialogs and extra registered updaters.
 * The fields Selection, _acticveControl and _focussedControl are written only in
 * UpdateAfterSelectionChanged and read by the handlers, so the constructor must create the
 * commands before any selection update arrives.
 */
using Eto.Forms;
using Eto.Drawing;
using Eto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia;
using LanraVia.DragDrop;
using LanraVia.Navi.Profiles;
using LanraVia.Navi;
using LanraVia.Dems;
using LanraVia.Maps;
using LanraVia.Db.Statistic;
using LanraVia.Localization;
using qa = BelviVo;
using BelviVo.UI.Icons;
using BelviVo.UI.Maps;
using BelviVo.Settings;
using BelviVo.UI.Xplorer;
using BelviVo.UI.Xplorer.Dialogs;
using BelviVo.Import;
using BelviVo.Export;
using BelviVo.Native;
using SylaNor.Maps.World;
using QvxPhotos;
using BelviVo.UI;

namespace BelviVo.UI
{
  public class CommandManager : kG.ISelectionUpdater
  {
    #region static

    /// <summary>
    /// Modifier combined with letter keys for every shortcut in InitXplorerCommands; it returns
    /// Eto's platform application modifier rather than a fixed Control key.
    /// </summary>
    public static Keys ControlKey
    {
      get
      {
        return Keys.Application;
      }
    }

#endregion

    #region members


    /// <summary>
    /// Control that reported the current selection; SelectAll, BeginEdit and the post-delete
    /// refocus act on it, and it is assigned only inside the UI-thread delegate of
    /// UpdateAfterSelectionChanged.
    /// </summary>
    private Control _acticveControl;
    /// <summary>
    /// Kind of control that produced the current selection; the ShowInMap, Info and ShowInXplorer
    /// logic branch on it.
    /// </summary>
    private SelectionCreator _focussedControl;
    /// <summary>
    /// Last status line, built as "&lt;selection&gt; in &lt;creator&gt; selected" and pushed to the
    /// main window.
    /// </summary>
    internal string _status = null;

    #endregion
    #region properties

    #endregion

    /// <summary>
    /// The commands are created here so that their fields are non-null before
    /// UpdateAfterSelectionChanged or CheckCommandStatus assigns Enabled and Text on them; running
    /// either earlier would throw NullReferenceException.
    /// </summary>
    public CommandManager()
    {
      InitXplorerCommands();
    }

    #region New SelectionCreator

    /// <summary>
    /// Public so menus and toolbars can bind to them; their Enabled flags are rewritten on each
    /// selection change.
    /// </summary>
    public StatusButtonEx CopyCommand;
    public StatusButtonEx CutCommand;
    public StatusButtonEx PasteCommand;
    public StatusButtonEx DeleteCommand;
    public StatusButtonEx DuplicateCommand;

    public StatusButtonEx SelectAllCommand;

    public StatusButtonEx RenameCommand;

    public StatusButtonEx ShowInXplorerCommand;

    public StatusButtonEx RemoveFromMapCommand;
    public StatusButtonEx RemoveAllFromMapCommand;
    public StatusButtonEx QQRefreshMapCommand;
    public StatusButtonEx QRefreshMapCommand;

    public StatusButtonEx InfoCommand;

    public StatusButtonEx SaveNewCommand;

    public StatusButtonEx ShowOnDiskCommand;

    public StatusButtonEx BackupDbCommand;
    public StatusButtonEx TrashbinCommand;
    public StatusButtonEx BackupGpsCommand;
    public StatusButtonEx ImportPhotoCommand;


    public StatusButtonEx PrintListCommand;
    public StatusButtonEx ExportCommand;
    public StatusButtonEx SendCommand;

    public StatusButtonEx ShowInMapCommand;
    public StatusButtonEx ZoomInMapCommand_old;

    /// <summary>
    /// Accepts a null selection: the null checks disable both commands, and
    /// selection?.ToString().Ellipse(40) short-circuits to null, so no second text line is added.
    /// Otherwise the Properties caption gets a second line holding the selection text cut to 40
    /// characters.
    /// </summary>
    public void CheckCommandStatus(Selection selection)
    {
      InfoCommand.Enabled = selection != null && !selection.IsEmpty && selection.IsAllSameDatatype;
      InfoCommand.Text = AppResources.Properties;
      if (!string.IsNullOrEmpty(selection?.ToString().Ellipse(40)))
      {
        InfoCommand.Text += "\n" + selection.ToString().Ellipse(40);
      }

      // Text switches to DbHelper.SaveAsNewString only when the command is enabled.
      // UpdateAfterSelectionChanged later reassigns Enabled from IsNewMark alone, while the Text
      // chosen here still follows this stricter test.
      SaveNewCommand.Enabled = selection != null && !selection.IsEmpty && selection.IsAllSameDatatype && selection.IsNewMark;
      SaveNewCommand.Text = selection == null || !SaveNewCommand.Enabled
        ? AppResources.AppBarSaveText 
        : DbHelper.SaveAsNewString(selection);
    }

    /// <summary>
    /// Current selection that every handler acts on; it is replaced only inside
    /// UpdateAfterSelectionChanged on the UI thread.
    /// </summary>
    public Selection Selection { get; private set; }
    #endregion




    /// <summary>
    /// Looked up on each access, so it always refers to whichever map is active at that moment.
    /// </summary>
    private IMapControlQvm3 _map { get { return QvxApp.MapsManager.Active._mapControlQvm3; } }


    /// <summary>
    /// Returns early in three cases: a SelectionCreator.None source is ignored, a null selection
    /// becomes Selection.Empty, and a call repeating the stored selection, control and creator
    /// changes nothing. Everything else runs on the UI thread, because the command flags are bound
    /// to UI controls.
    /// </summary>
    public void UpdateAfterSelectionChanged(Selection selection, Control activecontrol, SelectionCreator focussedcontrol)
    {
      if (focussedcontrol == SelectionCreator.None)
        return;
      if (selection == null)
        selection = Selection.Empty;
      if (Selection == selection && _acticveControl == activecontrol && _focussedControl == focussedcontrol)
        return;

      if (!QvxApp.XplorerManager.IsEmpty)
      {
        // Only grid and tree-grid sources push the selection into the active explorer instance, so
        // selections made on the map or in dialogs do not overwrite the explorer's own selection.
        if (focussedcontrol== SelectionCreator.GridView || focussedcontrol == SelectionCreator.TreegridView)
        {
          QvxApp.XplorerManager.ActiveInstance.Selection = selection;
        }
      }
      // Eto's Invoke marshals to the UI thread and waits for the delegate, so the state below is
      // set before this method returns.
      Application.Instance.Invoke(delegate ()
      {
        _status = selection.ToString() + " in " + focussedcontrol.ToString() + " selected";
        QvxApp.MainWindow.SetSelectionText(_status);

        Selection = selection;
        // Stamps the creator onto the selection object itself, which callers that keep the same
        // instance will see.
        Selection.Creator = focussedcontrol;
        _acticveControl = activecontrol;
        _focussedControl = focussedcontrol;

        // Flags computed once from the selection and combined below; alltypessame is the common
        // guard for edit commands, so a mixed selection disables them.
        var iscloud = selection.IsCloudOrFtpOrFile;
        var isconnection = selection.IsConnection;
        var issingle = selection.IsSingle;
        var isfoldersordbs = selection.IsFolders || selection.IsDbs;
        var issinglefolder = selection.IsFolders;
        var selwritable = !selection.IsEmpty && selection.IsWritable;
        var alltypessame = selection.IsAllSameDatatype; //marks, routes or layers
        var notinternallayer = !selection.IsInternalLayer && !selection.IsGpsDeviceList && !selection.IsGpsDevice;
        var sendable = selection.CanExportSend;

        QvxApp.MyLocationManager.MenuShow(selection);

        CheckCommandStatus(selection);


        ShowOnDiskCommand.Enabled = isfoldersordbs && !iscloud;
        BackupDbCommand.Enabled = selection.IsDbs;
        BackupGpsCommand.Enabled = selection.IsGpsDevice;

        // New marks are excluded from Delete and Rename, and Rename simply mirrors Delete's
        // result.
        DeleteCommand.Enabled = notinternallayer && alltypessame && selwritable && !selection.IsNewMark;
        RenameCommand.Enabled = DeleteCommand.Enabled;

        CutCommand.Enabled = notinternallayer && alltypessame && selwritable && !iscloud && !issinglefolder;
        // && binds tighter than ||, so CanDownload alone enables Copy. For example, an internal
        // layer that can be downloaded still gets Copy enabled.
        CopyCommand.Enabled = notinternallayer && !selection.IsConnection && alltypessame || selection.CanDownload;

        // Paste also needs CopyPasteSelections.CanPaste, which depends on the clipboard state that
        // executeCopy or executeCut set up.
        PasteCommand.Enabled = notinternallayer && alltypessame && selwritable && CopyPasteSelections.CanPaste(selection);
        DuplicateCommand.Enabled = notinternallayer && alltypessame && selwritable && !iscloud && !issinglefolder;


        SaveNewCommand.Enabled = selection.IsNewMark;

        // Send is also enabled when the net-drop manager accepts the selection, even if the
        // selection itself cannot be exported.
        SendCommand.Enabled = sendable || QvxApp.NetDropManager.CanNetDrop(selection);
        ExportCommand.Enabled = sendable || selection.IsPhotos;
        PrintListCommand.Enabled = sendable; 

        // Disabled when the selection already comes from the explorer or a dialog, since it is
        // shown there already.
        ShowInXplorerCommand.Enabled = issingle && !FocussedControlIsXplorer && !selection.IsNewMark;

        // Cloud, connection, folder and database selections have no map geometry, so both map
        // commands exclude them.
        ShowInMapCommand.Enabled = notinternallayer && !iscloud && !isconnection && !isfoldersordbs;
        RemoveFromMapCommand.Enabled = !iscloud && !isconnection && !isfoldersordbs && !selection.IsGpsDeviceList;

        //update wallpaper
        QvxApp.MainWindow.UpdateMacCommandStates();
      });
    }

    /// <summary>
    /// Executes only when the command is enabled, and swallows any exception Execute throws.
    /// Handlers declared async void keep running after their first await, so failures raised later
    /// are not caught here.
    /// </summary>
    public void ExecuteCommandNonBlocking(Command command)
    {
      try
      {
        if (command.Enabled)
          command.Execute();
      }
      catch (Exception)
      {
      }
    }

    #region Commands

    /// <summary>
    /// Each command wraps a lambda that forwards to a private handler, and Allowed ties it to a
    /// feature flag. Export, PrintList, Send and ImportPhoto start disabled; the first three are
    /// switched on by UpdateAfterSelectionChanged, while ImportPhoto is not touched there.
    /// </summary>
    private void InitXplorerCommands()
    {
      CutCommand = new StatusButtonEx((sender, e) => this.executeCut(sender, e))
      {
        Text = LanraVia.Localization.AppResources.AppBarCut,
        Shortcut = ControlKey | Keys.X,
        Image = IconFactory.GetWindowIcon("cut.png"),
        ToolbarGroup = "edit",
        Allowed = kG.Feature.WriteableDbs
      };

      CopyCommand = new StatusButtonEx((sender, e) => this.executeCopy(sender, e))
      {
        Text = LanraVia.Localization.AppResources.AppBarCopy,
        Shortcut = ControlKey | Keys.C,
        Image = IconFactory.GetWindowIcon("copy.png"),
        ToolbarGroup = "edit",
        Allowed = kG.Feature.WriteableDbs
      };
      PasteCommand = new StatusButtonEx((sender, e) => this.executePaste(sender, e))
      {
        Text = LanraVia.Localization.AppResources.AppBarPaste,
        Shortcut = ControlKey | Keys.V,
        Image = IconFactory.GetWindowIcon("paste.png"),
        ToolbarGroup = "edit",
        Allowed = kG.Feature.WriteableDbs
      };
      // Delete uses the bare Delete key with no modifier, and Info below uses Enter, so both fire
      // from ordinary key presses in the focused control.
      DeleteCommand = new StatusButtonEx((sender, e) => this.executeDelete(sender, e))
      {
        Text = LanraVia.Localization.AppResources.AppBarDeleteButtonText + AppResources.More,
        Shortcut = Keys.Delete,
        Image = IconFactory.GetWindowIcon("delete.png"),
        ToolbarGroup = "edit",
        Allowed = kG.Feature.WriteableDbs
      };
      RenameCommand = new StatusButtonEx((sender, e) => this.executeRename(sender, e))
      {
        Text = LanraVia.Localization.AppResources.RenameText + AppResources.More,
        ToolbarGroup = "edit",
        Allowed = kG.Feature.WriteableDbs
      };
      DuplicateCommand = new StatusButtonEx((sender, e) => this.executeDuplicate(sender, e))
      {
        Text = LanraVia.Localization.AppResources.AppBarDuplicate,
        Shortcut = ControlKey | Keys.D
        ,
        Allowed = kG.Feature.WriteableDbs
      };

      SelectAllCommand = new StatusButtonEx((sender, e) => this.executeSelectAll(sender, e))
      {
        Text = LanraVia.Localization.AppResources.SelectAll,
        Shortcut = ControlKey | Keys.A
      };

      TrashbinCommand = new StatusButtonEx((sender, e) => this.executeTrashbin(sender, e))
      {
        Text = LanraVia.Localization.AppResources.TextTrashbin + AppResources.More,
        Image = IconFactory.GetWindowIcon("trashbin.png"),
        ToolbarGroup = "xplorer",
        Allowed = kG.Feature.WriteableDbs
      };

      // Requests both an update and a redraw of the visible tiles on the map manager;
      // QQRefreshMapCommand below sends the QRefresh flag instead.
      QRefreshMapCommand = new StatusButtonEx((sender, e) => this.executeRefreshMapQ(sender, e))
      {
        Text = LanraVia.Localization.AppResources.TextRefresh + " " + AppResources.Map
      };
      QQRefreshMapCommand = new StatusButtonEx((sender, e) => this.executeRefreshMapQQ(sender, e))
      {
        Text = LanraVia.Localization.AppResources.TextRefresh + " " + AppResources.Maps
      };

      ShowInMapCommand = new StatusButtonEx((sender, e) => this.executeShowInMap(sender, e))
      {
        Text = LanraVia.Localization.AppResources.TextShowInMap,
        Shortcut = CommandManager.ControlKey | Keys.M,
        Image = IconFactory.GetWindowIcon("show.on.map.icon.png"),
        ToolbarGroup = "map"
      };
      RemoveFromMapCommand = new StatusButtonEx((sender, e) => this.executeRemoveFromMap(sender, e))
      {
        Text = LanraVia.Localization.AppResources.TextRemoveFromMap,
        Shortcut = ControlKey | Keys.R,
        Image = IconFactory.GetWindowIcon("remove.from.map.icon.png"),
        ToolbarGroup = "map"
      };
      RemoveAllFromMapCommand = new StatusButtonEx((sender, e) => this.executeRemoveAllFromMap(sender, e))
      {
        Text = LanraVia.Localization.AppResources.TextRemoveAllFromMap
      };

      ShowInXplorerCommand = new StatusButtonEx((sender, e) => this.executeShowInXplorer(sender, e))
      {
        Text = LanraVia.Localization.AppResources.TextShowInDb,
        Shortcut = CommandManager.ControlKey | Keys.B,
        Image = IconFactory.GetWindowIcon("show.in.db.icon.png"),
        ToolbarGroup = "xplorer"
      };

      InfoCommand = new StatusButtonEx((sender, e) => this.executeInfo(sender, e))
      {
        Text = LanraVia.Localization.AppResources.Properties,
        Shortcut = Keys.Enter,
        Image = IconFactory.GetWindowIcon("properties.icon.png"),
        ToolbarGroup = "xplorer"
      };

      SaveNewCommand = new StatusButtonEx((sender, e) => this.executeSaveNew(sender, e))
      {
        Text = AppResources.SaveInDbText,
        Image = IconFactory.GetWindowIcon("save.icon.png"),
        ToolbarGroup = "xplorer"
      };

      ShowOnDiskCommand = new StatusButtonEx((sender, e) => this.executeShowOnDisk(sender, e))
      {
        Text = LanraVia.Localization.AppResources.TextShowOnDisc
      };
      BackupGpsCommand = new StatusButtonEx((sender, e) => this.executeBackupGps(sender, e))
      {
        Text = AppResources.TextBackup,
        Allowed = kG.Feature.WriteableDbs
      };
      BackupDbCommand = new StatusButtonEx((sender, e) => this.executeBackupDatabase(sender, e))
      {
        Text = AppResources.TextBackup,
        Allowed = kG.Feature.WriteableDbs
      };
      ImportPhotoCommand = new StatusButtonEx((sender, e) => this.executeImportPhoto(sender, e))
      {
        Text = AppResources.TextPhotoImport,
        Enabled = false,
        Image = IconFactory.GetWindowIcon("photo-add.256.png"),
        ToolbarGroup = "photo",
        Allowed = kG.Feature.QvPhoto
      };

      //Print & Export & Send
      ExportCommand = new StatusButtonEx((sender, e) => this.executeExport(sender, e))
      {
        Text = LanraVia.Localization.AppResources.TextExport + "...",
        Enabled = false,
        Image = IconFactory.GetWindowIcon("export.png"),
        ToolbarGroup = "export"
      };
      PrintListCommand = new StatusButtonEx((sender, e) => this.executePrintList(sender, e))
      {
        Text = LanraVia.Localization.AppResources.TextPrintLists + AppResources.More,
        Enabled = false,
        Image = IconFactory.GetWindowIcon("printer.icon.png"),
        ToolbarGroup = "print",
        Allowed = kG.Feature.Print
      };
      SendCommand = new StatusButtonEx((sender, e) => this.executeSendToDevice(sender, e))
      {
        Text = LanraVia.Localization.AppResources.TextSend + AppResources.More,
        Enabled = false,
        Image = IconFactory.GetWindowIcon("send.icon.png"),
        ToolbarGroup = "export",
        Allowed = kG.Feature.GpsSendReceive
      };
    }

    /// <summary>
    /// All handlers read Selection when they run, not when the command was enabled.
    /// </summary>
    private async void executeBackupGps(object sender, EventArgs e)
    {
      await ImportDialogs.ImportFromDevice(Selection);
    }

    private async void executeBackupDatabase(object sender, EventArgs e)
    {
      await BackupTools.BackupDbs(Selection);
    }

    private void executeImportPhoto(object sender, EventArgs e)
    {
      QvxPhotos.ImportPhotos.ShowDialog(Selection);
    }

    private void executeCopy(object sender, EventArgs e)
    {
      CopyPasteSelections.Init(Selection, DropAction.Copy);
    }

    private void executeCut(object sender, EventArgs e)
    {
      CopyPasteSelections.Init(Selection, DropAction.Cut);
    }

    private async void executePrintList(object sender, EventArgs e)
    {
      await BelviVo.Export.Export.PrintSelectionAsync(Selection);
    }

    private async void executeExport(object sender, EventArgs e)
    {
      // The export takes an after-save callback; an empty one is passed, so nothing follows the
      // export here.
      Action aftersave = () => { };
      await BelviVo.Export.Export.DispatchExportAsync(Selection, aftersave);
    }

    private void executeSendToDevice(object sender, EventArgs e)
    {
      ExternalData.ShowSendDialog(Selection);
    }

    /// <summary>
    /// Acts on the first item only. A null or empty answer leaves the name as it was. Otherwise the
    /// new name is saved with Save(false) and every view is notified with WhatsChanging.Rename.
    /// </summary>
    private async void executeRename(object sender, EventArgs e)
    {
      var markex = Selection.MarkExFirstItem;
      string newname = await Ask.AskName(string.Concat(AppResources.RenameText, " ", DbHelper.DatatypesToString(markex.Datatype)), markex.Mark.Name);
      if (!string.IsNullOrEmpty(newname))
      {
        markex.Mark.Name = newname;
        markex.Save(false);
        await UpdateAfterChange(Selection, null, WhatsChanging.Rename);
      }
    }

    /// <summary>
    /// Duplicates by copy-pasting the selection into its own parent at index -1. A null source is
    /// passed because UpdateAfterPaste with DropAction.Copy refreshes only the destination.
    /// </summary>
    private async void executeDuplicate(object sender, EventArgs e)
    {
      try
      {
        var destselection = Selection.Parent;

        var pasteaction = await CopyPasteSelections.Paste(Selection, destselection, DropAction.Copy, -1, QvxApp.MainWindow.ReportStatus);

        await UpdateAfterPaste(null, destselection, pasteaction);
      }
      catch (Exception ex)
      {
        Helper.ExceptionHandler(ex);
      }
    }


    /// <summary>
    /// Pastes with the source and action that CopyPasteSelections captured at copy or cut time,
    /// using the current Selection as destination.
    /// </summary>
    private async void executePaste(object sender, EventArgs e)
    {
      await QvxApp.CommandManager.Execute_pasteaction(CopyPasteSelections.SourceSelection, Selection, CopyPasteSelections.PasteAction);
    }

    private void executeTrashbin(object sender, EventArgs e)
    {
      new Trashbin().ShowAsync();
    }

    /// <summary>
    /// Branches in order. If the destination is external, a send dialog opens. If the source is
    /// external and not a GPS device, it is downloaded. Waypoints dropped on a photo category are
    /// converted to photos. Anything else is a normal paste. The method returns true unless an
    /// exception is handled; in the send and download branches it returns before their callbacks
    /// run.
    /// </summary>
    public async Task<bool> Execute_pasteaction(Selection sourceselection, Selection destselection, DropAction pasteaction)
    {
      try
      {
        if (destselection.IsCloudOrFtpOrFile)
        {
          Action savedelegate = async () =>
          {
            await QvxApp.CommandManager.UpdateAfterNew(destselection, true);
          };
          ExternalData.ShowSendDialog(sourceselection, destselection.MarkExFirstItem.ExternalDataProvider(), savedelegate);
        }
        else if (sourceselection.IsCloudOrFtpOrFile && !sourceselection.IsGpsDevice)
        {
          // Runs after the download finishes: a single-folder destination is refreshed, while
          // category destinations import the downloaded files. Any other destination gets neither.
          Action<List<string>> savedelegate = async (downloadedfiles) =>
          {
            if (destselection.IsSingleFolder)
              await QvxApp.CommandManager.UpdateAfterNew(destselection, true);
            else if (destselection.IsCategories)
              await ImportDialogs.ImportFilesInto(downloadedfiles.ToArray(), destselection);
          };
          // Downloads go to the first destination item's Source path, falling back to the
          // application's downloads directory when that is null.
          string saveto = destselection.MarkFirstItem.Source ?? QvxApp.DownloadsDir;
          ExternalData.Download(sourceselection, saveto, savedelegate);
        }
        else if (sourceselection.IsWaypoints && destselection.CategorieDatatype == EnumsConsts.eDatatypes.Photo)
        {                    
          Selection photoselection = await HelperPhotos.SelectionFromWps(sourceselection, QvxApp.MainWindow.ReportStatus);
          // A null result makes photoselection?.Count null, and null > 0 is false, so nothing is
          // pasted in that case.
          if (photoselection?.Count>0)
          {
            // The converted selection goes through the branch checks again, reaching the normal
            // paste when it is neither external nor waypoints.
            await Execute_pasteaction(photoselection, destselection, pasteaction);
          }
        }
        else
        {
          await CopyPasteSelections.Paste(sourceselection, destselection, pasteaction, -1, QvxApp.MainWindow.ReportStatus);
          await QvxApp.CommandManager.UpdateAfterPaste(sourceselection, destselection, pasteaction);
        }
        return true;
      }
      catch (Exception ex)
      {
        Helper.ExceptionHandler(ex);
        return false;
      }
    }

    /// <summary>
    /// The destination is always refreshed as the parent of new data. After a Cut, the source is
    /// announced as deleted and the clipboard is cleared so the cut cannot be pasted twice. After a
    /// Move, the source is reported as an XplorerMove change, which UpdateAfterChange does not
    /// forward to explorer instances.
    /// </summary>
    public async Task UpdateAfterPaste(Selection sourceselection, Selection destselection, DropAction pasteaction)
    {
      await UpdateAfterNew(destselection, true);
      if (pasteaction == DropAction.Cut)
      {
        await UpdateAfterDelete(sourceselection);
        CopyPasteSelections.Clear();
      }
      else if (pasteaction == DropAction.Move)
      {
        await UpdateAfterChange(sourceselection, null, WhatsChanging.XplorerMove);
      }
    }

    private void executeDelete(object sender, EventArgs e)
    {
      // Passed to Delete.EditX to run after the delete; it refreshes all views and then gives
      // focus back to the control that held the selection.
      Action func = async () =>
      {
        await UpdateAfterDelete(Selection);
        _acticveControl?.Focus();
      };
      Delete.EditX(Selection, func);
    }

    /// <summary>
    /// Shared locations stop being followed by the live manager before they are deleted.
    /// </summary>
    public async Task DeleteLocations(Selection selection)
    {
      // Unregistering first stops live tracking before the items disappear; the delete then runs
      // on the thread pool, and the views are notified afterwards.
      QvxApp.LiveManager.UnregisterSharedLocations(selection);
      await Task.Run(() => selection.Delete(DeleteMode.Full, QvxApp.FileOperations));
      await UpdateAfterDelete(selection);
    }

    /// <summary>
    /// Items of a mobile device are deleted with their files.
    /// </summary>
    public async void DeleteGadgets(Selection selection)
    {
      // Same delete-then-notify sequence as DeleteLocations; being async void, callers cannot
      // await it or observe its failures.
      await Task.Run(() => selection.Delete(DeleteMode.Full, QvxApp.FileOperations));
      await UpdateAfterDelete(selection);
    }

    /// <summary>
    /// Mapsforge maps are deleted with their map files.
    /// </summary>
    public async void DeleteMapsForge(Selection selection)
    {
      // Same sequence as DeleteGadgets, for map selections.
      await Task.Run(() => selection.Delete(DeleteMode.Full, QvxApp.FileOperations));
      await UpdateAfterDelete(selection);
    }

    private void executeRemoveFromMap(object sender, EventArgs e)
    {
      // Shared locations are unregistered as well, so live updates do not add them back; with no
      // active map instance the removal is skipped.
      QvxApp.LiveManager.UnregisterSharedLocations(Selection);
      QvxApp.MapsManager.ActiveInstance?._mapControlQvm3.RemoveSelection(Selection);
    }

    private void executeRemoveAllFromMap(object sender, EventArgs e)
    {
      // Collects every track, route and waypoint loaded in the active map and removes them as one
      // selection.
      var loaded = QvxApp.MapsManager.ActiveInstance?._mapControlQvm3.GetLoadedMarks(EnumsConsts.eDatatypes.Track | EnumsConsts.eDatatypes.Route | EnumsConsts.eDatatypes.Waypoint);
      var sel = new Selection(loaded);
      QvxApp.MapsManager.ActiveInstance?._mapControlQvm3.RemoveSelection(sel);
    }

    private void executeInfo(object sender, EventArgs e)
    {
      // Internal layers and the default case make the same call. Only a new mark selected on the
      // map takes the middle path: POIs are turned into waypoints, and after saving the result is
      // added to the current map.
      if (Selection.IsInternalLayer)
      {
        QvxApp.XplorerManager.InfoDialogs.ShowInfo(Selection);
      }
      else if (_focussedControl == SelectionCreator.MapSelectionCreator && Selection.IsNewMark)
      {
        Action<Selection> aftersave = (s) =>
        {
          QvxApp.MapsManager.Active.ShowInMap(s, Settings.MapSettings.ShowInMapParameters.JustAddToMapCurrent);
        };
        var ss = Selection.ToWaypointsIfPois();
        QvxApp.XplorerManager.InfoDialogs.ShowInfo(ss, aftersave);
      }
      else
      {
        QvxApp.XplorerManager.InfoDialogs.ShowInfo(Selection);
      }

    }


    private void executeSaveNew(object sender, EventArgs e)
    {
      // A selection without a destination viewmodel gets the default one and a category first, so
      // the info dialog opened next has somewhere to save it.
      if (Selection.DestViewmodel == null)
      {
        DefaultTables.AssignDefaultViewmodelAndCat(Selection);
      }
      executeInfo(sender, e);
    }

    private void executeShowOnDisk(object sender, EventArgs e)
    {
      // Uses the Source path of the first item only.
      var mark = Selection.MarkFirstItem;
      ShowOnDisk(mark.Source);
    }

    /// <summary>
    /// Failures are reported to the user in an error message box instead of propagating.
    /// </summary>
    public void ShowOnDisk(string path)
    {
      try
      {
        FileSystem.ShowInFileViewer(path);
      }
      catch (Exception ex)
      {
        Helper.ShowMessageBox(ex.Message, MessageBoxType.Error);
      }
    }

    private async void executeShowInXplorer(object sender, EventArgs e)
    {
      await QvxApp.XplorerManager.ShowSomething(Selection.MarkExFirstItem);
    }

    private void executeRefreshMapQ(object sender, EventArgs e)
    {
      QvxApp.MapsManager.NotifyUpdate(eRenderLoopFlags.UpdateVisibleTiles|eRenderLoopFlags.RedrawAllTiles);
    }

    private void executeRefreshMapQQ(object sender, EventArgs e)
    {
      QvxApp.MapsManager.NotifyUpdate(eRenderLoopFlags.QRefresh);
    }

    /// <summary>
    /// Exceptions from doShowInMap are swallowed, so a failed show leaves the map unchanged without
    /// any message.
    /// </summary>
    private async void executeShowInMap(object sender, EventArgs e)
    {
      try
      {
        await doShowInMap(sender, e);
      }
      catch (Exception)
      {
      }
    }

    private async Task doShowInMap(object sender, EventArgs e)
    {
      // Explorer, dialog and live-button sources load the data. A waypoint category whose first
      // item is not a DEM goes through ShowInMap.ShowSelection; anything else is added to the
      // active map's extent. Selections from elsewhere only move the visible area to their
      // bounding box.
      if (FocussedControlIsXplorer || _focussedControl == SelectionCreator.LiveButton)
      {
        if (Selection.Datatype == EnumsConsts.eDatatypes.WaypointCategory && !DemTools.IsDem(Selection.First().Mark))
        {
          await ShowInMap.ShowSelection(Selection);
        }
        else
        {
          QvxApp.MapsManager.Active.ShowInMap(Selection, Settings.MapSettings.ShowInMapParameters.JustAddToMapExtent);
        }
      }
      else
      {
        _map.CurrentVisibleMapDetail = Selection.BoundingBox;
      }
    }

    private async void executeSelectAll(object sender, EventArgs e)
    {
      // The list reports either its grid or its own panel as the active control.
      ((_acticveControl as Xplorer.ListControl)?._list ?? _acticveControl as Grid)?.SelectAll();
    }

    private void executeBeginEdit(object sender, EventArgs e)
    {
      // The cast is chosen from the creator that reported the selection, matching the control type
      // each creator uses.
      if (_focussedControl == SelectionCreator.GridView)
      {
        (_acticveControl as GridView).BeginEdit(-1, -1);
      }
      else if (_focussedControl == SelectionCreator.TreegridView)
      {
        (_acticveControl as TreeGridView).BeginEdit(-1, -1);
      }
    }

    /// <summary>
    /// Dialogs count as explorer sources, which affects ShowInXplorer enabling and the show-in-map
    /// branch.
    /// </summary>
    private bool FocussedControlIsXplorer
    {
      get
      {
        return _focussedControl == SelectionCreator.TreegridView || _focussedControl == SelectionCreator.GridView || _focussedControl == SelectionCreator.Dialog;
      }
    }

    #endregion

    #region UpdateChange, UpdateNew, Unit changed

    /// <summary>
    /// Extra listeners beyond the explorer and map managers; they receive delete, change and new
    /// notifications but not unit changes.
    /// </summary>
    List<kG.ISelectionUpdater> _moreUpdater = new List<kG.ISelectionUpdater>();

    /// <summary>
    /// Adding an updater that is already registered does nothing, so each listener is notified at
    /// most once.
    /// </summary>
    public void AddUpdater(kG.ISelectionUpdater updater)
    {
      if (!_moreUpdater.Contains(updater))
      {
        _moreUpdater.Add(updater);
      }
    }
    public void RemoveUpdater(kG.ISelectionUpdater updater)
    {
      if (_moreUpdater.Contains(updater))
      {
        _moreUpdater.Remove(updater);
      }
    }

    /// <summary>
    /// Notifies explorers, info dialogs, maps and then extra updaters. The extra updaters run
    /// through List.ForEach, so their tasks are not awaited. If the deleted items overlap the
    /// current Selection, the passed selection is emptied and re-announced as a grid selection, so
    /// commands depending on it turn off. Any exception ends the pass silently.
    /// </summary>
    public async Task UpdateAfterDelete(Selection selection)
    {
      try
      {
        foreach (var u in QvxApp.XplorerManager)
        {
          await u.UpdateAfterDelete(selection);
        }
        await QvxApp.XplorerManager.InfoDialogs.UpdateAfterDelete(selection);
        foreach (var u in QvxApp.MapsManager)
        {
          await u.UpdateAfterDelete(selection);
        }
        _moreUpdater.ForEach(u => u.UpdateAfterDelete(selection));

        if (selection.Intersects(Selection))
        {
          selection.Clear();
          UpdateAfterSelectionChanged(selection, null, SelectionCreator.GridView);
        }
      }
      catch (Exception)
      {
      }
    }

    public async Task UpdateAfterChange(Selection selection, Control control, WhatsChanging whatschanging)
    {
      try
      {
        // Database selections are refreshed as new data rather than as changed items, and the
        // other listeners are skipped.
        if (selection.IsDbs)
        {
          await UpdateAfterNew(selection, false);
          return;
        }

        foreach (var u in QvxApp.MapsManager)
        {
          await u.UpdateAfterChange(selection, null, whatschanging);
        }
        // Explorer instances skip XplorerMove changes, since the move came from the explorer
        // itself; maps and info dialogs are still told.
        if (whatschanging != WhatsChanging.XplorerMove)
          foreach (var u in QvxApp.XplorerManager)
          {
            await u.UpdateAfterChange(selection, control, whatschanging);
          }
        await QvxApp.XplorerManager.InfoDialogs.UpdateAfterChange(selection, control, whatschanging);

        _moreUpdater.ForEach(u => u.UpdateAfterChange(selection, null, whatschanging));
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Only explorer instances and extra updaters are told about new data; maps and info dialogs
    /// are not.
    /// </summary>
    public async Task UpdateAfterNew(Selection selection, bool selectionisparentofnewdata)
    {
      try
      {
        foreach (var u in QvxApp.XplorerManager)
        {
          await u.UpdateAfterNew(selection, selectionisparentofnewdata);
        }
        _moreUpdater.ForEach(u => u.UpdateAfterNew(selection, selectionisparentofnewdata));
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Maps, explorer instances and info dialogs are refreshed for new units; extra updaters are
    /// not included.
    /// </summary>
    public async Task UpdateAfterUnitsChange()
    {
      try
      {
        foreach (var u in QvxApp.MapsManager)
        {
          await u.UpdateAfterUnitsChange();
        }
        foreach (var u in QvxApp.XplorerManager)
        {
          await u.UpdateAfterUnitsChange();
        }
        await QvxApp.XplorerManager.InfoDialogs.UpdateAfterUnitsChange();
      }
      catch (Exception)
      {
      }
    }
    #endregion

    #region Commands


    /// <summary>
    /// A profile that fails validation shows a warning and stops before any calculation. The
    /// calculation is forced when the account check returns false or auto-calculation is off; for
    /// example, with AutoCalcRoute true and the check returning true, force is false. On success,
    /// only routes already stored (Id not 0) are saved when save is set. On failure, the last undo
    /// step is executed, such as the history entry RemoveRouteWaypoints records before calling
    /// here.
    /// </summary>
    public async Task CalculateRouteCmd(IMarkEx markex, ReportProgressDelegate progress, bool save = true)
    {
      var routex = (RouteEx)markex;
      string error;
      var ok = LanraVia.Navi.Profiles.Profile.IsOk(routex.Profile, out error);
      if (!ok)
      {
        Helper.ShowMessageBox(markex.Mark.Name + ": " + error, MessageBoxType.Warning);
        return;
      }

      var allprofiles = ProfileHelper.GetProfilesAsList(routex.Profile);

      var allincl = !QvxApp.AccountManager.CheckAllProfilesForCalcJobsLeftAsync(allprofiles);

      routex.NeedRecalc = true;

      // Falls back to the main window's status reporter when the caller passes no progress
      // delegate.
      ReportProgressDelegate prog = progress ?? QvxApp.MainWindow.ReportStatus;

      QvxApp.XplorerManager.InfoDialogs.TriggerRefresh(markex);
      bool force = allincl || !routex.AutoCalcRoute;
      var res = await routex.CalculateAsync(prog, force);

      if (res.ResultOk)
      {
        if (save && routex.Mark.Id != 0)
        {
          routex.Save(true);
        }
        // The notification goes through the UI thread, and the returned task is awaited so callers
        // see the views updated.
        await Application.Instance.Invoke<Task>(async () =>
        {
          await this.UpdateAfterChange(new Selection(routex), null, WhatsChanging.Recalc);
        });
      }
      else
      {
        if (res.IsError)
          Helper.ShowMessageBox(markex.Mark.Name + ": " + res.Error.Message, MessageBoxType.Warning);
        else
          Helper.ShowMessageBox(markex.Mark.Name + ": " + res.ResultSummary, MessageBoxType.Warning);
        Application.Instance.Invoke(() =>
        {
          QvxApp.UndoManager.UndoCommand.Execute();
        });
      }
    }

    public async Task RemoveRouteWaypoints(Selection selection)
    {
      // The route is taken from the first item's parent, and items are removed only from that
      // route. A first item that is not a route point makes this return without changes.
      var routex = (selection.MarkExFirstItem as IMarkPointEx)?.Parent as RouteEx;
      if (routex == null)
        return;

      // History is recorded before removal so that the undo in CalculateRouteCmd can restore the
      // waypoints if recalculation fails.
      QvxApp.UndoManager.AddHistory(routex, WhatsChanging.GeometryEdit, null);
      foreach (var markex in selection)
      {
        // Items whose route waypoint is not found in the route are skipped.
        var rwp = routex.FindRwp(markex.Mark as RouteWaypoint);
        if (rwp != null)
          routex.RWPs.Remove(rwp);
      }
      await CalculateRouteCmd(routex, null, true);
    }

    /// <summary>
    /// The full-save flag is forcefullsave || (statschanged &amp;&amp; !fullsavenotrequired). For
    /// example, changed statistics with fullsavenotrequired true give a partial save unless
    /// forcefullsave is set. Being async void, callers cannot await the save.
    /// </summary>
    public async void SaveTrackAndUpdate(IMarkEx markex, bool fullsavenotrequired = false, bool forcefullsave = false)
    {
      QvxApp.XplorerManager.InfoDialogs.TriggerRefresh(markex);
      bool statschanged = StatsManager.UpdateTrackStatistic(markex.Mark, (markex as TrackEx)?.Track);
      await markex.Save(forcefullsave || statschanged && !fullsavenotrequired);
      await Application.Instance.Invoke<Task>(async () =>
      {
        await this.UpdateAfterChange(new Selection(markex), null, WhatsChanging.Recalc);
      });
    }

    /// <summary>
    /// All points are removed in one call after history is recorded, then saved and announced
    /// through SaveTrackAndUpdate. Nothing happens when the first item has no parent.
    /// </summary>
    public void RemovePoints(Selection selection)
    {
      var parent = (selection.MarkExFirstItem as IMarkPointEx)?.Parent;
      if (parent != null)
      {
        QvxApp.UndoManager.AddHistory(parent, WhatsChanging.GeometryEdit, null);
        parent.RemovePoints(selection.Select(m => m.Mark as IMarkPoint).ToList());
        SaveTrackAndUpdate(parent, false, false);
      }
    }

    /// <summary>
    /// Neither the save nor the UI-thread notification is awaited, so this returns before either
    /// completes.
    /// </summary>
    public void SaveAndUpdate(IMarkEx markex)
    {
      QvxApp.XplorerManager.InfoDialogs.TriggerRefresh(markex);
      markex.Save(true);
      Application.Instance.Invoke<Task>(async () =>
      {
        await this.UpdateAfterChange(new Selection(markex), null, WhatsChanging.Recalc);
      });
    }

    /// <summary>
    /// Removes points one at a time and records history, but does not save the parent; it notifies
    /// with the removed selection instead of the parent.
    /// </summary>
    public async Task RemovePointsAsync(Selection selection)
    {
      var parent = (selection.MarkExFirstItem as IMarkPointEx)?.Parent;
      if (parent == null)
        return;

      QvxApp.UndoManager.AddHistory(parent, WhatsChanging.GeometryEdit, null);
      foreach (var markex in selection)
      {
        parent.RemovePoints(new List<IMarkPoint> { markex.Mark as IMarkPoint });
      }
      await Application.Instance.Invoke<Task>(async () =>
      {
        await this.UpdateAfterChange(selection, null, WhatsChanging.Recalc);
      });
    }
    #endregion
  }
}
