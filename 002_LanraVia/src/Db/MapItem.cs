/*
 * Describes one map as a database row: SQLite persists the public properties, and those marked
 * Ignore are worked out from stored ones each time they are read. Calibration and vector-map
 * settings are kept as XML strings. They are parsed on first read, cached in private fields, and
 * turned back into XML when assigned. The Flags integer holds many switches, which the bool
 * properties read and write bit by bit. The map's kind (online, offline, vector, DEM, POI layer)
 * is judged from the Url's text, and Area, Calibration and the cache options depend on that kind.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using LanraVia.Crypt.Blowfish;
using LanraVia.Files;
using LanraVia.Geo;
using LanraVia.Maps.Projection;
using LanraVia.Cyterix;
using SQLite;

namespace LanraVia.Db
{
	/// <summary>
	/// A filepath or Url defined a map and Params could contain parameters for opening the map
	/// </summary>
	public class MapItem : IMark, INotifyPropertyChanged
	{
		[ PrimaryKey, AutoIncrement ]
		public int Id { get; set; }

		[ Indexed ]
		public int IdCat { get; set; }

		[Indexed]
		public bool Deleted { get; set; }

		[ Indexed ]
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				// Only a real change raises PropertyChanged, so setting the same value again
				// notifies no listener.
				if (value != _name)
				{
					_name = value;
					NotifyPropertyChanged("Name");
				}
			}
		}
		private string _name;

		public string Info
		{ 
			get
			{
				return _info;
			}
			set
			{
				if (value != _info)
				{
					_info = value;
					NotifyPropertyChanged("Info");
				}
			}
		}
		private string _info;

		[ Indexed ]
		public bool Visible
		{
			get
			{
				return _visible;
			}
			set
			{
				if (value != _visible)
				{
					_visible = value;
					NotifyPropertyChanged("Visible");
				}
			}
		}
		private bool _visible;

		/// <summary>
		/// Ignore keeps the selection state out of the table, so it only lasts while the object
		/// exists.
		/// </summary>
		[ Ignore ]
		public bool Selected
		{
			get
			{
				return _selected;
			}
			set
			{
				if (value != _selected)
				{
					_selected = value;
					NotifyPropertyChanged("Selected");
				}
			}
		}
		private bool _selected;

		[Ignore]
		public string Summary { get; set; }
		public string Source { get; set; }

		public int Flags { get; set; }
		public int Rating { get; set; }

		public int Layer { get; set; }

		public DateTime Datetime { get; set; }			
	 

		public DateTime Created { get; set; }

		public DateTime Modified { get; set; }

		[Ignore]
	    public DateTime DatetimeLocal => default(DateTime);

	    [Ignore]
		public IMark Clone
		{
			get
			{
				// MemberwiseClone copies fields shallowly, so the clone shares the cached _cali
				// and _vecmapsettings objects with this item. Id 0 lets AutoIncrement give the
				// copy a new key when it is inserted.
				var mapitem = (MapItem)MemberwiseClone();
				mapitem.Id = 0;
				mapitem.IdCat = 0;
				mapitem.Modified = new DateTime();
				mapitem.Created = new DateTime();
				return mapitem;
			}
		}

		[ Ignore ]
		public Links Links
		{
			get
			{
				// Links is rebuilt from LinksXml on every read; only the setter writes the XML
				// back.
				return Db.Links.Create(LinksXml);
			}
			set
			{
				LinksXml = value?.ToXml();
			}
		}

		public string LinksXml { get; set; }

		[ Ignore ]
		public bool Crypted_1
		{
			get
			{
				return Flags.IsFlagSet(1);
			}
			set
			{
				// The flags are changed in a local copy and written back in one assignment.
				int f = Flags;
				f.FlagSet(1, value);
				Flags = f;
			}
		}

		[ Ignore ]
		public bool NeedOnlineActivation
		{
			get
			{
				return Flags.IsFlagSet(2);
			}
			set
			{
				int f = Flags;
				f.FlagSet(2, value);
				Flags = f;
			}
		}

		public byte[] ModuleId { get; set; }

		public string GetModuleId()
		{
			// The key comes from ModuleIdPassword, which depends on the Url's file name. ModuleId
			// must therefore be set after Url, and a renamed file gives a different key.
			var s = BlowfishECB.DecryptQuickToString(ModuleIdPassword, ModuleId);
			if (s.Like("01-???-????-0"))
			{
				// Keeps the 3rd to 6th and 8th to 11th characters: "01-ABC-DEFG-0" gives "BC" +
				// "DEFG" = "BCDEFG". Other decrypted text is returned unchanged.
				var y = s.Substring(4, 2);
				var x = s.Substring(7, 4);
				s = y + x;
			}
			return s;
		}

		public void SetModuleId(string moduleid_uncrypted)
		{
			// With no id, the activation flag and the stored bytes are both cleared, so they stay
			// consistent with each other.
			if (string.IsNullOrEmpty(moduleid_uncrypted))
			{
				NeedOnlineActivation = false;
				ModuleId = null;
				return;
			}
			NeedOnlineActivation = true;
			ModuleId = BlowfishECB.EncryptQuick(ModuleIdPassword, moduleid_uncrypted);
		}

		[Ignore]
		private string ModuleIdPassword
		{
			get
			{
				if (string.IsNullOrEmpty(Url))
				{
					return string.Empty;
				}
				// The file name is lowercased before hashing, so a change in letter case alone
				// gives the same key.
				return Path.GetFileName(Url).ToLower().GetHash8();
			}
		}

		public string CacheFileVersionSuffix
		{
			get
			{
				// An exact name match is checked before the offline test, so that named layer gets
				// "_v2" even when it is offline.
				if (Name == "OpenStreetMap Pois")
				{
					return "_v2";
				}
				if (IsOfflineMap) return "_v4";
				return "";
			}
		}

		public static MapItem NewMapNotCalibrated(string path)
		{
			// Calibration is set first, through its setter, so CalibrationInfoXml is written while
			// Url is still unset.
			return new MapItem
			       {
				       Calibration = null,
				       Url = path,
				       Name  = Path.GetFileNameWithoutExtension(path)
			       };
		}

		public string Url
		{
			get
			{
				return _url;
			}
			set
			{
				_url = value;
			}
		}
		private string _url;


		#region FileName UrlLocal

		/// <summary>
		///     For viewer...
		/// </summary>
		public string UrlLocal
		{
			get
			{
				return Rootfolder.FindLocalFile(Url);
			}
		}

		/// <summary>
		/// The map's file on this computer; null, with the reason in error, for an online map or
		/// a file that cannot be found.
		/// </summary>
		public string GetLocalFilename(out string error)
		{
			error = null;
			// Online maps never touch the disk; for them error is always set and null is returned.
			var file = IsOnlineMap ? null : UrlLocal;
			if (string.IsNullOrEmpty(file))
				error = Localization.AppResources.MessageFileNotFound + " " + Url;
			return file;
		}

		/// <summary>
		/// False for a vector map whose file is not found; maps of other kinds need none.
		/// </summary>
		public bool TryGetMvtFile(out string mvtfile)
		{
			// The lookup error is thrown away; the caller only learns success from the return
			// value.
			mvtfile = IsVectormap ? GetLocalFilename(out _) : null;
			return !IsVectormap || mvtfile != null;
		}

		#endregion

		#region params

		public string Params
		{
			get
			{
				return _params;
			}
			set
			{
				_params = value;
			}
		}

		private string _params;

		#endregion

		#region Zoomlevel

		public int MinZoomLevel
		{
			get
			{
				return _minzoomlevel;
			}
			set
			{
				_minzoomlevel = value;
			}
		}

		private int _minzoomlevel;

		public int MaxZoomLevel
		{
			get
			{
				return _maxzoomlevel;
			}
			set
			{
				_maxzoomlevel = value;
			}
		}

		/// <summary>
		/// A new item starts with MaxZoomLevel 32 and a box covering the whole world. IsGlobal is
		/// still false, because it tests for all four edges being zero.
		/// </summary>
		private int _maxzoomlevel = 32;

		#endregion

		#region Area

		public double AreaNorth
		{
			get
			{
				return _AreaNorth;
			}
			set
			{
				_AreaNorth = value;
			}
		}

		private double _AreaNorth = 90;

		public double AreaSouth
		{
			get
			{
				return _AreaSouth;
			}
			set
			{
				_AreaSouth = value;
			}
		}

		private double _AreaSouth = -90;

		public double AreaWest
		{
			get
			{
				return _AreaWest;
			}
			set
			{
				_AreaWest = value;
			}
		}

		private double _AreaWest = -180;

		public double AreaEast
		{
			get
			{
				return _AreaEast;
			}
			set
			{
				_AreaEast = value;
			}
		}

		private double _AreaEast = 180;

		#endregion

		#region scale

		public int Scale
		{
			get
			{
				return _Scale;
			}
			set
			{
				_Scale = value;
			}
		}

		private int _Scale;

		#endregion

		#region area functions

		public LocationArea Area(double expand_percent = 0)
		{
			// Without calibration the box is in pixel units: north is the height, west and south
			// are 0, east is the width.
			if (!Calibration.IsCalibrated && Calibration.PixelHeight > 0 && Calibration.PixelWidth > 0)
			{
				// Not calibrated but known size -> area is pixels.
				return new LocationArea(Calibration.PixelHeight, 0, 0, Calibration.PixelWidth);
			}

			// All global maps get allarea...
			if (IsGlobal)
			{
				// A global map ignores expand_percent.
				return new LocationArea(89.9999, -179.9999, -89.9999, 179.9999);
			}

			// Else we have the actual box here...
			double ndelta = (AreaNorth - AreaSouth) * (expand_percent / 100.0);
			// Each edge moves out by a share of the span. For N50 S40 W10 E20 and 10 percent, the
			// deltas are 1 and 1, giving N51 W9 S39 E21.
			double edelta = (AreaEast - AreaWest) * (expand_percent / 100.0);
			return new LocationArea(AreaNorth + ndelta, AreaWest - edelta, AreaSouth - ndelta, AreaEast + edelta);
		}

		public void SetArea(LocationArea area)
		{
			AreaNorth = area.North;
			AreaSouth = area.South;
			AreaWest = area.West;
			AreaEast = area.East;
		}

		/// <summary>
		/// An uncalibrated map of known size spans its pixels: north is its height, east its width.
		/// </summary>
		public void InitBoundings()
		{
			SetArea(new LocationArea(Calibration.PixelHeight, 0, 0, Calibration.PixelWidth));
		}

		#endregion

		#region casts

		public bool IsDem => Url.MatchContent(Subtype.Dem);

	    public bool IsOnlinePoiLayer => Flags.IsFlagSet((int)EnumsConsts.eFlagsMap.OnlinePois);

	    public bool IsOfflinePoiLayer => Url.MatchContent(Subtype.Poi);

	    public bool IsPoiLayer => IsOfflinePoiLayer || IsOnlinePoiLayer;

	    public bool IsVectormap => Url.MatchContent(Subtype.Vectormap);

	    public bool IsUrlFolder => Flags.IsFlagSet((int)EnumsConsts.eFlagsMap.UrlIsFolder);

	    public bool IsPredefined => Flags.IsFlagSet(EnumsConsts.AppInfoFlags.Predefined);

	    /// <summary> using vectormap... </summary>
		public bool IsCyterix => Url.EndsWithCaseInvariant(".cyterix") && !IsOnlinePoiLayer;

	    /// <summary> using vectormap... </summary>
		public bool IsQmz => Url.EndsWithCaseInvariant(".qmz");

	    /// <summary> using mapsforge... </summary>
		public bool IsMapsforgeMap => Url.EndsWithCaseInvariant(".map");

	    /// <summary> using vectormap... </summary>
		public bool IsMapsforgePoi => Url.EndsWithCaseInvariant(".poi");

	    public bool IsTelogis => Url.EndsWithCaseInvariant(".qgbfs");

	    public bool IsT4a => GetModuleId() == "V13003";

	    public bool IsMicrosoft => Source != null && Source.StartsWith("microsoftmap_style_");

	    public bool IsGlobal => AreaNorth == 0 && AreaEast == 0 && AreaSouth == 0 && AreaWest == 0;

	    public bool IsOfflineMap => !IsOnlineMap && !string.IsNullOrEmpty(Url);

	    public bool IsInternalMap => Flags.IsFlagSet(int.MinValue);

	    /// <summary>
	    /// Any Url starting with "http", whatever its letter case, counts as online; every other
	    /// kind test builds on this one.
	    /// </summary>
	    public bool IsOnlineMap => Url != null && Url.ToLower().StartsWith("http");


		#endregion

		#region online options

		public bool UseServerAuto => IsOnlineMap && Flags.IsFlagSet(4096);

		public bool UseServer => Flags.IsFlagNotSet((int)EnumsConsts.eFlagsMap.MapDontUseServer);

	    public bool UseCache
		{
			get
			{
				// The CacheRasterTiles flag turns caching on for any kind of map. Otherwise only
				// online maps cache, and only when neither bit 8192 nor bit 4096 is set.
				if (Flags.IsFlagSet((int)EnumsConsts.eFlagsMap.CacheRasterTiles)) return true;

				if (IsOnlineMap && Flags.IsFlagNotSet(8192) && Flags.IsFlagNotSet(4096)) return true;

				return false;
			}
		}

		/// <summary> temporary use, only on destop </summary>
		[Ignore]
		public string Cachefile { get; set; }

		/// <summary> Temporary flags for viewing </summary>
		[Ignore]
		public int TempFlags { get; set; }

		[Ignore]
		public string ImageExt { get; set; }

		#endregion

		public override string ToString()
		{
			return Name;
		}

		public bool Qv7CantUse
		{
			get
			{
				if (IsOnlineMap) return false;
				// _cali is used directly here, because this getter is called from inside
				// Calibration while _cali is already non-null.
				if (_cali.Qv7ProjMode == "gmap" && string.IsNullOrEmpty(Url)) return true;
				var e = Url.Extension();
				if (e == ".qv5db" || e == ".tdb" || e == ".img" || e == ".pny" || e == ".mph" || e == ".bsb"|| e == ".kap") return true;
				return false;
			}
		}

		public string CalibrationInfoXml { get; set; }

		[Ignore]
		public CalibrationInfo Calibration
		{
			get
			{
				if (_cali != null) return _cali;

				// Stored XML wins over kind detection; kinds that need no calibration only get the
				// special object when there is no XML.
				if (!string.IsNullOrEmpty(CalibrationInfoXml))
				{
					_cali = CalibrationInfoXml.DeserialiseXmlString<CalibrationInfo>(out Exception _);
					_cali?.Clean();
				}
				else if (IsOnlineMap || IsVectormap || IsDem || IsPoiLayer || IsUrlFolder)
				{
					_cali = CalibrationInfo.CreateDontNeedThis();
				}

				// Qv7CantUse is checked only when an object exists, because it reads
				// _cali.Qv7ProjMode. A matching map has even its parsed calibration replaced by
				// CreateUseless.
				if (_cali == null)
				{
					_cali = new CalibrationInfo();
				}
				else if (Qv7CantUse)
				{
					_cali = CalibrationInfo.CreateUseless();
				}

				return _cali;
			}

			set
			{
				// Setting null only clears the cache: RefrehCaliXml reads through the getter,
				// which rebuilds an object and stores its XML.
				_cali = value;
				RefrehCaliXml();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RefrehCaliXml()
		{
			// Reading Calibration instead of _cali makes sure a cached object exists before it is
			// written out.
			CalibrationInfoXml = Calibration.SerialiseXmlString(out Exception _);
		}
		[ NonSerialized ]
		private CalibrationInfo _cali;

		public string SettingsXml { get; set; }


		[ Ignore ]
		public VecmapSettings Vecmapsettings
		{
			get
			{
				if (_vecmapsettings != null)
					return _vecmapsettings;

				if (!string.IsNullOrEmpty(SettingsXml))
				{
					_vecmapsettings = SettingsXml.DeserialiseXmlString<VecmapSettings>(out Exception _);
				}

				if (_vecmapsettings == null)
				{
					_vecmapsettings = new VecmapSettings();
				}
				    
				// The value is discarded; the read runs VisiblePoiCategories' getter on every
				// access, before the settings are returned.
				_ = _vecmapsettings.VisiblePoiCategories;
					
				return _vecmapsettings;
			}
			set
			{
				_vecmapsettings = value;
				// The XML is rewritten at once, so SettingsXml and the cached object match after
				// each assignment.
				SettingsXml = value.SerialiseXmlString(out Exception _);
				// No storing of passwordtext and username...
				if (IsQmz && !Crypted_1)
				{
					Params = string.Empty;
				}
			}
		}

		private VecmapSettings _vecmapsettings;

		[Ignore]
		public byte OverlayAlpha => (byte)((1 - Vecmapsettings.AreaTransparency) * 255);

	    [Ignore]
		public int CacheModeOptionPicker
		{
			get
			{
				// The order matters: auto server (1) is tested first, and 0 means neither server
				// nor cache applies.
				if (UseServerAuto)
				{
					return 1;
				}
				if (UseServer && !UseCache)
				{
					return 2;
				}
				if (UseServer && UseCache)
				{
					return 3;
				}
				if (!UseServer && UseCache)
				{
					return 4;
				}
				return 0;
			}
			set
			{
				// All three mode bits are cleared first, so exactly one or none is set. Value 3
				// and any value outside 1 to 4 leave all three clear.
				int f = Flags;
				f.FlagClear( 4096);
				f.FlagClear( 8192);
				f.FlagClear( 16384);

				if (value == 1)
				{
					f.FlagSet( 4096);
				}
				else if (value == 2)
				{
					f.FlagSet( 8192);
				}
				else if (value == 3) { }
				else if (value == 4)
				{
					f.FlagSet( 16384);
				}
				Flags = f;
			}
		}

		#region property change notifications

		/// <summary>
		/// Occurs when the value of an object's property changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyPropertyChanged(String propertyName)
        {
            // With no subscribers the event field is null, and nothing is invoked.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

		#endregion

		public static string SqlCreateTableCmd => _sqlCreateTable;

	    /// <summary>
	    /// The twenty columns must stay in the same order as SqlInsertArgs, and {0} takes the table
	    /// name.
	    /// </summary>
	    private static string _sqlInsert =
			"INSERT INTO {0} " +
			"(IdCat, Name, Info, Visible, Source, Flags, Rating, Layer, Datetime, LastUsed, Url, Params, MinZoomLevel, MaxZoomLevel, AreaNorth, AreaSouth, AreaWest, AreaEast, ModuleId,Scale) " +
			"VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";

		public static string SqlInsertCmd => _sqlInsert;

	    public object[] SqlInsertArgs => new object[]
	        {
	            IdCat,
	            Name,
	            Info,
	            Visible,
	            Source,
	            Flags,
	            Rating,
	            Layer,
	            Datetime,
	            Modified,
	            Url,
	            Params,
	            MinZoomLevel,
	            MaxZoomLevel,
	            AreaNorth,
	            AreaSouth,
	            AreaWest,
	            AreaEast,
	            ModuleId,
	            Scale
	        };

	    private static string _sqlCreateTable =
			"CREATE TABLE {0} " +
			" (Id           integer PRIMARY KEY AUTOINCREMENT NOT NULL " +
			", IdCat        integer " +
			", Name         varchar " +
			", Info         string " +
			", Visible      bool " +
			", Source       varchar " +
			", Flags        integer " +
			", Rating       integer " +
			", Layer        integer " +
			", Datetime     datetime " +
			", LastUsed     datetime " +
			", Url          varchar " +
			", Params       varchar " +
			", SettingsXml  varchar " +
			", CalibrationInfoXml  varchar " +
			", MinZoomLevel integer " +
			", MaxZoomLevel integer " +
			", AreaNorth    float " +
			", AreaSouth    float " +
			", AreaWest     float " +
			", AreaEast     float " +
			", ModuleId     blob" +
			", Scale     int " +
			")";
	}
}
