/*
 * Draws one route on the map with three render objects: a polyline for the track, an optional
 * polyline for alternative routes, and a mark renderer for the route label and waypoints. Init
 * must run first, because it sets _routex and the renderers that every other method uses.
 * MarkChanged rebuilds the waypoints and alternatives and refreshes the line. Hover changes only
 * raise the draw order and request a render. UpdateMarksAsync hit-tests waypoints before the line.
 * When printing, PrepareZoomAsync exports segments and waypoint marks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo;
using SylaNor.Maps.Scene;
using SylaNor.Maps.World;
using LanraVia.Maps;

namespace SylaNor.Maps.Source
{
  /// <summary>
  /// Renderer stream of a route
  /// </summary>
  public class RouteLayerVbo : VectorMapSource
  {

    public RouteLayerVbo() : base() { var y = kG.pya.KLDsXz(); }

    /// <summary>
    /// The box follows the current MarkEx, so it moves when MarkChanged swaps in a new mark.
    /// </summary>
    public override LocationArea Boundingbox { get { return MarkEx.BoundingBox; } }

    /// <summary>
    /// The line renderer goes into RenderObjectsWorld before anything else, so
    /// CreateAlternativesLayerVbo can later insert the alternatives in front of it. _rwpRenderer
    /// must exist before CreateRwps fills it. Visible is set after both are listed because its
    /// setter walks the whole list.
    /// </summary>
    public override void Init(IMarkEx markex, IMapControlQvx1 mapcontrol, ReportProgressDelegate reportProgressDelegate)
    {
      _mapControl = mapcontrol;
      _reportProgress = reportProgressDelegate;
      MarkEx = markex;
      TilePreparer = new kG.x7T(); // all layers with vbo have a fixed data source 
      (MarkEx.Mark as IMarkStyle).SetDefaultStyle(false);
      _routex = MarkEx as RouteEx;
      _lineRenderer = new PolylineRenderer(_mapControl);
      _lineRenderer.Update(MarkEx, WhatsChanging.Changed);
      RenderObjectTools.AddUnique(RenderObjectsWorld, _lineRenderer);
      _rwpRenderer = new MapmarksRendererWorld(_mapControl, markex.Mark.Name + "_RWPs");
      RenderObjectTools.AddUnique(RenderObjectsWorld, _rwpRenderer);
      CreateRwps();
      Visible = !MarkEx.Hidden;
      _rwpRenderer.Hidden = markex.Hidden;
      DrawOrder = 30000;
    }

    public override void Dispose()
    {
      // dispose baseclass handles all GLO
      base.Dispose();

      return;
    }

    /// <summary>
    /// Only a LocationArea that meets the route's box is hit-tested. A relevant waypoint hit adds
    /// the waypoint and then the route and returns, so the line test runs only when no waypoint is
    /// hit.
    /// </summary>
    public override async Task UpdateMarksAsync(object parameter, List<IMarkEx> hits)
    {
      if (parameter is LocationArea loc)
      {
        if (loc.IsIntersecting(Boundingbox))
        {
          List<IMarkEx> hitspts = new List<IMarkEx>();
          if (_rwpRenderer.CollectMarksInArea(parameter, hitspts))
          {
            // For example, a hit on the third of four stations gives PointIdx 2 and IdxLast 3.
            var rwp = hitspts.Find(r => r.Mark is RouteWaypoint rw && rw.IsRelevant);
            if (rwp != null)
            {
              var l = _routex.JustStations();
              var index = l.IndexOf(rwp.Mark as RouteWaypoint);
              rwp.MouseHit = new MouseHit() { PointIdx = index, IdxLast = l.Count - 1 };
              hits.Add(rwp);
              hits.Add(MarkEx);
              return;
            }
          }
          // The tolerance is a fifth of the area width, for example 0.002 for a width of 0.01.
          int trkptidx = MarkEx.Track.HitLine(loc.Center, loc.Width / 5, true);
          if (trkptidx >= 0) // we clicked on the line
          {
            // The navigation result track is preferred, and the first track segment is used when
            // it is missing or empty.
            Segment t = _routex.Navi.ResultTrack;
            if (t == null || t.Count == 0)
              t = MarkEx.Track[0];
            var rwps = _routex.JustStations();
            // Track-point-to-station indices are recomputed against the current station list
            // before the lookup.
            t.RecalcTrpIdx2RwpIdx(rwps);
            int rwpidx = t.GetNextRwpIdx(trkptidx + 1);
            // The station that ends the hit line's leg (the one at or after the line's end point)
            // minus one gives the leg the click lies on; a result of 0 stays 0.
            if (rwpidx > 0)
              rwpidx--;
            // For example, a click on track point 10 whose next station is index 2 gives LineIdx 1
            // and PointIdx 10.
            MarkEx.MouseHit = new MouseHit() { LineIdx = rwpidx, PointIdx = trkptidx };
            hits.Add(MarkEx);
          }
        }
      }
      else if (MapSourceExtensions.IsChildOfMark(this, parameter)) // passiert haeufig bei free-dragging, nur 1x am Anfang richtig
        hits.Add(MarkEx); // ist bei LayerPois eleganter geloest
    }
    /// <summary>
    /// A route waypoint wrapper belongs here only when its parent is this route; other marks go to
    /// the base check.
    /// </summary>
    public override bool Contains(IMarkEx clickedwp)
    {
      if (clickedwp is RouteWaypointEx)
      {
        return (clickedwp as IMarkPointEx).Parent.IsSame(MarkEx);
      }
      return base.Contains(clickedwp);
    }

    /// <summary>
    /// Show or hide the whole stream including waypoints
    /// </summary>
    public override bool Visible
    {
      // Both directions negate the value exchanged with the list helpers, and the setter applies
      // to every render object in the list, including waypoints and alternatives.
      get { return !RenderObjectTools.GetListVisibility(RenderObjectsWorld); }
      set { RenderObjectTools.SetListVisibility(RenderObjectsWorld, !value); }
    }

    PolylineRenderer _lineRenderer;
    PolylineRenderer _lineRendererAlternatives;
    RouteEx _routex;
    MapmarksRendererWorld _rwpRenderer;

    /// <summary>
    /// A hovered route is lifted by 15000, so the base of 30000 set in Init becomes 45000 while the
    /// mouse is over the line.
    /// </summary>
    public override int DrawOrder { get => base.DrawOrder + (_lineRenderer.IsMouseOver ? 15000:0); set => base.DrawOrder = value; }
    /// <summary>
    /// The alternatives renderer is created when first needed and inserted at the main line's
    /// index, so it sits ahead of it in the list. When the route has no alternatives it is removed
    /// and set to null, so it is created again later if needed.
    /// </summary>
    void CreateAlternativesLayerVbo()
    {
      if (_routex.HasAlternatives)
      {
        if (_lineRendererAlternatives == null)
        {
          _lineRendererAlternatives = new PolylineRenderer(_mapControl);
          var idx = RenderObjectsWorld.IndexOf(_lineRenderer);
          RenderObjectsWorld.Insert(idx, _lineRendererAlternatives);

        }
        _lineRendererAlternatives.Update(_routex.TrackAlternatives, WhatsChanging.Changed);
      }
      else
      {
        if (_lineRendererAlternatives != null)
        {
          RenderObjectTools.Remove(RenderObjectsWorld, _lineRendererAlternatives);
          _lineRendererAlternatives = null;
        }
      }
    }
    /// <summary>
    /// called each time the route changes
    /// </summary>
    public override void MarkChanged(IMarkEx mark, WhatsChanging whatsChanged)
    {
      // A Changed waypoint re-enters with its parent route for a full rebuild; any other kind of
      // change updates only that mark.
      if (mark is RouteWaypointEx) // nur Rwp hat sich geaendert
      {
        if (whatsChanged == WhatsChanging.Changed)
        {
          MarkChanged((mark as IMarkPointEx).Parent, whatsChanged);
        }
        else
        {
          _rwpRenderer.Update(mark, whatsChanged);
          _mapControl.RenderLoopController(eRenderLoopFlags.Render);
        }
      }
      else
      {
        // Visibility is applied before the early returns, so hover and resort events also pick up
        // the hidden state.
        Visible = !mark.Hidden;
        _rwpRenderer.Hidden = mark.Hidden;

        if (whatsChanged == WhatsChanging.Resorted) // object order changed
        {
          _mapControl.RenderLoopController(eRenderLoopFlags.Render);
          return;
        }
        if (whatsChanged == WhatsChanging.MouseEnter)
        {
          _lineRenderer.IsMouseOver = true;
          _mapControl.RenderLoopController(eRenderLoopFlags.Render);
          return;
        }
        if (whatsChanged == WhatsChanging.MouseLeave)
        {
          _lineRenderer.IsMouseOver = false;
          _mapControl.RenderLoopController(eRenderLoopFlags.Render);
          return;
        }

        // The stored mark and _routex are replaced first, because CreateRwps and
        // CreateAlternativesLayerVbo read _routex.
        MarkEx = mark;
        _routex = MarkEx as RouteEx;
        bool needrecalc = _routex.NeedRecalc;
        CreateRwps();
        CreateAlternativesLayerVbo();
        _lineRenderer.Update(MarkEx, whatsChanged);
      }
    }

    /// <summary>
    /// Does nothing unless printing. Otherwise it prepares the base, builds segment colors, draws
    /// the segments and exports the waypoint marks in that order.
    /// </summary>
    protected override async Task PrepareZoomAsync(CancellationToken cancellationtoken, IGraphicsRendererImg32 graphics)
    {
      if (graphics.IsPrinting)
      {
        await base.PrepareZoomAsync(cancellationtoken, graphics);
        SegmentColors.Create(MarkEx.Mark, MarkEx.Track, false, ref _segmentColors);
        Printing.DrawSegments(MarkEx.Mark, MarkEx.Track, _segmentColors, _scene, this, 0, _tile, graphics.ExportParameter);
        _rwpRenderer.ExportMarks(_scene, _tile, graphics.ExportParameter);
      }
    }

    /// <summary>
    /// Clearing first keeps repeated calls from duplicating marks. While flag bit 8388608 is set,
    /// the renderer stays empty, and only relevant waypoints are added.
    /// </summary>
    void CreateRwps()
    {
      _rwpRenderer.ClearAll();

      if (HelperX.IsFlagNotSet(_routex.Mark.Flags, 8388608))
      {
        _rwpRenderer.AddTrackLabel(_routex);
        foreach (var rwp in _routex.RWPs)
          if (rwp.IsRelevant)
            _rwpRenderer.AddMark(new RouteWaypointEx(rwp, _routex), false, false);
      }
    }

  }
}
