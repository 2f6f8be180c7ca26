/*
 * Connection entry that keeps its kind in the integer Flags. Connectiontype and Cloudprovider are
 * typed views over that one field, and Info is composed from the kind and Source. Only Source,
 * Name and Flags among the stored values go into JSON. The typed views are JsonIgnore'd and are
 * restored through Flags when an entry is loaded.
 */
using System;
using SQLite;
using Newtonsoft.Json;
using LanraVia.Live.Cloud;

namespace LanraVia.Db
{
    public class Connection : IMark
    {
        public Connection()
        {
        }

        public string Info
        {
            // The result is the enum name, a newline, then Source; for example, FtpServer with
            // Source "x" gives "FtpServer", a newline and "x".
            get => this.Connectiontype.ToString() 
                   + Environment.NewLine 
                   + this.Source;
            // Assigned values are discarded, so Info always reflects the current Connectiontype
            // and Source.
            set { }
        }
        public string Source { get; set; }
        public string Name { get; set; }
        public int Flags { get; set; }

        [JsonIgnore] 
        public ConnectionType Connectiontype
        {
            // This is a plain cast both ways, so any Flags integer reads back as a ConnectionType,
            // even one that matches no named member.
            get => (ConnectionType)this.Flags;
            set => this.Flags = (int)value;
        }

        /// <summary>
        /// a little tweak with fixed use of flags.... could become a problem
        /// </summary>
        [JsonIgnore]
        public Providers Cloudprovider
        {
            get
            {
                // Only these three connection types map to a provider; every other Flags value
                // reads as Providers.None.
                if      (this.Flags == (int)ConnectionType.DropBoxCloud) return Providers.DropBox;
                else if (this.Flags == (int)ConnectionType.OneDriveCloud) return Providers.OneDrive;
                else if (this.Flags == (int)ConnectionType.FtpServer) return Providers.Ftp;
                                                                          return Providers.None;
            }
            set
            {
                // Assigning Providers.None, or any value not listed here, leaves Flags unchanged.
                // For example, after setting OneDrive and then None, Cloudprovider still reads
                // OneDrive.
                if (value == Providers.DropBox) this.Flags = (int)ConnectionType.DropBoxCloud;
                if (value == Providers.OneDrive) this.Flags = (int)ConnectionType.OneDriveCloud;
                if (value == Providers.Ftp) this.Flags = (int)ConnectionType.FtpServer;
            }
        }

        /// <summary>
        /// True exactly when Flags equals the DropBox, OneDrive or FTP connection type.
        /// </summary>
        public bool IsCloudOrFtp => this.Cloudprovider != Providers.None;

        /// <summary>
        /// mostly use for the QvSource conn entry, so we can skip it in ui, eg in the C#Var view
        /// </summary>
        [JsonIgnore]
        public bool Internal { get; set; } = false;




        //interface not needed
        [JsonIgnore] public int IdCat { get;
            set; }

        /// <summary>
        /// Like IdCat and Layer, this is excluded from JSON, so it reads 0 after deserialization.
        /// </summary>
        [JsonIgnore] public int Id { get; set; }

        [JsonIgnore] public int Layer { get; set; }
        [JsonIgnore] public string Summary
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }
        [JsonIgnore] public bool Visible
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }
        [JsonIgnore] public bool Selected
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }
        [JsonIgnore] public int Rating
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        [JsonIgnore] public DateTime DatetimeLocal => throw new NotImplementedException();

        [JsonIgnore] public DateTime Modified
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }
        [JsonIgnore] public DateTime Created
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }
        [JsonIgnore] public IMark Clone => throw new NotImplementedException();

        [JsonIgnore] public Links Links
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        [JsonIgnore] public bool Deleted
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }
    }
}
