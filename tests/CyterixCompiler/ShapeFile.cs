/*
 * Writes one polygon record to a .shp file and the matching one-entry .shx index, following the
 * ESRI shapefile layout with its big-endian header fields.
 */
using System.IO;

namespace Tests.CyterixCompiler
{
    /// <summary>
    /// Writes a shapefile (.shp and .shx) holding one polygon record.
    /// </summary>
    static class ShapeFile
    {
        public static void WritePolygon(string path, (double x, double y)[] ring)
        {
            // Shape type, bounding box, part count, point count, one part index and 16 bytes per
            // point; a five-point ring gives 128 bytes, so a 236-byte .shp.
            int contentbytes = 4 + 32 + 4 + 4 + 4 + 16 * ring.Length;
            using (var w = new BinaryWriter(File.Create(path)))
            {
                WriteHeader(w, 100 + 8 + contentbytes);
                BigEndian(w, 1);
                BigEndian(w, contentbytes / 2);
                w.Write(5);
                for (int i = 0; i < 4; i++) w.Write(0.0);
                w.Write(1);
                w.Write(ring.Length);
                w.Write(0);
                foreach (var p in ring) { w.Write(p.x); w.Write(p.y); }
            }
            using (var w = new BinaryWriter(File.Create(Path.ChangeExtension(path, ".shx"))))
            {
                WriteHeader(w, 108);
                // The index entry: the record starts at 50 words, right after the 100-byte header;
                // lengths are counted in 16-bit words.
                BigEndian(w, 50);
                BigEndian(w, contentbytes / 2);
            }
        }

        static void WriteHeader(BinaryWriter w, int filebytes)
        {
            BigEndian(w, 9994);
            for (int i = 0; i < 5; i++) BigEndian(w, 0);
            BigEndian(w, filebytes / 2);
            w.Write(1000);
            w.Write(5);
            for (int i = 0; i < 8; i++) w.Write(0.0);
        }

        static void BigEndian(BinaryWriter w, int v)
        {
            w.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
        }
    }
}
