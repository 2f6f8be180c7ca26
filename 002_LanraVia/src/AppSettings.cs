/*
 * Provides typed, persistent application settings on top of an abstract key-value store.
 * Subclasses supply the AddOrUpdateValue and GetValueOrDefault overloads, and each property maps
 * to a fixed string key: the setter writes straight through and the getter reads with a built-in
 * fallback. Enums are stored as ints, structured values (truck, styles) as JSON strings,
 * credentials as their UserPassword64 string, and personal data as zipped Base64. Nothing is
 * cached except the NetDropSettings object, which is refilled from the store on every read.
 * Several getters reshape what they read: an unlisted symbol name is replaced, weather flags are
 * masked, and one matching shop password clears its stored entry.
 */
using System;
using System.Collections.Generic;
using LanraVia.Crypt.Zip;
using LanraVia.Db;
using static LanraVia.Db.Sorting;
using LanraVia.Db.Style;
using static LanraVia.Declares.Clouds;
using static LanraVia.Declares.CompassControl;
using static LanraVia.Declares.Map;
using LanraVia.Geo;
using static LanraVia.Geo.Units;
using LanraVia.NetDrop;
using LanraVia.Navi.Profiles;
using LanraVia.Portal;
using LanraVia.Portal.Weather;
using LanraVia.User;

namespace LanraVia
{
	/// <summary>
	/// Only the overloads below are abstract, so a concrete store only has to persist strings,
	/// ints, bools, floats, doubles, DateTimes and Coordinates under string keys. Every typed
	/// property is built from those seven pairs of calls.
	/// </summary>
	public abstract class AppSettings
	{
		/// <summary>
		/// Fallback for MapCenter when nothing is stored under that key. It is a private instance
		/// field, so each settings object carries its own copy and callers cannot change it.
		/// </summary>
		private Coordinate MapCenterDefault = new Coordinate(50d, 11d);
		/// <summary>
		/// Callers of CursorLocation and MyLastLocation receive Coordinate.Empty until a real
		/// location has been written, so they must be able to handle that value.
		/// </summary>
		private Coordinate CursorLocationDefault = Coordinate.Empty;
		private Coordinate MyLastLocationDefault = Coordinate.Empty;
		/// <summary>
		/// Fallback for ExportFlags, passed to GetValueOrDefault unchanged.
		/// </summary>
		private int ExportFlagsDefault = 33;
		private int ExportDestDefault = 1;
		/// <summary>
		/// Left at the int default of 0, which therefore becomes the fallback ExportFormat returns.
		/// </summary>
		private int ExportFormatDefault;
		/// <summary>
		/// Fixed early sentinel dates, returned by ShareLastReport, UpdateLastCheck and
		/// PowerExtExpire before anything is stored. Measured against the current time, they yield
		/// a large elapsed span instead of a missing value.
		/// </summary>
		private DateTime ShareLastReportDefault = new DateTime(2000, 1, 1);
		private DateTime UpdateLastCheckDefault = new DateTime(2000, 1, 1);
		private DateTime PowerExtExpireDefault = new DateTime(2000, 1, 1);
		/// <summary>
		/// A single DropSettings instance shared by both NetDropSettings accessors. The getter
		/// overwrites its fields from the store on every call and hands back this same object.
		/// </summary>
		private DropSettings _netDrop = new DropSettings();

		/// <summary>
		/// Public, static and writable. Assigning it changes the fallback that GpsActive returns
		/// for every instance that has no stored value. GpsNewTracklogEachDayDefault below behaves
		/// the same way for its property.
		/// </summary>
		public static bool GpsActiveDefault = true;
		public static bool GpsNewTracklogEachDayDefault = true;

		/// <summary>
		/// Write half of the storage contract. Every setter here calls one of these overloads
		/// directly with its key and gives no validation of its own, apart from the few setters
		/// that check their input first.
		/// </summary>
		public abstract void AddOrUpdateValue(string key, string value);

		public abstract void AddOrUpdateValue(string key, int value);

		public abstract void AddOrUpdateValue(string key, bool value);

		public abstract void AddOrUpdateValue(string key, float value);

		public abstract void AddOrUpdateValue(string key, double value);

		public abstract void AddOrUpdateValue(string key, DateTime value);

		public abstract void AddOrUpdateValue(string key, Coordinate value);

		/// <summary>
		/// Read half of the storage contract. Each getter passes its fallback here, and what comes
		/// back for a missing or unreadable key is up to the subclass. Typed overloads must be
		/// paired with the same key type used on write, because the enum properties write ints and
		/// read ints.
		/// </summary>
		public abstract string GetValueOrDefault(string key, string defaultValue);

		public abstract int GetValueOrDefault(string key, int defaultValue);

		public abstract bool GetValueOrDefault(string key, bool defaultValue);

		public abstract float GetValueOrDefault(string key, float defaultValue);

		public abstract double GetValueOrDefault(string key, double defaultValue);

		public abstract DateTime GetValueOrDefault(string key, DateTime defaultValue);

		public abstract Coordinate GetValueOrDefault(string key, Coordinate defaultValue);

		/// <summary>
		/// Template for most properties below: the setter forwards to AddOrUpdateValue and the
		/// getter to GetValueOrDefault with a literal fallback, so every access reaches the store
		/// and nothing is held in memory.
		/// </summary>
		public bool InfoInRecordlist
		{
			set => AddOrUpdateValue("InfoInRecordlistSetting", value);
			get => GetValueOrDefault("InfoInRecordlistSetting", true);
		}

		public bool LightTheme
		{ 
			set => AddOrUpdateValue("LightThemeSetting", value);
			get => GetValueOrDefault("LightThemeSetting", true);
		}

		public bool NoPowerSave
		{
			set => AddOrUpdateValue("NoPowerSaveSetting", value);
			get => GetValueOrDefault("NoPowerSaveSetting", true);
		}

		public float MapZoomlevel
		{
			set => AddOrUpdateValue("MapZoomlevel", value);
			get => GetValueOrDefault("MapZoomlevel", 4f);
		}

		/// <summary>
		/// The persisted key is "GlobalMap", not the property name. Renaming the property is
		/// harmless, but changing the key string orphans values already saved.
		/// </summary>
		public string GlobalMapDbKey
		{ 
			set => AddOrUpdateValue("GlobalMap", value);
			get => GetValueOrDefault("GlobalMap", "");
		}

		/// <summary>
		/// Reads fall back to the private MapCenterDefault field instead of a literal, so the
		/// default lives in one place.
		/// </summary>
		public Coordinate MapCenter
		{ 
			set => AddOrUpdateValue("MapCenter", value);
			get => GetValueOrDefault("MapCenter", MapCenterDefault);
		}

		public Coordinate CursorLocation
		{ 
			set => AddOrUpdateValue("CursorLocation", value);
			get => GetValueOrDefault("CursorLocation", CursorLocationDefault);
		}

		public Coordinate MyLastLocation
		{ 
			set => AddOrUpdateValue("MyLastLocation", value);
			get => GetValueOrDefault("MyLastLocation", MyLastLocationDefault);
		}

		/// <summary>
		/// Prefixing with "sa_" keeps per-service tokens apart from the named settings. For
		/// example, key "abc" is stored as "sa_abc". A token never set returns string.Empty.
		/// </summary>
		public string GetSimpleAuthToken(string key)
		{
			return GetValueOrDefault("sa_" + key, string.Empty);
		}

		/// <summary>
		/// Must use the same "sa_" prefix as GetSimpleAuthToken, or a saved token could not be read
		/// back.
		/// </summary>
		public void SetSimpleAuthToken(string key, string value)
		{
			AddOrUpdateValue("sa_" + key, value);
		}

		public bool GpsActive
		{ 
			set => AddOrUpdateValue("GpsActive", value);
			get => GetValueOrDefault("GpsActive", GpsActiveDefault);
		}

		public bool GpsNewTracklogEachDay
		{
			set => AddOrUpdateValue("GpsNewTracklogEachDay", value);
			get => GetValueOrDefault("GpsNewTracklogEachDay", GpsNewTracklogEachDayDefault);
		}

		public bool TileDownloadNeedWifi
		{ 
			set => AddOrUpdateValue("TileDownloadNeedWifi", value);
			get => GetValueOrDefault("TileDownloadNeedWifi", false);
		}

		public bool MapSettingCyterixLineinfo
		{ 
			set => AddOrUpdateValue("MapSettingCyterixLineinfo", value);
			get => GetValueOrDefault("MapSettingCyterixLineinfo", true);
		}

		public bool MapSettingDebugInfo
		{ 
			set => AddOrUpdateValue("MapSettingDebugInfo", value);
			get => GetValueOrDefault("MapSettingDebugInfo", false);
		}

		public bool MapSettingCenterLocation
		{ 
			set => AddOrUpdateValue("MapSettingCenterLocation", value);
			get => GetValueOrDefault("MapSettingCenterLocation", true);
		}

		public bool AllowGpsBackground
		{ 
			set => AddOrUpdateValue("AllowGpsBackground", value);
			get => GetValueOrDefault("AllowGpsBackground", false);
		}

		public string LastBottomMenu
		{ 
			set => AddOrUpdateValue("LastBottomMenu", value);
			get => GetValueOrDefault("LastBottomMenu", "");
		}

		public bool TracklogActive
		{
			set => AddOrUpdateValue("TracklogActive", value);
			get => GetValueOrDefault("TracklogActive", true);
		}

		/// <summary>
		/// The enum is stored as its int value and cast back on read. An int with no matching
		/// member comes back as an undefined eMapMode value without any error, because C# enum
		/// casts do not check the value.
		/// </summary>
		public eMapMode MapCartographicMode
		{
			set => AddOrUpdateValue("MapCartographicMode", (int) value);
			get => (eMapMode) GetValueOrDefault("MapCartographicMode", (int) eMapMode.Auto);
		}

		/// <summary>
		/// The persisted key is "MapSettingsColormodeDark", spelled with "Settings", unlike the
		/// property name. Any code reading this store directly must use the key as written.
		/// </summary>
		public bool MapSettingColormodeDark
		{ 
			set => AddOrUpdateValue("MapSettingsColormodeDark", value);
			get => GetValueOrDefault("MapSettingsColormodeDark", false);
		}

		public bool MapSettingsCursorAddress
		{ 
			set => AddOrUpdateValue("MapSettingsCursorAddress", value);
			get => GetValueOrDefault("MapSettingsCursorAddress", true);
		}

		public bool MapSettingsCursorElevation
		{ 
			set => AddOrUpdateValue("MapSettingsCursorElevation", value);
			get => GetValueOrDefault("MapSettingsCursorElevation", true);
		}

		public bool MapSettingsDisplayCenterCoords
		{ 
			set => AddOrUpdateValue("MapSettingsDisplayCenterCoords", value);
			get => GetValueOrDefault("MapSettingsDisplayCenterCoords", false);
		}

		public bool MapDisplayLandmarks
		{
			set => AddOrUpdateValue("MapDisplayLandmarks", value);
			get => GetValueOrDefault("MapDisplayLandmarks", false);
		}

		public bool MapDisplayTraffic
		{ 
			set => AddOrUpdateValue("MapDisplayTraffic", value);
			get => GetValueOrDefault("MapDisplayTraffic", false);
		}

		public bool MapDisplayPedestrian
		{ 
			set => AddOrUpdateValue("MapDisplayPedestrian", value);
			get => GetValueOrDefault("MapDisplayPedestrian", false);
		}

		public bool MapSettingPitch60
		{ 
			set => AddOrUpdateValue("MapSettingPitch60", value);
			get => GetValueOrDefault("MapSettingPitch60", false);
		}

		public bool MapSettingHeadingUp
		{ 
			set => AddOrUpdateValue("MapSettingHeadingUp", value);
			get => GetValueOrDefault("MapSettingHeadingUp", false);
		}

		public bool MapSettingAutohideButtons
		{ 
			set => AddOrUpdateValue("MapSettingAutohideButtons", value);
			get => GetValueOrDefault("MapSettingAutohideButtons", true);
		}

		public bool MapSettingAnimation
		{ 
			set => AddOrUpdateValue("MapSettingAnimation", value);
			get => GetValueOrDefault("MapSettingAnimation", true);
		}

		public bool MapSettingZoomCentersCursor
		{ 
			set => AddOrUpdateValue("MapSettingZoomCentersCursor", value);
			get => GetValueOrDefault("MapSettingZoomCentersCursor", true);
		}

		public bool AllowLocation
		{ 
			set => AddOrUpdateValue("AllowLocation", value);
			get => GetValueOrDefault("AllowLocation", false);
		}

		public bool DebugMockLocations
		{ 
			set => AddOrUpdateValue("DebugMockLocations", value);
			get => GetValueOrDefault("DebugMockLocations", false);
		}

		public bool MapChooserBing
		{ 
			set => AddOrUpdateValue("MapChooserBing", value);
			get => GetValueOrDefault("MapChooserBing", true);
		}

		public bool MapChooserOverlay
		{
			set => AddOrUpdateValue("MapChooserOverlay", value);
			get => GetValueOrDefault("MapChooserOverlay", true);
		}

		public string MapOverlayUrl
		{
			set => AddOrUpdateValue("MapOverlayUrl", value);
			get => GetValueOrDefault("MapOverlayUrl", "");
		}

		public bool SaveWpGetAddress
		{ 
			set => AddOrUpdateValue("SaveWpGetAddress", value);
			get => GetValueOrDefault("SaveWpGetAddress", true);
		}

		public bool SaveWpCursor
		{ 
			set => AddOrUpdateValue("SaveWpCursor", value);
			get => GetValueOrDefault("SaveWpCursor", true);
		}

		public bool StatusBarVisible
		{ 
			set => AddOrUpdateValue("StatusBarVisible", value);
			get => GetValueOrDefault("StatusBarVisible", true);
		}

		public bool CursorInfoVisible
		{ 
			set => AddOrUpdateValue("CursorInfoVisible", value);
			get => GetValueOrDefault("CursorInfoVisible", true);
		}

		public bool NaviInfoVisible
		{
			set => AddOrUpdateValue("NaviInfoVisible", value);
			get => GetValueOrDefault("NaviInfoVisible", false);
		}

		public string SearchLast
		{ 
			set => AddOrUpdateValue("SearchLast", value);
			get => GetValueOrDefault("SearchLast", "");
		}
		
		public string LastImportPath
		{
			set => AddOrUpdateValue("LastImportPath", value);
			get => GetValueOrDefault("LastImportPath", "");
		}

		public string UILanguage
		{ 
			set => AddOrUpdateValue("UILanguage", value);
			get => GetValueOrDefault("UILanguage", "");
		}

		public string ActiveDatabaseName
		{ 
			set => AddOrUpdateValue("ActiveDatabaseName", value);
			get => GetValueOrDefault("ActiveDatabaseName", "");
		}

		public string UserId
		{ 
			set => AddOrUpdateValue("UserId", value);
			get => GetValueOrDefault("UserId", "");
		}

		public string QmzKey
		{
			set => AddOrUpdateValue("QmzKey", value);
			get => GetValueOrDefault("QmzKey", "");
		}

		public bool ShareMyLocation
		{ 
			set => AddOrUpdateValue("ShareMyLocation", value);
			get => GetValueOrDefault("ShareMyLocation", false);
		}

		/// <summary>
		/// Setting 30 or less is ignored silently: no exception, and the previously stored value
		/// stays. For example, assigning 20 leaves the value at 60 if nothing was stored before.
		/// </summary>
		public int ShareIntervallSeconds
		{
			set
			{
				if (value <= 30)
					return;

				AddOrUpdateValue("ShareIntervallSeconds", value);
			}
			get => GetValueOrDefault("ShareIntervallSeconds", 60);
		}

		public int SharedIntervallSeconds
		{
			set
			{
				// Same threshold as ShareIntervallSeconds. Here the getter's fallback of 30 can be
				// returned while the key is empty, but 30 can never be written back through this
				// setter.
				if (value <= 30)
					return;

				AddOrUpdateValue("SharedIntervallSeconds", value);
			}
			get => GetValueOrDefault("SharedIntervallSeconds", 30);
		}

		public int WebMapRefreshMinutes
		{ 
			set => AddOrUpdateValue("WebMapRefreshMinutes", value);
			get => GetValueOrDefault("WebMapRefreshMinutes", 30);
		}

		public int AutoCenterLocationSeconds
		{ 
			set => AddOrUpdateValue("AutoCenterLocationSeconds", value);
			get => GetValueOrDefault("AutoCenterLocationSeconds", 20);
		}

		public float NaviInfoSizeFactor
		{ 
			set => AddOrUpdateValue("NaviInfoSizeFactor", value);
			get => GetValueOrDefault("NaviInfoSizeFactor", 1.0f);
		}

		public float NaviMyLocationSymbolFactor
		{
			set => AddOrUpdateValue("NaviMyLocationSymbolFactor", value);
			get => GetValueOrDefault("NaviMyLocationSymbolFactor", 1.0f);
		}

		/// <summary>
		/// The getter accepts only names in a fixed list, so a stored name that is not on it still
		/// reads back as the fallback symbol.
		/// </summary>
		public string NaviMyLocationSymbol
		{ 
			set => AddOrUpdateValue("NaviMyLocationSymbol", value);
			get
			{
				// A missing key yields "arrow64_tip_orange", which is also in the list below, so
				// the check passes unchanged.
				var ret = GetValueOrDefault("NaviMyLocationSymbol", "arrow64_tip_orange");
				var ok = new List<string> {"arrow64_orange", "arrow64_black_white", "arrow64_red_white", "arrow64_tip_red_white", "arrow64_tip_orange", "arrow64_tip_circle_orange"};
				// Any stored value outside the list, including an empty string or one that differs
				// only in letter case, is replaced by "arrow64_tip_orange" on every read. The
				// stored value itself is left as is.
				return ok.Contains(ret) ? ret : "arrow64_tip_orange";
			}
		}

		public bool NaviShowFullInstructions
		{
			set => AddOrUpdateValue("NaviShowFullInstructions", value);
			get => GetValueOrDefault("NaviShowFullInstructions", true);
		}

		public bool NaviShowAlt
		{
			set => AddOrUpdateValue("NaviShowAlt", value);
			get => GetValueOrDefault("NaviShowAlt", false);
		}

		public bool NaviShowTrip
		{
			set => AddOrUpdateValue("NaviShowTrip", value);
			get => GetValueOrDefault("NaviShowTrip", false);
		}

		public bool NaviShowTotaldist
		{
			set => AddOrUpdateValue("NaviShowTotaldist", value);
			get => GetValueOrDefault("NaviShowTotaldist", true);
		}

		public bool NaviShowManoever
		{
			set => AddOrUpdateValue("NaviShowManoever", value);
			get => GetValueOrDefault("NaviShowManoever", true);
		}

		/// <summary>
		/// The key begins with a space character. It must be kept exactly as written in both
		/// accessors, or existing stored values will no longer be found.
		/// </summary>
		public bool AutoCenterLocation
		{ 
			set => AddOrUpdateValue(" AutoCenterLocation", value);
			get => GetValueOrDefault(" AutoCenterLocation", true);
		}

		/// <summary>
		/// The credential is persisted only as its UserPassword64 string. The getter builds a new
		/// Authentification from that string on each read.
		/// </summary>
		public Authentification CloudSyncKey
		{
			// Assigning null dereferences value and throws NullReferenceException. To clear the
			// key, a caller would have to go through AddOrUpdateValue directly.
			set => AddOrUpdateValue("CloudSyncKey", value.UserPassword64);
			get
			{
				var k = GetValueOrDefault("CloudSyncKey", string.Empty);
				// An empty or missing entry makes the getter return null rather than an empty
				// Authentification, so callers must check for null.
				if (!string.IsNullOrEmpty(k))
					return new Authentification {UserPassword64 = k};

				return null;
			}
		}

		public string ShareMyID
		{ 
			set => AddOrUpdateValue("ShareMyID", value);
			get => GetValueOrDefault("ShareMyID", "Me");
		}

		public string SharedKeys
		{ 
			set => AddOrUpdateValue("SharedKeys", value);
			get => GetValueOrDefault("SharedKeys", "");
		}

		public string ShareMyKey
		{ 
			set => AddOrUpdateValue("ShareMyKey", value);
			get => GetValueOrDefault("ShareMyKey", "");
		}

		public string ShareMyUID
		{
			set => AddOrUpdateValue("ShareMyUID", value);
			get => GetValueOrDefault("ShareMyUID", "");
		}

		public bool ShareOnlyOnNewPosition
		{ 
			// The key starts with a space, like " AutoCenterLocation". Both accessors must use the
			// identical string.
			set => AddOrUpdateValue(" ShareOnlyOnNewPosition", value);
			get => GetValueOrDefault(" ShareOnlyOnNewPosition", true);
		}

		public string ShareMessage
		{ 
			set => AddOrUpdateValue("ShareMessage", value);
			get => GetValueOrDefault("ShareMessage", "");
		}

		public string SendEmailAddress
		{ 
			set => AddOrUpdateValue("SendEmailAddress", value);
			get => GetValueOrDefault("SendEmailAddress", "");
		}

		public string SendSMSNumber
		{
			set => AddOrUpdateValue("SendSMSNumber", value);
			get => GetValueOrDefault("SendSMSNumber", "");
		}

		public int TracklogResolution
		{ 
			set => AddOrUpdateValue("TracklogResolution", value);
			get => GetValueOrDefault("TracklogResolution", 50);
		}

		public eClouds LiveCurrentCloud
		{
			set => AddOrUpdateValue("LiveCurrentCloud", (int) value);
			get => (eClouds) GetValueOrDefault("LiveCurrentCloud", (int) eClouds.None);
		}

		/// <summary>
		/// Stored as a raw int, with no enum conversion here. SetProfile writes it from a profile's
		/// flags.
		/// </summary>
		public int NaviOptions
		{
			// NoInlining keeps the JIT from inlining these accessors, so each one runs as its own
			// method call.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set => AddOrUpdateValue("NaviOptions", value);
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get
			{
				// The fallback depends on the running platform: WindowsUwpXF gets 0x4000180 and
				// every other platform gets 0x400180. The check runs on each read, so it never
				// becomes fixed in the store until a value is written.
				var defaultValue = PlatformDependant.OS_Platform == PlatformDependant.OS.WindowsUwpXF ? 0x4000180 : 0x400180;

				return GetValueOrDefault("NaviOptions", defaultValue);
			}
		}

		public int NaviMoreOptions
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set => AddOrUpdateValue("NaviMoreOptions", value);
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get => GetValueOrDefault("NaviMoreOptions", 0);
		}

		/// <summary>
		/// Stored as a JSON string under "TruckSettings" via HelperX serialisation.
		/// </summary>
		public Truck TruckDefaults
		{
			set
			{
				// The second argument to SerialiseJsonString is false here, as it is for
				// UserStyles. Both must be read back with DeserialiseJsonString to match.
				var str = HelperX.SerialiseJsonString(value, false);
				AddOrUpdateValue("TruckSettings", str);
			}
			get
			{
				var str = GetValueOrDefault("TruckSettings", string.Empty);
				// Only a non-empty string is deserialised. An empty or missing entry skips
				// straight to a fresh Truck.
				if (string.IsNullOrEmpty(str) == false)
				{
					var truck = HelperX.DeserialiseJsonString<Truck>(str);
					// A null result from deserialisation also falls through to a fresh Truck, so
					// this getter never returns null.
					if (truck != null)
						return truck;
				}

				// A new Truck is constructed on each fallback read, so changes to it are lost
				// unless it is assigned back.
				return new Truck();
			}
		}

		/// <summary>
		/// Copies a profile into the two navigation option keys by casting its flag values to int.
		/// The profile itself is not stored, so reading NaviOptions back yields only the int.
		/// </summary>
		public void SetProfile(Profile profile)
		{
			// The two writes are independent store calls. If the first succeeds and the second
			// throws, the stored options come from two different profiles.
			NaviOptions = (int) profile.Flags;
			NaviMoreOptions = (int) profile.MoreOptions;
		}

		/// <summary>
		/// These export accessors read their fallbacks from the private *Default fields declared at
		/// the top of the class.
		/// </summary>
		public int ExportFlags
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set => AddOrUpdateValue("ExportFlags", value);
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get => GetValueOrDefault("ExportFlags", ExportFlagsDefault);
		}

		public int ExportDest
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set => AddOrUpdateValue("ExportDest", value);
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get => GetValueOrDefault("ExportDest", ExportDestDefault);
		}

		public int ExportFormat
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set => AddOrUpdateValue("ExportFormat", value);
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get => GetValueOrDefault("ExportFormat", ExportFormatDefault);
		}

		public int AstroCenter
		{ 
			set => AddOrUpdateValue("AstroCenter", value);
			get => GetValueOrDefault("AstroCenter", 0);
		}

		public eSearchInWhichDbs FindDbFilter
		{ 
			set => AddOrUpdateValue("FindDbFilter", (int) value);
			get => (eSearchInWhichDbs) GetValueOrDefault("FindDbFilter", (int) eSearchInWhichDbs.All);
		}

		public eSearchInWhichDbsMappage FindDbFilterMappage
		{
			set => AddOrUpdateValue("FindDbFilterMappage", (int) value);
			get => (eSearchInWhichDbsMappage) GetValueOrDefault("FindDbFilterMappage", (int) eSearchInWhichDbsMappage.All);
		}

		public int FindSearchTab
		{ 
			set => AddOrUpdateValue("FindSearchTab", value);
			get => GetValueOrDefault("FindSearchTab", 0);
		}

		public eSearchRegion FindRegionFilter
		{ 
			set => AddOrUpdateValue("FindRegionFilter", (int) value);
			get => (eSearchRegion) GetValueOrDefault("FindRegionFilter", (int) eSearchRegion.All);
		}

		public eSearchRegion FindRegionFilterMap
		{ 
			set => AddOrUpdateValue("FindRegionFilterMap", (int) value);
			get => (eSearchRegion) GetValueOrDefault("FindRegionFilterMap", (int) eSearchRegion.CurrentMapDetail);
		}

		public string FindEasyroutesAbos
		{ 
			set => AddOrUpdateValue("FindEasyroutesAbos", value);
			get => GetValueOrDefault("FindEasyroutesAbos", "");
		}

		/// <summary>
		/// The attribute only produces compiler warnings at call sites. The property still reads
		/// and writes the "QvShopUser" key normally.
		/// </summary>
		[Obsolete("use personaldata")]
		public Authentification QvShopUser
		{
			set => AddOrUpdateValue("QvShopUser", value.UserPassword64);
			get
			{
				var p = GetValueOrDefault("QvShopUser", string.Empty);
				// Unlike CloudSyncKey, this getter always returns an object, built from
				// string.Empty when nothing is stored.
				var ret = new Authentification {UserPassword64 = p};

				// When the decoded password equals this fixed literal, both fields are blanked and
				// the stored entry is overwritten with an empty string, so later reads no longer
				// match it. The getter therefore writes to the store.
				if (ret.Password == "SHOP_PASSWORD_PLACEHOLDER")
				{
					ret.Username = "";
					ret.Password = "";
					AddOrUpdateValue("QvShopUser", "");
				}

				return ret;
			}
		}

		public string SDCardID
		{ 
			set => AddOrUpdateValue("SDCardID", value);
			get => GetValueOrDefault("SDCardID", "");
		}

		public string RoutingFileLocal
		{ 
			set => AddOrUpdateValue("RoutingFileLocal", value);
			get => GetValueOrDefault("RoutingFileLocal", "");
		}

		public string RoutingExternalFiles
		{ 
			set => AddOrUpdateValue("RoutingExternalFiles", value);
			get => GetValueOrDefault("RoutingExternalFiles", "");
		}

		public int RouteOptions
		{ 
			set => AddOrUpdateValue("RouteOptions", value);
			get => GetValueOrDefault("RouteOptions", 0);
		}

		public DateTime ShareLastReport
		{ 
			set => AddOrUpdateValue("ShareLastReport", value);
			get => GetValueOrDefault("ShareLastReport", ShareLastReportDefault);
		}

		public DateTime UpdateLastCheck
		{ 
			set => AddOrUpdateValue("UpdateLastCheck", value);
			get => GetValueOrDefault("UpdateLastCheck", UpdateLastCheckDefault);
		}

		public bool UpdateAutoCheck
		{ 
			set => AddOrUpdateValue("UpdateAutoCheck", value);
			get => GetValueOrDefault("UpdateAutoCheck", true);
		}

		public bool RouteListCollapsed
		{ 
			set => AddOrUpdateValue("RouteListCollapsed", value);
			get => GetValueOrDefault("RouteListCollapsed", true);
		}

		public bool MapSettingCompass
		{ 
			set => AddOrUpdateValue("MapSettingCompass", value);
			get => GetValueOrDefault("MapSettingCompass", false);
		}

		public eCompassMode CompassMode
		{
			set => AddOrUpdateValue("CompassMode", (int) value);
			get => (eCompassMode) GetValueOrDefault("CompassMode", (int) eCompassMode.Motion);
		}

		public bool NaviAutoRecalc
		{ 
			set => AddOrUpdateValue("NaviAutoRecalc", value);
			get => GetValueOrDefault("NaviAutoRecalc", true);
		}

		public bool NaviVoice
		{ 
			set => AddOrUpdateValue("NaviVoice", value);
			get => GetValueOrDefault("NaviVoice", true);
		}

		public int NaviVoiceGender
		{ 
			set => AddOrUpdateValue("NaviVoiceGender", value);
			get => GetValueOrDefault("NaviVoiceGender", 1);
		}

		public int MobNameMode
		{ 
			set => AddOrUpdateValue("MobNameMode", value);
			get => GetValueOrDefault("MobNameMode", 0);
		}

		public int CursorSaveNewNameMode
		{
			set => AddOrUpdateValue("CursorSaveNewNameMode", value);
			get => GetValueOrDefault("CursorSaveNewNameMode", 2);
		}

		public string MobNameFormat
		{ 
			set => AddOrUpdateValue("MobNameFormat", value);
			get => GetValueOrDefault("MobNameFormat", "000");
		}

		public int MobNameNextNumber
		{ 
			set => AddOrUpdateValue("MobNameNextNumber", value);
			get => GetValueOrDefault("MobNameNextNumber", 1);
		}

		public string LocalFolderToken
		{ 
			set => AddOrUpdateValue("LocalFolderToken", value);
			get => GetValueOrDefault("LocalFolderToken", "");
		}

		public eCoordinatesystem Coordinatesystem
		{ 
			set => AddOrUpdateValue("Coordinatesystem", (int) value);
			get => (eCoordinatesystem) GetValueOrDefault("Coordinatesystem", (int) eCoordinatesystem.Wgs1984);
		}

		public eUnits Units
		{
			set => AddOrUpdateValue("Units", (int) value);
			get => (eUnits) GetValueOrDefault("Units", (int) eUnits.Metric);
		}

		public eUnits AltUnits
		{ 
			set => AddOrUpdateValue("AltUnits", (int) value);
			get => (eUnits) GetValueOrDefault("AltUnits", (int) eUnits.AltMeter);
		}

		public eMode WeatherMode
		{ 
			set => AddOrUpdateValue("WeatherMode", (int) value);
			get => (eMode) GetValueOrDefault("WeatherMode", (int) eMode.None);
		}

		public bool Check1AdOv
		{ 
			set => AddOrUpdateValue("Check1AdOv", value);
			get => GetValueOrDefault("Check1AdOv", false);
		}

		public int GpsPageLastPivot
		{ 
			set => AddOrUpdateValue("GpsPageLastPivot", value);
			get => GetValueOrDefault("GpsPageLastPivot", 0);
		}

		public int FindPageLastPivot
		{ 
			set => AddOrUpdateValue("FindPageLastPivot", value);
			get => GetValueOrDefault("FindPageLastPivot", 0);
		}

		public int LivePageLastPivot
		{ 
			set => AddOrUpdateValue("LivePageLastPivot", value);
			get => GetValueOrDefault("LivePageLastPivot", 0);
		}

		public int OnlineSearchPortalServer
		{
			set => AddOrUpdateValue("OnlineSearchPortalServer", value);
			get => GetValueOrDefault("OnlineSearchPortalServer", 0);
		}

		public string OnlineSearchPortalCategories
		{ 
			set => AddOrUpdateValue("OnlineSearchPortalCategories", value);
			get => GetValueOrDefault("OnlineSearchPortalCategories", ";;;;;;;;;;;;;;");
		}

		public string QvDownloadServerName
		{ 
			set => AddOrUpdateValue("QvDownloadServerName", value);
			get => GetValueOrDefault("QvDownloadServerName", "");
		}

		public bool CreateDefaultDbs
		{ 
			set => AddOrUpdateValue("CreateDefaultDbs", value);
			get => GetValueOrDefault("CreateDefaultDbs", true);
		}

		public bool AndroidUseExternalForDownloads
		{ 
			set => AddOrUpdateValue("AndroidUseExternalForDownloads", value);
			get => GetValueOrDefault("AndroidUseExternalForDownloads", false);
		}

		public string CurrentRoadbook
		{
			set => AddOrUpdateValue("CurrentRoadbook", value);
			get => GetValueOrDefault("CurrentRoadbook", "");
		}

		public eSearchDbFieldsFlags SearchDbFlags
		{ 
			set => AddOrUpdateValue("SearchDbFlags", (int) value);
			get => (eSearchDbFieldsFlags) GetValueOrDefault("SearchDbFlags", (int) eSearchDbFieldsFlags.Name);
		}

		/// <summary>
		/// The persisted key is "FindRadius", not the property name. The fallback is 50000.
		/// </summary>
		public int FindRadiusMeter
		{ 
			set => AddOrUpdateValue("FindRadius", value);
			get => GetValueOrDefault("FindRadius", 50000);
		}

		public string OnlineSearchPortalPhrase
		{ 
			set => AddOrUpdateValue("OnlineSearchPortalPhrase", value);
			get => GetValueOrDefault("OnlineSearchPortalPhrase", "");
		}

		public Mode TableOrderBy
		{ 
			set => AddOrUpdateValue("TableOrderBy", (int) value);
			get => (Mode) GetValueOrDefault("TableOrderBy", (int) Mode.None);
		}

		public int ActiveRouteID
		{ 
			set => AddOrUpdateValue("ActiveRouteID", value);
			get => GetValueOrDefault("ActiveRouteID", 0);
		}

		public string ActiveRouteHideUID
		{ 
			set => AddOrUpdateValue("ActiveRouteHideUID", value);
			get => GetValueOrDefault("ActiveRouteHideUID", "");
		}

		public int SketchColor
		{ 
			set => AddOrUpdateValue("SketchColor", value);
			// 0xFF000000 is a uint literal above int.MaxValue, so the cast needs unchecked. It
			// wraps to the int value -16777216, which is what gets compared and stored.
			get => GetValueOrDefault("SketchColor", unchecked((int) 0xFF000000));
		}

		/// <summary>
		/// CacheFillZmin and CacheFillZmax are stored independently. Nothing here keeps the minimum
		/// at or below the maximum, so that ordering is left to the code that uses them.
		/// </summary>
		public int CacheFillZmin
		{ 
			set => AddOrUpdateValue("CacheFillZmin", value);
			get => GetValueOrDefault("CacheFillZmin", 5);
		}

		public int CacheFillZmax
		{
			set => AddOrUpdateValue("CacheFillZmax", value);
			get => GetValueOrDefault("CacheFillZmax", 10);
		}

		public int CacheFillRadius
		{ 
			set => AddOrUpdateValue("CacheFillRadius", value);
			get => GetValueOrDefault("CacheFillRadius", 1000);
		}

		public int CacheFillMode
		{ 
			set => AddOrUpdateValue("CacheFillMode", value);
			get => GetValueOrDefault("CacheFillMode", 1);
		}

		public float MapScaleFactorF
		{ 
			set => AddOrUpdateValue("MapScaleFactorF", value);
			get => GetValueOrDefault("MapScaleFactorF", 2f);
		}

		public float MarkScaleFactorF
		{
			set => AddOrUpdateValue("MarkScaleFactorF", value);
			get => GetValueOrDefault("MarkScaleFactorF", 1.0f);
		}

		public float TorchBrightnessPercent
		{ 
			set => AddOrUpdateValue("TorchBrightnessPercent", value);
			get => GetValueOrDefault("TorchBrightnessPercent", 100.0f);
		}

		/// <summary>
		/// The persisted key is "AutoZoomFactor", without the "Navi" prefix of the property name.
		/// </summary>
		public int NaviAutoZoomFactor
		{ 
			set => AddOrUpdateValue("AutoZoomFactor", value);
			get => GetValueOrDefault("AutoZoomFactor", 1);
		}

		/// <summary>
		/// The whole dictionary is stored as one JSON string under "UserStyles". Writing replaces
		/// every entry at once, so to change one style a caller reads, edits and assigns the full
		/// dictionary.
		/// </summary>
		public Dictionary<DefaultStyles.StyleTypes, IMarkStyle> UserStyles
		{
			set
			{
				var str = HelperX.SerialiseJsonString(value, false);
				AddOrUpdateValue("UserStyles", str);
			}
			get
			{
				var str = GetValueOrDefault("UserStyles", string.Empty);
				// Only a non-empty string is deserialised, and the result of DeserialiseJsonString
				// is returned as is, with no null substitution.
				if (string.IsNullOrEmpty(str) == false)
					return HelperX.DeserialiseJsonString<Dictionary<DefaultStyles.StyleTypes, IMarkStyle>>(str);

				// Unlike TruckDefaults, a missing entry yields null here rather than an empty
				// dictionary, so callers must handle null.
				return null;
			}
		}

		public string DefaultStyleNewWaypoints
		{ 
			set => AddOrUpdateValue("DefaultStyleNewWaypoints", value);
			get => GetValueOrDefault("DefaultStyleNewWaypoints","");
		}

		public string DefaultStyleNewRoutes
		{
			set => AddOrUpdateValue("DefaultStyleNewRoutes", value);
			get => GetValueOrDefault("DefaultStyleNewRoutes", "");
		}

		public string DefaultStyleNewTracks
		{ 
			set => AddOrUpdateValue("DefaultStyleNewTracks", value);
			get => GetValueOrDefault("DefaultStyleNewTracks", "");
		}

		public DateTime PowerExtExpire
		{ 
			set => AddOrUpdateValue("PowerExtExpire", value);
			get => GetValueOrDefault("PowerExtExpire", PowerExtExpireDefault);
		}

		public bool PowerExtAvailable
		{ 
			set => AddOrUpdateValue("PowerExtAvailable", value);
			get => GetValueOrDefault("PowerExtAvailable", false);
		}

		/// <summary>
		/// Backed by the shared _netDrop field plus two separate keys. The object is never
		/// serialised as a whole.
		/// </summary>
		public DropSettings NetDropSettings
		{
			set
			{
				// Only Listening and Port are copied into the shared instance, not the passed
				// object itself, so the caller keeps ownership of value.
				_netDrop.Listening = value.Listening;
				_netDrop.Port = value.Port;

				// Written as two separate keys. Readers outside this class must use
				// "netdrop_listening" and "netdrop_port".
				AddOrUpdateValue("netdrop_listening", value.Listening);
				AddOrUpdateValue("netdrop_port", value.Port);
			}
			get
			{
				// Both fields are reloaded on every get. Changes made to the returned object
				// without assigning it back are overwritten by the next read.
				_netDrop.Listening = GetValueOrDefault("netdrop_listening", false);
				_netDrop.Port = GetValueOrDefault("netdrop_port", 4444);
				// The same instance is returned on every call, so all callers share one object and
				// each get updates what earlier callers hold.
				return _netDrop;
			}
		}

		public double TaskSliderSize
		{ 
			set => AddOrUpdateValue("TaskSliderSize", value);
			get => GetValueOrDefault("TaskSliderSize", 400d);
		}

		public bool DashShowScale
		{ 
			set => AddOrUpdateValue("DashShowScale", value);
			get => GetValueOrDefault("DashShowScale", true);
		}

		/// <summary>
		/// The Dash* properties persist under shortened keys, for example "DashZoomButtons" for
		/// DashShowZoomButtons. Only DashShowScale uses its own name.
		/// </summary>
		public bool DashShowZoomButtons
		{ 
			set => AddOrUpdateValue("DashZoomButtons", value);
			get => GetValueOrDefault("DashZoomButtons", true);
		}

		public bool DashShowMobButton
		{ 
			set => AddOrUpdateValue("DashMobButton", value);
			get => GetValueOrDefault("DashMobButton", false);
		}

		public bool DashShowCompassButton
		{ 
			set => AddOrUpdateValue("DashCompassButton", value);
			get => GetValueOrDefault("DashCompassButton", true);
		}

		public bool DashShowNextMapButton
		{ 
			set => AddOrUpdateValue("DashNextMapButton", value);
			get => GetValueOrDefault("DashNextMapButton", false);
		}

		public bool WeatherMapVisible
		{ 
			set => AddOrUpdateValue("WeatherMapVisible", value);
			get => GetValueOrDefault("WeatherMapVisible", false);
		}

		public int DefaultWeatherFlags
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set => AddOrUpdateValue("DefaultWeatherFlags", value);
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get
			{
				// The fallback combines the Temperature, Windspeed and Winddirection flags. A
				// stored value, when present, replaces it entirely before the mask below is
				// applied.
				var v = GetValueOrDefault("DefaultWeatherFlags", (int) (LanraVia.Portal.Weather.eWeatherFlag.Temperature | LanraVia.Portal.Weather.eWeatherFlag.Windspeed | LanraVia.Portal.Weather.eWeatherFlag.Winddirection));
				// Alle neuen default Flags abschalten weil die nicht unterstützt werden:
				HelperX.FlagClear(ref v,
					(int) (LanraVia.Portal.Weather.eWeatherFlag.WindGusts |
						LanraVia.Portal.Weather.eWeatherFlag.TemperatureFeelsLike |
						LanraVia.Portal.Weather.eWeatherFlag.PrecipitationIntensityNumeric |
						LanraVia.Portal.Weather.eWeatherFlag.PrecipitationTypeNumeric |
						LanraVia.Portal.Weather.eWeatherFlag.PrecipitationAmountTotal |
						LanraVia.Portal.Weather.eWeatherFlag.MaritimeWaveDirection |
						LanraVia.Portal.Weather.eWeatherFlag.Tide |
						LanraVia.Portal.Weather.eWeatherFlag.MaritimeWaterTemperature));
				// The mask runs after the read, so it strips the listed flags from stored values
				// as well as from the default. For example, a stored Temperature|Tide comes back
				// as Temperature alone, while the store still holds both.
				return v;
			}
		}

		public bool WindSpeedMS
		{ 
			set => AddOrUpdateValue("WindSpeedMS", value);
			get => GetValueOrDefault("WindSpeedMS", false);
		}

		public string DefaultWeatherProvider
		{ 
			set => AddOrUpdateValue("DefaultWeatherProvider", value);
			// The fallback is the provider name "OpenWeatherMap.org". Any stored provider string
			// is returned unchecked.
			get => GetValueOrDefault("DefaultWeatherProvider", "OpenWeatherMap.org");
		}

		public string CurrentVersionLic
		{ 
			set => AddOrUpdateValue("CurrentVersionLic", value);
			get => GetValueOrDefault("CurrentVersionLic", "");
		}

		public bool SearchOnlyActiveDb
		{ 
			set => AddOrUpdateValue("SearchOnlyActiveDb", value);
			get => GetValueOrDefault("SearchOnlyActiveDb", true);
		}

		public int ShareFormat
		{ 
			set => AddOrUpdateValue("ShareFormat", value);
			get => GetValueOrDefault("ShareFormat", 0);
		}

		/// <summary>
		/// Persisted in compressed form: the setter zips the text and Base64-encodes it, and the
		/// getter reverses both steps.
		/// </summary>
		public string PersonalData
		{
			set
			{
				// The value goes into ZipAsBase64 as given. The result, not the plain text, is
				// what is stored under "PersonalData".
				var zb64 = CompressTools.ZipAsBase64(value);
				AddOrUpdateValue("PersonalData", zb64);
			}
			get
			{
				try
				{
					var p = GetValueOrDefault("PersonalData", string.Empty);
					// A missing or empty entry returns "" without attempting to unzip.
					if (string.IsNullOrEmpty(p))
						return "";

					// This must be the inverse of ZipAsBase64 above. Changing one encoding without
					// the other makes previously stored data unreadable.
					return CompressTools.UnzipFromBase64(p);
				}
				catch (Exception)
				{
					// Any exception while reading or unzipping is swallowed and reported as "", so
					// corrupt data cannot be told apart from no data.
					return "";
				}
			}
		}

		/// <summary>
		/// Stored as a single plain string with no parsing or validation here. How the UIDs are
		/// separated is left to the code that writes and reads them.
		/// </summary>
		public string HiddenMarksUIDs
		{ 
			set => AddOrUpdateValue("HiddenMarksUIDs", value);
			get => GetValueOrDefault("HiddenMarksUIDs", "");
		}

		public bool CrashAutoReport
		{ 
			set => AddOrUpdateValue("CrashAutoReport", value);
			get => GetValueOrDefault("CrashAutoReport", true);
		}
	}
}
