/*
 * Works out which reader understands an SQLite map file, then returns either that reader's map
 * description or the reader itself as a map layer. Detection tries a fixed list of reader types in
 * order and hands the open connection to the first whose table check passes. IsSqliteFile is a
 * quick header test that can run before any of this.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using LanraVia.Db;
using System.IO;
using LanraVia;
using LanraVia.Tiles;
using Imaging;
using OpenTK.Graphics.ES11;
using SylaNor.Maps.Source;
using ScreenProjector = kG.IMapRenderer;

namespace SylaNor.Maps.Source.Sqlite
{
    public class SqliteMapManager
    {
        public static MapItem OpenMapInfo(string filename, ReportProgressDelegate progress)
        {
            using (var connection = new SQLiteConnectionEx(filename, true))
            {
                var r = detect(connection);
                if (r != null)
                {
                    progress($"Analysing {Path.GetFileName(filename)}", eReportStatus.Indeterminate, 0);
                    var s = (ISqliteMapType)r;
                    s.LoadMapInfo();
                    progress("", eReportStatus.Finished, 0);
                    // May be null when LoadMapInfo found no calibration. The reader's connection
                    // is closed as soon as the using block ends.
                    return s.MapInfo;
                }
            }
            return null;
        }

        public static ScreenProjector OpenMapLayer(MapItem a)
        {
            // The connection stays open for the returned layer and is disposed here only when no
            // reader matches.
            var connection = new SQLiteConnectionEx(a.Url, true) { AutoClose=true};
            var s = detect(connection);
            if (s != null)
            {
                return s as ScreenProjector;
            }
            else
            {
                connection.Dispose();
            }
            return null;
        }

        private static object detect(SQLiteConnectionEx connection)
        {
            var tables = connection.GetTables().ToList();
            // The order of this list settles overlaps, since the first type whose ParseTablenames
            // accepts the tables wins. Each type needs a parameterless constructor for Activator.
            var sqlitemapreaders = new List<Type>
            {
                typeof(OruxmapsTileReader),
                typeof(MapboxRasterTileReader),
                typeof(QvmdbCacheTileReader),
                typeof(MapsforgePoisVectorMapSource)
            };
            foreach (var t in sqlitemapreaders)
            {
                var reader = Activator.CreateInstance(t) as ISqliteMapType;
                if (reader.ParseTablenames(tables))
                {
                    reader.Connection = connection;
                    return reader;
                }
            }
            return null;
        }

        public static bool IsSqliteFile(string filename)
        {
            using var file = File.OpenRead(filename);
            return is_qvmap_db(file);
        }

        private  static bool is_qvmap_db(Stream stream)
        {
            // Compares the first 15 bytes with the SQLite header text; nothing after the header is
            // checked.
            byte[] buffer = new byte[15];
            stream.Read(buffer, 0, 15);
            var strsignature = buffer.ByteArrayToString();
            return strsignature == "SQLite format 3";
        }

    }
}
