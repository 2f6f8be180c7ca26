/*
 * Keeps the device's current position and turns each accepted fix into events, distance,
 * inclination, trackpoints and shared positions. The Location setter is the hub: it drops fixes
 * close to the current one, stores the shifted value, updates the running distance and the last
 * location saved in the settings, and raises a throttled OnNewLocation. It then may append a
 * trackpoint through Viewmodel and start a timer that uploads the newest position through
 * ShareClient. The setter writes _newlocation, and the timer callback reads and clears it on a
 * thread-pool thread. Viewmodel must be assigned before any trackpoint is saved.
 */
using LanraVia.Db;
using LanraVia.Live;
using LanraVia.Live.Azure;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace LanraVia.Geo
{
	public class CurrentLocation
	{
		/// <summary>
		/// Used by AddPosToTracklog without a null check, so it must be set before TracklogActive
		/// is switched or a fix arrives while the tracklog is on.
		/// </summary>
		public Db.ViewModel Viewmodel;
		private AppSettings _settings;
		/// <summary>
		/// Grows only in the Location setter, and only while IsFirstpoint is false.
		/// </summary>
		private double _distanceTravelledMeter;

		public delegate void NewLocationDelegate(Coordinate newlocation);
		public event NewLocationDelegate OnNewLocation;

		public delegate void NewStatusDelegate(eStatus newstatus);
		public event NewStatusDelegate OnNewStatus;

		public delegate void NewTrackpointSavedDelegate(Db.Trackpoint trp);
		public event NewTrackpointSavedDelegate OnNewTrackpointSaved;

		public delegate void NewTracklogCreatedDelegate(Db.TrackEx trackex);
		public event NewTracklogCreatedDelegate OnNewTracklogCreated;

		public delegate void LocationSharedDelegate();
		public event LocationSharedDelegate OnLocationShared;
		/// <summary>
		/// Created lazily by the Location setter once sharing is on; replaced when the interval
		/// setting changes.
		/// </summary>
		private System.Threading.Timer _shareTimer;
		/// <summary>
		/// Share period in milliseconds, kept so a changed ShareIntervallSeconds can be detected.
		/// </summary>
		int _timerIntervall;
		/// <summary>
		/// IsOk counts only Ok and Mock, or the Importing flag, as a usable state.
		/// </summary>
		public enum eStatus
		{
			Importing = -4,
			Disabled = -3,
			Mock = -2,
			Error = -1,
			Unknown = 0,
			NoData = 1,
			Connecting = 2,
			Ok = 3
		}
		public double DistanceTravelledMeter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._distanceTravelledMeter;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._distanceTravelledMeter = value;
			}
		}
		private AzureRestClient _shareClient;
		/// <summary>
		/// Created on first access and reused; the creation is not synchronized.
		/// </summary>
		public LanraVia.Live.Azure.AzureRestClient ShareClient
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (this._shareClient == null)
				{
					this._shareClient = new AzureRestClient();
				}
				return this._shareClient;
			}
		}


		/// <summary>
		/// Returns the distance from the current location to coo, or -1.0 as a marker when either
		/// coordinate fails IsCoordinateOk.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public double Distance(Coordinate coo)
		{
			if (!Coordinate.IsCoordinateOk(this._location) || !Coordinate.IsCoordinateOk(coo))
			{
				return -1.0;
			}
			return Calculations.CalcDistanceMeter(this._location, coo);
		}

		eStatus _status;
		Coordinate _location;   // Property Location
		Coordinate _newlocation;  // Temp storage for the next sharedlocation
		Coordinate _lastloc;    // Temp storage for the last location
		/// <summary>
		/// Starts at DateTime's default value, so the first SendCurrentLocation call always passes
		/// the throttle.
		/// </summary>
		DateTime _raisedNewLoacationEvent; // when the last eventtrigger occured
		/// <summary>
		/// Last saved trackpoint, passed to AddTrackPoint as the predecessor of the next one.
		/// </summary>
		Trackpoint _lastTrp;
		/// <summary>
		/// Starts true, so the first fix after construction adds nothing to the distance.
		/// </summary>
		private bool _isFirstpoint = true;

		/// <summary>
		/// Seeds both the current and the previous location from the saved last location, so the
		/// first distance is measured from there.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CurrentLocation(AppSettings Settings)
		{
			_settings = Settings;
			_location = Settings.MyLastLocation;
			_lastloc = _location;
			this._status = eStatus.Unknown;
			this.Importing = false;
		}

		/// <summary>
		/// The setter raises OnNewStatus only when the value actually changes.
		/// </summary>
		public eStatus Status  // Property Status
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._status;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (this._status != value)
				{
					this._status = value;
					if (this.OnNewStatus != null)
					{
						this.OnNewStatus(this._status);
					}
				}
			}
		}
		/// <summary>
		/// Below a Speed of 10 the compass heading replaces the course, and it is sent with a 150
		/// ms throttle.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetHeadingMagneticNorth(double heading)
		{
			if (this._location.Speed < 10.0)
			{
				this._location.Course = heading;
				this.SendCurrentLocation("new heading", 150.0);
			}
		}
		/// <summary>
		/// Raises OnNewLocation only if more than min_delta ms passed since the last raise; a
		/// dropped call is not replayed, e.g. with 750 a call 500 ms after the last one is lost.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SendCurrentLocation(string sender, double min_delta)
		{
			if ((DateTime.Now - this._raisedNewLoacationEvent).TotalMilliseconds > min_delta)
			{
				this._raisedNewLoacationEvent = DateTime.Now;
				if (this.OnNewLocation != null)
				{
					this.OnNewLocation(this._location);
				}
			}
		}
		public Coordinate Location // Property Location
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _location;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (value == null)
				{
					return;
				}
				// A fix close to the current one (per IsCoordinatesClose) only refreshes the
				// timestamp below, with no event, distance or tracklog step.
				if (!Coordinate.IsCoordinatesClose(this._location, value, 1e-05, 1.0))
				{
					// The stored location is the result of ShiftPointSpeedTime, not value itself.
					this._location = Calculations.ShiftPointSpeedTime(value, 1.0);
					// Without IsOk the event still fires, but distance, the previous location,
					// settings, tracklog and sharing are skipped.
					if (!this.IsOk)
					{
						this.SendCurrentLocation("new location", 750.0);
						return;
					}
					double num = Calculations.CalcDistanceMeter(this._lastloc, this._location);
					// For jumps over 10000 m, a computed speed above 300 marks the point as first,
					// so the jump adds no distance and the next trackpoint is passed as first.
					if (num > 10000.0)
					{
						double num1 = Calculations.CalSpeedMeterSec(this._lastloc, this._location, num);
						if (num1 > 300.0)
						{
							this.IsFirstpoint = true;
						}
						this._location.More.Inclination = 0;
					}
					// Inclination is the grade in percent: a 21 m drop over 500 m gives -4.2,
					// floored to -5, stored as 5.
					if (num < 1000.0 && num > 1.0)
					{
						double altitude = this._lastloc.Altitude - this._location.Altitude;
						this._location.More.Inclination = (int)Math.Abs(Math.Floor(altitude / num * 100.0));
					}

					// Within this class IsFirstpoint is cleared only by AddPosToTracklog or by
					// switching TracklogActive off, so distance accumulates only after one of
					// these.
					if (!this.IsFirstpoint)
					{
						this.DistanceTravelledMeter += num;
					}
					this._lastloc = this._location;
					this._settings.MyLastLocation = this._location;
					this.SendCurrentLocation("new location", 750.0);
					if (this._settings.TracklogActive && Calculations.TracklogResolutionNewPosition(this._location, this._settings.TracklogResolution))
					{
						this.AddPosToTracklog();
					}
					if (this._settings.ShareMyLocation)
					{
						this._newlocation = this._location;
						// Due time 0 makes a new timer share at once, then repeat every
						// _timerIntervall ms.
						if (this._shareTimer == null || this._timerIntervall != this._settings.ShareIntervallSeconds * 1000)
						{
							this._timerIntervall = this._settings.ShareIntervallSeconds * 1000;
							this._shareTimer?.Dispose();
							this._shareTimer = new System.Threading.Timer(new System.Threading.TimerCallback(this.ShareTimerCallback), null, 0, this._timerIntervall);
						}
					}
					return;
				}
				this._location.Datetime = value.Datetime;
			}
		}


		/// <summary>
		/// Runs from the timer callback and raises OnLocationShared before and after the upload.
		/// _newlocation is cleared only on success, so a failed upload is retried on the next tick,
		/// and nothing is sent until a newer fix arrives.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private async void UpdateAllShared()
		{
			if (this._newlocation != null)
			{
				if (this.OnLocationShared != null)
				{
					this.OnLocationShared();
				}
				string str = this._settings.ShareMessage;
				// When ShareMyID contains either marker, the debug mode text is appended to the
				// message.
				if ((this._settings.ShareMyID.ContainsCaseInvariant("dev_alpha")) || (this._settings.ShareMyID.ContainsCaseInvariant("dev_beta")))
				{
					str = $"{str} {PlatformDependant.DebugAppMode}";
				}

				if (await this.ShareClient.ShareMyLocation(this._settings.ShareMyUID, this._newlocation, 0, str))
				{
					this._newlocation = null;
				}
				if (this.OnLocationShared != null)
				{
					this.OnLocationShared();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ShareTimerCallback(object status)
		{
			this.UpdateAllShared();
		}
		/// <summary>
		/// Builds a new Waypoint on each read from the current Location and the UTC time.
		/// </summary>
		public Waypoint ToWaypointStart // Property
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new Waypoint
				{
					Name = "Start",
					Coordinate = this.Location,
					Datetime = DateTime.UtcNow,
					Visible = true
				};
			}
		}
		/// <summary>
		/// Write-only: switching on marks the next point as first and saves the current position at
		/// once if IsOk; switching off clears the flag and saves one last point if IsOk.
		/// </summary>
		public bool TracklogActive // Property
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._settings.TracklogActive = value;
				if (value)
				{
					this.IsFirstpoint = true;
					if (this.IsOk)
					{
						this.AddPosToTracklog();
						return;
					}
				}
				else
				{
					this.IsFirstpoint = false;
					if (this.IsOk)
					{
						this.AddPosToTracklog();
					}
				}
			}
		}
		public bool IsFirstpoint // Property
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._isFirstpoint;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._isFirstpoint = value;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddPosToTracklog()
		{
			// Dropping the cached predecessor makes the next lines reload it from the track
			// returned below.
			if (this.Viewmodel.NeedNewOnlineTrack(this._settings.GpsNewTracklogEachDay))
			{
				this._lastTrp = null;
			}
			Track onlineTrack = this.Viewmodel.GetOnlineTrack(this._settings.ShareMyID, true);
			// With no cached predecessor, the last stored trackpoint of the online track is used,
			// or null if it has none.
			if (this._lastTrp == null)
			{
				this._lastTrp = Enumerable.LastOrDefault<Trackpoint>(this.Viewmodel.GetTrackPoints(onlineTrack, null, null));
			}
			Trackpoint item = this.Viewmodel.AddTrackPoint(onlineTrack, this.Location, this.IsFirstpoint, true, this._lastTrp);
			this._lastTrp = item;
			// Clearing the flag here makes later fixes count toward DistanceTravelledMeter.
			this.IsFirstpoint = false;
			if (this.OnNewTrackpointSaved != null)
			{
				this.OnNewTrackpointSaved(item);
			}
		}
		bool _importing;
		public bool Importing // Property
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._importing;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._importing = value;
			}
		}

		public bool IsOk // Property
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._settings.GpsActive && (((this.Status == eStatus.Ok)||this.Importing) || this.Status == eStatus.Mock) && Coordinate.IsCoordinateOk(this.Location);
			}
		}
		/// <summary>
		/// Bypasses the throttle and does not reset its timestamp.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ResendCurrentLocation()
		{
			if (this.IsOk && this.OnNewLocation != null)
			{
				this.OnNewLocation(this._location);
			}
		}
	}
}
