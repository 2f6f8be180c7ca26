/*
 * Wraps one vector map for a single map mark, pairing a render theme built from the map's styles
 * with a POI layer on the same vector map. After construction, CreateMapItem must run before
 * anything else, because it creates RenderThemeEx, which the theme and filter loading then uses.
 * MarkChanged takes over a new mark, refreshes visibility, theme and POI filter, and forwards the
 * change to the POI layer. IsStyleIdVisible answers against the filter built there, and
 * UpdateMarksAsync turns coordinate or area queries into hit marks.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Cyterix;
using LanraVia.Pois;
using SylaNor.Maps.World;
using BelviVo;
using LanraVia.Geo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Portal;
using System.IO;

namespace SylaNor.Maps.Source
{
    // A single element of a qmap which contains of several different layer
    public class CyterixReaderChild : VectorMapSource
    {
        #region private

        /// <summary>
        /// Map item behind the current mark; replaced whenever MarkChanged receives a new mark.
        /// </summary>
        private MapItem _map;
        /// <summary>
        /// Name of the theme last loaded into RenderThemeEx; it is compared with the map settings
        /// to decide whether to reload.
        /// </summary>
        private string _renderThemeName;
        /// <summary>
        /// Style ids allowed by the POI category filter; null means every style counts as visible.
        /// </summary>
        private List<int> _poiStyleIds;
        #endregion

        #region internal
        internal RenderThemeEx RenderThemeEx { get; private set; }
        internal VectorMap VecMap { get; private set; }
        internal VecmapSettings VecmapSettings => _map.Vecmapsettings;
        internal float Z { get; set; }            // no unit - 1.0 is mapheight
        /// <summary>
        /// Returns the first world render object of the POI layer; First throws if that layer has
        /// none.
        /// </summary>
        internal IRenderObject RenderObject => (PoisLayer.RenderObjectsWorld as IEnumerable<IRenderObject>).First(); // only used for save edit
        internal CyterixPoisLayer PoisLayer { get; private set; } // this layer handles poi elements. each child which uses qmap should have it
        #endregion

        /// <summary>
        /// RenderThemeEx stays null here until CreateMapItem runs.
        /// </summary>
        public CyterixReaderChild(VectorMap vecMap, IMarkEx markEx, IMapControlQvx1 ctrl)
        {
            MarkEx = markEx;
            _map = MarkEx.Mark as MapItem;
            VecMap = vecMap;
            PoisLayer = new CyterixPoisLayer(vecMap, MarkEx, ctrl);
        }

        /// <summary>
        /// Builds the theme wrapper from every style in the vector map, then loads the theme and
        /// POI filter; it must precede MarkChanged and IsStyleIdVisible, which rely on that state.
        /// </summary>
        public void CreateMapItem()
        {
            var styles = VecMap.GetAllStyles();
            RenderThemeEx = new RenderThemeEx(styles);

            LoadRenderThemeStuff();
        }

        #region public
        public override void Dispose()
        {
            // used vactor map has also do be disposed
            if (VecMap != null)
            {
                VecMap.Dispose();
                // Setting VecMap to null makes a repeated Dispose skip the call.
                VecMap = null;
            }
        }
        public override bool Contains(IMarkEx markEx)
        {
            return MarkEx.IsSame(markEx);
        }
        public override void MarkChanged(IMarkEx markEx, WhatsChanging whatChanged)
        {
            MarkEx = markEx;
            _map = MarkEx.Mark as MapItem;

            Visible = !MarkEx.Hidden;

            // Clearing the stored name makes LoadRenderThemeStuff reload the theme even when its
            // name is unchanged.
            if (whatChanged == WhatsChanging.Theme)
                _renderThemeName = "";                  // force update

            LoadRenderThemeStuff();
            PoisLayer.MarkChanged(markEx, whatChanged);
        }

        private void LoadRenderThemeStuff()
        {
            // The theme is reloaded only when its name changes. MarkChanged clears the stored name
            // to force a reload.
            var renderThemeName = _map.Vecmapsettings.RenderTheme;
            if (_renderThemeName != renderThemeName)
            {
                var renderTheme = VecMap.GetRenderTheme(renderThemeName, true);
                _renderThemeName = renderThemeName;
                RenderThemeEx.SetRenderTheme(renderTheme, null);
            }

            // The POI layer receives the theme on every call, including calls where it was not
            // reloaded.
            PoisLayer.SetRenderer(RenderThemeEx);

            // has poi source already been created?
            if ((MarkEx as MapEx).PoiSource == null)
            {
                (MarkEx as MapEx).PoiSource = PoiManager.Create(_map, RenderThemeEx);
            }

            // if all pois can be selected don't create a filter
            var cats = (MarkEx as MapEx).VisiblePoiCategories;
            // A category keyed with the All group switches filtering off, so IsStyleIdVisible then
            // accepts every id.
            if (cats.FirstOrDefault(c => c.Key == PoiGroup.All.ToString()) != null)
            {
                _poiStyleIds = null;
                return;
            }

            // User selectable PoI Filter - Smart Themes will return appropriate Tag combos which need to be looked up in the Vectormap
            _poiStyleIds = new List<int>();
            // Ids from all categories are appended, and duplicates do no harm to Contains; with no
            // categories the list stays empty and no POI style counts as visible.
            foreach (var item in cats)
            {
                var ids = VecMap.GetStylePoiFilter(item, (MarkEx as MapEx).PoiSource);
                foreach (var id in ids)
                    _poiStyleIds.Add(id);
            }
        }
    
        // used to check if a poi from position is inside visible pois
        public bool IsStyleIdVisible(int id)
        {
            if (_poiStyleIds == null)
                return true;

            return _poiStyleIds.Contains(id);
        }

        // necessary to find polygons which has no labels
        public override async Task UpdateMarksAsync(object parameter, List<IMarkEx> hits)
        {
            // Any exception ends the search silently, and hits added before it remain in the list.
            try
            {
                if (parameter is Coordinate)
                {
                    // A coordinate hits the whole map when it lies inside the map's bounding box.
                    if (Boundingbox.IsPointIn((parameter as Coordinate), 0))
                        hits.Add(MarkEx);
                }

                else if (parameter is LocationArea)
                {
                    // An area query first collects POI hits; in expert edit mode, nearby lines are
                    // also turned into waypoint marks.
                    await PoisLayer?.UpdateMarksAsync(parameter, hits);

                    if (QvxApp.Settings.Maps.CyterixExpertEditMode)
                    {
                        LocationArea area = parameter as LocationArea;
                        var p = area.Center;
                        // The search radius is half the area height around its center, and the
                        // zoom adds the map's offset to the control level, so level 14 with offset
                        // -2 queries zoom 12.
                        var distance = area.Height / 2;

                        var zoom = _mapControl.Level + _map.Vecmapsettings.ZoomOffset;
                        var items = await VecMap.GetCloseLinesAsync(p.Latitude, p.Longitude, zoom, distance);

                        // Only the first five lines are examined; lines rendered as areas or with
                        // unknown rendering are skipped, and so are lines without a stored style.
                        foreach (var it in items.Take(5))
                        {
                            var render = RenderThemeEx.GetStyleRender(it);
                            if (render.HasAreas || render.Unknown)   // area
                                continue;

                            var vectorMapItem = VecMap.GetStyle(it.StyleId);
                            if (vectorMapItem == null)
                                continue;

                            // Leading and trailing commas are stripped from the tag list before it
                            // is added to the names.
                            var tags = vectorMapItem.Tags.Trim(new[] { ',' });

                            var ItemName = it.BuildNameFromLabel("");
                            var name = ItemName;

                            // The popup text gets the tags only when the tag mapping allows it,
                            // while the waypoint name always gets the unique-id entry; an empty
                            // waypoint name drops the line.
                            if (TagMappingEx.CheckTagShowInPopup(tags))
                                HelperX.AddToString(ref name, TagManager.Id, tags);

                            HelperX.AddToString(ref ItemName, UniqueId.Id, tags);

                            if (String.IsNullOrEmpty(ItemName))
                                continue;

                            name = string.Format(Pens.CurrentTheme.HtmlH1, name, VecMap.GetUrlItem(it).HtmlLink());
                            Waypoint wp = new Waypoint() { Name = ItemName, Info = name, Coordinate = area.Center };
                            PoiMarkEx markEx= new PoiMarkEx(wp);
                            // A waypoint is added only when no hit with the same name exists, so
                            // several lines with one label yield one mark.
                            if (hits.Find(h => h.Mark.Name == wp.Name) == null)
                                hits.Add(markEx);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

       
    }
    #endregion
}
