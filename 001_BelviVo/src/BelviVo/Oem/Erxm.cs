/*
 * Supplies a second configuration that uses the same names, icon, folder and links as Erx, but
 * handles licensing differently: it offers variants without a trial, plus a trial key and a store
 * product id. The constructor fills the get-only properties and also registers routing service
 * keys as a side effect. The update addresses, map layers and previous setups are never assigned,
 * so those properties read null. ExampleLink adds nothing.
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
using BelviVo.UI.Map;
using System;
using System.Collections.Generic;

namespace BelviVo.Oem
{
	public class Erxm : Oems.OemBase
	{
		public Erxm()
		{
			None = new Qvxs.NoneNoTrial();
			AllQvxVersions =
				new List<Qvxs.Qvx>()
				{
					new Qvxs.NoTrialMapsNoPoiWithMaps(),
					new Qvxs.NoTrialMapsNoPoi()
				};

			// TrialKey and ShopProductIds are set only here; Erx has no counterpart for either.
			TrialKey = "TRIAL_KEY_PLACEHOLDER";
			ShopProductIds = new string[] { "ellarix.ellarix_x" };

			WikiBase = "https://wiki.tourplan.example/wiki/Ellarix_X_Hauptseite";
			Homepage = "https://portal.tourplan.example/";
			Icon = "ERX";
			RootFolder = "ERX";
			AppName = "ellaRix X";
			ShopName = "ellarix";
			ShopRenewalCoupon = "ellarixX";
			Impressum = "IMPRESSUM_ID_PLACEHOLDER_1";

			StandardDbs = new List<DbType>();
			StandardDbs.Add(DbType.GoOutsideDb);
			StandardDbs.Add(DbType.RoadsDb);

			MaxCountDbs = 3;

			DefaultSearchParameter = SearchParameter.JustSmart;

			// AppName is read by this call, so its assignment above has to stay before it.
			NaviGraphhopper.SetApiKey(NaviGraphhopper.eApiKey.ellaRix_X, true, AppName);
			NaviBing.SetApiKey("", true);
		}


		public Qvxs.Qvx None { get; }
		public List<Qvxs.Qvx> AllQvxVersions { get; }
		/// <summary>
		/// Returns a new trial variant on each read. It is separate from the objects in
		/// AllQvxVersions and from None.
		/// </summary>
		public Qvxs.Qvx TrialVersion => new Qvxs.Trial();
		public string TrialKey { get; }
		public LanraVia.Packages.QvFiles.Server GetAccountServer(LanraVia.User.Authentification authentification) => SvcObjects.Provider.GetAccountServer(authentification);
		public string[] ShopProductIds { get; }
		/// <summary>
		/// UpdateXml and UpdateTxt are never assigned in this class, so they read null.
		/// </summary>
		public string UpdateXml { get; }
		public string UpdateTxt { get; }

		public string WikiBase { get; }
		public string Homepage { get; }

		/// <summary>
		/// These three are never assigned, so they always read false.
		/// </summary>
		public bool AllowDemo { get; }
		public bool FullAccountDialog { get; }
		public bool ShowControlsNotAllowed { get; }
		public string Icon { get; }
		public string RootFolder { get; }
		public string AppName { get; }
		public string ShopName { get; }
		/// <summary>
		/// The country argument is ignored, and the result is an empty string for any input.
		/// </summary>
		public string GetRoutingProfileSubscriptionProductId(string country) => "";
		public string ShopWelcome => string.Format(AppResources.AccountWelcomeNoDemoNoMaps, ShopName);
		public string ShopRenewalCoupon { get; }
		public string Impressum { get; }

		public List<DbType> StandardDbs { get; }

		public int MaxCountDbs { get; }
		public void GetMaxCountMap(LanraVia.Db.ViewModel vm, bool myMap, out String sMax) => MaxCountMaps.GetMaxCountMap(vm, myMap, out sMax);

		/// <summary>
		/// A fresh list is built on every read, so changes made by a caller are not kept.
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
		/// Differs from Erx: Short takes the place of TerrainHeightProfile among the OR-combined
		/// flags.
		/// </summary>
		public Profile DefaultRoutingProfile => new Profile(OptionFlags.ByFoot | OptionFlags.Short | OptionFlags.NoCongestion);

		public string GetTourenPortalUser => "mngmnt@tourplan.example";
		public SearchParameter DefaultSearchParameter { get; }

		public string InstallDownloadPath => "https://download.tourplan.example/ellarixxinstaller/";
		public string InstallerMac => "ellarix_x_installer.pkg";
		public string InstallerWin => "ellarix_X_installer_x64.msi";
		public string PrivacyLink => "https://www.tourplan.example/privacy/ERX-datenschutz.html";

		/// <summary>
		/// Maps and AllPreviousSetups are never assigned, so readers get null rather than an empty
		/// list.
		/// </summary>
		public List<IMarkEx> Maps { get; }

		public List<OemBase.Release> AllPreviousSetups { get; }

		/// <summary>
		/// Leaves list unchanged, so no help or support submenus are added for this configuration.
		/// </summary>
		public void ExampleLink(MenuItemCollection list)
		{
		}

	}
}
