/*
 * Exports a map area as one QMZ tile archive. The parameter control writes the user's choices back
 * into the shared MapExportParameter and calls ParameterChangedAction. OnThumbSizeChanged requires
 * a path, a key that passes Limits.CheckQmzKey and a Mercator basemap. PrepareExport sets up a
 * single page, and ValidateParameter checks that the page image can be allocated. Export then
 * renders every zoom level in range and feeds each tile to a QmzManager. Export reads _filePicker
 * and btnOpenResult, so ParameterControl must have been built first.
 */
#nullable enable

using Eto.Drawing;
using Eto.Forms;
using QvLoc.Resources;
using LanraVia;
using LanraVia.Db;
using LanraVia.Tiles;
using BelviVo;
using BelviVo.UI;
using BelviVo.UI.Xplorer.Dialogs;
using SylaNor.Maps.Source;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using static LanraVia.Localization.AppResources;
using static LanraVia.Localization.Translation;
using ImageCompat = kG.RasterImage;

namespace SylaNor.Maps.Export
{
  internal class QmzDest : IDestination
  {
    public Action ParameterChangedAction { get; set; } = null!;
    MapExportParameter _parameter = null!;

    Control? _control;
    SaveFilePickerControl? _filePicker;
    LinkButton btnOpenResult = null!;


    public QmzDest(MapExportParameter param)
    {
      _parameter = param;
    }

    async Task IDestination.PrepareExport(MapExportParameter param, IMapControlQvx1 mapcontrol)
    {
      _parameter = param;
      // Caps a page at LocationArea.MaxPixel and clears the millimetre page size before the map
      // control lays out pages; later code reads only Pages[0].
      _parameter.Prepare.MaxAreaPixelPage = LanraVia.Geo.LocationArea.MaxPixel;
      _parameter.Prepare.SizeOnePageMM = null;

      await mapcontrol.ExportMap(param, true);
    }

    bool IDestination.ValidateParameter(out string message)
    {
      message = string.Empty;
      try
      {
        // An empty page list or an image too large to allocate throws here, and the catch turns
        // that exception into the returned message.
        var page = _parameter.Prepare.Pages[0];
        new ImageCompat((int)page.out_pixel_w, (int)page.out_pixel_h);
        return true;
      }
      catch (Exception ex)
      {
        message = HelperX.CreateExeptionMessage(ex, false, null);
      }
      return false;
    }

    async Task IDestination.Export(IMapControlQvx1 mapcontrol)
    {
      // Both fields are created only in the ParameterControl getter.
      string filename = _filePicker!.Value;
      ((Control)btnOpenResult).Enabled = false;
      _parameter.ReportProgress.Invoke(Localize("Export..."), eReportStatus.Reset, 1);

      await Task.Run(async () =>
        {
          MapItem? mapItem = null;
          if (_parameter.QmzCopyFromMap)
          {
            // With copying enabled, the file takes the first visible map's name in the chosen
            // folder. For example, C:\out\a.qmz with map "Alps" becomes C:\out\Alps.qmz.
            mapItem = mapcontrol.Layer.FirstVisibeMap?.MarkEx.Mark as MapItem;
            if (!(mapItem is null))
              filename = Path.Combine(Path.GetDirectoryName(filename)!, $"{mapItem.Name}.qmz");
          }

          // CheckForOverwrite may hand back a different name in filename2. On false, nothing is
          // written.
          if (!_filePicker!.CheckForOverwrite(filename, out string filename2))
            return;

          string mapname = Path.GetFileNameWithoutExtension(filename2);
          // The level range runs from the lower of QmzMinLevel and ExportLevel up to ExportLevel.
          // ExportLevel 14 with minimum 10 gives levels 10 to 14; with minimum 16 it gives only
          // 14.
          MapItem item = new MapItem
          {
            Name = mapname,
            Url = Path.GetFileName(filename2),
            Info = $"{Localize("Created with")} {QvxApp.NameVersion}\r\n{Localize("Export from")}:{DateTime.Now.ToString()}",
            MinZoomLevel = Math.Min(_parameter.ExportLevel, _parameter.QmzMinLevel),
            MaxZoomLevel = _parameter.ExportLevel,
            AreaNorth = _parameter.AreaWgs.North,
            AreaSouth = _parameter.AreaWgs.South,
            AreaWest = _parameter.AreaWgs.West,
            AreaEast = _parameter.AreaWgs.East
          };
          // Scale, info text and name come from the source map, replacing the generated values.
          if (_parameter.QmzCopyFromMap && !(mapItem is null))
          {
            item.Scale = mapItem.Scale;
            item.Info = mapItem.Info;
            item.Name = mapItem.Name;
          }
          // Any non-empty key marks the item with Flags 1 and stores the key's checksum in Params.
          // The module id is set only for a key that passes ValidKeyString.
          if (!String.IsNullOrEmpty(_parameter.QmzKey))
          {
            item.Flags = 1;
            if (TilePass.ValidKeyString(_parameter.QmzKey))
            {
              item.SetModuleId(_parameter.QmzKey);
            }
            item.Params = TileSimpleCrypter.CheckSum(_parameter.QmzKey);
          }

          using (var qmzmanager = new QmzManager(File.Create(filename2), _parameter.QmzKey, item, _parameter.ReportProgress))
          {
            Preparation.Page page = _parameter.Prepare.Pages[0];
            new ImageCompat((int)page.out_pixel_w, (int)page.out_pixel_h);

            // The callback captures qmzmanager, so tiles must all arrive before the using block
            // disposes it. Each image is encoded in the chosen format.
            _parameter.Prepare.ProcessTileAction = (image, x, y, page, webtile) =>
            {
              var bytes = image.ToBytes(_parameter.QmzImageFormat.ToString());
              qmzmanager.AddTile(bytes!, webtile!);
            };

            // Each level runs ExportMap twice, first with true as in PrepareExport, then with
            // false. A cancelled status stops the remaining levels.
            for (int maxZoom = item.MinZoomLevel; maxZoom <= item.MaxZoomLevel; maxZoom++)
            {
              _parameter.ReportProgress.Invoke($"{Localize("Qmz created for zoom level:")} {maxZoom}", eReportStatus.Reset, 0);
              _parameter.ExportLevel = maxZoom;
              await mapcontrol.ExportMap(_parameter, true);
              await mapcontrol.ExportMap(_parameter, false);
              if (_parameter.Status == ExportStatus.Cancelled)
                break;
            }
            // The loop overwrote ExportLevel, so it is set back to the top level.
            _parameter.ExportLevel = item.MaxZoomLevel;

            if (_parameter.Status == ExportStatus.Success)
              _parameter.ReportProgress.Invoke($"{Localize("Finished")}", eReportStatus.Reset, 0);
          }
        });


      // The open-result link is enabled only after a successful export; any other status is
      // reported by its name.
      if (_parameter.Status == ExportStatus.Success)
      {
        ((Control)btnOpenResult).Enabled = true;
        _parameter.ReportProgress.Invoke(LanraVia.Localization.AppResources.TextSuccess, eReportStatus.Finished, 0);
      }
      else
      {
        _parameter.ReportProgress.Invoke(_parameter.Status.ToString(), eReportStatus.Finished, 0);
      }
    }

    Control IDestination.ParameterControl
    {
      get
      {
        // This shared offset lines up the labels of all the pickers.
        var left = 65;

        var exportlevelpicker = new LabelNumericStepper(Localize("Minimum Level"), _parameter.QmzMinLevel, 0, 18, 1, left);
        exportlevelpicker.OnNewValue += c =>
        {
          _parameter.QmzMinLevel = (int)exportlevelpicker.Value;
          ParameterChangedAction.Invoke();
        };
        // The key is stored on every edit, but a change is signalled only when Enter is pressed.
        var kmzkey = new LabelTextbox(Localize("Key"), _parameter.QmzKey, left, 0, false, true);
        kmzkey.OnNewValue += c =>
        {
          _parameter.QmzKey = kmzkey.Text;
        };
        kmzkey.OnEnterPressed += c =>
        {
          ParameterChangedAction.Invoke();
        };
        var formatpicker = new OptionPicker<QmzImageFormat>(Localize("Imageformat"), left, left)
        {
          Values = new List<QmzImageFormat> { QmzImageFormat.Png, QmzImageFormat.Jpg },
        };
        formatpicker.OnNewValue += b =>
        {
          _parameter.QmzImageFormat = formatpicker.SelectedItem;
          ParameterChangedAction.Invoke();
        };
        formatpicker.SelectedItem = _parameter.QmzImageFormat;

        var chkQmzCopyFromMap = new CheckBox { Text = Localize($"CopyFromMapLayer") };
        chkQmzCopyFromMap.Checked = _parameter.QmzCopyFromMap;
        chkQmzCopyFromMap.CheckedChanged += (a, b) =>
        {
          _parameter.QmzCopyFromMap = chkQmzCopyFromMap.Checked.Value;
          ParameterChangedAction.Invoke();
        };


        // Every read of ParameterControl builds a new picker and link. Export and
        // OnThumbSizeChanged use the most recent ones.
        _filePicker = new SaveFilePickerControl((FileDialogPurpose)_parameter.Format, height: 45);
        btnOpenResult = new LinkButton { Text = TextShowOnDisc, Enabled = false, Height = 25 };
        btnOpenResult.Click += (a, e) =>
        {
          QvxApp.CommandManager.ShowOnDisk(_filePicker.Value);
        };

        _control = StandardLayouts.StdLayoutVLRStd(
              _filePicker,
              btnOpenResult,
              exportlevelpicker,
              kmzkey,
              formatpicker,
              chkQmzCopyFromMap,
              new Eto.Drawing.Padding(0, 6, 0, 0)
            );

        return _control;
      }
    }

    /// <summary>
    /// Every failing check clears DestParams. Only a full pass stores the chosen path there.
    /// </summary>
    bool IDestination.OnThumbSizeChanged(IMapControlQvx1 mapcontrol, out string message)
    {
      if (string.IsNullOrEmpty(_filePicker?.Value))
      {
        _parameter.DestParams = null;
        message = Localize("Please select and enter path to save the tiles");
        return false;
      }

      if (!Limits.CheckQmzKey(_parameter, out message))
      {
        _parameter.DestParams = null;
        return false;
      }

      if (!mapcontrol.Layer.Basemap.CheckIsMercatorDisplay())
      {
        _parameter.DestParams = null;
        message = Resources7.r6164;
        return false;
      }

      message = "";
      _parameter.DestParams = new List<object> { _filePicker.Value! };
      return true;
    }
  }
}
