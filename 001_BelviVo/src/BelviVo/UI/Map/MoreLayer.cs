using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Maps;
using System;
using System.Collections.Generic;
using System.Linq;
using DataTypes = kG.Feature;

namespace BelviVo.UI.Map
{
    public class MoreLayer
    {
        private static List<IMarkEx> Internal { get; }

        static MoreLayer()
        {
            // These drawings exist only in memory (no database behind them). Layer 10001 and their
            // flag values set them apart from marks loaded from a database.
            Internal = new List<IMarkEx>()
            {
                new DrawingEx(new LanraVia.Db.Drawing() { Name = AppResources.TextGrid,  Flags = unchecked ((int)0xA0000040), Layer = 10001 }, null),
                new DrawingEx(new LanraVia.Db.Drawing() { Name = AppResources.DayNightTerminator, Flags = unchecked((int)0x80100040), Layer = 10001 }, null)  // draw the day/night terminator
            };
        }

        public static IMarkEx ItlPoi( string idf)
        {
            ViewModel maindb = QvxApp.DatabaseFactory.StandardDb(DefaultDbs.DbType.Poi);
            return new MapEx(maindb.FindFirstMark(idf, EnumsConsts.eDatatypes.eInternalPoi) as MapItem, maindb);
        }

        public static void GetPopup(Control container, IMapControlQvm3 mapcontrol)
        {
            CommonMenuAddLoadables(container, mapcontrol, QvxApp.OemConfig.Maps);
        }

        public static void GetPopupInternal(Control container, IMapControlQvm3 mapcontrol)
        {
            // ToList passes a copy, so the popup never works on the static list itself.
            CommonMenuAddLoadables(container, mapcontrol, Internal.ToList());
        }

        /// <summary>
        /// Create a popup menu which includes all loadables. The marks must be Drawings or MapObjects and have a proper unique identifier.
        /// The user can select marks to be added or removed from the map with a checkbox item.
        /// </summary>
        private static void CommonMenuAddLoadables(Control container, IMapControlQvm3 mapcontrol, List<IMarkEx> loadables)
        {
            var menu = new ContextMenuEx();
            foreach (IMarkEx markex in loadables)
            {
                // A null entry, or one without a Mark, becomes a menu separator, so a loadables
                // list can group its items with null gaps.
                if (markex?.Mark == null)
                {
                    menu.Items.Add(new SeparatorMenuItem());
                    continue;
                }

                // Marks with exactly these two flag values are shown but not enabled initially.
                // All others are always enabled and treated as layers.
                DataTypes dt = markex.Mark.Flags == unchecked((int)0xA0000000) || markex.Mark.Flags == unchecked((int)0x80400000)
                    // Mapparts and coordinates are not loadable, because they are not shared via mapcontrol so far.
                    ? DataTypes.OnlyQvNotEr :
                    DataTypes.None;
                // The lambda captures this loop's markex, so each menu item toggles its own mark.
                PopupMenuCheckCommand checkCommand = new PopupMenuCheckCommand((s, e) => ToggleMore(markex, mapcontrol))
                {
                    Text = markex.Mark.Name,
                    AllowedInitially = dt,
                    Checked = ToggleMoreCheck(markex, mapcontrol)
                };
                menu.Items.Add(checkCommand);
            }

            menu.Show(container);
        }

        /// <summary>
        /// Add or remove a layer from the map
        /// </summary>
        private static void ToggleMore(IMarkEx markex, IMapControlQvm3 mapcontrol)
        {
            // The map's current contents decide the action, so repeated clicks alternate between
            // adding and removing even if the menu state is stale.
            if (ToggleMoreCheck(markex, mapcontrol))
                mapcontrol.RemoveMark(markex);
            else
                mapcontrol.AddMark(markex);
        }

        /// <summary>
        /// Returns true if the layer is loaded
        /// </summary>
        private static bool ToggleMoreCheck(IMarkEx markex, IMapControlQvm3 mapcontrol)
        {
            return mapcontrol.ContainsMark(markex);
        }
    }
}
