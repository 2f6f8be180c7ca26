using LanraVia;
using LanraVia.Db;
using LanraVia.Dems;
using SylaNor.Maps.Source;
using System.Linq;
using Layer = kG.IMapRenderer;

namespace SylaNor.Maps.World
{
    /// <summary>
    /// Die Listen der verschiedenen Vektor- und Rasterkartenebenen. Bei der Ablage der Kartenobjekte in vernünftige Ebenen leisten diese Listen Hilfe.
    /// </summary>
    public class Layers : ConcurrentList<Layer>
    {
        /// <summary>
        /// Set only by fillBaseLayer, or cleared by Clear.
        /// </summary>
        Layer _basemap;

        /// <summary>
        /// Returns null or a Layer if the map has been found. 
        /// </summary>
        public Layer Basemap
        {
            get => _basemap;
            private set
            {
                _basemap = value;
            }
        }

        System.Collections.Generic.Dictionary<string, Layer> _layerCache;
        System.Collections.Generic.List<Layer> _wpLayerCache;

        /// <summary>
        /// Waypoints are searched by containment in every layer except track layers; other marks
        /// are looked up by the string form of their UID.
        /// </summary>
        public Layer FindLayer(IMarkEx me)
        {
            if (me is WaypointEx)
            {
                // Both caches are built lazily and dropped by clearCache whenever the list
                // changes, so they never outlive a change to the list.
                if (_wpLayerCache == null)
                    _wpLayerCache = this.Where(l => !(l.MarkEx is TrackEx)).ToList();

                return _wpLayerCache.FirstOrDefault(l => l.Contains(me));
            }
            else
            {
                if (_layerCache == null)
                {
                    _layerCache = new System.Collections.Generic.Dictionary<string, Layer>();

                    foreach (var l in this)
                    {
                        var uid = UID.Create(l.MarkEx).ToString();
                        // Add throws when two layers produce the same UID string.
                        _layerCache.Add(uid, l);
                    }
                }

                var uid_me = UID.Create(me).ToString();

                if (_layerCache.TryGetValue(uid_me, out var layer))
                    return layer;
            }
            return null;
        }

        /// <summary>
        /// The drawing as the map holds it: the mark of the layer that shows it, or null.
        /// </summary>
        public IMarkEx GetDrawing(IMarkEx drawing)
        {
            return FindLayer(drawing)?.MarkEx;
        }

        /// <summary>
        /// Marks every layer as changed, so the next render draws them anew.
        /// </summary>
        public void TouchLayer()
        {
            foreach (var layer in this)
                layer.Invalidate();
        }

        void clearCache()
        {
            _layerCache = null;
            _wpLayerCache = null;
        }

        /// <summary>
        /// Return null or the layer if the map has been found. 
        /// </summary>
        public Layer FindLayerByMapex(IMarkEx me)
        {
            foreach (var layer in this)
            {
                if (layer.Contains(me))
                    return layer;
            }
            return null;
        }

        public void AddLayer(Layer layer)
        {
            Add(layer);
            // The caches must be reset after every change to the list, or later lookups would use
            // stale layers.
            clearCache();

            // The base map is only recomputed when a map layer is added; adding other layers
            // leaves Basemap and Dems unchanged.
            if (layer.MarkEx.Datatype == EnumsConsts.eDatatypes.Map)
                fillBaseLayer();
        }

        /// <summary>
        /// Moves the layer to the topmost (front).
        /// </summary>
        public void AddLayerTop(Layer l)
        {
            // Removing first means the layer appears only once, now at index zero, whether or not
            // it was already in the list.
            base.Remove(l);
            clearCache();
            Insert(l, 0);

            if (l.MarkEx.Datatype == EnumsConsts.eDatatypes.Map)
                fillBaseLayer();
        }

        /// <summary>
        /// Löscht alle Map-Ebenen.
        /// </summary>
        public void Clear()
        {
            base.Clear();
            clearCache();
            fillBaseLayer();
        }

        public bool Remove(Layer l)
        {
            var ret = base.Remove(l);
            clearCache();

            // The base map is recomputed when the removed layer was the base map itself or a
            // shading layer, so Dems never keeps the removed layer's reader.
            if (ret && (l == Basemap || l.IsDemShading()))
                fillBaseLayer();

            return ret;
        }

        public void Sort()
        {
            // The comparison is reversed, so the highest DrawOrder ends up first.
            Sort((a, b) => b.DrawOrder.CompareTo(a.DrawOrder));
        }

        void fillBaseLayer()
        {
            Layer found = null;

            foreach (var layer in this)
            {
                // The first layer in list order that is enabled for navigation becomes the base
                // map, so list order decides between candidates.
                if (layer.IsBaseLayer())
                {
                    found = layer;
                    break;
                }
            }

            Basemap = found;

            // Dems stays null until fillBaseLayer runs for the first time.
            Dems = this.Where(l => l.IsDemShading()).Select(l => (l as DemShadingLayer).DemReader).ToList();
        }

        /// <summary>
        /// Gibt eine Liste aller Höhenkartenleser zurück.
        /// </summary>
        public System.Collections.Generic.List<IDemReader> Dems { get; private set; }

        public Layer FirstVisibeMap
        {
            get { return this.FirstOrDefault(l => l.Visible && l.MarkEx is MapEx); }
        }
    }
}
