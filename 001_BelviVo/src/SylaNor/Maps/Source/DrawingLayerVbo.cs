/*
 * Map source for a drawing mark. It feeds the drawing's entities into a WaysRenderer and hit-tests
 * them against an area. Init creates and registers the renderer, runs the base Init, then forces a
 * full load through MarkChanged. MarkChanged either rebuilds the renderer or restyles its
 * entities, and after every change it requests a render. UpdateMarksAsync clears the selection,
 * then tests each entity that meets the area: a point hit ends the search, while line hits keep
 * collecting.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps;
using LanraVia.Cyterix;
using BelviVo;
using SylaNor.Maps.Scene;
using SylaNor.Maps.World;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Shows the entities of a drawing and tests them for hits
    /// </summary>
    public class DrawingLayerVbo : VectorMapSource
    {
        protected WaysRenderer _renderer;

        public override int MinLevel => this._mainLayer.MinLevel;

        public override int MaxLevel => this._mainLayer.MaxLevel;
        public override LocationArea Boundingbox => MarkEx.BoundingBox;

        public DrawingLayerVbo()
        {
            // Set through the inherited setter; higher than the 1000 used by the debug layer.
            DrawOrder = 12000;
        }

        public override void Init(IMarkEx markEx, IMapControlQvx1 mapcontrol, ReportProgressDelegate progress)
        {
            this._renderer = new WaysRenderer(mapcontrol);
            // The renderer must exist before the base Init runs, because MarkChanged below uses it.
            RenderObjectTools.AddUnique(RenderObjectsWorld, _renderer);

            base.Init(markEx, mapcontrol, progress);

            // Forces a full load right after setup, so the renderer holds every entity of the
            // drawing.
            MarkChanged(MarkEx, WhatsChanging.ItemsInvalidatedLoadEveryThingAgain);
        }

        public override void MarkChanged(IMarkEx markEx, WhatsChanging whatsChanged)
        {
            // Visibility follows the mark's Hidden flag on every change, whatever its kind.
            this.Visible = !markEx.Hidden;

            // Full reload: CleanUp empties the renderer, every entity is added again, then
            // Invalidate. Requires the mark to be a DrawingEx, since the as-cast gives null
            // otherwise.
            if (whatsChanged == WhatsChanging.ItemsInvalidatedLoadEveryThingAgain)
            {
                this._renderer.CleanUp();

                // erstelle alle vbos im vbo-manager
                foreach (var item in (markEx as DrawingEx).DREs)
                    this._renderer.AddEntity(item, 1f, 0);

                this._renderer.Invalidate();
            }
            else 
            if (whatsChanged == WhatsChanging.StyleWithSelectedchanged)//Style or Selected
            {
                foreach (var item in (markEx as DrawingEx).DREs)
                    this._renderer.ChangeEntity(item, 1f, 0);
            }


            base.MarkChanged(markEx, whatsChanged);

            // A render is requested after every change, so the new state shows without waiting for
            // other input.
            this._mapControl.RenderLoopController(eRenderLoopFlags.Render);
        }

        public async override Task UpdateMarksAsync(object parameter, List<IMarkEx> hits)
        {
            if (parameter is LocationArea area)
            {
                // The previous selection is cleared before each test, so an area that hits nothing
                // leaves nothing selected.
                _renderer.Update(null, WhatsChanging.SelectionCleared);
                LocationArea lq = area;//visibile rect
                // The whole drawing's box is checked first, which skips every per-entity test when
                // the area misses the drawing.
                if (lq.IsIntersecting(this.Boundingbox))
                {
                    var drawwingEx = MarkEx as DrawingEx;

                    foreach (var item in drawwingEx.DREs)
                    {
                        if (lq.IsIntersecting(item.Segment.BoundingBox))
                        {
                            // The tolerance is a fifth of the area width around its center. For
                            // example, an area 50 wide gives 10.
                            var hitpointindex = item.Segment.HitPoint(lq.Center, lq.Width / 5);//hit point, no line hit
                            if (hitpointindex >= 0)
                            {
                                _renderer.Update(item, WhatsChanging.Selected);

                                hits.Add(new DrawingEntityEx (item, drawwingEx));
                                return; // no more testing, because the user must not choose a line if he hits a point
                            }



                            // Reached only when this entity had no point hit. Every line-hit
                            // entity is selected and added, and MouseHit keeps the line index of
                            // the last one. Entities added this way before a later point hit stay
                            // in hits.
                            var linehitpoint = item.Segment.HitLine(lq.Center, lq.Width / 5, true);
                            if (linehitpoint >= 0)
                            {                                                                          // test line hit
                                _renderer.Update(item, WhatsChanging.Selected);

                                MarkEx.MouseHit = new MouseHit() { LineIdx = linehitpoint };

                                hits.Add(new DrawingEntityEx (item, drawwingEx));
                            }
                        }
                    }

                }
            }
            else if (MapSourceExtensions.IsChildOfMark(this, parameter))
            {
                // A non-area parameter belonging to this mark reports the drawing mark itself as
                // the hit.
                hits.Add(this.MarkEx);
            }
        }

        protected async override Task PrepareZoomAsync(System.Threading.CancellationToken cancellationtoken, IGraphicsRendererImg32 graphics)
        {
            // Nothing is drawn into the zoom scene here in either case, and base PrepareZoomAsync
            // is not called.
            if (graphics.IsPrinting)
                return;
        }
    }

}
