/*
 * Represents a file, folder or device as an IMark with IMarkFileProperties, mostly plain fields
 * behind properties. Name, Info, Modified and Created are derived from Source, Properties and
 * ExternalDataProvider rather than stored, and Clone and DatetimeLocal hold no data. Properties
 * marked SQLite.Ignore are left out of sqlite-net tables, and those marked JsonIgnore are left out
 * of Newtonsoft.Json output. Source, Id, Flags and IdCat carry neither attribute, so they appear
 * in both forms.
 */
using Newtonsoft.Json;
using LanraVia.Files;
using System;
using System.Runtime.CompilerServices;

namespace LanraVia.Db
{
    public class FileItem : IMark, IMarkFileProperties
    {
        private string _source;
        private string _name;
        private int _id;
        private int _flags;
        private int _idcat;
        private FileProperties _properties;
        private IExternalDataProvider _dataprovider;
        private bool _isstandarddb;
        private int _layer;
        private int _rating;
        private bool _selected;
        private string _summary;
        private bool _visible;
        private Links _links;
        private bool _deleted;

        /// <summary>
        /// Leaves Properties null, so reading Modified or Created throws NullReferenceException
        /// until Properties is assigned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FileItem()
        {
        }
        /// <summary>
        /// Takes Source from LocalPathFile and Name from the properties' Name, and keeps both
        /// objects. If that Name is empty, the Name getter falls back to the path. A null
        /// fileproperty throws NullReferenceException on the first line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FileItem(FileProperties fileproperty, IExternalDataProvider dataprovider)
        {
            this.Source = fileproperty.LocalPathFile;
            this.Name = fileproperty.Name;
            this.Properties = fileproperty;
            this.ExternalDataProvider = dataprovider;
        }
        /// <summary>
        /// Rebuilt on every read: Properties.Info(), then the provider's Info, then Source, each
        /// passed to HelperX.AddToString with Environment.NewLine. Source is skipped when it is
        /// empty or already contained in the text, so a path that Properties.Info() already shows
        /// is not repeated.
        /// </summary>
        public string Info
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                string result = string.Empty;
                if (this.Properties != null)
                    HelperX.AddToString(ref result, Environment.NewLine, this.Properties.Info());
                if (this.ExternalDataProvider != null)
                    HelperX.AddToString(ref result, Environment.NewLine, this.ExternalDataProvider.Info);
                if (!string.IsNullOrEmpty(this.Source) && !result.Contains(this.Source))
                    HelperX.AddToString(ref result, Environment.NewLine, this.Source);
                return result;
            }
            // Assigned values are discarded; the getter always recomputes the text.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }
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
        /// <summary>
        /// Example: with _name null and Source "a.qvmdb" the getter returns "a.qvmdb"; a nonempty
        /// _name always wins. Excluded from JSON output.
        /// </summary>
        [JsonIgnore]
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return !string.IsNullOrEmpty(_name) ? _name : this.Source;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _name = value;
            }
        }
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
        public int Flags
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
        public int IdCat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _idcat;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _idcat = value;
            }
        }
        /// <summary>
        /// Needs Properties to be set; no timestamp of its own is stored, and the setter ignores
        /// the value.
        /// </summary>
        [JsonIgnore]
        public DateTime Modified
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Properties.LastTimeWriteUtc;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }
        [JsonIgnore]
        public DateTime Created
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Created gives the same value as Modified, Properties.LastTimeWriteUtc.
                return Modified;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }
        /// <summary>
        /// sqlite-net maps no column for this property, so it is not restored when a row is loaded
        /// and must be assigned by the caller.
        /// </summary>
        [SQLite.Ignore]
        public FileProperties Properties
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _properties;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _properties = value;
            }
        }
        /// <summary>
        /// Also not a column; GpsDevice.Gps reads this same value back, cast to IGpsDataProvider.
        /// </summary>
        [SQLite.Ignore]
        public IExternalDataProvider ExternalDataProvider
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _dataprovider;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _dataprovider = value;
            }
        }
        /// <summary>
        /// Not stored by sqlite-net; only the caller sets it.
        /// </summary>
        [SQLite.Ignore]
        public bool IsStandardDb
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isstandarddb;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isstandarddb = value;
            }
        }
        /// <summary>
        /// Every read throws NotSupportedException, so code holding an IMark must not clone a
        /// FileItem this way.
        /// </summary>
        public IMark Clone
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Always the default DateTime (year 1, midnight), not a file time.
        /// </summary>
        public DateTime DatetimeLocal
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DateTime();
            }
        }
        /// <summary>
        /// Layer, Rating, Selected, Summary, Visible and Deleted are left out of JSON output but
        /// remain sqlite-net columns.
        /// </summary>
        [JsonIgnore]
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
        [JsonIgnore]
        public int Rating
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _rating;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _rating = value;
            }
        }
        [JsonIgnore]
        public bool Selected
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _selected;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _selected = value;
            }
        }
        [JsonIgnore]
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
        [JsonIgnore]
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
        /// Excluded from both JSON output and sqlite-net columns.
        /// </summary>
        [JsonIgnore]
        [SQLite.Ignore]
        public Links Links
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _links;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _links = value;
            }
        }
        [JsonIgnore]
        public bool Deleted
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
    }
}
