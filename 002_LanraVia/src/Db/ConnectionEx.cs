using System;
using System.Threading.Tasks;
using LanraVia.Geo;
using LanraVia.Maps;

namespace LanraVia.Db
{
    /// <summary>
    /// A connection (folder of databases, device list, cloud or FTP server) with the provider that
    /// serves it.
    /// </summary>
    public class ConnectionEx : IMarkEx, IComparable
    {
        public ConnectionEx(Connection connection)
        {
            Mark = connection;
        }

        public IMark Mark { get; set; }

        /// <summary>
        /// The cloud or FTP service of the connection; null for a folder.
        /// </summary>
        public IExternalDataProvider ExternalDataProvider { get; set; }

        /// <summary>
        /// A connection of the program itself, not shown to the user.
        /// </summary>
        public bool Internal => (Mark as Connection)?.Internal ?? false;

        public ViewModel Viewmodel { get; set; }
        public bool IsReadOnly => false;
        public EnumsConsts.eDatatypes Datatype => EnumsConsts.eDatatypes.Connection;

        /// <summary>
        /// A connection has no geometry.
        /// </summary>
        public Segments Track { get; set; }
        public LocationArea BoundingBox => null;
        public Coordinate Startpoint => null;
        public bool Hidden { get; set; }
        public string Name2 { get; set; }
        public bool NeedRecalc { get; set; }
        public long ID { get; set; }
        public LocationVector Vector { get; set; }
        public MouseHit MouseHit { get; set; }

        public IMarkEx Clone => new ConnectionEx(Mark as Connection) { ExternalDataProvider = ExternalDataProvider };

        /// <summary>
        /// A renamed connection gives its provider the new name.
        /// </summary>
        public async Task Save(bool full_save)
        {
            if (ExternalDataProvider != null)
                ExternalDataProvider.Name = Mark.Name;
        }

        public void SetVectorStart(Coordinate coo)
        {
        }

        public int CompareTo(object obj)
        {
            return string.Compare(Mark.Name, (obj as IMarkEx)?.Mark.Name, StringComparison.CurrentCultureIgnoreCase);
        }

        public override string ToString()
        {
            return Mark.Name;
        }
    }
}
