using System;

namespace LanraVia.Db
{
    /// <summary>
    /// What an external data provider (GPS device, cloud, network device) can do.
    /// </summary>
    [Flags]
    public enum Capabilities
    {
        None = 0,
        Waypoint = 1,
        Route = 1 << 1,
        Track = 1 << 2,
        /// <summary>
        /// Receives marks from the provider.
        /// </summary>
        Receive = 1 << 3,
        /// <summary>
        /// Gives positions while connected.
        /// </summary>
        Online = 1 << 4,
        GpsOnline = 1 << 5,
        HasLocation = 1 << 6,
        HasDb = 1 << 7,
        UploadDatabases = 1 << 8,
        DownloadDatabases = 1 << 9,
        /// <summary>
        /// Takes every kind of mark and database.
        /// </summary>
        AllUpload = Waypoint | Route | Track | UploadDatabases,
    }
}
