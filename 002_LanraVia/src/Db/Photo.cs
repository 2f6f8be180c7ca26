/*
 * Holds one geotagged photo as a sqlite-net table row that also serves as a map mark and point.
 * Columns without [Ignore] are stored, covering position, style, place names, file location, size,
 * thumbnails, EXIF and tags. [Ignore] members are computed or kept only at runtime. Links,
 * MarkStyleEx and PhotoDataEx are kept as XML strings in LinksXml, MarkStyleExXml and
 * PhotoDataExXml and converted on each access. Name, Info and Coordinate raise PropertyChanged
 * when they are set.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using LanraVia.Geo;
using SQLite;

namespace LanraVia.Db
{
    public class Photo : IMark, IMarkPoint, IMarkStyle, System.ComponentModel.INotifyPropertyChanged
    {
        #region IMark

        public int Color1 { get; set; }
        public int Color2 { get; set; }
        public int Size1 { get; set; }
        public int Size2 { get; set; }
        public string Symbol { get; set; }
        public int Flagstyle { get; set; }
        
        private MarkStyleEx _markstyleex;
        [Ignore]
        public MarkStyleEx MarkStyleEx
        {
            get
            {
                // The getter passes the stored XML and the backing field by reference to DbHelper.
                // The setter writes the XML back, so MarkStyleExXml is what gets persisted.
                DbHelper.GetFromDbXml(MarkStyleExXml, ref _markstyleex);
                return _markstyleex;
            }
            set
            {
                _markstyleex = value;
                MarkStyleExXml = DbHelper.WriteToDbXml(_markstyleex);
            }
        }
        public string MarkStyleExXml { get; set; }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [Indexed]
        public int IdCat { get; set; }

        [Indexed]
        public bool Deleted { get; set; }
        
        private string _name;
        /// <summary>
        /// The event fires only when the new string differs from the old one, so assigning the same
        /// value raises nothing.
        /// </summary>
        [Indexed]
        public virtual string Name { get { return _name; } set { if (value != _name) { _name = value; NotifyPropertyChanged(); } } }
        
        private string _info;
        public virtual string Info { get { return _info; } set { if (value != _info) { _info = value; NotifyPropertyChanged(); } } }

        [Indexed]
        public bool Visible { get; set; }

        [Ignore]
        public bool Selected { get; set; }

        [Ignore]
        public string Summary { get; set; }

        [Ignore]
        public string Source { get; set; }

        public int Flags { get; set; }

        public int Rating { get; set; }

        public int Layer { get; set; }

        public DateTime Modified { get; set; }
        public DateTime Created { get; set; }

        [Ignore, JsonIgnore]
        public Links Links { get => Links.Create(LinksXml); set => LinksXml = value?.ToXml(); }
        public string LinksXml { get; set; }

        [Ignore]
        public DateTime DatetimeLocal { get { return this.Datetime.ToLocalTime(); } }
        
        [Ignore, JsonIgnore]
        public IMark Clone { get { var x= (IMark)MemberwiseClone(); x.Id = 0; x.IdCat = 0; return x; } }

        #endregion
        #region IMarkPoint

        public double Lat { get; set; }
        public double Lon { get; set; }
        public double Alt { get; set; }
        public DateTime Datetime { get; set; }

        [Ignore]
        public int Pos { get; set; }
        [Ignore]
        public int IdParent { get; set; }
        [Ignore]
        public double Depth { get; set; }
        [Ignore]
        public double Course { get; set; }
        [Ignore]
        public double Speed { get; set; }
        [Ignore]
        public double TotalMeters { get; set; }
        [Ignore]
        public double TotalSeconds { get; set; }

        [Ignore]
        public Coordinate Coordinate { get => new Coordinate(Lat, Lon, Alt);
            // A null value is ignored. Lat, Lon and Alt change together and raise one notification
            // named "Coordinate".
            set { if (value == null) return; Lat = value.Latitude; Lon = value.Longitude; Alt = value.Altitude; NotifyPropertyChanged(); } }

        #endregion
        
        #region Data

        [Indexed]
        public string Continent { get; set; }
        [Indexed]
        public string CountryCode { get; set; }
        [Indexed]
        public string Country { get; set; }
        [Indexed]
        public string City { get; set; }
        [Indexed] 
        public string Drive { get; set; }
        [Indexed] 
        public string Path { get; set; }
        [Indexed] 
        public string Filename { get; set; }
        [Ignore]
        public object DeviceSource { get; set; }
        /// <summary>
        /// {0} appears in every LIKE clause, so one formatted argument searches all nine columns.
        /// </summary>
        public static string SqlExtraSearch { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "Continent LIKE '%{0}%' OR CountryCode LIKE '%{0}%' OR Country LIKE '%{0}%' OR City LIKE '%{0}%' OR Tags LIKE '%{0}%' OR Exif LIKE '%{0}%' OR Drive LIKE '%{0}%' OR Path LIKE '%{0}%' OR Filename LIKE '%{0}%' "; } }
        /// <summary>
        /// The names must match the property names, because sqlite-net maps result columns to
        /// properties by name. Deleted, Layer, MarkStyleExXml and PhotoDataExXml are not in this
        /// list.
        /// </summary>
        public static string SqlSelectAll { [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "Id,IdCat,Lat,Lon,Alt,Datetime,Flags,Info,LinksXml,Name,Color1,Color2,Size1,Size2,Symbol,Flagstyle,Visible,Rating,Modified,Created,Continent,CountryCode,Country,City,Drive,Path,Filename,SizeBytes,Thumb512,Thumb128,Thumb32,Exif,Tags"; } }

        /// <summary>
        /// Setting "C:\pics\a.jpg" stores Path "C:\pics" and Filename "a.jpg", and the getter joins
        /// them again. Path.Combine throws if either part is null.
        /// </summary>
        [Ignore]
        public string PathFile { get { return System.IO.Path.Combine(Path, Filename); } set { Path = System.IO.Path.GetDirectoryName(value); Filename = System.IO.Path.GetFileName(value); } }
        public long SizeBytes { get; set; }

        public byte[] Thumb512 { get; set; }
        public byte[] Thumb128 { get; set; }
        public byte[] Thumb32 { get; set; }
        public string Exif { get; set; }
        public string Tags { get; set; }

        private PhotoDataExType _photodataex;
        [Ignore]
        public PhotoDataExType PhotoDataEx
        {
            get
            {
                // This uses the same XML round trip as MarkStyleEx, with PhotoDataExXml as the
                // persisted form.
                DbHelper.GetFromDbXml(PhotoDataExXml, ref _photodataex);
                return _photodataex;
            }
            set
            {
                _photodataex = value;
                PhotoDataExXml = DbHelper.WriteToDbXml(_photodataex);
            }
        }
        public string PhotoDataExXml { get; set; }

        #endregion

        #region INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // CallerMemberName supplies the calling property's name. With no subscribers, the
            // null-conditional call does nothing.
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
