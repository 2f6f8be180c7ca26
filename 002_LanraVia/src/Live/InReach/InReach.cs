/*
 * Polls a Garmin MapShare KML feed and turns its placemarks into the program's waypoints and track
 * points. Each placemark's ExtendedData array of name/value pairs is the record that RecordToTrp,
 * RecordToWp and UpdateWpFromRecord read by field name, with ParseTime and GetInfo as shared
 * helpers. A connection key of the form "InReach,password,mapshareid" or "password,mapshareid" is
 * parsed into an InReachSource. The cached sources keep the time of their last single-record
 * check, so ReadData skips requests made within two minutes of the previous one. DownloadTrack
 * fetches every record from a start date, while UpdateWaypoint and GetAllShared fetch only the
 * newest.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Live.Xml;
using Newtonsoft.Json;
using Environment = System.Environment;
using HW = LanraVia.HelperWeb.eWhat;


namespace LanraVia.Live.InReach
{
	public class InReach : ILiveLocation
	{
		/// <summary>
		/// Holds one InReachSource per key string, so a source's LastCheck, and with it the
		/// two-minute wait, carries over between calls that pass the same key.
		/// </summary>
		Dictionary<string, InReachSource> _allSources = new Dictionary<string, InReachSource>();

		/// <summary>
		/// Returns the cached source for the key, creating and storing it on first use; an invalid
		/// key is cached too, with Valid false.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		InReachSource GetInReachSource( string key )
		{
			if (!_allSources.ContainsKey( key ))
			{
				_allSources.Add( key, new InReachSource( key ) );
			}

			return _allSources[key];
		}


		/// <summary>
		/// Downloads all records newer than fromdate, converts each to a trackpoint, and appends
		/// them as one new segment to desttrack. That segment is added even when it is empty;
		/// nothing is added when the download failed and returned null.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public async Task DownloadTrack( WaypointEx wpex, TrackEx desttrack, DateTime fromdate, ReportProgressDelegate reportprogress )
		{
			var wp       = ( wpex.Mark as Waypoint );
			var conn     = GetInReachSource( wp.Source );
			var track    = new Segment();
			var datalist = await ReadDatas( fromdate, conn, reportprogress );

			if (datalist != null)
			{
				foreach (var data in datalist)
				{
					var trp = RecordToTrp( data );
					if (trp != null)
					{
						track.Add( trp );
					}
				}

				desttrack.Track.Add( track );
				desttrack.UpdaeStatistik();
			}
		}

		/// <summary>
		/// Returns true only when the newest record carries a time stamp different from the
		/// waypoint's. A throttled or failed read returns false, as does any exception, which is
		/// reported through reportprogress.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public async Task<bool> UpdateWaypoint( WaypointEx wpex, ReportProgressDelegate reportprogress )
		{
			try
			{
				reportprogress?.Invoke( "Updating InReach " + wpex.Mark.Name, eReportStatus.Busy );

				var wp       = ( wpex.Mark as Waypoint );
				var conn     = GetInReachSource( wp.Source );
				// A default date has year 1, so ReadData requests the feed without a d1 start-date
				// filter.
				var record   = await ReadData( default( DateTime ), conn, reportprogress );
				var returned = UpdateWpFromRecord( wp, record );

				return returned;
			}
			catch (Exception e)
			{
				reportprogress?.Invoke( HelperX.CreateExeptionMessage( e ), eReportStatus.Error );
			}

			return false;
		}

		/// <summary>
		/// Uses a fresh InReachSource rather than the cache, so its LastCheck is the default value
		/// and the first read is never throttled. The list holds at most one waypoint.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public async Task<List<Waypoint>> GetAllShared( string key, ReportProgressDelegate reportprogress )
		{
			var ret = new List<Waypoint>();

			var conn           = new InReachSource( key );

			if (!conn.Valid)
			{
				reportprogress?.Invoke( "Username, password wrong syntax", eReportStatus.Error );
			}
			else
			{
				var record = await ReadData( fromdate: default, conn, reportprogress );
				// RecordToWp registers the key in the cache and stores the normalized three-part
				// Source string on the waypoint.
				var wp     = RecordToWp( record, key, 0 );

				if (wp != null)
				{
					ret.Add( wp );
				}
			}

			return ret;
		}

		/// <summary>
		/// Builds the name plus the text Units.ToStringAge gives for the waypoint's time. When the
		/// Tag holds a record whose "In Emergency" value is "True", it appends " EMERGENCY".
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public string GetLabel( Waypoint wp )
		{
			var tag  = wp.Tag;
			var ext  = tag as kmlDocumentFolderPlacemarkData[];
			var name = wp.Name + " " + Units.ToStringAge( wp.Datetime );

			if (ext != null &&
			    ext.First( e => e.name == "In Emergency" )?.value == "True")
			{
				name += " EMERGENCY";
			}

			return name;
		}

		/// <summary>
		/// Connection data parsed from a key. "InReach,pw,share1" and "pw,share1" both give
		/// Password pw and MapshareId share1. Any other number of comma-separated parts leaves
		/// Valid false.
		/// </summary>
		private class InReachSource
		{
			/// <summary>
			/// Rebuilds the key in its three-part form, so both accepted key formats end up as the
			/// same string.
			/// </summary>
			internal string Source
			{
				[MethodImpl( MethodImplOptions.NoInlining )]
				get => eLiveLocationServer.InReach.ToString() + "," + Password + "," + MapshareId;
			}

			/// <summary>
			/// UTC time of the last request made by ReadData, used to throttle repeat checks.
			/// </summary>
			internal DateTime LastCheck;
			internal string   MapshareId;
			internal string   Password;
			internal bool     Valid;

			[MethodImpl( MethodImplOptions.NoInlining )]
			internal InReachSource( string key )
			{
				var split = key.Split( ',' );

				if (split.Length == 3 &&
				    split[0] == eLiveLocationServer.InReach.ToString())
				{
					MapshareId = split[2];
					Password   = split[1];
					Valid      = true;
				}
				else if (split.Length == 2)
				{
					MapshareId = split[1];
					Password   = split[0];
					Valid      = true;
				}
				else
				{
					Valid = false;
				}
			}
		}

		/// <summary>
		/// Returns the ExtendedData arrays of the placemarks that have them, in feed order, or null
		/// on a failed download or any exception. Unlike ReadData, it does not check or update
		/// LastCheck.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		async Task<List<kmlDocumentFolderPlacemarkData[]>> ReadDatas( DateTime fromdate, InReachSource conn, ReportProgressDelegate reportprogress )
		{
			try
			{
				reportprogress?.Invoke( "", eReportStatus.Busy );

				// The "u" format gives "2021-01-04 07:22:18Z", and replacing the space gives
				// "2021-01-04T07:22:18Z" for the d1 query parameter.
				var fromd      = fromdate.ToString( "u" ).Replace( " ", "T" );
				var url        = string.Format( "https://explore.garmin.com/feed/Share/{0}?d1=" + fromd, conn.MapshareId );
				var escapedurl = Uri.EscapeUriString( url );
				// The password goes to HelperWeb with the fixed user name "user" as a
				// "user:password" string.
				var pass       = "user:" + conn.Password;
				var res        = await HelperWeb.DownloadAsyncResult( escapedurl, HW.text, pass );
				if (res.IsOk)
				{
					kml kml = HelperX.DeserialiseXmlString<kml>( res.ResultAsString, out var ex );

					if (kml == null)
					{
						throw new Exception( "Error: no kml returned." );
					}

					var list     = kml.Document.Folder?.Placemark?.Where( pm => pm.ExtendedData != null );
					var listlist = list?.Select( pm => pm.ExtendedData ).ToList();

					reportprogress?.Invoke( "", eReportStatus.Done );

					return listlist;
				}

				reportprogress?.Invoke( res.ErrorMessage, eReportStatus.Error );
			}
			catch (Exception e)
			{
				reportprogress?.Invoke( e.Message, eReportStatus.Error );
			}

			return null;
		}

		/// <summary>
		/// Returns only the newest record, or null when the check is throttled, the download fails
		/// or an exception occurs.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		async Task<kmlDocumentFolderPlacemarkData[]> ReadData( DateTime fromdate, InReachSource conn, ReportProgressDelegate reportprogress )
		{
			try
			{
				// Example: if the last check was 45 s ago, 120 − 45 gives "75 sec till next
				// check", and null is returned without a request.
				const int delay    = 2 * 60;
				var       lastdiff = DateTime.UtcNow - conn.LastCheck;

				if (lastdiff.TotalSeconds < delay)
				{
					reportprogress?.Invoke( $"{( delay - lastdiff.TotalSeconds ).ToString( "0" )} sec till next check", eReportStatus.DoneClear );
					return null;
				}

				// LastCheck is set before the download, so a failed request also starts the
				// two-minute wait.
				conn.LastCheck = DateTime.UtcNow;

				string url;

				// The year test separates a real start date from the default one, which has year 1
				// and is sent without a d1 parameter.
				if (fromdate.Year > 2010)
				{
					var from = fromdate.ToString( "u" ).Replace( " ", "T" );
					url = string.Format( "https://explore.garmin.com/feed/Share/{0}?d1=" + from, conn.MapshareId );
				}
				else
				{
					url = string.Format( "https://explore.garmin.com/feed/Share/{0}", conn.MapshareId );
				}

				var escapedurl = Uri.EscapeUriString( url );
				var pass       = "user:" + conn.Password;
				var res        = await HelperWeb.DownloadAsyncResult( escapedurl, HW.text, pass );
				if (res.IsOk)
				{
					kml kml = HelperX.DeserialiseXmlString<kml>( res.ResultAsString, out var ex );

					if (kml == null)
					{
						throw new Exception( "Error: no kml returned." );
					}

					var list = kml.Document.Folder?.Placemark?.Where( pm => pm.ExtendedData != null );

					if (list != null)
					{
						// Last throws when no placemark has ExtendedData; the catch below reports
						// that and the method returns null.
						var last = list.Last().ExtendedData;

						reportprogress?.Invoke( "", eReportStatus.Done );

						return last;
					}

					var onlylast = kml.Document.Folder?.Placemark?.LastOrDefault()?.ExtendedData; // choose last marker

					reportprogress?.Invoke( "", eReportStatus.Done );

					return onlylast;
				}

				reportprogress?.Invoke( res.ErrorMessage + " " + res.ResultAsString, eReportStatus.Error );
			}
			catch (Exception e)
			{
				reportprogress?.Invoke( e.Message, eReportStatus.Error );
			}

			return null;
		}

		/// <summary>
		/// First throws when any of the looked-up field names is missing, so each record must
		/// contain all of them. That exception reaches the caller.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		Trackpoint RecordToTrp( kmlDocumentFolderPlacemarkData[] data )
		{
			if (data == null)
			{
				return null;
			}

			var datetime = ParseTime( data.First( e => e.name == "Time UTC" )?.value );

			Trackpoint Trp = new Trackpoint
			                 {
				                 Info = GetInfo( data ),
				                 Lat  = Units.StringToDouble( data.First( e => e.name == "Latitude" )?.value ),
				                 Lon  = Units.StringToDouble( data.First( e => e.name == "Longitude" )?.value ),
				                 Alt  = Units.StringToDouble( data.First( e => e.name == "Elevation" )?.value ),

				                 Speed  = Units.StringToDouble( data.First( e => e.name == "Velocity" )?.value ),     // Geschwindigkeit
				                 Course = Units.StringToDouble( data.First( e => e.name == "Course" )?.value ), // Bewegungsrichtung

				                 Datetime = datetime,
			                 };

			return Trp;
		}

		/// <summary>
		/// Builds a new waypoint with fixed flags, symbol and colour, then fills it through
		/// UpdateWpFromRecord. Because a new Waypoint's Datetime differs from any parsed time,
		/// every field gets filled.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		Waypoint RecordToWp( kmlDocumentFolderPlacemarkData[] data, string key, int idcat )
		{
			if (data == null)
			{
				return null;
			}

			Waypoint Wp = new Waypoint
			              {
				              IdCat    = idcat,
				              Flags    = Waypoint.eWaypointFlags.GetsDeleted | Waypoint.eWaypointFlags.HasTag,
				              Symbol   = "g16a_arrow2",
				              Source   = GetInReachSource( key ).Source,
				              Color1   = HelperX.Argb2Color( 255, 255, 0, 0 ),
			              };

			UpdateWpFromRecord( Wp, data );

			return Wp;
		}

		/// <summary>
		/// Copies the record into the waypoint only when its time stamp differs from the stored
		/// one, and returns whether it did. An equal time means the feed has no new position.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		bool UpdateWpFromRecord( Waypoint existing_wp, kmlDocumentFolderPlacemarkData[] data )
		{
			if (data == null )
			{
				return false;
			}

			var datetime = ParseTime( data.First( e => e.name == "Time UTC" )?.value );

			if (datetime != existing_wp.Datetime )
			{
				var name1 = data.First( e => e.name == "Map Display Name" )?.value;
				var name2 = data.First( e => e.name == "Name" )?.value;

				// Uses "Map Display Name" when it is non-empty, else "Name".
				existing_wp.Name     = ( string.IsNullOrEmpty( name1 ) ? name2 : name1 ).Trim();
				existing_wp.Info     = GetInfo( data );
				existing_wp.Lat      = Units.StringToDouble( data.First( e => e.name == "Latitude" )?.value );
				existing_wp.Lon      = Units.StringToDouble( data.First( e => e.name == "Longitude" )?.value );
				existing_wp.Alt      = Units.StringToDouble( data.First( e => e.name == "Elevation" )?.value );

				existing_wp.Speed    = Units.StringToDouble( data.First( e => e.name == "Velocity" )?.value );       // Geschwindigkeit
				existing_wp.Course   = Units.StringToDouble( data.First( e => e.name == "Course" )?.value );   // Bewegungsrichtung

				existing_wp.Datetime = datetime;
				// Keeps the raw record in Tag so GetLabel can read its emergency flag later.
				existing_wp.Tag      = data;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns a default DateTime when the string is null or empty, and also when parsing
		/// throws, since the exception is swallowed.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		DateTime ParseTime( string timestring )
		{
			var dt = new DateTime();

			try
			{
				if (!string.IsNullOrEmpty( timestring ))
				{
					DateTime.TryParse( timestring, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var dtutc );


					// 2021-01-04T07:22:18Z
					// 01/04/2021 07:25:28 AM       &&   01/04/2021 07:28:38 p.m.


					var split   = timestring.Split( ' ' );
					// ISO strings such as "2021-01-04T07:22:18Z" have no spaces, so the split
					// gives one part and the invariant-culture UTC parse result is returned.
					if (split.Length < 3)
					{
						return dtutc;
					}

					var datepat = split[0];
					var timepat = split[1];
					// Any marker containing "p", such as "PM" or "p.m.", adds 12 hours.
					var pmoffs  = split[2].ContainsCaseInvariant( "p" ) ? 12 : 0;
					var dateval = datepat.Split( '/' );
					var timeval = timepat.Split( ':' );
					// Example: "07:28:38 p.m." gives 7 + 12 = 19. "12:05:00 AM" gives 12, which
					// the next test turns into 0. "12:05:00 PM" gives 24, which the test after it
					// turns back into 12.
					var hour    = Convert.ToInt32( timeval[0] ) + pmoffs;
					if (hour == 12 && pmoffs == 0)
					{
						hour = 0;
					}

					if (hour == 24 && pmoffs == 12)
					{
						hour = 12;
					}

					if (hour >= 24)
					{
						hour -= 24;
					}

					// The date is read as month/day/year: "01/04/2021" gives year 2021, month 1,
					// day 4.
					dt = new DateTime( Convert.ToInt32( dateval[2] ),
					                   Convert.ToInt32( dateval[0] ),
					                   Convert.ToInt32( dateval[1] ),
					                   hour,
					                   Convert.ToInt32( timeval[1] ),
					                   Convert.ToInt32( timeval[2] ) );


					DateTime.TryParseExact( timestring, "MM/dd/yyyy hh:mm:ss tt", new CultureInfo( "en-US" ), DateTimeStyles.None, out var dateTime );
				}
			}
			catch (Exception)
			{
			}

			return dt;
		}

		/// <summary>
		/// Example: "In Emergency" "True", Event "Msg" and Text "Hi" give "EMERGENCY Msg Hi". Null
		/// values concatenate as empty strings, and Trim removes the spaces left over.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		string GetInfo( kmlDocumentFolderPlacemarkData[] data )
		{
			var emergency = data.First( e => e.name == "In Emergency" )?.value;
			var eventstr  = data.First( e => e.name == "Text" )?.value;
			var evenText  = data.First( e => e.name == "Event" )?.value;

			var info = ( ( emergency == "True" ? "EMERGENCY " : "" ) + evenText + " " + eventstr ).Trim();

			return info;
		}
	}
}
