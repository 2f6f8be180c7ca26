// Plain stand-in for MapsforgeSharp's MapFile (Mapsforge map reader and renderer, not served by a
// registry). No Mapsforge reader is available here: opening a map file fails with
// NotSupportedException, which the import reports like any unreadable file.
using System;
using System.IO;
using MapsforgeSharp.Core.Model;

namespace MapsforgeSharp.Reader
{
    public class MapFile
    {
        public MapFile(Stream stream)
        {
            throw new NotSupportedException("Mapsforge map files cannot be read: no Mapsforge reader is available.");
        }

        public BoundingBox BoundingBox { get; }
        public MapFileInfo MapFileInfo { get; }

        /// <summary>No map file is ever open, so there is nothing to close.</summary>
        public void Close()
        {
        }
    }
}
