namespace LanraVia.Db
{
    /// <summary>
    /// The kind of a connection (kept in its Flags): a folder of databases, a device list, a cloud
    /// or FTP server; cloudconnection and ftpconnection name the dialogs that create them.
    /// </summary>
    public enum ConnectionType
    {
        directory = 0,
        Local,
        DeviceManager,
        FtpServer,
        DropBoxCloud,
        OneDriveCloud,
        QlikCloud,
        Mbtiles,
        cloudconnection,
        ftpconnection,
        Ftp = FtpServer,
    }
}
