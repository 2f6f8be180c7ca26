/*
 * Finds the map marks under the mouse pointer and reports them through OnFoundObjects.
 * CheckDelayed is the slow path: each call re-arms a one-shot timer, so the layers are only
 * queried once the pointer has rested for the delay. Check is the direct path and runs on a pool
 * task. It first asks the on-screen render objects by pixel position and returns their hits if
 * any. Otherwise it asks every visible layer for marks inside a geographic area. A newer Check
 * cancels the older one's token, and a cancelled run's result is dropped. _found keeps the latest
 * result list, which IsPanel inspects.
 */
using LanraVia;
using LanraVia.Geo;
using System;
using LanraVia.Db;
using System.Collections.Generic;
using System.Threading;
using SylaNor.Maps.Source;
using OpenTK;
using System.Linq;
using System.Threading.Tasks;
using MarkLayerObject = kG.IMapRenderer;

namespace SylaNor.Maps.World {
    public class ObjectsUnderMouse {
        public delegate void FoundObjectsDelegate(List<IMarkEx> found);
        public event FoundObjectsDelegate OnFoundObjects;

        /// <summary>
        /// _coo and _radiusPixel keep the last CheckDelayed arguments until the timer callback
        /// reads them.
        /// </summary>
        Coordinate _coo = null;
        int _radiusPixel = 0;
        int _delay;

        Timer _timer;

        CancellationTokenSource _checkCancelTokenSource = null;
        public ObjectsUnderMouse(IMapControlQvx1 mapControl) {
            _mapControlQvx1 = mapControl;
            // Due time and period of -1 leave the timer disarmed until CheckDelayed starts it.
            _timer = new Timer(OnTimer, null, -1, -1);
            _delay = 100;

            _found = new List<IMarkEx>();
        }

        public bool IsPanel {
            get {
                // True when the latest result list holds any PanelEx; a null _found gives false.
                return (_found?.Find((f) => f is PanelEx) != null);
            }
        }
        public void CheckDelayed(Coordinate coordinate, int radiusPixel) {
            _coo = coordinate;
            _radiusPixel = radiusPixel;
            // Period -1 makes the timer fire once, and each call pushes the firing back: calls 50
            // ms apart fire a single time, 100 ms after the last one.
            _timer.Change(_delay, -1);
        }
        async void OnTimer(object state) {
            // Disarms the timer so the callback does not run again during the awaited layer
            // queries.
            _timer.Change(-1, -1);

            // Converts the pixel radius to meters; at 2 m per pixel and a radius of 5 pixels the
            // search area gets 10.
            double e = _mapControlQvx1.ResolutionMeterPerPixel * _radiusPixel;
            LocationArea l = new LocationArea(_coo, e);
            // Each callback fills and reports its own list, even once a later callback has replaced
            // _found.
            List<IMarkEx> found = _found = new List<IMarkEx>();
            foreach (MarkLayerObject w in _mapControlQvx1.Layer) {
                if (w.Visible) {
                    await w.UpdateMarksAsync(l, found);
                }
            }
            OnFoundObjects?.Invoke(found);
        }

        /// <summary>
        /// Adds the basemap to the found list unless it is already there or is a
        /// CyterixReaderMultiSkia, whose check would scan too many files.
        /// </summary>
        public void CheckMaps(Coordinate coordinate, List<IMarkEx> found) {        //Testet ob man auf einem Filter klickt
            // Each layer whose mark is a MapEx may add entries for the coordinate; ToList takes a
            // snapshot of the layers first.
            foreach (var m in _mapControlQvx1.Layer.Where((m) => m.MarkEx is MapEx).ToList()) {
                m.UpdateMarksAsync(coordinate, found);
            }
            if (!(found.Contains(_mapControlQvx1.Layer.Basemap.MarkEx))
                && !(_mapControlQvx1.Layer.Basemap is CyterixReaderMultiSkia)  //Es darf nicht die OtkMap sein, nur Filter anprüfen bei QMVs, ansonsten friert alles ein, weil ziemlich viele Dateien
                ) {
                found.Add(_mapControlQvx1.Layer.Basemap.MarkEx);
            }
        }

        internal List<IMarkEx> _found;

        IMapControlQvx1 _mapControlQvx1 = null;
        /// <summary>
        /// Sucht alle Elemente unter dem Mauszeiger und meldet sie über OnFoundObjects
        /// </summary>
        /// <param name="coo"></param>
        /// <param name="radius_pixel"></param>
        /// <param name="renderobjectsscreen"></param>
        /// <param name="mx"></param>
        /// <param name="my"></param>
        public void Check(Coordinate coo, int radius_pixel, List<IRenderObject> renderobjectsscreen, int mx, int my) {
            // Cancels the previous run so its result is dropped by its continuation.
            if (_checkCancelTokenSource != null)
                _checkCancelTokenSource.Cancel();

            _checkCancelTokenSource = new CancellationTokenSource();
            CancellationToken canceltoken = _checkCancelTokenSource.Token;

            Task.Run(async () => {
                List<object> erg_render_objects = new List<object>();
                foreach (IRenderObject i in renderobjectsscreen) {
                    // Each render object appends its hits to the shared list through the ref
                    // parameter.
                    i.CanInteract(new OpenTK.Vector3(mx, my, 0), null as Coordinate, ref erg_render_objects);
                }
                if (erg_render_objects.Count > 0) {
                    // Entries that are not IMarkEx become null in the returned list.
                    return erg_render_objects.Select((object h) => h as IMarkEx).ToList();
                }

                double e = _mapControlQvx1.ResolutionMeterPerPixel * radius_pixel;
                LocationArea l = new LocationArea(coo, e);
                // The pixel position travels with the geographic area so layers can also test in
                // screen space.
                l.Mx = mx;
                l.My = my;
                List<IMarkEx> found = new List<IMarkEx>();
                try {
                    foreach (MarkLayerObject w in _mapControlQvx1.Layer) {
                        // Cancellation is checked between layers, so a superseded run stops before
                        // querying the next layer.
                        if (canceltoken.IsCancellationRequested == true) {
                            break;
                        }
                        // Remembering the count lets SetMouseOver flag only layers that added
                        // marks; invisible layers always get false.
                        int count = found.Count;
                        if (w.Visible) {
                            await w.UpdateMarksAsync(l, found);
                        }
                        MapSourceExtensions.SetMouseOver(w, (found.Count > count));
                    }
                } catch (Exception ex) { }
                return found;
            }, canceltoken).ContinueWith((task) => {
                if (canceltoken.IsCancellationRequested == true) {
                    return;
                }
                // A faulted or cancelled task leaves _found and the subscribers unchanged.
                if (task.Status == TaskStatus.RanToCompletion && task.Result != null) {
                    _found = task.Result;
                    OnFoundObjects?.Invoke(_found);
                }
            });
        }
    }
}
