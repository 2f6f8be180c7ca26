using BelviVo;
using SylaNor.Maps.Dems;
using SkiaSharp;
using System;
using LanraVia.Db;
using LanraVia;
using LanraVia.Dems;
using SylaNor.Maps.Scene;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Shading Layer; designed for Hybrid Mode mainly since it must be created in tiles to give the best performance
    /// </summary>
    public class DemShadingLayer : MercatorTileMapSource
    {
        int _flags;
        DemTileCreator _manager;

        public override void Init(IMarkEx markex, IMapControlQvx1 mapcontrol, ReportProgressDelegate reportprogress)
        {
            // The mark must be a MapItem, otherwise the cast throws.
            MapItem mapitem = (MapItem)markex.Mark;
            _flags = mapitem.Flags;

            _reportProgress = reportprogress;
            _manager = new DemTileCreator(mapitem, _reportProgress);

            SetTileLoader(_manager);
            // The elevation reader comes from the tile creator, so it is available only after
            // Init.
            DemReader = _manager._demReader; // Provides connection to dems (elevation, slope)
            base.Init(markex, mapcontrol, reportprogress);
        }

        public override void MarkChanged(IMarkEx g, WhatsChanging whatsnew)
        {
            if (whatsnew == WhatsChanging.Geometry)
                _manager.OnMapVersionChanged(g.Mark as MapItem, whatsnew);

            base.MarkChanged(g, whatsnew);
        }

        public IDemReader DemReader { get; private set; }
    }
}
