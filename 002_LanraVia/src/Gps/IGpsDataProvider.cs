/*
 * GPS data source: it checks its capabilities asynchronously, raises events for status text, new
 * coordinates and raw data strings, and is disposable.
 */
using LanraVia.Db;
using System;
using System.Threading.Tasks;

namespace LanraVia.Gps
{
	/// <summary>
	/// Negative values are error or info states and 0 is NoFix. Positive fix kinds run from PoorFix
	/// 1 to FixDiff 7, and Sim is 99. Diff is another name for FixDiff; both are 7.
	/// </summary>
	public enum Fix
	{
		GpsNotSending = -5,
		ParsingError = -4,
		Info = -3,
		ConnectionError = -2,
		Timeout = -1,
		NoFix = 0,
		PoorFix = 1,
		Fix2D = 2,
		Fix3D = 3,
		Diff2D = 4,
		Diff3D = 5,
		FixOk = 6,
		FixDiff = 7,
		Diff = 7,
		Sim = 99
	}

	public delegate void GpsStatusChangedDelegate(string newstatus);
	public delegate void GpsLocationChangedDelegate(Geo.Coordinate newlocation);
	public delegate void GpsRawDataDelegate(string rawdata);

	public interface IGpsDataProvider : IExternalDataProvider, IDisposable
	{
		Task<Capabilities> CheckCapabilities();
		ViewModel DataAsTempViewmodel { get; set; }
		event GpsStatusChangedDelegate OnGpsStatusChanged;
		event GpsLocationChangedDelegate OnGpsLocationChanged;
		event GpsRawDataDelegate OnRawData;
		bool GpsOnlineActive { get; set; }
		string Source { get; set; }
		GpsDeviceLimits Limits { get; set; }
	}
}
