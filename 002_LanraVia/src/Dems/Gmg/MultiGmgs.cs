/*
 * Answers elevation lookups over several grid files as if they were one. Each stream is loaded
 * into its own GlobalMapperGridOverlay, and files that fail to load are dropped. A lookup first
 * asks the grid that last answered. Only when that grid reports OutOfBounds are the others tried
 * in list order, and the first one that is not out of bounds becomes the new current grid.
 */
using LanraVia.Geo;
using System;
using System.Collections.Generic;
using System.IO;

namespace LanraVia.Dems.Gmg
{
    /// <summary>
    /// Stellt ein GMG-Objekt da, welches aber aus mehreren GMGs besteht.
    /// </summary>
    public class MultiGmgs : IDisposable
    {
        private List<FileStream> _streams;
        private List<GlobalMapperGridOverlay> _gmgs;
        private GlobalMapperGridOverlay _current;

        
        /// <summary>
        /// cTor.
        /// </summary>
        /// <param name="streams">Liste von GMG-Filestreams die geladen werden sollen</param>
        public MultiGmgs(List<FileStream> streams)
        {
            _streams = streams;
            _gmgs = new List<GlobalMapperGridOverlay>();
            foreach (var stream in _streams)
            {
                var gmg = new GlobalMapperGridOverlay(stream);
                if (gmg.Load())
                {
                    gmg.GetInfo();
                    _gmgs.Add(gmg);
                }
            }

            // At least one stream must load, otherwise indexing the empty list throws.
            _current = _gmgs[0];

            
        }
        public ElevationResult GetElevationMeter(double lat, double lon, ref float aElev)
        {
            var result = _current.GetElevationMeter(lat, lon, ref aElev);
            // NoValue or Error from the current grid is returned as is; only OutOfBounds triggers
            // the search.
            if (result == ElevationResult.OutOfBounds)
            {
                foreach (var gmg in _gmgs)
                {
                    if (gmg == _current)
                        continue;
                    result = gmg.GetElevationMeter(lat, lon, ref aElev);
                    if (result != ElevationResult.OutOfBounds)
                    {
                        _current = gmg;
                        return result;
                    }
                }
            }

            // When every grid is out of bounds, the last result (OutOfBounds) is returned and
            // _current is kept.
            return result;
        }


        public void Dispose()
        {
            foreach (var gmg in _gmgs)
            {
                gmg.Dispose();
            }
        }
    }
}
