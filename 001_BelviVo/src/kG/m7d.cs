/*
 * A per-layer tile preparer. It keeps one C7k job per visible tile key and renders each job's area
 * into a raster image off the UI thread. Rendered images are cached by LevelKey. Whenever new work
 * exists or a job finishes, it wakes the map's n7C loop. yB4E syncs the job set with the current
 * tiles. n7C then calls DoJob for uncovered jobs. yB4P, which also runs from the optional refresh
 * timer, marks every job uncovered so that all tiles are rendered again.
 */
using LanraVia.Db;
using LanraVia.Geo;
using BelviVo;
using SylaNor.Maps;
using SylaNor.Maps.Scene;
using SylaNor.Maps.Source;
using SylaNor.Maps.World;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Vi = kG.RasterImage;

namespace kG
{
    public class m7d : ITilePreparer, IDisposable
    {
        public m7d(IMapRenderer layer, IMapControlQvx1 mapControl)
        {
            this.layer = layer;
            this.mapControl = mapControl;
            // The cache is created with a size argument of 500 and a name built from the layer's
            // mark name.
            imageCache = new LanraVia.ObjectCache<string, Vi>(500, lyn.QeBC(125802) + this.layer.MarkEx.Mark.Name);

            if (this.layer.MarkEx is MapEx && (this.layer.MarkEx.Mark as MapItem).UseServerAuto)
            {
                // 1000 * 120 = 120000 ms, so the timer fires every two minutes, starting two
                // minutes after construction.
                int refreshInterval = 1000 * 120;
                refreshTimer = new System.Threading.Timer(OnRefreshTimer, null, refreshInterval, refreshInterval);
            }
        }

        public void Dispose()
        {
            refreshTimer?.Dispose();
            // Cancelling each job's token lets any render still running stop before the job table
            // is emptied.
            foreach (KeyValuePair<string, C7k> kvp in jobs) { kvp.Value?.pcm()?.Cancel(); }
            jobs.Clear();
        }

        void OnRefreshTimer(object state)
        {
            yB4P();
        }

        void TriggerJobLoop()
        {
            (mapControl as WorldGlobeOGL).TilePreparerLoop.RcZ(); // jetzt DoJob neu
        }

        public bool VB44() { return coveringFlag; }
        public void tB4m(bool value) { coveringFlag = value; }

        public ICollection<C7k> XB4J() { return jobs.Values; }

        public async Task DoJob(C7k job)
        {
            if (job.pcm().IsCancellationRequested) return;
            if (mapControl.Layer.Basemap == null) return;
            if (job.ncc()) return;        // Rasterizied
            if (job.Busy) return;
            // Busy is set before the first await so a later pass skips this job, and gB40 counts
            // it against the concurrency limit.
            job.Busy = true;

            bool changed = false;

            if (layer.Visible == true)
            {
                // A cached image for the same LevelKey is reused without rendering.
                if (imageCache.TryGetValue(job.pcI().LevelKey, out Vi cached))
                {
                    job.Image = cached;
                    changed = true;
                }
                else if (mapControl.Layer.Basemap != null)
                {
                    Eto.Drawing.Size tileSize = mapControl.Layer.Basemap.OriginalTilePixelSize;
                    GraphicsRendererImg32OpenCv renderer = new GraphicsRendererImg32OpenCv(tileSize.Width, tileSize.Height, 
                        BelviVo.QvxApp.Settings.Maps.TileSegmentCount, true);
                    // A background is drawn only when the layer is a base layer.
                    renderer.NeedBackground = MapSourceExtensions.IsBaseLayer(layer);
                    try
                    {
                        await layer.RenderAsync(job.pcI(), renderer, null, job.pcm().Token).ConfigureAwait(false);
                        if (layer.MarkEx is MapEx)
                        {
                            // For map overlays, any alpha below 255 limits the image's
                            // transparency; for example, 128 makes the tile semi-transparent.
                            byte alpha = (layer.MarkEx.Mark as MapItem).OverlayAlpha;
                            if (alpha != 255)
                            {
                                renderer.Image.LimitAlpha(alpha);
                            }
                        }

                        if(!renderer.Image.IsBlank && !renderer.Image.LxY())
                        {
                            // An opaque, non-blank render marks the area as fully covering; n7C
                            // then records its LevelKey so layers drawn below know this tile is
                            // already covered.
                            job.pcI().FullyCovering = true;
                        }
                    }
                    catch(Exception)  { }

                    if (renderer.Image.IsBlank || job.pcm().Token.IsCancellationRequested) 
                    {
                        // A blank or cancelled render clears the image, and it counts as a change
                        // only if an image was there before.
                        changed = job.Image != null;
                        job.Image = null; 
                    }
                    else
                    {
                        job.Image = renderer.Image;
                        // Images are cached only when the internal-caches setting is on.
                        if (BelviVo.QvxApp.Settings.Maps.TestDebug.UseInternalCaches)  
                        { 
                            imageCache.AddItem(job.pcI().LevelKey, job.Image); 
                        }
                        changed = true;
                    }
                }
            }
            else
            {
                // A hidden layer is not rendered; the job's image is kept and only reported as
                // changed.
                changed = job.Image != null;
            }

            if(changed) mapControl.RenderLoopController(eRenderLoopFlags.LayerDirty | eRenderLoopFlags.Delayed);

            // The job is marked covered even after a failed or hidden render, so it is not retried
            // until yB4P clears the flag.
            job.Lci(true);           // wenn raster image im Memory, dann covered direkt. Wird bei Trigger wider zurückgesetzt
            job.Busy = false;
            // Waking the loop again lets the remaining uncovered jobs run.
            TriggerJobLoop();
        }
        
        public void yB4E(Dictionary<string, LocationArea> newtiles) 
        {
            int inserted = 0;
            // Removing entries while iterating is allowed here because ConcurrentDictionary
            // enumeration tolerates changes; each dropped job's render is cancelled.
            foreach (KeyValuePair<string, C7k> kvp in jobs) 
            {
                if (!newtiles.ContainsKey(kvp.Key))
                { 
                    jobs.TryRemove(kvp.Key, out C7k job);
                    job.pcm().Cancel();
                }
            }

            foreach (KeyValuePair<string, LocationArea> kvp in newtiles)
            {
                // Existing jobs are left unchanged, so their images and covered state carry over
                // to the new tile set.
                if (!jobs.ContainsKey(kvp.Key))
                {
                    C7k job = new C7k();
                    job.Ycw(kvp.Value);
                    job.Hc6(new CancellationTokenSource());
                    jobs.TryAdd(kvp.Key, job);
                    inserted++;
                }
            }
            if (inserted>0) 
            { 
                // The layer is invalidated only when no render is running; the loop is woken only
                // when at least one job was added.
                if (gB40() == 0) layer.Invalidate();
                TriggerJobLoop();
            }
        }

        public void yB4P()
        {
            // The cache is cleared first, so the following renders cannot reuse old images.
            QB4Z();
            foreach (C7k job in jobs.Values)
            {
                job.Lci(false);          // ganz Neu machen
            }
            tB4m(false);
            layer.Invalidate();
            TriggerJobLoop();
        }

        public void QB4Z()
        {
            imageCache.Clear();
        }

        public Vi EB47(string key)
        {
            // Returns null both for an unknown key and for a job that has no image yet.
            if (jobs.ContainsKey(key)) return jobs[key].Image;
            return null;
        }

        public int WB4s() { return jobs.Count; }
        /// <summary>
        /// Jobs not yet covered are the ones n7C still has to run.
        /// </summary>
        public int dB4S() { return jobs.Count(j => !j.Value.ncc()); }
        public int gB40() { return jobs.Count(j => j.Value.Busy); }

        // fields --------------------------
        bool coveringFlag;
        ConcurrentDictionary<string, C7k> jobs = new ConcurrentDictionary<string, C7k>();
        System.Threading.Timer refreshTimer;
        IMapRenderer layer;
        IMapControlQvx1 mapControl;
        LanraVia.ObjectCache<string, Vi> imageCache;
    }
}
