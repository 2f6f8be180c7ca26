// Stands in for MapsforgeSharp's MapFileInfo (Mapsforge map reader and renderer, not served by a
// registry): what a map file's header says about it. The plain MapFile never opens a file, so
// none is made.
namespace MapsforgeSharp.Reader
{
    public class MapFileInfo
    {
        public int ZoomLevelMin { get; }
        public int ZoomLevelMax { get; }
        public string Comment { get; }
    }
}
