/*
 * Runs a single background loop that drives tile rendering for every layer of a map control. The
 * constructor starts it. RcZ wakes it for one more pass, and rcY ends it. Each pass visits layers
 * from the highest DrawOrder down. For each layer it runs that layer's uncovered jobs one after
 * another. It also records the LevelKeys that an upper layer fully covers, so lower layers are
 * told about them.
 */
using SylaNor.Maps;
using SylaNor.Maps.Scene;
using SylaNor.Maps.Source;
using SylaNor.Maps.World;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace kG
{
    public class n7C
    {
        AutoResetEvent trigger;
        CancellationTokenSource cancellation;
        IMapControlQvx1 mapControl;

        public n7C(IMapControlQvx1 mapControl)
        {
            this.mapControl = mapControl;
            Start();
        }

        public void rcY()
        {
            // Cancelling before signalling means the woken loop sees the cancelled token and exits
            // instead of running another pass.
            cancellation.Cancel();
            trigger.Set();
        }

        public void RcZ()
        {
            trigger.Set();
        }

        void Start()
        {
            trigger = new AutoResetEvent(false);
            cancellation = new CancellationTokenSource();
            var token = cancellation.Token;
            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    // Waking on the signal or on the 10000-second timeout is treated the same, so
                    // every wake runs a full pass.
                    trigger.WaitOne(System.TimeSpan.FromSeconds(10000.0));
                    if (mapControl.Layer.Basemap == null) continue;

                    // completely covering maps
                    Dictionary<string, bool> completelyCoveringDetails = new Dictionary<string, bool>();

                    // Upper layers go first, so their covering results are known before lower
                    // layers render.
                    IOrderedEnumerable<IMapRenderer> maps = mapControl.Layer.OrderByDescending(l => l.DrawOrder);
                    foreach (IMapRenderer layer in maps)
                    {
                        if (layer.TilePreparer.dB4S() > 0)
                        {
                            List<C7k> jobs = layer.TilePreparer.XB4J().Where(j => !j.ncc()).ToList();
                            foreach (C7k job in jobs)
                            {
                                // Over the limit the job is skipped, not stopped, so later jobs
                                // get the check again. Since each DoJob is awaited, the busy count
                                // has usually dropped by then.
                                if (layer.TilePreparer.gB40() >= BelviVo.QvxApp.Settings.Maps.MaxConcurrentTileJobs) continue;
                                // This overwrites any earlier value: an area is fully covering
                                // only if a layer above already covered that LevelKey.
                                job.pcI().FullyCovering = completelyCoveringDetails.ContainsKey(job.pcI().LevelKey);
                                if (job.pcI().FullyCovering)
                                {
                                    layer.TilePreparer.tB4m(true);
                                }
                                await layer.TilePreparer.DoJob(job).ConfigureAwait(false);
                                if (job.pcI().FullyCovering)
                                {
                                    // DoJob may set FullyCovering after an opaque render, which
                                    // adds the key for the layers below.
                                    completelyCoveringDetails[job.pcI().LevelKey] = true;
                                }
                            }

                            // Once no uncovered jobs remain, the layer is refreshed and a render
                            // is requested.
                            if (layer.TilePreparer.dB4S() == 0)
                            {
                                layer.Refresh();
                                mapControl.RenderLoopController(eRenderLoopFlags.Render);
                            }
                        }
                    }
                }
            }, token).ContinueWith(task =>
            {
                // The continuation runs however the task ends and passes it, with a label from
                // lyn.QeBC, to the fault tracer.
                BelviVo.HelperSystem.TraceFault(task, lyn.QeBC(175932)); 
            });
        }
    }
}
