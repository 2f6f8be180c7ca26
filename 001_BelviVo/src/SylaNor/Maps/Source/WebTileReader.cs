/*
 * Serves Mercator tiles from a WebTileManager built from the map item. Init records the map's
 * flags and installs the manager before base.Init.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Maps.Projection;
using LanraVia.Tiles;
using BelviVo;
using System;
using System.Security.Cryptography;





namespace SylaNor.Maps.Source {
    //RemoteTileReader
    public class WebTileReader : MercatorTileMapSource {
        int _flags;
        public override void Init(IMarkEx markex, IMapControlQvx1 mapcontrol, ReportProgressDelegate reportprogress) {
            MapItem map = (MapItem)markex.Mark;
            _flags = map.Flags;
            _reportProgress = reportprogress;

            StartManager(map);
            base.Init(markex, mapcontrol, reportprogress);
        }

        public override void MarkChanged(IMarkEx markex, WhatsChanging msg) {
            // Only a change in Flags rebuilds the manager. A mark change that leaves the flags
            // equal keeps the current loader.
            if(markex.Mark.Flags != _flags) {
                _flags = markex.Mark.Flags;
                StartManager((MapItem)markex.Mark);
            }
            base.MarkChanged(markex, msg);


        }
        private void StartManager(MapItem map) {
            // With UseCache, the map's tile cache from the database factory is passed to the
            // manager. Otherwise the manager gets null and works without a cache.
            if(map.UseCache) {
                ViewModel cache = QvxApp.DatabaseFactory.GetTileCache(map);
                var man = new WebTileManager(map, cache, _reportProgress);
                SetTileLoader(man);
            }
            else {
                var man = new WebTileManager(map, null, _reportProgress);
                SetTileLoader(man);
            }
        }
    }
}
