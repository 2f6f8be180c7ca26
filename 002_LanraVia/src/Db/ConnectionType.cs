namespace LanraVia.Db
{
    /// <summary>
    /// The kind of a connection (kept in its Flags): a folder of databases, a device list, a cloud
    /// or FTP server; cloudconnection and ftpconnection are the cloud and FTP kinds as the explorer
    /// asks NewConnection for their dialogs.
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
        Ftp = FtpServer,
        cloudconnection = QlikCloud,
        ftpconnection = FtpServer,
    }
}
