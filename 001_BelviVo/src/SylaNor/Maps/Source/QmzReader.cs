/*
 * Reads map tiles from a file through a QmzManager, using the key from the map settings. Import
 * opens the file only to read its map info. It disposes the manager right away and marks the
 * calibration as not needed. Init opens a manager on the map item's Url and installs it as the
 * tile loader before base.Init.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps.Projection;
using LanraVia.Tiles;
using BelviVo;
using System.Collections.Generic;
using System.IO;

namespace SylaNor.Maps.Source {
    public class QmzReader : MercatorTileMapSource {
        public MapItem Import(string file, ReportProgressDelegate reportprogress) {
            MapItem mapitem;
            string key = QvxApp.Settings.Maps.QmzKey;
            using(var man = new QmzManager(File.OpenRead(file), null, key, reportprogress)) {
                mapitem = man.MapInfo;
            }
            mapitem.Calibration = CalibrationInfo.CreateDontNeedThis();
            return mapitem;
        }

        public override void Init(IMarkEx markex, IMapControlQvx1 mapcontrol, ReportProgressDelegate reportprogress) {
            MapItem map = (MapItem)markex.Mark;
            string key = QvxApp.Settings.Maps.QmzKey;
            // This manager and file stream are handed to SetTileLoader and not disposed here, so they
            // stay open for the layer's lifetime.
            var man = new QmzManager(File.OpenRead(map.Url), null, key, reportprogress);
            SetTileLoader(man);
            base.Init(markex, mapcontrol, reportprogress);
        }

        /// <summary>
        /// Adds nothing and simply returns the base class's tile areas.
        /// </summary>
        public override List<LocationArea> GetTileAreas() {
            return base.GetTileAreas();
        }
    }
}
