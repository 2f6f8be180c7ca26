/*
 * Shows a set of individual marks on the map through one named MapmarksRendererWorld. Init hands
 * the base class a dummy waypoint in place of the given mark, then creates and lists the renderer.
 * Containment, hit-testing and change updates all go to that renderer. When printing,
 * PrepareZoomAsync exports its marks. Init uses _name and _dummy, which only the named constructor
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using SylaNor.Maps.Scene;
using SylaNor.Maps.World;
using Newtonsoft.Json.Linq;
using LanraVia.Db;
using LanraVia;

namespace SylaNor.Maps.Source
{
  public class WaypointsLayerWorld : VectorMapSource
  {
    internal MapmarksRendererWorld MapmarksRenderer;
    protected string _name;
    protected IMarkEx _dummy;

    public WaypointsLayerWorld()
    {
      var x = kG.pya.KLDsXz();
    }
    public WaypointsLayerWorld(string name)
    {
      var x = kG.pya.KLDsXz();
      _name = name;
      _dummy = new WaypointEx(new Waypoint(), null);
      // Draw order 150000 places this layer well above a route's 30000 base and its 45000 hovered
      // value.
      DrawOrder = 150000;
    }

    public override void Init(IMarkEx markex, IMapControlQvx1 mapcontrol, ReportProgressDelegate reportProgressDelegate)
    {
      // The markex argument is ignored; the base gets the dummy waypoint.
      base.Init(_dummy, mapcontrol, reportProgressDelegate);
      MapmarksRenderer = new MapmarksRendererWorld(_mapControl, _name);
      RenderObjectTools.AddUnique(RenderObjectsWorld, MapmarksRenderer);
    }
    public override bool Contains(IMarkEx clickedwp)
    {
      return MapmarksRenderer.ContainsMark(clickedwp);
    }
    /// <summary>
    /// Each change is forwarded and then a render is requested.
    /// </summary>
    public override void MarkChanged(IMarkEx mark, WhatsChanging whatsChanged)
    {
      MapmarksRenderer.Update(mark, whatsChanged);
      _mapControl.RenderLoopController(eRenderLoopFlags.Render);
    }
    /// <summary>
    /// Adds any marks found in the area to hits; the renderer's bool result is not used here.
    /// </summary>
    public override async Task UpdateMarksAsync(object parameter, List<IMarkEx> hits)
    {
      MapmarksRenderer.CollectMarksInArea(parameter, hits);
    }
    protected override async Task PrepareZoomAsync(System.Threading.CancellationToken cancellationtoken, IGraphicsRendererImg32 graphics)
    {
      if (graphics.IsPrinting)
      {
        await base.PrepareZoomAsync(cancellationtoken, graphics);
        MapmarksRenderer.ExportMarks(_scene, _tile, graphics.ExportParameter);
      }
    }
  }

}
