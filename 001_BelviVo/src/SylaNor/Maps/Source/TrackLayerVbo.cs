/*
 * Presents one track mark as a map layer. Init attaches a polyline renderer and a label renderer,
 * MarkChanged routes later edits and mouse enter/leave events into them, and UpdateMarksAsync
 * answers hit queries with the track and the trackpoint under the cursor. Print output alone gets
 * coloured segments in PrepareZoomAsync. The other members rely on the renderers and MarkEx that
 * Init sets.
 */
namespace SylaNor.Maps.Source
{
    using LanraVia;
    using LanraVia.Db;
    using LanraVia.Db.Style;
    using LanraVia.Geo;
    using LanraVia.Maps;
    using SylaNor.Maps.Scene;
    using SylaNor.Maps.World;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class TrackLayerVbo : VectorMapSource
    {
        private MapmarksRendererWorld _labelRenderer;
        private PolylineRenderer _lineRenderer;

        public override LocationArea Boundingbox => MarkEx.BoundingBox;

        /// <summary>
        /// Refresh runs last because it needs the label renderer and MarkEx already set.
        /// </summary>
        public override void Init(IMarkEx a, IMapControlQvx1 b, LanraVia.ReportProgressDelegate c)
        {
            _mapControl = b;
            _reportProgress = c;
            MarkEx = a;
            TilePreparer = new kG.x7T();
            ((MarkEx.Mark) as IMarkStyle).SetDefaultStyle(false);
            _lineRenderer = new PolylineRenderer(_mapControl);
            RenderObjectTools.AddUnique(RenderObjectsWorld, _lineRenderer);
            _labelRenderer = new MapmarksRendererWorld(_mapControl, (a.Mark.Name));
            RenderObjectTools.AddUnique(RenderObjectsWorld, _labelRenderer);
            _lineRenderer.Update(MarkEx, WhatsChanging.Points);

            Visible = !MarkEx.Hidden;
            DrawOrder = 40000;
            Refresh();
        }

        public override Task UpdateMarksAsync(object a, List<IMarkEx> b)
        {
            // A LocationArea is a hit query around the cursor, and any other object is checked as
            // a possible child of this mark.
            if (a is LocationArea area)
            {
                if (area.IsIntersecting(Boundingbox))
                {
                    // Point tolerance is half the area width and line tolerance a fifth, so a
                    // 10-unit wide area finds points within 5 and lines within 2.
                    var pointidx = MarkEx.Track.HitPoint(area.Center, area.Width / 2.0);
                    if (pointidx >= 0)
                    {
                        var tip = new TrackpointEx(MarkEx.Track.GetPoint(pointidx) as Trackpoint, MarkEx as TrackEx);
                        // IdxLast is the last valid index, for example 99 for a 100-point track.
                        tip.MouseHit = new MouseHit { PointIdx = pointidx, IdxLast = MarkEx.Track.CountPoints - 1 };
                        b.Add(tip);
                        b.Add(MarkEx);
                    }

                    var lineidx = MarkEx.Track.HitLine(area.Center, area.Width / 5.0, true);
                    if (lineidx >= 0)
                    {
                        MarkEx.MouseHit = new MouseHit { LineIdx = lineidx };
                        // After a point hit, the track and trackpoint are already listed, so a
                        // line hit only records LineIdx on the mark.
                        if (pointidx < 0)
                        {
                            b.Add(MarkEx);
                            // The trackpoint added here is the one whose index equals the hit line
                            // index.
                            var tip = new TrackpointEx(MarkEx.Track.GetPoint(lineidx) as Trackpoint, MarkEx as TrackEx);
                            b.Add(tip);
                        }
                    }
                }
            }
            else if (this.IsChildOfMark(a))
            {
                b.Add(MarkEx);
            }
            
            return Task.CompletedTask;
        }

        public override bool Contains(IMarkEx a)
        {
            if (a is TrackpointEx tip)
            {
                // A trackpoint counts as contained when its parent is this layer's track, and
                // other marks fall back to the base check.
                return (tip as IMarkPointEx).Parent.IsSame(MarkEx);
            }
            return base.Contains(a);
        }

        public override int DrawOrder
        {
            // While hovered, the draw order rises by 15000, for example from 40000 to 55000.
            get => base.DrawOrder + (_lineRenderer.IsMouseOver ? 15000 : 0);
            set => base.DrawOrder = value;
        }

        public override void MarkChanged(IMarkEx a, WhatsChanging b)
        {
            // A point edit on a trackpoint is handled as a change to its parent track, and other
            // trackpoint changes are ignored.
            if (a is TrackpointEx)
            {
                if (b == WhatsChanging.Points)
                {
                    MarkChanged((a as IMarkPointEx).Parent, b);
                    return;
                }
            }
            else
            {
                Visible = !(a.Hidden);
                _labelRenderer.Hidden = a.Hidden;
                // Zoom and hover changes only request a render and leave the line data and label
                // untouched.
                if (b == WhatsChanging.Zoompix)
                {
                    _mapControl.RenderLoopController(eRenderLoopFlags.Render);
                }

                else if (b == WhatsChanging.MouseEnter)
                {
                    _lineRenderer.IsMouseOver = true;
                    _mapControl.RenderLoopController(eRenderLoopFlags.Render);
                }

                else if (b == WhatsChanging.MouseLeft)
                {
                    _lineRenderer.IsMouseOver = false;
                    _mapControl.RenderLoopController(eRenderLoopFlags.Render);
                }
                else
                {
                    // Info replaces only the mark record on the existing MarkEx, while any other
                    // change swaps in the new MarkEx before the line and label are rebuilt.
                    if (b == WhatsChanging.Info)
                    {
                        MarkEx.Mark = a.Mark; //Name,hidden,etc changed?
                    }
                    else
                        MarkEx = a;

                    _lineRenderer.Update(MarkEx, b);
                    Refresh();
                }
            }
        }

        void Refresh()
        {
            _labelRenderer.ClearAll();
            // The label is re-added only while that flag bit is clear in the mark's flags.
            if (HelperX.IsFlagNotSet(MarkEx.Mark.Flags, 8388608))
                _labelRenderer.AddTrackLabel(MarkEx);
        }

        protected override async Task PrepareZoomAsync(System.Threading.CancellationToken a, IGraphicsRendererImg32 b)
        {
            // Outside printing nothing is prepared here, not even the base step.
            if (b.IsPrinting)
            {
                await base.PrepareZoomAsync(a, b);
                // Segment colours are rebuilt into _segmentColors before drawing, so the printout
                // uses the mark's current colouring.
                SegmentColors.Create(MarkEx.Mark, MarkEx.Track, false, ref _segmentColors);
                Printing.DrawSegments(MarkEx.Mark, (MarkEx.Track), this._segmentColors, _scene, this, 0, _tile, b.ExportParameter);
            }
        }
    }
}
