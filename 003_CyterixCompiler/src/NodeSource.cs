/*
 * Dictionary of cached nodes by id that OsmSharp queries when completing a way; non-node requests
 * return null.
 */
using OsmSharp;
using OsmSharp.Db;
using System.Collections.Generic;

namespace CyterixCompiler
{
    public class NodeSource:Dictionary<long,Node>, IOsmGeoSource
    {
        public OsmGeo Get(OsmGeoType type, long id)
        {
            if (type != OsmGeoType.Node) { return null; }
            return this[id];
        }
    }
}
