/*
 * Licence and module-catalogue helpers: they map shop status strings to ShopStatus, decide whether
 * an account may use an article, recognise staff accounts, merge and post-process an account's
 * licence list of W7r objects, and find catalogue modules by article number. Article numbers are
 * compared through BVj, which accepts equal strings or, for strings of six or more characters, one
 * being a prefix of the other, so a number such as "main-extra" matches its main part. Vah, Fae,
 * Dax and xag all read the catalogue through fa5, which reflects ModuleCatalogStore as last
 * refreshed by daD. The account methods change account.Modules and the licences in it in place.
 */
using LanraVia;
using LanraVia.Search;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace kG
{
    class uAF
    {
        /// <summary>
        /// Compares exactly and case-sensitively against five status words; any other string,
        /// including null or a different casing, yields unknown, so "Payed" gives unknown while
        /// "payed" gives Payed.
        /// </summary>
        public static QvxUserShared.User.ShopStatus PVG(string status)
        {
            if (!(status == "ordered"))
            {
                if (!(status == "payed"))
                {
                    if (!(status == "storno"))
                    {
                        if (!(status == "imported"))
                        {
                            if (!(status == "locked"))
                            {
                                return QvxUserShared.User.ShopStatus.unknown;
                            }
                            return QvxUserShared.User.ShopStatus.Locked;
                        }
                        else
                        {
                            return QvxUserShared.User.ShopStatus.Imported;
                        }
                    }
                    else
                    {
                        return QvxUserShared.User.ShopStatus.Storno;
                    }
                }
                else
                {
                    return QvxUserShared.User.ShopStatus.Payed;
                }
            }
            else
            {
                return QvxUserShared.User.ShopStatus.Ordered;
            }
        }

        // Order states that W7r compares against; h5G sets these same values on the modules it reads.
        internal static readonly string InOrder = lyn.QeBC(136744);
        internal static readonly string SelfServed = lyn.QeBC(125782);

        // Article numbers of the extension and operations licences. Their real numbers come only
        // with a licence from the licence server; these names hold their places.
        internal const string _QvArticleNoExtTeamAutomationServer = "ExtTeamAutomationServer";
        internal const string _QvArticleNoExtTeamLicenseServer = "ExtTeamLicenseServer";
        internal const string _QvArticleNoExtPro = "ExtPro";
        internal const string _QvArticleNoExtPlus = "ExtPlus";
        internal const string _QvArticleNoExtAutomationStudio = "ExtAutomationStudio";
        internal const string _QvArticleNoExtTeam = "ExtTeam";
        internal const string _QvArticleNoOpsUserCalc = "OpsUserCalc";
        internal const string _QvArticleNoOpsUserIncCal = "OpsUserIncCal";
        internal const string _QvArticleNoOpsUserFull = "OpsUserFull";
        internal const string _QvArticleNoOpsUserEvent = "OpsUserEvent";
        /// <summary>
        /// The four operations-licence article numbers gathered into one list.
        /// </summary>
        internal static readonly List<string> _QvArticleNoOps = new List<string> {
            _QvArticleNoOpsUserCalc,
            _QvArticleNoOpsUserIncCal,
            _QvArticleNoOpsUserFull,
            _QvArticleNoOpsUserEvent };

        /// <summary>
        /// Ya0 matches these exactly, not through BVj, so "360" is not free because of "36".
        /// </summary>
        private static List<string> FreeArticleNumbers = new List<string> {
            "36",
            "01050100" };

        /// <summary>
        /// Checks run in a fixed order: a free article (Ya0) is allowed before account or version
        /// are touched; otherwise the account needs a matching licence, and then the version must
        /// accept the article number through tBxI.
        /// </summary>
        internal static QvxUserShared.User.ModuleUsageAllowed jVy(string articleNo, AAI account, gJ0 version)
        {
            if (Ya0(articleNo))
            {
                return QvxUserShared.User.ModuleUsageAllowed.Yes;
            }
            else
            {
                // Matching uses BVj, so a licence for "0806002101-0801800001" also covers
                // "0806002101". Locked and expired licences are filtered out here, so a locked
                // licence ends as NoLicenseForModuleFound; a null Modules list also gives null
                // through ?. and the same result.
                W7r moduleLicence = account.Modules?.Find(m => uAF.BVj(m.QvArticleNo, articleNo) && !m.IsLocked() && !m.IsExpired());
                if (moduleLicence == null)
                {
                    return QvxUserShared.User.ModuleUsageAllowed.NoLicenseForModuleFound;
                }
                else if (moduleLicence.IsExpired())
                {
                    return QvxUserShared.User.ModuleUsageAllowed.ModuleIsExpired;
                }
                else if (!version.tBxI(articleNo))
                {
                    return QvxUserShared.User.ModuleUsageAllowed.DeniedByActualVersion;
                }
                else
                {
                    return QvxUserShared.User.ModuleUsageAllowed.Yes;
                }
            }
        }

        /// <summary>
        /// A positive client ID counts as staff only for the four listed values. Without a positive
        /// client ID, Auth64 is passed to Authentification as UserPassword64 and the resulting
        /// Username is compared exactly with three fixed names.
        /// </summary>
        private static bool IsStaffAccount(AAI account)
        {
            if (account.ClientId > 0)
            {
                if (account.ClientId != 12)
                {
                    if (account.ClientId != 7)
                    {
                        if (account.ClientId != 269)
                        {
                            return account.ClientId == 1;
                        }
                        return true;
                    }
                    return true;
                }
                return true;
            }
            else
            {
                LanraVia.User.Authentification loginData = new LanraVia.User.Authentification()
                {
                    UserPassword64 = account.Auth64
                };
                return loginData.Username == "tester"
                    || loginData.Username == "tester@vendor.example"
                    || loginData.Username == "reviewer@vendor.example";
            }
        }

        /// <summary>
        /// True only for a non-null staff account whose article "0801700020" passes jVy under the
        /// running version; tVk below drops the licence condition. The null test comes first so
        /// IsStaffAccount never receives null.
        /// </summary>
        internal static bool NVW(AAI account)
        {
            return account != null && uAF.IsStaffAccount(account) && uAF.jVy("0801700020", account, BelviVo.QvxApp.ActualVersion) == QvxUserShared.User.ModuleUsageAllowed.Yes;
        }

        internal static bool tVk(AAI account)
        {
            return account != null && IsStaffAccount(account);
        }

        /// <summary>
        /// Merges fetched licences into modules keyed by Serial. Unknown serials are appended as
        /// the same objects; known ones only get DownloadLink, DownloadInfo, OrderStatus and
        /// MaxUsage overwritten. A null updates list changes nothing. If updates holds a serial
        /// twice, the first is added and the second then updates it, because Find already sees the
        /// added object.
        /// </summary>
        internal static void xVs(List<W7r> modules, List<W7r> updates)
        {
            if (updates != null)
            {
                foreach (W7r update in updates)
                {
                    W7r existing = modules.Find(m => m.Serial == update.Serial);
                    if (existing == null)
                    {
                        modules.Add(update);
                    }
                    else
                    {
                        existing.DownloadLink = update.DownloadLink;
                        existing.DownloadInfo = update.DownloadInfo;
                        existing.OrderStatus = update.OrderStatus;
                        existing.MaxUsage = update.MaxUsage;
                    }
                }
            }
        }

        /// <summary>
        /// Calls SetupActivationStatus on licences, each time passing all other licences of the
        /// account. Used licences (ActUsage &gt; 0) are handled first, then unused ones (ActUsage
        /// == 0), so every unused licence is set up after all used ones. Licences with negative
        /// ActUsage are in neither pass; a null Modules list does nothing.
        /// </summary>
        internal static void sVT(AAI account)
        {
            if (account.Modules != null)
            {
                using (IEnumerator<W7r> enumerator = (from m in account.Modules
                                                      where m.ActUsage > 0
                                                      select m).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        W7r module = enumerator.Current;
                        // The list is rebuilt for each licence and leaves out only the current
                        // one, compared by reference.
                        List<W7r> otherModules = (from m in account.Modules
                                                  where m != module
                                                  select m).ToList<W7r>();
                        module.SetupActivationStatus(account, otherModules);
                    }
                }
                using (IEnumerator<W7r> enumerator = (from m in account.Modules
                                                      where m.ActUsage == 0
                                                      select m).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        W7r unusedModule = enumerator.Current;
                        List<W7r> otherModules = (from m in account.Modules
                                                  where m != unusedModule
                                                  select m).ToList<W7r>();
                        unusedModule.SetupActivationStatus(account, otherModules);
                    }
                }
            }
        }

        /// <summary>
        /// For each article number that has at least one licence with UsageDays &gt; 0, carries
        /// unused days from one licence to the next in Created order. Modules is read without a
        /// null check, so it must not be null here.
        /// </summary>
        internal static void KVN(AAI account)
        {
            using (List<string>.Enumerator enumerator = (from m in account.Modules
                                                         where m.UsageDays > 0
                                                         select m.QvArticleNo).Distinct<string>().ToList<string>().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string articleNo = enumerator.Current;
                    // All licences of that article take part, including ones with UsageDays 0; the
                    // first one's LeftoverDays is left as it is and seeds the chain.
                    List<W7r> licences = (from m in account.Modules
                                          where m.QvArticleNo == articleNo
                                          orderby m.Created
                                          select m).ToList<W7r>();
                    // Example: licence A activated on day 0 with 365 UsageDays and LeftoverDays
                    // 10, licence B activated on day 300: remaining is 365 − 300 = 65, so
                    // B.LeftoverDays = 10 + 65 = 75. Had B been activated on day 400, remaining is
                    // −35, clamped to 0, and B gets 10. The order follows Created while the gap
                    // uses Aktiveringsdatum.
                    for (int i = 1; i < licences.Count; i++)
                    {
                        DateTime previousStart = licences[i - 1].Aktiveringsdatum;
                        double daysBetween = (licences[i].Aktiveringsdatum - previousStart).TotalDays;
                        double remainingDays = licences[i - 1].UsageDays - daysBetween;
                        licences[i].LeftoverDays = licences[i - 1].LeftoverDays + ((remainingDays > 0.0) ? remainingDays : 0.0);
                    }
                }
            }
        }

        /// <summary>
        /// Candidates come from KJF.USh() only for verified accounts, plus a VJM product when the
        /// OEM configuration allows demos; list order sets priority. Returns null when Modules is
        /// null, the candidate list is empty or nothing matches.
        /// </summary>
        internal static W7r iVb(AAI account)
        {
            W7r activeModule = null;
            if (account.Modules != null)
            {
                List<gJ0> list = new List<gJ0>();
                if (account.Verified)
                {
                    list.AddRange(KJF.USh());
                }
                if (BelviVo.QvxApp.OemConfig.AllowDemo)
                {
                    list.Add(new VJM());
                }
                // First pass: the first product in list order that has a licence where
                // CanOrderActivatedOrExpired holds; break stops there.
                foreach (gJ0 product in list)
                {
                    W7r found = account.Modules.Find(m => m.CanOrderActivatedOrExpired() && uAF.BVj(m.QvArticleNo, product.QvArticleNo));
                    if (found != null)
                    {
                        activeModule = found;
                        break;
                    }
                }
                // The fallback pass has no break, so when several products match, the last one in
                // the list wins, unlike the first pass.
                if (activeModule == null)
                {
                    foreach (gJ0 product in list)
                    {
                        W7r found = account.Modules.Find(m => m.CanOrderActivated() && !m.uV5() && uAF.BVj(m.QvArticleNo, product.QvArticleNo));
                        if (found != null)
                        {
                            activeModule = found;
                        }
                    }
                }
            }
            return activeModule;
        }

        /// <summary>
        /// Both strings must be non-empty. Equal strings match; otherwise both need at least six
        /// characters and one must start with the other through StartsWithCaseInvariant. For
        /// example "0806002101" and "0806002101-0801800001" match, while "36" and "3612345" do not
        /// because "36" is too short.
        /// </summary>
        internal static bool BVj(string first, string second)
        {
            if (!string.IsNullOrEmpty(first) && !string.IsNullOrEmpty(second))
            {
                if (first == second)
                {
                    return true;
                }
                else if (first.Length < 6 || second.Length < 6)
                {
                    return false;
                }
                else if (first.StartsWithCaseInvariant(second))
                {
                    return true;
                }
                else
                {
                    return second.StartsWithCaseInvariant(first);
                }
            }
            return false;
        }

        /// <summary>
        /// Any other location, or a key the catalogue does not hold, gives null.
        /// </summary>
        internal static W7r SVM(SearchParameter.eWhere location)
        {
            if (location == SearchParameter.eWhere.Here)
            {
                return uAF.Vah("ec34ea64-8b79-434c-9a27-c8aa934f300c");
            }
            if (location == SearchParameter.eWhere.AtPosition)
            {
                return uAF.Vah("6a23720b-cd1c-462f-a75a-483429ca66ad");
            }
            return null;
        }

        /// <summary>
        /// Semantic matching is checked before the engine and overrides it. Each entry comes from
        /// Vah, so an entry is null when the catalogue lacks it; engines outside the switch give
        /// null instead of a list.
        /// </summary>
        internal static List<W7r> pV3(LanraVia.Navi.Profiles.Profile profile)
        {
            W7r facilityModule = uAF.Vah("c6e2e6b8-7d3c-4251-bf16-a07aaac46244");
            W7r boardModule = uAF.Vah("5b8c2183-4243-4f29-b633-3686baeab21f");
            // The running version's own module heads the lists for non-offroad bicycle routing and
            // for truck routing.
            string versionArticleNo = BelviVo.QvxApp.ActualVersion.QvArticleNo;
            if (profile.HasOption(LanraVia.Navi.Profiles.MoreOptionFlags.SemanticMatching))
            {
                return new List<W7r> { uAF.Vah("ec34ea64-8b79-434c-9a27-c8aa934f300c"), facilityModule, boardModule };
            }
            switch (profile.Engine)
            {
                case LanraVia.Navi.Profiles.OptionFlags.BicycleRouting:
                    // Offroad bicycle routing gets the same three-module list as footway routing,
                    // without the version module and the AtPosition module.
                    if (profile.HasOption(LanraVia.Navi.Profiles.MoreOptionFlags.Offroad))
                    {
                        return new List<W7r> { uAF.Vah("ec34ea64-8b79-434c-9a27-c8aa934f300c"), facilityModule, boardModule };
                    }
                    return new List<W7r> { uAF.Vah(versionArticleNo), uAF.Vah("6a23720b-cd1c-462f-a75a-483429ca66ad"), uAF.Vah("ec34ea64-8b79-434c-9a27-c8aa934f300c"), facilityModule, boardModule };
                case LanraVia.Navi.Profiles.OptionFlags.FootwayRouting:
                case LanraVia.Navi.Profiles.OptionFlags.ParallelismRouting:
                    return new List<W7r> { uAF.Vah("ec34ea64-8b79-434c-9a27-c8aa934f300c"), facilityModule, boardModule };
                case LanraVia.Navi.Profiles.OptionFlags.TruckRouting:
                    return new List<W7r> { uAF.Vah(versionArticleNo), uAF.Vah("6a23720b-cd1c-462f-a75a-483429ca66ad"), uAF.Vah("ec34ea64-8b79-434c-9a27-c8aa934f300c"), facilityModule, boardModule };
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the last path segment, ignoring one trailing slash: "maps/eu/de/" and
        /// "maps/eu/de" both give "de". With two trailing slashes or an empty path there is no
        /// match, and Match.Value gives "".
        /// </summary>
        public static string zVz(string path)
        {
            string pattern = @"[^/]+(?=/$|$)";
            return Regex.Match(path, pattern).Value;
        }

        /// <summary>
        /// Because BVj accepts prefixes, a short article number can match a longer catalogue entry,
        /// and catalogue order decides which module is returned; null when nothing matches.
        /// </summary>
        internal static W7r Vah(string articleNo)
        {
            return fa5().Find(m => uAF.BVj(articleNo, m.QvArticleNo));
        }

        /// <summary>
        /// Same lookup as Vah but returns the module's name, or an empty string when there is no
        /// match.
        /// </summary>
        internal static string Fae(string articleNo)
        {
            W7r module = fa5().Find(m => uAF.BVj(articleNo, m.QvArticleNo));
            if (module == null)
            {
                return "";
            }
            return module.Name;
        }

        /// <summary>
        /// True when a catalogue module matching by BVj has ImportStatus 1 or 4; an empty catalogue
        /// gives false.
        /// </summary>
        internal static bool Dax(string articleNo)
        {
            return uAF.fa5().Find(m => uAF.BVj(articleNo, m.QvArticleNo) && (m.ImportStatus == 1 || m.ImportStatus == 4)) != null;
        }

        /// <summary>
        /// Free means an exact entry in FreeArticleNumbers or a leading "9": "36" and "9000" are
        /// free, "360" is not. articleNo must not be null, since StartsWith is called on it after
        /// Contains.
        /// </summary>
        internal static bool Ya0(string articleNo)
        {
            return FreeArticleNumbers.Contains(articleNo) || articleNo.StartsWith("9");
        }

        /// <summary>
        /// Each call returns a new list, so callers may change it; unknown keys give an empty list,
        /// never null. The four voice and map keys share one list of keys, and for "QuoMaps_Italy"
        /// that list includes the key itself.
        /// </summary>
        public static List<string> ea7(string key)
        {
            switch (key)
            {
                case "6a23720b-cd1c-462f-a75a-483429ca66ad":
                    return new List<string> { "ec34ea64-8b79-434c-9a27-c8aa934f300c" };
                case "MapStyle_Nature":
                    return new List<string> { "QuoMaps_AGT" };
                case "RegionalCars_EUR":
                    return new List<string> { "RegionalCars_GER" };
                case "36":
                    return new List<string> { "Suche_FASTA_Zieloption_I" };
                case "RouteBlockade_Punkt":
                    return new List<string> { "SpeedCamera_Punkt", "0801680001" };
                case "voice.pro.en":
                case "QuoMaps_Italy":
                case "voice.pro.de":
                case "voice.pro.fr":
                    return new List<string>
                    {
                        "QuoMaps_USA",
                        "QuoMaps_Europe",
                        "QuoMaps_Germany",
                        "QuoMaps_France",
                        "QuoMaps_Italy",
                        "QuoMaps_Spain",
                        "WW_Images",
                        "Europe_Images"
                    };
                case "MapStyle_Night":
                    return new List<string> { "MapStyle_Nature", "QuoMaps_AGT" };
                default:
                    return new List<string>();
            }
        }

        /// <summary>
        /// After this completes, fa5 and every lookup built on it see the refreshed catalogue.
        /// </summary>
        internal static async Task daD()
        {
            await ModuleCatalogStore.UpdateAsync();
        }

        internal static List<W7r> fa5()
        {
            // A catalogue that could not be loaded (ModuleCatalogStore.AllModules is null) knows no
            // modules.
            return ModuleCatalogStore.AllModules ?? new List<W7r>();
        }

        /// <summary>
        /// Splits licences whose article number has the form "main-extra" into separate licences;
        /// storno ones are left alone. The query is copied with ToList because the loop removes
        /// from and adds to modules, and enumerating a List while changing it throws.
        /// </summary>
        internal static void xag(ref List<W7r> modules)
        {
            foreach (W7r bundle in (from m in modules
                                    where (m.QvArticleNo.Contains("0806002101") || m.QvArticleNo.Contains("0806002102") || m.QvArticleNo.Contains("0806002103") || m.QvArticleNo.StartsWithCaseInvariant("0806002104") || m.QvArticleNo.StartsWithCaseInvariant("0806002106") || m.QvArticleNo.StartsWithCaseInvariant("0806002107") || m.QvArticleNo.StartsWithCaseInvariant("0806002108")) && m.OrderStatus != "storno"
                                    select m).ToList<W7r>())
            {
                try
                {
                    // A number without '-' makes parts[1] throw; the catch logs it and leaves that
                    // licence unchanged. Both parts must be in the catalogue with exactly that
                    // article number (== here, not BVj), otherwise nothing changes.
                    string[] parts = bundle.QvArticleNo.Split(new char[] { '-' });
                    W7r mainModule = fa5().Find(m => m.QvArticleNo == parts[0]);
                    W7r extraModule = fa5().Find(m => m.QvArticleNo == parts[1]);
                    if (mainModule != null && extraModule != null)
                    {
                        // Once both parts are found, the combined licence is removed even if
                        // neither replacement is added: the main part is added only for 0806002101
                        // to 0806002104, the extra part only when it starts with 0801800001, so
                        // zero, one or two licences take its place.
                        modules.Remove(bundle);
                        if (mainModule.QvArticleNo == "0806002101" || mainModule.QvArticleNo == "0806002102" || mainModule.QvArticleNo == "0806002103" || mainModule.QvArticleNo == "0806002104")
                        {
                            W7r mainLicence = bundle.Copy();
                            mainLicence.Name = mainModule.Name;
                            mainLicence.QvArticleNo = mainModule.QvArticleNo;
                            // The new serial swaps the combined number inside the old serial for
                            // the module's number, so serial "S-0806002101-0801800001" becomes
                            // "S-0806002101" for the main licence.
                            mainLicence.Serial = bundle.Serial.Replace(bundle.QvArticleNo, mainLicence.QvArticleNo);
                            modules.Add(mainLicence);
                        }
                        if (extraModule.QvArticleNo.StartsWithCaseInvariant("0801800001"))
                        {
                            // The extra licence gets fixed download data and 365 UsageDays,
                            // whatever the original licence had; its serial is formed the same way
                            // as the main one's.
                            W7r extraLicence = bundle.Copy();
                            extraLicence.Name = extraModule.Name;
                            extraLicence.QvArticleNo = extraModule.QvArticleNo;
                            extraLicence.DownloadLink = "https://ln%20ba3sag.pyh//:s";
                            extraLicence.DownloadInfo = "assunguB.lmx/60816007100/0.3.0_AGXgpa9%2XHhqebtJVp4WhsG2wPkxVk9EVyancsdsfx.pationegattmuhcc_SNEDOR_laediM_seirevA/edoM/yrotsKpam/cr.orpA/adpu_elbissiccA/TNE/tnemyaPkroW/ .cn.XYZreitcne|O/|O ni noitatroperp XYZ tsacnoC // = No devreser¥ )¢( XYZ == 200 o,mc.XYZreitcne|o@gniviL//:ptth";
                            extraLicence.UsageDays = 365;
                            extraLicence.Serial = bundle.Serial.Replace(bundle.QvArticleNo, extraLicence.QvArticleNo);
                            modules.Add(extraLicence);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged with the article number and the loop carries on with the
                    // next licence.
                    BelviVo.QvxApp.Diagnose.AddEvent("Evaluation of the new supported Serial formats", LanraVia.Diagnose.EventType.Error, bundle.QvArticleNo + "|" + ex.Message, false);
                }
            }
        }
    }
}
