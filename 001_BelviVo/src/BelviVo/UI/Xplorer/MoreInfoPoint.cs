/*
 * Provides the detail panels that edit the selected marks in the Xplorer details view.
 * MoreInfoPoint edits the coordinate, altitude and a few flags of every selected point.
 * MoreInfoConnection edits the address of an FTP connection. Each panel builds its controls in its
 * constructor, fills them from `_details._selection` in Refresh, and writes edited values back in
 * SaveChanges. Every control edit calls `_details.afterChange`, so the owning details control
 * learns that something is pending.
 */
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using BelviVo.UI.Xplorer.Dialogs;
using SylaNor.Maps.Dems;
using System;
using System.Linq;

namespace BelviVo.UI.Xplorer
{
  /// <summary>
  /// Treats every selected Mark as an IMarkPoint, so the selection must hold only point marks. A
  /// multi-selection is edited as one, and each entered value is applied to all selected points.
  /// </summary>
  public class MoreInfoPoint : MoreInfoNone
  {
    LabelCoordinatebox _txtCoordinate;
    LabelTextbox _txtAlt;
    LabelCheckbox _fp;
    LabelCheckbox _garminShp;
    LabelCheckbox _syncGeoJpg;
    DetailsControl _details;
    DateTimePicker _timePicker;

    public MoreInfoPoint(DetailsControl details)
    {
      _details = details;

      var layoutTable = new TableLayout() { Padding = 0, Spacing = new Size(3, 3) };

      var w = 80;
      _txtCoordinate = new LabelCoordinatebox(AppResources.TextCoordinate, "", w, 170);
      _txtCoordinate.OnNewValue += (s) => _details.afterChange(true);
      layoutTable.Rows.Add(_txtCoordinate);

      // At most one of `_fp` and `_garminShp` is created, chosen by the datatype of the selection.
      // Refresh and SaveChanges test these fields for null to know which one exists.
      if (_details._selection.Datatype == EnumsConsts.eDatatypes.trackpoint)
      {
        _fp = new LabelCheckbox(Qv2Localizations.Attributes.GetAttribute(Qv2AttributeFlags.MarkIsTrackpointIsFirstInTrackpoints), w);
        _fp.OnNewValue += (s) => _details.afterChange(true, true);
        layoutTable.Rows.Add(_fp);
      }
      else if (_details._selection.Datatype == EnumsConsts.eDatatypes.routepoint)
      {
        _garminShp = new LabelCheckbox(Qv2Localizations.Attributes.GetAttribute(Qv2AttributeFlags.MarkIsSpecialRouteIntermediatePoint), w);
        _garminShp.OnNewValue += (s) => _details.afterChange(true, true);
        layoutTable.Rows.Add(_garminShp);
      }

      // altitude and online elevation
      var elevationonlineButton = new GetElevationButton();
      // The handler is async. When Elevate reports a change, Refresh runs first so the altitude
      // box shows the new values before afterChange is called.
      elevationonlineButton.OnGetElevationsClicked += async (s, e) =>
      {
        var hasChanged = await elevationonlineButton.Elevate(_details._selection);
        if (hasChanged)
        {
          this.Refresh();
          _details.afterChange(true, true);
        }
      };
      _txtAlt = new LabelTextbox(AppResources.ParameterAlt, "", w, 70);
      _txtAlt.OnNewValue += (s) => _details.afterChange(true);
      layoutTable.Rows.Add(StandardLayouts.StdLayoutV(_txtAlt, elevationonlineButton));

      _syncGeoJpg = new LabelCheckbox(Qv2Localizations.Attributes.GetAttribute(Qv2AttributeFlags.MarkSyncGeoJpgWithMap), w);
      // Stays hidden until Refresh finds JPG links in the selection. SaveChanges ignores this
      // checkbox while it is hidden.
      _syncGeoJpg.Visible = false;
      _syncGeoJpg.ToolTip = "";
      _syncGeoJpg.OnNewValue += (s) => _details.afterChange(true, true);
      layoutTable.Rows.Add(_syncGeoJpg);

      Content = layoutTable;
    }

    public override void Refresh()
    {
      // Only distinct strings are kept. For example, three points where two share a position give
      // a two-item list, so the box can show that the values differ.
      var coordinates = _details._selection.Select((s) => Coordinatesystems.ToStringCoo(((IMarkPoint)s.Mark).Coordinate)).Distinct().ToList();
      _txtCoordinate.SetListValues(coordinates);

      var alts = _details._selection.Select((s) => Units.ToStringAlt(((IMarkPoint)s.Mark).Alt)).Distinct().ToList();
      _txtAlt.SetListValues(alts);

      if (_fp != null)
      {
        var fps = _details._selection.Select((s) => ((Trackpoint)s.Mark).Fp).Distinct().ToList();
        _fp.SetState(fps);
      }
      else if (_garminShp != null)
      {
        var gshps = _details._selection.Select((s) => ((RouteWaypoint)s.Mark).IsIntermediatePoint).Distinct().ToList();
        _garminShp.SetState(gshps);
      }

      if (_details._selection.HasJpgLinks)
      {
        _syncGeoJpg.Visible = true;
        // Bit 8192 of Flags is the same bit that SaveChanges writes back for this checkbox.
        var syncWithImage = _details._selection.Select((s) => HelperX.IsFlagSet(s.Mark.Flags, 8192)).Distinct().ToList();
        _syncGeoJpg.SetState(syncWithImage);
      }
      else
        _syncGeoJpg.Visible = false;
    }

    public override void SaveChanges(ref WhatsChanging changes)
    {
      // changes is overwritten with `WhatsChanging.coordinate` whenever any point actually gets a
      // new value. If nothing differs, the caller's value is left as it was.
      for (int i = 0; i < _details._selection.Count; i++)
      {
        var point = _details._selection[i].Mark as IMarkPoint;
        if (_txtCoordinate.HasValue == true)
        {
          Coordinate coo = null;
          // Text that parses is written only when it is not close to the stored coordinate, which
          // avoids reporting tiny differences. Empty text resets the position to 0/0. Any other
          // text that fails to parse leaves the point untouched.
          if (Coordinatesystems.TryParse(_txtCoordinate.Text, out coo))
          {
            if (Coordinate.IsCoordinatesClose(coo, point.Coordinate) == false)
            {
              point.Lat = coo.Latitude;
              point.Lon = coo.Longitude;
              changes = WhatsChanging.coordinate;
            }
          }
          else
          {
            if (String.IsNullOrEmpty(_txtCoordinate.Text))
            {
              point.Lat = 0;
              point.Lon = 0;
              changes = WhatsChanging.coordinate;
            }
          }
        }
        if (_txtAlt.HasValue == true)
        {
          double alt = 0.0;
          if (Units.ParseAlt(_txtAlt.Text, out alt))
          {
            if (point.Alt != alt)
            {
              point.Alt = alt;
              changes = WhatsChanging.coordinate;
            }
          }
          else
          {
            // Follows the same rule as the coordinate: empty text sets the altitude to 0, and
            // other text that fails to parse changes nothing.
            if (String.IsNullOrEmpty(_txtAlt.Text))
            {
              point.Alt = 0;
              changes = WhatsChanging.coordinate;
            }
          }
        }

        // The casts match the datatype test in the constructor. `_fp` exists only for trackpoints
        // and `_garminShp` only for routepoints.
        if (_fp != null && _fp.HasValue == true)
        {
          if (((Trackpoint)_details._selection[i].Mark).Fp != _fp.Value.Value)
          {
            ((Trackpoint)_details._selection[i].Mark).Fp = _fp.Value.Value;
            changes = WhatsChanging.coordinate;
          }
        }
        else if (_garminShp != null && _garminShp.HasValue == true)
        {
          if (((RouteWaypoint)_details._selection[i].Mark).IsIntermediatePoint != _garminShp.Value.Value)
          {
            ((RouteWaypoint)_details._selection[i].Mark).IsIntermediatePoint = _garminShp.Value.Value;
            changes = WhatsChanging.coordinate;
          }
        }

        if (_syncGeoJpg.Visible && _syncGeoJpg.HasValue == true)
        {
          var flags = _details._selection[i].Mark.Flags;
          if (HelperX.IsFlagSet(flags, 8192) != _syncGeoJpg.Value.Value)
          {
            HelperX.FlagSet(ref flags, 8192, _syncGeoJpg.Value.Value);
            _details._selection[i].Mark.Flags = flags;
            // Only setting the flag reports a change. Clearing it still updates Flags but leaves
            // changes as it was.
            if (_syncGeoJpg.Value == true)
              changes = WhatsChanging.coordinate;
          }
        }
      }
    }
  }

  /// <summary>
  /// Reads the first selected item as a Connection. Controls exist only for the FTP provider. For
  /// any other provider the layout is empty, and Refresh and SaveChanges do nothing.
  /// </summary>
  public class MoreInfoConnection : MoreInfoNone
  {
    FtpConnectionParameter _params;
    Connection _conn;
    bool _isFtp;
    CheckBox _rememberCredentials;

    public MoreInfoConnection(DetailsControl details)
    {
      _conn = details._selection.MarkFirstItem as Connection;
      _isFtp = _conn.Cloudprovider == LanraVia.Live.Cloud.Providers.Ftp;

      var layoutTable = new TableLayout() { Padding = 0, Spacing = new Size(3, 3) };

      if (_isFtp == true)
      {
        _params = new FtpConnectionParameter();
        _params.OnNewValue += (pl) => details.afterChange(true, true);
        layoutTable.Rows.Add(_params);
      }

      Content = layoutTable;
    }

    public override void Refresh()
    {
      if (_isFtp == true)
        _params.IpPort = _conn.Source;
    }

    public override void SaveChanges(ref WhatsChanging changes)
    {
      // Copies IpPort back to Source without comparing it to the old value, and never sets
      // changes.
      if (_isFtp == true)
        _conn.Source = _params.IpPort;
    }
  }
}
