namespace LanraVia.Db
{
	/// <summary>
	/// What a device or external data provider can do. Live position sources report Online
	/// (also named Receive and GpsOnline); file exchange devices report the mark types they take
	/// and those they give (a Garmin drive: 231, each type both ways).
	/// </summary>
	[System.Flags]
	public enum Capabilities
	{
		None = 0,
		Waypoint = 1,
		Route = 2,
		Track = 4,
		Online = 8,
		Receive = Online,
		GpsOnline = Online,
		HasLocation = 16,
		DownloadWaypoints = 32,
		DownloadRoutes = 64,
		DownloadTracks = 128,
		HasDb = 256,
		UploadDatabases = 512,
		DownloadDatabases = 1024,
		AllUpload = Waypoint | Route | Track | UploadDatabases,
		AllDownload = DownloadWaypoints | DownloadRoutes | DownloadTracks | DownloadDatabases
	}
}
