/*
 * Serves Mercator tiles through a LocalWebTileManager built from the map item. Init records the
 * map's URL and installs the manager before base.Init. A later mark change rebuilds the manager
 * only when the URL differs from the recorded one.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Maps.Projection;
using LanraVia.Tiles;
using BelviVo;





namespace SylaNor.Maps.Source {
    
    public class LocalWebTileReader : MercatorTileMapSource {
        string _url;
        public override void Init(IMarkEx markex, IMapControlQvx1 mapcontrol, ReportProgressDelegate reportprogress) {
            MapItem map = (MapItem)markex.Mark;
            _url = map.Url;
            _reportProgress = reportprogress;

            StartManager(map);

            base.Init(markex, mapcontrol, reportprogress);
        }

        public override void MarkChanged(IMarkEx markex, WhatsChanging msg) {
            // Other changes go straight to the base without replacing the tile loader.
            if((markex.Mark as MapItem).Url != _url) { // url changed again
                _url = (markex.Mark as MapItem).Url;
                StartManager((MapItem)markex.Mark);
            }
            base.MarkChanged(markex, msg);
        }

        private void StartManager(MapItem map) {
            var man = new LocalWebTileManager(map);
            SetTileLoader(man);
        }
    }

}
