/*
 * Draws XY curves for the current selection into a bitmap shown in an ImageView, with a cursor
 * line kept in step with the map cursor and the details list. The selection can be tracks, routes,
 * or selected route waypoints or POIs, whose parent is then plotted. EditorInitialize builds the
 * curve list from the selection and axis settings. Render lays out the plot, draws curves, cursor,
 * axis backgrounds, labels and grid into a new scene, and rasterizes it into the image. Dragging,
 * arrow keys, the wheel and +/- change _offsetX and _zoom, which are clamped so the zoomed plot
 * never scrolls past its ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using Eto.Drawing;
using Eto.Forms;

using LanraVia;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo;
using LanraVia.Maps;
using LanraVia.Cyterix;
using LanraVia.Xy;

using SylaNor.Maps.Scene;
using SylaNor.Maps.Source;

using AppResources = LanraVia.Localization.AppResources;
using BelviVo.UI.Xplorer.Dialogs;
using BelviVo.UI.Icons;


namespace BelviVo.UI.Xplorer
{
  public class XYControl : LazyTabPage, IDetails
  {
    /// <summary>
    /// Content is not built here: CreateContent runs through CreateContentFunc on lazy load. The
    /// handler is attached to the static MapCursor event, so map cursor moves reach this control
    /// from the start.
    /// </summary>
    public XYControl(DetailsControl a)
    {
      _details = a;
      _selection = _details?._selection;
      _imgGraph = new ImageView();
      CreateContentFunc = CreateContent;
      MapCursor.OnCursorChanged += Cursor_OnCursorChanged;
      this.Text = AppResources.Diagram;
    }

    /// <summary>
    /// Maps a map cursor position to a point on the first curve. HitLine gives a trackpoint index,
    /// or -1 when nothing is within the distance. UiX is divided by _zoom so the cursor is kept in
    /// unzoomed units, and DrawCursor multiplies it back. Render is marshalled onto the UI thread
    /// through Invoke.
    /// </summary>
    void Cursor_OnCursorChanged(Coordinate pos, double max_Distancweinm)
    {
      if (NoCurves) return;
      var i = _selection.MarkExFirstItem.Track.HitLine(pos, max_Distancweinm);
      if (i == -1)
        return;
      _cursor = _diagram.GetCurvePointInfoIndex(_curves[0], i);
      _cursor.UiX /= _zoom;
      Application.Instance.Invoke(CursorChangedFromListUpdateUi);
    }

    void CursorChangedFromListUpdateUi()
    {
      Render();
    }

    /// <summary>
    /// A panel with zero or negative size, for example before layout, also counts as nothing to
    /// draw.
    /// </summary>
    bool NoCurves => _curves == null || _curves.Count == 0 || _panelGraph?.Width <= 0 || _panelGraph?.Height <= 0;

    #region IDetails implementation 
    /// <summary>
    /// Only flags the change; TabSelected redraws the next time this tab is shown.
    /// </summary>
    public void SaveChanges(ref WhatsChanging e)
    {
      NeedRefresh = true;
    }

    internal override void TabSelected()
    {
      base.TabSelected();
      if (NeedRefresh) Refresh();
    }

    internal override void LazyLoad()
    {
      // Curves must exist before Render, which returns early while _curves is empty.
      EditorInitialize();
      Render();
      base.LazyLoad();
    }

    public void Refresh()
    {
      // Before lazy load there is nothing to refresh, and NeedRefresh is left as it was.
      if (NeedLazyLoad) return;
      NeedRefresh = false;
      EditorInitialize();
      Render();
    }

    List<Command> IDetails.ToolbarCommands => new List<Command>();//provides a second tab header row - we don't need it right now
    #endregion

    #region UI events

    #region options button

    /// <summary>
    /// Builds a button whose context menu holds per-curve visibility toggles (only with more than
    /// one curve), then X and Y axis modes, the Y-from-zero toggle and PNG export. Those last items
    /// are hidden when _noOptions comes from the mark's XY settings. The menu opens only if it has
    /// any items.
    /// </summary>
    Button CreateOptionsButton()
    {
      var OptionsButton = new Button()
      {
        Style = kG.lyn.QeBC(141868),
        ToolTip = yyG.toolbarOptions,
        Image = IconFactory.GetToolbarIcon(yyG.toolbarOptions, 0, 2),
        Size = EtoHelper.ButtomImageSize
      };
      OptionsButton.Click += (s0, a) =>
      {
        ContextMenuEx cm = new ContextMenuEx();
        if (_curves.Count > 1)
          foreach (var curve in _curves)
          {
            var mi = new CheckMenuItem() { Text = curve.Mark.Name, Checked = curve.Visible };
            mi.Click += (s1, e1) =>
            {
              // Visibility states are also written to the static _prevVisible by mark name, so
              // EditorInitialize can restore them after the next rebuild.
              curve.Visible = !curve.Visible;

              _prevVisible = new Dictionary<string, bool>();
              foreach (var c in _curves) _prevVisible[c.Mark.Name] = c.Visible;

              Render();
            };
            cm.Items.Add(mi);
          }
        if (!_noOptions)
        {
          if (_curves.Count > 1)
            cm.Items.Add(new SeparatorMenuItem());

          var miXM0 = new CheckMenuItem() { Text = string.Format(AppResources.TextAxis, "X") + kG.lyn.QeBC(166370) + AppResources.NaviDistance, Checked = _xMode == XAxisMode.distance };
          miXM0.Click += (s, e) => Switch(XAxisMode.distance, _yMode, _yStart0);
          cm.Items.Add(miXM0);

          var miXM1 = new CheckMenuItem() { Text = string.Format(AppResources.TextAxis, "X") + kG.lyn.QeBC(166370) + AppResources.ParameterTime, Checked = _xMode == XAxisMode.time };
          miXM1.Click += (s, e) => Switch(XAxisMode.time, _yMode, _yStart0);
          cm.Items.Add(miXM1);

          var miXM2 = new CheckMenuItem() { Text = string.Format(AppResources.TextAxis, "X") + kG.lyn.QeBC(166370) + AppResources.TextDuration2, Checked = _xMode == XAxisMode.walltime };
          miXM2.Click += (s, e) => Switch(XAxisMode.walltime, _yMode, _yStart0);
          cm.Items.Add(miXM2);

          cm.Items.Add(new SeparatorMenuItem());

          var miYM0 = new CheckMenuItem() { Text = string.Format(AppResources.TextAxis, "Y") + kG.lyn.QeBC(119156) + AppResources.ParameterSpeed, Checked = _yMode == YAxisMode.speed };
          miYM0.Click += (s, e) => Switch(_xMode, YAxisMode.speed, _yStart0);
          cm.Items.Add(miYM0);

          var miYM1 = new CheckMenuItem() { Text = string.Format(AppResources.TextAxis, "Y") + kG.lyn.QeBC(119156) + AppResources.ParameterAlt, Checked = _yMode == YAxisMode.altitude };
          miYM1.Click += (s, e) => Switch(_xMode, YAxisMode.altitude, _yStart0);
          cm.Items.Add(miYM1);

          var miYM2 = new CheckMenuItem() { Text = string.Format(AppResources.TextAxis, "Y") + kG.lyn.QeBC(119156) + AppResources.CumAltsUp, Checked = _yMode == YAxisMode.cumaltsup };
          miYM2.Click += (s, e) => Switch(_xMode, YAxisMode.cumaltsup, _yStart0);
          cm.Items.Add(miYM2);

          var miYM3 = new CheckMenuItem() { Text = string.Format(AppResources.TextAxis, "Y") + kG.lyn.QeBC(119156) + AppResources.CumAltsDown, Checked = _yMode == YAxisMode.cumaltsdown };
          miYM3.Click += (s, e) => Switch(_xMode, YAxisMode.cumaltsdown, _yStart0);
          cm.Items.Add(miYM3);

          // Heartbeat and cadence axes are offered only for tracks.
          if (_selection.IsTracks)
          {
            var miYM4 = new CheckMenuItem() { Text = string.Format(AppResources.TextAxis, "Y") + kG.lyn.QeBC(119156) + AppResources.TextHeartbeats, Checked = _yMode == YAxisMode.heartbeats };
            miYM4.Click += (s, e) => Switch(_xMode, YAxisMode.heartbeats, _yStart0);
            cm.Items.Add(miYM4);

            var miYM5 = new CheckMenuItem() { Text = string.Format(AppResources.TextAxis, "Y") + kG.lyn.QeBC(119156) + AppResources.TextCadence, Checked = _yMode == YAxisMode.cadence };
            miYM5.Click += (s, e) => Switch(_xMode, YAxisMode.cadence, _yStart0);
            cm.Items.Add(miYM5);
          }

          cm.Items.Add(new SeparatorMenuItem());

          var miY0 = new CheckMenuItem() { Text = string.Format(AppResources.TextAxis, "Y") + kG.lyn.QeBC(202178), Checked = _yStart0 };
          miY0.Click += (s, e) => Switch(_xMode, _yMode, !_yStart0);
          cm.Items.Add(miY0);

          cm.Items.Add(new SeparatorMenuItem());

          // Export needs a rendered curve, so it is enabled only when curves exist.
          var miBmp = new ButtonMenuItem() { Text = kG.lyn.QeBC(135178), Enabled = _curves?.Count > 0 };
          miBmp.Click += (s, e) => Export();
          cm.Items.Add(miBmp);
        }

        if (cm.Items.Count > 0)
          cm.Show(OptionsButton);
      };
      return OptionsButton;
    }
    #endregion
    Control CreateContent()
    {
      TableLayout tableLayout = new TableLayout()
      {
        Padding = 0,
        Spacing = new Size(3, 3)
      };

      #region panelGraph
      _imgGraph.MouseWheel += mapControl_MouseWheel;

      // Mouse down clears the drag flag and remembers where a primary-button drag starts.
      _imgGraph.MouseDown += (s, a) =>
      {
        _scrolled = false;
        if (a.Buttons == MouseButtons.Primary)
        {
          _p0 = a.Location;
        }
      };

      // A double-click moves the map cursor with adapt set, which recenters the map when the point
      // is off screen. In points mode it then also jumps the list.
      _imgGraph.MouseDoubleClick += (s, a) =>
      {
        SetCursorUsingBitmap(true);
        CursorLocationFromUi(a.Location);
      };

      _imgGraph.MouseMove += (s, a) =>
      {
        // Each move shifts by the distance since the last event, and _p0 is advanced so the deltas
        // do not add up twice.
        if (a.Buttons == MouseButtons.Primary)
        {
          float delta = (a.Location.X - _p0.X);
          if (delta != 0)
          {
            _p0 = a.Location;
            ShiftX(delta);
            _scrolled = true;
          }
        }
      };


      _imgGraph.MouseUp += (s, a) =>
      {
        // A release that ends a drag must not also move the cursor.
        if (_scrolled)
        {
          _scrolled = false;
          return;
        }
        // Converts the mouse x into the zoomed plot's coordinate. Example: x 160, _widthY 60,
        // _offsetX -50 gives 150.
        _cursor = _diagram.GetCurvePointInfo(_curves, a.Location.X - _widthY - _offsetX, a.Location.Y);
        _cursor.UiX /= _zoom;
        if (_linkListPointCursor)
          _details?.jumpTrackpoint(_cursor.Pos1);
        if (_linkMapCursor)
          SetCursorUsingBitmap(false);
        Render();
      };

      KeyDown += (sender, e) =>
      {
        if (e.Key == Keys.Right)
        {
          // Arrow keys scroll by a tenth of the image width, with the same sign rule as dragging:
          // a positive delta moves the plot right, toward its start.
          ShiftX(_imgGraph.Width / 10);
          e.Handled = true;
        }
        else if (e.Key == Keys.Left)
        {
          ShiftX(-_imgGraph.Width / 10);
          e.Handled = true;
        }

        else if (e.Key == Keys.End || e.Key == Keys.Home)
        {
          // Zoom(0) makes the new zoom 0, which is forced to 1. At zoom 1 the offset clamp range
          // is [0, 0], so the view is fully reset.
          Zoom(0);
          e.Handled = true;
        }
        else if (e.KeyChar == '+')
        {
          Zoom(1.1f);
          e.Handled = true;
        }
        else if (e.KeyChar == '-')
        {
          Zoom(1 / 1.1f);
          e.Handled = true;
        }
      };

      _panelGraph = new Panel()
      {
        BackgroundColor = Colors.Wheat,
        Content = _imgGraph
      };
      #endregion


      // The first row holds the options button; the second holds the graph panel, which takes the
      // remaining space.
      tableLayout.Rows.Add(StandardLayouts.DVBox(CreateOptionsButton()));

      tableLayout.Rows.Add(new TableRow(
                        new TableCell(_panelGraph, true)
                    )
                    );

      // Every resize re-renders at the new size through P_SizeChanged.
      tableLayout.SizeChanged += P_SizeChanged;

      return tableLayout;
    }

    void Export()
    {
      // Saves the image currently displayed as PNG. The suggested name is built from the first
      // curve's mark name.
      var file = SaveFileDialogEx.AskSavePath(FileDialogPurpose.SaveScreenshot, kG.lyn.QeBC(166436), AppResources.TextDiagram + " " + _curves[0].Mark.Name, this);
      if (!string.IsNullOrEmpty(file))
      {
        var b = _imgGraph.Image as Bitmap;
        b.Save(file, ImageFormat.Png);
      }
    }
    #region mouse movement

    /// <summary>
    /// Render runs only when the clamped offset actually changed, so dragging against either end
    /// redraws nothing.
    /// </summary>
    void ShiftX(float delta)
    {
      if (delta != 0)
      {
        var offsetX = _offsetX;
        offsetX += delta;
        if (CheckValidOffsetX(offsetX))
          Render();
      }
    }

    /// <summary>
    /// Clamps the offset to [-(_widthGraph * _zoom - _widthGraph), 0]. Example: width 500 at zoom 2
    /// allows -500..0, where -500 shows the right half. It returns whether _offsetX was changed.
    /// </summary>
    bool CheckValidOffsetX(float f)
    {
      if (f > 0) f = 0;
      else
      {
        var f0 = -(_widthGraph * _zoom - _widthGraph);
        if (f < f0) f = f0;
      }
      if (f != _offsetX)
      {
        _offsetX = f; return true;
      }
      return false;
    }


    /// <summary>
    /// Keeps the content under centerx fixed while zooming; a centerx of 0 means the middle of the
    /// plot. The content position (centerx - _offsetX) scales by new zoom / old zoom. Example: zoom
    /// 1 to 1.1, centerx 250, offset 0 gives 250 * 1.1 - 250 = 25, so the offset becomes -25. Zoom
    /// stays within 1.._zoomMax.
    /// </summary>
    void Zoom(float factor, float centerx = 0)
    {
      if (centerx == 0) centerx = _widthGraph / 2;
      var nz = _zoom * factor;
      if (nz == 0)
        nz = 1;
      if (nz < 1) nz = 1;
      if (nz > _zoomMax) nz = _zoomMax;
      if (nz != _zoom)
      {
        float oldcenterx = centerx;
        float oldoffsetX = -_offsetX;
        float nnw = nz;
        float nw = _zoom;

        float newCenterScreen = ((oldcenterx + oldoffsetX) * (nnw / nw) - oldcenterx);

        _zoom = nz;
        CheckValidOffsetX(-newCenterScreen);
        Render();
      }
    }

    void mapControl_MouseWheel(object sender, MouseEventArgs e)
    {
      // The wheel position is taken relative to the plot's left edge; scrolling down zooms out.
      var xm = e.Location.X - _widthY;
      if (e.Delta.Height < 0)
        Zoom(1 / 1.1f, xm);
      else if (e.Delta.Height > 0)
        Zoom(1.1f, xm);
    }

    void Switch(XAxisMode mx, YAxisMode my, bool y0)
    {
      if (mx != _xMode || my != _yMode || _yStart0 != y0)
      {
        _xMode = mx;
        _yMode = my;
        _yStart0 = y0;
        // Clearing the parent uid stops EditorInitialize from returning early in points mode, so
        // curves are rebuilt for the new axes.
        _pointsParentUid = null;

        EditorInitialize();
        Render();
      }
    }
    /// <summary>
    /// Does not render; callers draw afterwards.
    /// </summary>
    void ResetZoom()
    {
      _offsetX = 0;
      _zoom = 1;
    }
    #endregion

    #region map cursor
    /// <summary>
    /// The handler is detached while the map cursor is set, so any OnCursorChanged raised meanwhile
    /// does not come back into this control.
    /// </summary>
    void SetCursorUsingBitmap(bool adapt)
    {
      var mapControl = QvxApp.MapsManager.Active?._mapControlQvm3;
      if (QvxApp.MapsManager.Active != null)
      {
        MapCursor.OnCursorChanged -= Cursor_OnCursorChanged;
        mapControl.CursorLocation = _cursor.Coordinate;
        if (adapt && !mapControl.CurrentVisibleMapDetail.IsPointIn(_cursor.Coordinate))
          mapControl.Center = _cursor.Coordinate;
        MapCursor.OnCursorChanged += Cursor_OnCursorChanged;
      }
    }

    /// <summary>
    /// Only in points mode does a double-click also select the nearest point in the list.
    /// </summary>
    void CursorLocationFromUi(PointF location)
    {
      if (_pointsMode)
      {
        _cursor = _diagram.GetCurvePointInfo(_curves, location.X - _widthY - _offsetX, location.Y);
        _cursor.UiX /= _zoom;
        _details?.jumpTrackpoint(_cursor.Pos1);
      }
    }
    #endregion

    #endregion

    #region UI helping parameters and methods
    /// <summary>
    /// Pixel layout values: axis strip widths and plot size. Render recomputes them each time.
    /// </summary>
    int _widthY;
    int _heightX;
    int _heightGraph;
    int _widthGraph;
    int _heightWindow;
    XYMapSource _graph;
    IRenderScene _scene;
    bool _yStart0 = true;
    bool _linkListPointCursor = true;
    bool _linkMapCursor = true;
    XAxisMode _xMode = XAxisMode.distance;
    YAxisMode _yMode;
    bool _noOptions;
    /// <summary>
    /// _zoom stays within 1.._zoomMax. _offsetX is zero or negative and is the pixel shift of the
    /// zoomed plot. _p0 is the last drag location.
    /// </summary>
    float _zoom = 1;
    float _zoomMax = 5;
    float _offsetX;
    bool _scrolled;
    PointF _p0;
    #endregion

    #region diagram preparation
    /// <summary>
    /// Points mode is used for route waypoint or POI selections. _pointsParentUid remembers the
    /// plotted parent, so picking other points of the same parent only moves the cursor.
    /// </summary>
    bool _pointsMode;
    UID _pointsParentUid;
    // STATIC because more than one instance can use it at the same time (when view dlg modeless or combined with map)
    static Dictionary<string, bool> _prevVisible;

    Selection _selection;
    List<Curve> _curves;
    CurvePointInfo _cursor;
    Panel _panelGraph;
    ImageView _imgGraph;
    Diagram _diagram;
    DetailsControl _details;

    /// <summary>
    /// Rebuilds _curves from the selection and axis modes, keeping curve visibility by mark name.
    /// Exceptions go to Helper.ExceptionHandler rather than out of the method.
    /// </summary>
    void EditorInitialize()
    {
      try
      {
        _selection = _details?._selection;
        _graph = new XYMapSource();
        _noOptions = false;
        Selection selection;
        if (_selection.Datatype == EnumsConsts.eDatatypes.RouteWP || _selection.Datatype == EnumsConsts.eDatatypes.pois)
        {
          _pointsMode = true;
          selection = _selection.Parent;
          var puid = selection.UidFirstItem;
          // Places the cursor at the first selected point's position on the first curve. This
          // happens only once a diagram exists from an earlier render.
          if (_linkListPointCursor && _diagram != null) //initial display, zoom, scroll etc DO NOT jump to first point -> cursor released
          {
            _cursor = _diagram.GetCurvePointInfoIndex(_curves[0], (_selection.MarkFirstItem as IMarkPoint).Pos); //position cursor line at the start of selected points
            _cursor.UiX /= _zoom;
          }
          if (puid.IsEqual(_pointsParentUid)) //if lazy load do not switch editor
            return;
          _pointsParentUid = puid;
        }
        else
        {
          // Any other selection starts unzoomed and unscrolled.
          ResetZoom();
          _pointsMode = false;
          selection = _selection;
        }
        if (_curves != null)
        {
          _prevVisible = new Dictionary<string, bool>();
          foreach (var c in _curves) _prevVisible[c.Mark.Name] = c.Visible;
        }
        _curves = new List<Curve>();
        foreach (var mi in selection)
          (mi.Mark as IMarkStyle).SetDefaultStyle(false); //we have no edit styles for diagrams!
        var markp = selection.MarkExFirstItem as IMarkWithPointsEx;
        // A mark with its own XY data brings its axis modes, Y0 flag and menu visibility, which
        // override the current choices.
        if (markp?.MoreData?.XYData != null)
        {
          var d = markp.MoreData.XYSettings;
          _yMode = d.YAxisMode;
          _xMode = d.XAxisMode;
          _yStart0 = d.Y0;
          _noOptions = !d.Showmenu;
          var curves = Curve.CreateCurves(markp);
          _curves.AddRange(curves);
        }
        else if (selection.IsTracks || selection.IsRoutes)
          _curves = Curve.CreateCurves(selection, _xMode, _yMode, _yStart0);
        foreach (var curve in _curves)
        {
          bool b;
          // Saved visibility is applied only with several curves, so a single curve keeps the
          // visibility CreateCurves gave it.
          if (_curves.Count > 1 && _prevVisible != null && _prevVisible.TryGetValue(curve.Mark.Name, out b))
            curve.Visible = b;
        };
      }
      catch (Exception e)
      {
        Helper.ExceptionHandler(e, true);
      }

    }

    private void P_SizeChanged(object sender, EventArgs e)
    {
      // The cursor's pixel position depends on the plot size, so it is marked stale for DrawCursor
      // to recompute.
      _cursor.Ok = false; //we have to re-calc curponint in e.g. full screen 
      Render();
    }

    void Render()
    {
      if (NeedLazyLoad) return; //needs to go after maximize otherwise datasource has no size yet when maximized already

      if (NoCurves) return;

      // Fixed margins: 60 px for Y labels on the left and 40 px for X labels below.
      _widthY = 60;
      _heightX = 40;

      _heightGraph = _panelGraph.Height - _heightX;
      _widthGraph = _panelGraph.Width - _widthY;
      // The plot is never taller than it is wide. Example: a 400x700 panel gives width 340 and
      // height 660, which is cut to 340.
      if (_heightGraph > _widthGraph)
        _heightGraph = _widthGraph;

      // The diagram spans the zoomed width, and _offsetX chooses the visible window.
      _diagram = new Diagram(_widthY, _widthGraph * _zoom, _heightGraph, _heightX);

      _scene = new SkiaRenderer() { DontUseTree = true };
      _scene.SetCleanupColor(HelperX.Argb2Color(255, 255, 255, 255));


      // Cursor, axis backgrounds, labels and grid are drawn once, from the first curve in the
      // list, even if that curve is hidden.
      bool firstrun = false;
      foreach (var curve in _curves)
      {
        var segments = _diagram.GetCurveSegments(curve);

        var havePatternPoints = (curve.ModeY == YAxisMode.altitude);

        if (curve.Visible)
          _graph.Render(curve.Mark, segments, _scene, _heightGraph, _offsetX, _widthY, havePatternPoints);

        if (!firstrun)
        {
          firstrun = true;
          DrawCursor();
          DrawAxisBackground();
          int index = 0;

          var xLabels = _diagram.GetLabelsX(curve);
          foreach (var l in xLabels)
          {
            // X labels sit 15 px below the plot. A description label goes 17 px lower, at the left
            // edge.
            var yLabel = 15 + _heightGraph;
            var xLabel = (float)(l.UIPos + _widthY + _offsetX);
            if (l.IsDescription)
            {
              yLabel += 17;
              xLabel = _widthY;
            }
            // Labels scrolled left of the Y axis are skipped. The first two visible labels are
            // left-aligned and the rest centered.
            if (xLabel >= _widthY)
            {
              index++;
              var fs = index <= 2 ? labelfontleft : labelfontcenter;
              _scene.DrawSign(labelfontcenter.Draworder, xLabel, yLabel, fs, l.Label);
            }
          }
          var yLabels = _diagram.GetLabelsY(curve);
          foreach (var l in yLabels)
          {
            // Y is flipped because UIPos counts up from the plot bottom. The last label is moved
            // 10 px down, and labels no lower than the font size are dropped near the top.
            var yLable = _heightGraph - (float)l.UIPos + 3;
            if (l.IsDescription)
            {
              yLable -= 15;
              _scene.DrawSign(labelfontcenter.Draworder, 2, yLable, labelfontleft, l.Label);
            }
            else
            {
              if (l == yLabels.Last())
                yLable += 10;
              if (yLable > labelfontcenter.Size)
                _scene.DrawSign(labelfontcenter.Draworder, _widthY - 5, yLable, labelfontright, l.Label);
            }
          }

          // Arrays are sized for every label, though descriptions add no line. Each grid line uses
          // two points, and ga stores each line's first index.
          var d = xLabels.Count + yLabels.Count;
          var xa = new float[d * 2];
          var ya = new float[d * 2];
          var ga = new int[d];
          int np = 0, ng = 0;
          foreach (var l in xLabels)
          {
            if (!l.IsDescription)
            {
              var x = (float)l.UIPos + _widthY + _offsetX;
              xa[np] = x;
              ya[np] = 0;//gray
              xa[np + 1] = x;
              ya[np + 1] = _heightGraph;
              ga[ng++] = np;
              np += 2;
            }
          }
          foreach (var l in yLabels)
          {
            if (!l.IsDescription)
            {
              // Horizontal grid lines span only the visible plot width, while vertical ones follow
              // the scroll offset.
              var y = _heightGraph - (float)l.UIPos;
              xa[np] = _widthY;
              ya[np] = y;
              xa[np + 1] = _widthY + _widthGraph;
              ya[np + 1] = y;
              ga[ng++] = np;
              np += 2;
            }
          }
          _scene.DrawPolygon(gridlinestyle.Draworder, xa, ya, gridlinestyle, null, ga, true);
        }


      }

      var graphicsrenderer = new GraphicsRendererImg32OpenCv(_panelGraph.Width, _panelGraph.Height);

      // A new token that nothing cancels, so the scene is always drawn to completion.
      _scene.DrawAll(graphicsrenderer, new CancellationTokenSource().Token);

      _imgGraph.Image = kG.EtoBitmapConverter.ToBitmap(graphicsrenderer.Image.Pixels);
    }


    SingleStyle axisbackground = new SingleStyle
    {
      Color = HelperX.Rgb2Color(235, 235, 235),
      Flagstyle = VisualStyles.Open,
      Draworder = 9,
    };

    /// <summary>
    /// Draw orders across these styles: grid 1, cursor 4, axis backgrounds 9, text 10.
    /// </summary>
    SingleStyle gridlinestyle = new SingleStyle
    {
      Color = HelperX.Rgb2Color(205, 205, 205),
      Dashes = new[] { 10, 10 },
      Size = 1,
      Flagstyle = VisualStyles.None,
      Draworder = 1,
    };

    SingleStyle cursorstyle = new SingleStyle
    {
      Color = HelperX.Rgb2Color(178,0,255),
      Flagstyle = VisualStyles.None,
      Draworder = 4,
    };

    SingleStyle labelfontcenter = new SingleStyle
    {
      Color = HelperX.Rgb2Color(0, 0, 0),
      Size = 10,
      Flagstyle = VisualStyles.Open | VisualStyles.Alt,
      Draworder = 10,
    };

    SingleStyle labelfontleft = new SingleStyle
    {
      Color = HelperX.Rgb2Color(0, 0, 0),
      Size = 10,
      Flagstyle = VisualStyles.Open | VisualStyles.Alt,
      Draworder = 10,
      TextAlign = TextAlign.Left,
    };
    SingleStyle labelfontright = new SingleStyle
    {
      Color = HelperX.Rgb2Color(0, 0, 0),
      Size = 10,
      Flagstyle = VisualStyles.Open | VisualStyles.Alt,
      Draworder = 10,
      TextAlign = TextAlign.Right,
    };

    SingleStyle cursorfont = new SingleStyle
    {
      Color = HelperX.Rgb2Color(178, 0, 255),
      Color2 = HelperX.Rgb2Color(255, 255, 255),
      Size = 10,
      Size2 = 5,
      Flagstyle = VisualStyles.Open | VisualStyles.Alt,
      Draworder = 10,
    };



    /// <summary>
    /// Recomputes a stale cursor from the first curve. It then draws a vertical line at UiX * _zoom
    /// + _offsetX + _widthY with the cursor text at half height, plus a horizontal line at UiY.
    /// Example: UiX 100, zoom 2, offset -50 gives x 210.
    /// </summary>
    void DrawCursor()
    {
      if (!_cursor.Ok)
        _diagram.UpdateCursor(_curves[0], ref _cursor);
      if (_cursor.Ok)
      {
        var xa = new float[] { (float)_cursor.UiX * _zoom, (float)_cursor.UiX * _zoom };
        var ya = new float[] { 0f, _heightGraph };
        xa.Offset(_offsetX + _widthY);
        var y = _heightGraph / 2;
        _scene.DrawPolygon(cursorstyle.Draworder, xa, ya, cursorstyle);
        _scene.DrawSign(cursorfont.Draworder, xa[0], y, cursorfont, _cursor.ToString());

        xa = new float[] { _widthY, _widthGraph + _widthY };
        ya = new float[] { _heightGraph - (float)_cursor.UiY, _heightGraph - (float)_cursor.UiY };
        _scene.DrawPolygon(cursorstyle.Draworder, xa, ya, cursorstyle);
      }
    }
    /// <summary>
    /// Fills the Y label strip beside the plot, then the band from the plot bottom down past the
    /// panel edge, where the X labels go.
    /// </summary>
    void DrawAxisBackground()
    {
      var xa = new float[] { 0, _widthY, _widthY, 0, 0 };
      var ya = new float[] { 0, 0, _heightGraph, _heightGraph, 0 };
      _scene.DrawPolygon(axisbackground.Draworder, xa, ya, axisbackground);
      xa = new float[] { 0, _widthGraph + _widthY, _widthGraph + _widthY, 0, 0 };
      ya = new float[] { 0, 0, _panelGraph.Height, _panelGraph.Height, 0 };
      ya.Offset(_heightGraph);
      _scene.DrawPolygon(axisbackground.Draworder, xa, ya, axisbackground);
    }

    #endregion
  }
}
