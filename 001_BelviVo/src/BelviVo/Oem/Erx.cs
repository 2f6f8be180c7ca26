/*
 * Supplies one fixed configuration for a branded edition: update and download locations, the
 * license variants offered, standard databases and limits, routing profiles, map layers, earlier
 * installers and a help menu. The constructor fills the get-only properties and also registers
 * routing service keys, so creating an instance changes navigation state outside the object. Most
 * other members are computed on each read and return fresh objects, while Maps is built once and
 * then cached. ExampleLink is called with a menu collection and appends two submenus to it.
 */
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using static LanraVia.Db.DefaultDbs;
using LanraVia.Localization;
using LanraVia.Navi;
using LanraVia.Navi.Profiles;
using LanraVia.Search;
using BelviVo.Device.Retrieve;
using BelviVo.Qvx;
using BelviVo.UI;
using BelviVo.UI.Map;
using System;
using System.Collections.Generic;

namespace BelviVo.Oem
{
	class Erx : Oems.OemBase
	{
		public Erx()
		{
			UpdateXml = "https://portal.tourplan.example/update-download/update.xml";
			UpdateTxt = "https://download.tourplan.example/ellarixxinstaller/winmac_update.txt";
			None = new Qvxs.None();
			// Two variants are offered, and anything reading AllQvxVersions sees them in the order
			// written here.
			AllQvxVersions =
				new List<Qvxs.Qvx>()
				{
					new Qvxs.TrialUpgradable(),
					new Qvxs.QvxListCheap()
				};

			WikiBase = "https://wiki.tourplan.example/wiki/Ellarix_X_Hauptseite";
			Homepage = "https://portal.tourplan.example/";
			Icon = "ERX";
			RootFolder = "ERX";
			AppName = "ellaRix X";
			ShopName = "ellarix";
			ShopRenewalCoupon = "ellarixX";
			Impressum = "IMPRESSUM_ID_PLACEHOLDER_2";

			// The property is get-only but the list itself is mutable, so callers can still add to
			// or remove from StandardDbs.
			StandardDbs = new List<DbType>();
			StandardDbs.Add(DbType.GoOutsideDb);
			StandardDbs.Add(DbType.RoadsDb);

			// MaxCountDbs is a fixed cap of 3, while the map limit comes from GetMaxCountMap
			// further down.
			MaxCountDbs = 3;

			DefaultSearchParameter = SearchParameter.JustSmart;

			// AppName must be assigned above this call because it is passed in here; moved before
			// that assignment, null would be passed instead.
			NaviGraphhopper.SetApiKey(NaviGraphhopper.eApiKey.ellaRix_X, true, AppName);
			NaviBing.SetApiKey("", true);
		}

		public string UpdateXml { get; }
		public string UpdateTxt { get; }
		public Qvxs.Qvx None { get; }
		public List<Qvxs.Qvx> AllQvxVersions { get; }
		public string WikiBase { get; }
		public string Homepage { get; }

		/// <summary>
		/// These three are never assigned in this class, so they always read false.
		/// </summary>
		public bool AllowDemo { get; }
		public bool FullAccountDialog { get; }
		public bool ShowControlsNotAllowed { get; }
		public string Icon { get; }
		public string RootFolder { get; }
		public string AppName { get; }
		public string ShopName { get; }
		/// <summary>
		/// The argument is not read, so any country, including null, gives an empty string.
		/// </summary>
		public string GetRoutingProfileSubscriptionProductId(string country) => "";

		/// <summary>
		/// Formatted again on every read, with ShopName filling the resource's placeholder, so a
		/// changed resource text shows up on the next read.
		/// </summary>
		public string ShopWelcome => String.Format(AppResources.AccountWelcomeNoDemoNoMaps, ShopName);
		public string ShopRenewalCoupon { get; }
		public string Impressum { get; }

		public List<DbType> StandardDbs { get; }

		public int MaxCountDbs { get; }
		/// <summary>
		/// Passes straight through to MaxCountMaps, which fills sMax.
		/// </summary>
		public void GetMaxCountMap(LanraVia.Db.ViewModel vm, bool myMap, out String sMax) => MaxCountMaps.GetMaxCountMap(vm, myMap, out sMax);
		public LanraVia.Packages.QvFiles.Server GetAccountServer(LanraVia.User.Authentification authentification) => SvcObjects.Provider.GetAccountServer(authentification);

		/// <summary>
		/// Each read builds a new one-entry list, so a caller can change the result without
		/// affecting later reads.
		/// </summary>
		public List<Profile> RoutingProfiles
		{
			get
			{
				var list = new List<Profile>();
				list.Add(new Profile(OptionFlags.CarFastest));
				return list;
			}
		}

		public List<Profile> RoutingProfilesNoSubscription
		{
			get
			{
				var list = new List<Profile>();
				list.Add(new Profile(OptionFlags.ForceHillshading));
				return list;
			}
		}

		/// <summary>
		/// The flags are combined with bitwise OR into one Profile, and a new instance is returned
		/// on each read.
		/// </summary>
		public Profile DefaultRoutingProfile => new Profile(OptionFlags.ByFoot | OptionFlags.NoCongestion | OptionFlags.TerrainHeightProfile);

		public string GetTourenPortalUser => "mngmnt@tourplan.example";
		public SearchParameter DefaultSearchParameter { get; }

		public string InstallDownloadPath => "https://download.tourplan.example/ellarixxinstaller/";
		public string InstallerMac => "ellarix_x_installer.pkg";
		public string InstallerWin => "ellarix_X_installer_x64.msi";
		public string PrivacyLink => "https://www.tourplan.example/privacy/ERX-datenschutz.html";

		/// <summary>
		/// Each read allocates a new list. A version appears twice when the same release has both a
		/// .msi and a .pkg package, and the two entries differ only in Download.
		/// </summary>
		public List<OemBase.Release> AllPreviousSetups => new List<OemBase.Release>()
		{
			new Release() { Version = new Version(1, 0, 10, 2), Date = new DateTime(2021, 06, 01), Download = "https://download.tourplan.example/qvx_desktopinstaller/files_erx/win64/ERX_setup_x64.msi"},
			new Release() { Version = new Version(1, 0, 11, 3), Date = new DateTime(2021, 11, 18), Download = "https://download.tourplan.example/ellarixxinstaller/ellarix_x_installer.pkg" },
			new Release() { Version = new Version(1, 0, 18, 0), Date = new DateTime(2022, 08, 25), Download = "https://download.tourplan.example/ellarixxinstaller/ellarix_X_installer_x64.msi" },
			new Release() { Version = new Version(1, 0, 18, 0), Date = new DateTime(2022, 08, 25), Download = "https://download.tourplan.example/ellarixxinstaller/ellarix_x_installer.pkg" },
			new Release() { Version = new Version(1, 0, 24, 0), Date = new DateTime(2023, 03, 08), Download = "https://download.tourplan.example/ellarixxinstaller/ellarix_X_installer_x64.msi" },
			new Release() { Version = new Version(1, 0, 29, 0), Date = new DateTime(2024, 01, 29), Download = "https://download.tourplan.example/ellarixxinstaller/ellarix_X_installer_x64.msi" },
		};


		/// <summary>
		/// Backing field for Maps; stays null until Maps is first read.
		/// </summary>
		List<IMarkEx> maps;
		/// <summary>
		/// The ?? assignment builds the list on the first read and returns that same instance
		/// afterwards, so one caller's edits are seen by all. The null entries are real elements
		/// between groups of layers, so code walking the list must expect them. The weather entry's
		/// Name is read from resources when the list is built and is not refreshed later.
		/// </summary>
		public List<IMarkEx> Maps => maps ?? (maps = new List<IMarkEx>
		{
			MoreLayer.New("https://portal.tourplan.example/caching-download/erx_mapDE/{z}/{x}/{y}.png"),
			MoreLayer.New("https://download.tourplan.example/easyDEM/TexturRGBData1m/{z}/{x}/{y}.png"),
			MoreLayer.New("https://a.tile.hillshade.maps.tourplan.example/{z}/{x}/{y}.png"),
			MoreLayer.New("https://portal.tourplan.example/caching-download/erx_geoportalinspire/{z}/{x}/{y}.png"),
			null,
			MoreLayer.New("https://b.tiles.freemap.sk/T/{z}/{x}/{y}.png"),
			MoreLayer.New("http://a.tile.opentopomap.org/{z}/{x}/{y}.png"),
			MoreLayer.New("https://tile.thunderforest.com/cycle/{z}/{x}/{y}.png"),
			null,
			new DrawingEx(new LanraVia.Db.Drawing() { Name = "a9129b173382412280c2a57e3e3a59d8", Info = "https://www.openrailwaymap.org/standard.html", Source="https://www.openrailwaymap.org/api/map/standard/{z}/{x}/{y}.png", Layer=10001, Flags = -2147483568}, null),
			null,
			new DrawingEx(new LanraVia.Db.Drawing() { Name = AppResources.TextWeather, Flags = -2143289328, Layer = 10001}, null)
		});

		/// <summary>
		/// Appends two submenus to list, Information first and then Support, after whatever the
		/// collection already holds. Nothing in it is cleared.
		/// </summary>
		public void ExampleLink(MenuItemCollection list)
		{
			var b1 = new BelviVo.UI.StatusButtonEx((s, e) => Helper.Open("https://wiki.tourplan.example/wiki/Benutzerhandbuch_ellarix_X")) { AllowedInitially = BelviVo.UI.StatusButtonEx.AllowedOnPlatform.Basic, Text = "Benutzerhandbuch" };
			var b2 = new BelviVo.UI.StatusButtonEx((s, e) => Helper.Open("https://www.tourplan.example/learn/videos.html")) { AllowedInitially = BelviVo.UI.StatusButtonEx.AllowedOnPlatform.Basic, Text = "Videos" };
			var b3 = new BelviVo.UI.StatusButtonEx((s, e) => Helper.Open("https://www.tourplan.example/learn/youtube-playlist.html")) { AllowedInitially = BelviVo.UI.StatusButtonEx.AllowedOnPlatform.Basic, Text = "YouTube-Playlist" };
			var b4 = new BelviVo.UI.StatusButtonEx((s, e) => Helper.Open("https://wiki.tourplan.example/wiki/FAQ_Touren")) { AllowedInitially = BelviVo.UI.StatusButtonEx.AllowedOnPlatform.Basic, Text = "FAQ-Touren" };
			var b5 = new BelviVo.UI.StatusButtonEx((s, e) => Helper.Open("https://wiki.tourplan.example/wiki/FAQ_Software")) { AllowedInitially = BelviVo.UI.StatusButtonEx.AllowedOnPlatform.Basic, Text = "FAQ-Software" };
			// The five link buttons go into this item in the order b1 to b5.
			var b7 = new BelviVo.UI.MainMenuItemEx { Text = "Information" };
			b7.Items.Add(b1, 0);
			b7.Items.Add(b2, 0);
			b7.Items.Add(b3, 0);
			b7.Items.Add(b4, 0);
			b7.Items.Add(b5, 0);
			// b8 and b12 only alias b7 and b11, so each name refers to the same menu object.
			var b8 = b7;
			var b10 = new BelviVo.UI.StatusButtonEx(async (s, e) =>
			{
				// Fallback address, used when the download below does not succeed.
				var landingpage = "https://www.tourplan.example/";
				var r = await LanraVia.HelperWeb.DownloadAsyncResult("https://portal.tourplan.example/Info/Support.txt");
				// On success the downloaded text is opened unchanged as the address. On any
				// failure the fallback stays.
				if (r.IsOk)
					landingpage = r.ResultAsString;
				Helper.Open(landingpage);

			})
			{ AllowedInitially = BelviVo.UI.StatusButtonEx.AllowedOnPlatform.Basic, Text = "Kundendienst" };
			var b11 = new BelviVo.UI.MainMenuItemEx { Text = "Support" };
			b11.Items.Add(b10, 0);
			var b12 = b11;
			list.Add(b8);
			list.Add(b12);
		}
	}
}
