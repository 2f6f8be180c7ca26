/*
 * Describes one node of a project tree stored as a SQLite row: parent id, position, deleted mark,
 * flags, latitude, longitude, altitude and visibility are columns. Source and Layer reach the
 * table only through RelativeUid and MapwindowIndex, which lack the Ignore attribute. Flags is a
 * bit set where 1 marks the cursor, 2 a main-map mark and 4 the globe world mode, and 0 alone
 * marks a plain item. Setting Coordinate or Cursor writes Lat and Lon and replaces all of Flags,
 * so Worldmode must be set afterwards to keep the globe bit. CursorWhere and CursorOrder supply
 * SQL that loads a parent's items without the cursor.
 */
using Newtonsoft.Json;
using LanraVia.Geo;
using SQLite;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace LanraVia.Db
{
    public class ProjectItem : IMark, IMarkPoint
    {
        /// <summary>
        /// Bit values stored in Flags: Cursor and Mainmap are assigned whole by the Cursor and
        /// Coordinate setters, while WorldmodeGlobe is switched on top of them by Worldmode.
        /// </summary>
        class ProjectItemFlags
        {
            public const int None = 0;
            public const int Cursor = 1;
            public const int Mainmap = 2;
            public const int WorldmodeGlobe = 4;
        }

        #region Data model

        //czytane z db
        int _id;
        /// <summary>
        /// Zero on a new object and in clones; sqlite-net fills it on insert. JsonIgnore keeps it,
        /// like IdParent and Deleted, out of JSON, so serialized items carry no database identity.
        /// </summary>
        [SQLite.PrimaryKey]
        [JsonIgnore]
        [SQLite.AutoIncrement]
        public int Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _id;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _id = value;
            }
        }

        //czytane z db
        int _idParent;
        /// <summary>
        /// Id of the containing node; it is indexed, and CursorWhere filters on it.
        /// </summary>
        [JsonIgnore]
        [SQLite.Indexed]
        public int IdParent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _idParent;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _idParent = value;
            }
        }

        //czytane z db
        int _pos;
        /// <summary>
        /// Sort key within a parent; CursorOrder sorts on it after the map window index.
        /// </summary>
        [SQLite.Indexed]
        public int Pos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _pos;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _pos = value;
            }
        }

        //czytane z db
        bool _deleted;
        [SQLite.Indexed]
        [JsonIgnore]
        public bool Deleted       //usunięte z drzewa, ale nie z bazy, żeby móc wycofać
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _deleted;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _deleted = value;
            }
        }

        //czytane z db
        int _flags;
        /// <summary>
        /// Bit set built from ProjectItemFlags. The Coordinate and Cursor setters overwrite it
        /// whole, while Worldmode changes only bit 4.
        /// </summary>
        public int Flags      //typ elementu
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _flags;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _flags = value;
            }
        }
        //czytane z db
        double _lat;
        public double Lat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _lat;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _lat = value;
            }
        }
        //czytane z db
        double _lon;
        public double Lon
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _lon;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _lon = value;
            }
        }

        //czytane z db
        double _alt;
        public double Alt
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _alt;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _alt = value;
            }
        }
        //czytane z db
        bool _visible;
        /// <summary>
        /// Stored as a column, so visibility is kept per item.
        /// </summary>
        public bool Visible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _visible;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _visible = value;
            }
        }

        /// <summary>
        /// Nowa kopia elementu, do kopiowania i wklejania
        /// </summary>
        [SQLite.Ignore]
        [JsonIgnore]
        public IMark Clone
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Shallow copy that keeps Flags, Pos, the coordinates and the LinksXml text.
                // Zeroing Id, IdCat and IdParent leaves it with no row, category or parent until
                // it is given them.
                var cl = (ProjectItem)MemberwiseClone();
                cl.Id = 0;
                cl.IdCat = 0;
                cl.IdParent = 0;
                return cl;
            }
        }

        [SQLite.Ignore]
        public Links Links
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Each read rebuilds the object from LinksXml through Links.Create, so the
                // returned object is a fresh one every time.
                return Links.Create(LinksXml);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Stores the XML text of the value, and the ?. operator turns a null value into
                // null text instead of throwing.
                LinksXml = value?.ToXml();
            }
        }

        string _linksXML;
        /// <summary>
        /// Ignored by SQLite, so links are not stored in the item's row. It has no JsonIgnore, so
        /// it appears in JSON along with Links.
        /// </summary>
        [SQLite.Ignore]
        public string LinksXml
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _linksXML;

            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _linksXML = value;
            }
        }
        //kursor nie wyświetla się na mapach

        public static string CursorWhere
        {
            // Format with string.Format, e.g. a parent Id of 12 gives WHERE IdParent=12 AND (flags
            // & 1)=0. SQLite matches the lowercase flags to the Flags column because column names
            // are case-insensitive.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Format string whose {0} takes the parent Id. It matches every row whose cursor
                // bit is clear, so plain and main-map marks are kept with or without the globe
                // bit, and the cursor (1) is left out.
                return "WHERE IdParent={0} AND (flags & "
                + ProjectItemFlags.Cursor
                +")=0";
            }
        }

        /// <summary>
        /// Sorts by the MapwindowIndex column, which stores Layer, then by Pos, so items group by
        /// map window and ascend by Pos inside each group.
        /// </summary>
        public static string CursorOrder => "ORDER BY MapwindowIndex,Pos";

        [JsonIgnore]
        [SQLite.Ignore]
        public Coordinate Coordinate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A new Coordinate is built from Lat and Lon on each read, so changing the
                // returned value leaves the item unchanged.
                return new Coordinate(Lat, Lon);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Lat=value.Latitude;
                Lon=value.Longitude;
                // Replaces the whole of Flags: an item with Flags 6 (main map plus globe) ends at
                // 2, losing the globe bit and any cursor bit.
                Flags = ProjectItemFlags.Mainmap;
            }
        }

        [JsonIgnore]
        [SQLite.Ignore]
        public Coordinate Cursor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Reads the same Lat and Lon as Coordinate; the two properties differ only in the
                // flag their setters write.
                return new Coordinate(Lat, Lon);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Lat=value.Latitude;
                Lon=value.Longitude;
                // Also replaces Flags whole, e.g. 2 becomes 1, so a main-map mark turns into the
                // cursor and CursorWhere then excludes it.
                Flags = ProjectItemFlags.Cursor;
            }
        }

        [JsonIgnore]
        [SQLite.Ignore]
        public bool IsCursor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Bit test, so a cursor that also has the globe bit (Flags 5) still counts.
                return HelperX.IsFlagSet(Flags, ProjectItemFlags.Cursor);
            }
        }

        [SQLite.Ignore]
        [JsonIgnore]
        public bool IsMainmap
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return HelperX.IsFlagSet(Flags, ProjectItemFlags.Mainmap);
            }
        }

        [SQLite.Ignore]
        [JsonIgnore]
        public Maps.Worldmodes Worldmode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Any item without bit 4 reads as Flat, including one whose Flags is 0.
                return HelperX.IsFlagSet(Flags, ProjectItemFlags.WorldmodeGlobe) ? Maps.Worldmodes.Globe : Maps.Worldmodes.Flat;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Writes the backing field by reference, bypassing the Flags setter, and passes
                // whether the value is Globe as the wanted state of bit 4.
                HelperX.FlagSet(ref _flags, ProjectItemFlags.WorldmodeGlobe, value == Maps.Worldmodes.Globe);
            }
        }
        [SQLite.Ignore]
        [JsonIgnore]
        public bool IsNormalMark
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Exact comparison, not a bit test: a plain item that Worldmode set to Globe has
                // Flags 4 and is not normal.
                return Flags == ProjectItemFlags.None;
            }
        }

        /// <summary>
        /// It has no Ignore attribute, so this is the column that stores Source, which is itself
        /// Ignore.
        /// </summary>
        public string RelativeUid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Source;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Source = value;
            }
        }

        /// <summary>
        /// Likewise, this is the stored column for Layer; CursorOrder sorts on it by this name.
        /// </summary>
        public int MapwindowIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Layer;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Layer = value;
            }
        }

        #endregion Data model

        /// <summary>
        /// Stored neither in SQLite nor in JSON, and cleared by Clone.
        /// </summary>
        int _idCat;
        [JsonIgnore]
        [SQLite.Ignore]
        public int IdCat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _idCat;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _idCat = value;
            }
        }

        string _name;
        /// <summary>
        /// Ignored by SQLite but not by Json.NET, so it is serialized to JSON yet has no column.
        /// </summary>
        [SQLite.Ignore]
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _name;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _name = value;
            }
        }

        string _info;
        [JsonIgnore]
        [SQLite.Ignore]
        public string Info
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _info;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _info = value;
            }
        }

        string _summary;
        [JsonIgnore]
        [SQLite.Ignore]
        public string Summary
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _summary;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _summary = value;
            }
        }

        System.DateTime _modified;
        [JsonIgnore]
        [SQLite.Ignore]
        public System.DateTime Modified
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _modified;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _modified = value;
            }
        }

        System.DateTime _created;
        [JsonIgnore]
        [SQLite.Ignore]
        public System.DateTime Created
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _created;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _created = value;
            }
        }

        string _source;
        /// <summary>
        /// Carried to the database only through RelativeUid; both names read and write this one
        /// field.
        /// </summary>
        [JsonIgnore]
        [SQLite.Ignore]
        public string Source
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _source;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _source = value;
            }
        }

        int _layer;
        /// <summary>
        /// Reaches the database only as MapwindowIndex.
        /// </summary>
        [JsonIgnore]
        [SQLite.Ignore]
        public int Layer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _layer;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _layer = value;
            }
        }
    
        /// <summary>
        /// The IMark and IMarkPoint values a project item has no column for: kept at run time
        /// only.
        /// </summary>
        [SQLite.Ignore]
        public bool Selected { get; set; }
        [SQLite.Ignore]
        public int Rating { get; set; }
        /// <summary>
        /// Read through DatetimeLocal, which converts it on each access; a value of Unspecified
        /// kind is treated as UTC.
        /// </summary>
        [SQLite.Ignore]
        public System.DateTime Datetime { get; set; }
        [SQLite.Ignore]
        public System.DateTime DatetimeLocal => Datetime.ToLocalTime();
        [SQLite.Ignore]
        public double Depth { get; set; }
        [SQLite.Ignore]
        public double Course { get; set; }
        [SQLite.Ignore]
        public double Speed { get; set; }
        [SQLite.Ignore]
        public double TotalMeters { get; set; }
        [SQLite.Ignore]
        public double TotalSeconds { get; set; }
    }
}
