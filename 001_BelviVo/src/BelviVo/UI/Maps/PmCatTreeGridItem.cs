/*
 * Provides a map-tree row for one POI category of a map, using the map's POI source for its icon
 * and the map's per-category flag for its check state. Icons go into a static cache shared by
 * every category row. The cache key combines the category's icon, the POI source's render theme
 * name and the icon size. Changing visibility updates the map's category flag and then asks every
 * open map control to refresh.
 */
using System;
using System.Collections.Concurrent;
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Portal;
using BelviVo;
using SylaNor.Maps;
using BelviVo.UI.Xplorer;
using LanraVia.Pois;

namespace BelviVo.UI.Maps
{
    public class PmCatTreeGridItem : PmTreeGridItem
    {
        Category _category { get; set; }

        /// <summary>
        /// Static, so one cache serves every category row. Because the key includes the render
        /// theme name, switching themes creates separate entries instead of reusing older icons.
        /// </summary>
        static ObjectCache<string, Image> _listIconCache = new ObjectCache<string, Image>();

        protected override Image Icon
        {
            get
            {
                var poiSource = (MarkEx as MapEx).PoiSource;
                var size = 16;

                // For example, icon "fuel", theme "Std" and size 16 give the key "fuel/Std/16".
                var key = _category.Icon + "/" + poiSource.RenderthemeEx.Name + "/" + size;

                Image img = null;
                try
                {

                    if (_listIconCache.TryGetValue(key, out img))
                        return img;

                    var icon = poiSource.GetListIcon(_category.Icon);

                    // Only byte results are decoded and cached. A Bitmap is returned directly on
                    // every call. Any other type, or any exception, leaves img null, so the row
                    // shows no icon.
                    if (icon is byte[])
                    {
                        img = EtoHelper.ImageSmallFromImageBytes(icon as byte[], "", size);
                        _listIconCache.AddItem(key, img);
                    }
                    else if (icon is Bitmap)
                        img = (Bitmap)icon;
                }
                catch (Exception)
                {

                }
                return img;
            }
        }

        public override string NameStatus => _category.Label;

        public override bool Visible
        {
            get => (MarkEx as MapEx).GetCatVisible(_category);
            set
            {
                (MarkEx as MapEx).SetCatVisible(_category, value);

                var selection = new Selection(MarkEx);

                // Every map control is refreshed, not only the active one. Surface categories
                // report SURFACIALTIES and all others report VISIBILITY.
                foreach (MapControlWithToolbar mapCtl in QvxApp.MapsManager)
                    mapCtl.UpdateAfterChange(selection, null, _category.IsSurface ? WhatsChanging.SURFACIALTIES : WhatsChanging.VISIBILITY);
            }

        }

        public PmCatTreeGridItem(IMarkEx markEx, Category cat) : base(markEx)
        {
            _category = cat;
        }

    }
}
