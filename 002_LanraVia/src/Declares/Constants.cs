/*
 * Gathers shared constants: map file extensions, single file extensions with their leading dot,
 * and small enums for clouds, export destinations and formats, folder kinds, search location,
 * compass mode and map mode. Each enum is nested in a holder class.
 */
using System.Collections.Generic;

namespace LanraVia.Declares
{
    public class Constants
    {
        /// <summary>
        /// A static list rather than a constant, so its contents can be changed at runtime.
        /// </summary>
        public static List<string> MAP_DOT_EXTENSIONS = new List<string>() { ".qmz", ".cyterix", ".mbtiles" };

        public const string DOT_GPX = ".gpx";
        public const string DOT_KML = ".kml";
        public const string DOT_QMP = ".qmp";
        public const string DOT_QMR = ".qmr";
        public const string DOT_ZIP = ".zip";
    }

    public class Clouds
    {
        public enum eClouds
        {
            Skydrive = 0,
            Dropbox_todo_ = 10,
            FTP_todo_ = 50,
            /// <summary>
            /// Set to -1, outside the range of the other members, so it cannot collide with a real
            /// cloud value.
            /// </summary>
            None = -1
        };

        public enum eExportDest
        {
            LocalFolder = 0,
            Share = 1,
            OneDrive = 2,
            iCloudDrive = 3,
            DropBox = 4,
            iTunesAppFiles = 5
        };

        public enum eListFolder
        {
            Local = 0,
            SD_Card = 1,
            Cloud = 2
        };

        /// <summary>
        /// Each member is a distinct power of two, so destinations and formats combine into one
        /// value. For example, DestOneDrive | FormatGpx gives 34.
        /// </summary>
        [System.Flags]
        public enum eExport
        {
            DestLocal = 1,
            DestOneDrive = 2,
            DestEmail = 4,
            DestICloud = 8,
            DestDropBox = 16,
            FormatGpx = 32,
            FormatQvmdb = 64
        }
        public enum eExportFormat
        {
            Gpx = 0,
            QvmDb = 1,
            Qmp = 2
        };
    }

    public class Search
    {
        public enum eSearchLocation
        {
            My_location = 0,
            Map_cursor = 1
        };
    }

    public class CompassControl
    {
        public enum eCompassMode
        {
            Gps = 0,
            Magnetic = 1,
            Motion = 2
        };
    }

    public class Map
    {
        public enum eMapMode
        {
            None = 0,
            Road = 1,
            Sat = 2,
            Hybrid = 3,
            Terrain = 4,
            Auto = 5
        };
    }
}
