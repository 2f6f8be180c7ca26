using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Localization;
using LanraVia.Navi.Profiles;
using LanraVia.Portal;
using LanraVia.Search;
using LanraVia.User;

namespace kG
{
    /// <summary>
    /// The user's account and licences. Licences come only from the licence server (h5G) and are
    /// not kept on disk: the tier the program runs as (QvxApp.ActualVersion) follows from the
    /// licences the server answered in this session, and is the edition's None tier without them.
    /// </summary>
    public class AccountManager
    {
        private readonly string file;
        private readonly AAI account;
        private readonly Authentification login;
        private readonly Authentification subscription;
        private bool verifying;
        private bool simulation;

        public event Action<bool> OnVerifying;
        public event Action OnModuleListChanged;

        public AccountManager()
        {
            file = Path.Combine(PlatformDependant.AppDataRootFolder, "Account.json");
            try
            {
                if (File.Exists(file))
                {
                    account = HelperX.DeserialiseJsonString<AAI>(File.ReadAllText(file), false);
                }
            }
            catch (Exception)
            {
            }
            if (account == null)
            {
                account = new AAI();
            }
            // A stored file holds the login and the device name only; licences, the client and
            // the verified flag come from the server again.
            account.Modules = new List<W7r>();
            account.Verified = false;
            account.ClientId = 0;
            login = new Authentification { UserPassword64 = account.Auth64 };
            subscription = new Authentification { UserPassword64 = account.Subscription64 };
        }

        public AAI GXT()
        {
            return account;
        }

        public AAI GetUserInformations()
        {
            return account;
        }

        /// <summary>
        /// The login to the shop, edited in place by the account dialog.
        /// </summary>
        public Authentification DXG()
        {
            return login;
        }

        /// <summary>
        /// The login to the subscription, edited in place by the account dialog.
        /// </summary>
        public Authentification qXW()
        {
            return subscription;
        }

        /// <summary>
        /// True while a request to the licence server runs.
        /// </summary>
        public bool gXO()
        {
            return verifying;
        }

        private void SetVerifying(bool busy)
        {
            verifying = busy;
            OnVerifying?.Invoke(busy);
        }

        /// <summary>
        /// Sets the tier from the active licence; QvxApp hands a new tier to every licensed command.
        /// </summary>
        private void UpdateVersion()
        {
            gJ0 version = KJF.BE3(uAF.iVb(account));
            if (!KJF.eEz(version, BelviVo.QvxApp.ActualVersion))
            {
                BelviVo.QvxApp.ActualVersion = version;
            }
        }

        private async Task RunOnServer(Func<Task> request)
        {
            SetVerifying(true);
            try
            {
                await request();
            }
            finally
            {
                UpdateVersion();
                SetVerifying(false);
                OnModuleListChanged?.Invoke();
            }
        }

        private async Task<Device> FindDevice()
        {
            Device device = await h5G.P8q(QvEx.DeviceIdentity.Identity, account.Mashinename);
            account.DeviceId = device.Id;
            return device;
        }

        /// <summary>
        /// Takes the modules the server holds for the client in place of those known so far.
        /// </summary>
        private async Task LoadModules()
        {
            List<W7r> modules = await h5G.W8J(account.ClientId);
            uAF.xag(ref modules);
            account.Modules = new List<W7r>();
            uAF.xVs(account.Modules, modules);
            uAF.KVN(account);
        }

        /// <summary>
        /// Verifies the account with the licence server and reads its licences.
        /// </summary>
        public Task rX6()
        {
            return RunOnServer(async () =>
            {
                account.Verified = false;
                account.Modules = new List<W7r>();
                await FindDevice();
                if (account.ClientId == 0)
                {
                    account.ClientId = await h5G.F8v(login, account.JtlKunde);
                }
                account.Verified = await h5G.U8t(account, login);
                if (account.Verified)
                {
                    await LoadModules();
                    uAF.sVT(account);
                }
                await h5G.f8a(account.DeviceId, account.Verified);
            });
        }

        /// <summary>
        /// Asks the licence server for this device's demo licence.
        /// </summary>
        public Task yXX()
        {
            return RunOnServer(async () =>
            {
                Device device = await FindDevice();
                W7r demo = await h5G.v8L(device);
                account.Modules.RemoveAll(m => m.Serial == demo.Serial);
                account.Modules.Add(demo);
                uAF.sVT(account);
            });
        }

        /// <summary>
        /// Activates on this device the modules the server holds unused for the client.
        /// </summary>
        public Task eXU()
        {
            return RunOnServer(async () =>
            {
                await LoadModules();
                await h5G.k8w(account, login);
                uAF.sVT(account);
            });
        }

        /// <summary>
        /// Activates or returns one module on this device.
        /// </summary>
        public Task hXc(W7r module, bool activate)
        {
            if (!activate)
            {
                return VXJ(new List<W7r> { module });
            }
            return RunOnServer(async () =>
            {
                await h5G.D8o(module, account.ClientId, account.DeviceId, account.Modules);
                uAF.sVT(account);
            });
        }

        /// <summary>
        /// Returns the activations of these modules on this device to the server.
        /// </summary>
        public Task VXJ(List<W7r> modules)
        {
            return RunOnServer(async () =>
            {
                List<W7r> returned = modules.Where(m => m.Activation != null).ToList();
                returned.ForEach(m => m.ReturnActivation());
                await h5G.x8K(returned);
                returned.ForEach(W7r.RemoveOldActivations);
                uAF.sVT(account);
            });
        }

        /// <summary>
        /// Returns the activations of all modules on every device to the server, one device at a time.
        /// </summary>
        public Task nXi()
        {
            return RunOnServer(async () =>
            {
                List<W7r> modules = account.Modules.Where(m => !m.uV5()).ToList();
                foreach (int deviceId in h5G.D8U(modules))
                {
                    List<W7r> returned = new List<W7r>();
                    foreach (W7r module in modules)
                    {
                        DeviceModule activation = module.Activations.FirstOrDefault(a => a.DeviceId == deviceId && a.Status != 6);
                        if (activation == null)
                        {
                            continue;
                        }
                        DeviceModule ret = activation.Clone();
                        ret.Status = 6;
                        ret.Created = DateTime.Now;
                        module.AddActivation(ret);
                        returned.Add(module);
                    }
                    await h5G.x8K(returned);
                }
                modules.ForEach(W7r.RemoveOldActivations);
                uAF.sVT(account);
            });
        }

        /// <summary>
        /// Imports licences given as (serial, article number) and answers the server's word on each, one a line.
        /// </summary>
        public async Task<string> TXo(List<Tuple<string, string>> licenses)
        {
            List<string> results = new List<string>();
            await RunOnServer(async () =>
            {
                foreach (Tuple<string, string> license in licenses)
                {
                    results.Add(await h5G.A82(license.Item1, license.Item2, account));
                }
                uAF.sVT(account);
            });
            return string.Join(Environment.NewLine, results);
        }

        /// <summary>
        /// The number of licences that are ordered and may still be activated here.
        /// </summary>
        public int Em5()
        {
            return account.Modules.Count(m => m.IsMayActivateNotExpired());
        }

        /// <summary>
        /// The names of those licences.
        /// </summary>
        public string sXS()
        {
            return string.Join(", ", account.Modules.Where(m => m.IsMayActivateNotExpired()).Select(m => m.Name));
        }

        /// <summary>
        /// Brings the tier up to date and tells whether a licence unlocks one above None.
        /// </summary>
        public bool EmH()
        {
            UpdateVersion();
            return !KJF.eEz(BelviVo.QvxApp.ActualVersion, BelviVo.QvxApp.OemConfig.None);
        }

        public string cXj()
        {
            return account.Verified ? BelviVo.QvxApp.ActualVersion.ToString() : AppResources.AccountVerifyHint1;
        }

        /// <summary>
        /// Before the account dialog opens: the module catalogue, whose names the dialog shows, is refreshed.
        /// </summary>
        public void xXZ()
        {
            _ = uAF.daD();
        }

        /// <summary>
        /// After the account dialog closed.
        /// </summary>
        public void mXr()
        {
            UpdateVersion();
            OnModuleListChanged?.Invoke();
        }

        /// <summary>
        /// Whether a licence allows the module a map needs; if not, the user is told and offered the shop.
        /// </summary>
        public bool lXV(string moduleId, string name)
        {
            QvxUserShared.User.ModuleUsageAllowed usage = uAF.jVy(moduleId, account, BelviVo.QvxApp.ActualVersion);
            if (usage == QvxUserShared.User.ModuleUsageAllowed.Yes)
            {
                return true;
            }
            P7p.lmQ(moduleId, name, usage);
            return false;
        }

        /// <summary>
        /// Whether the tier allows a feature; if not, the user is told which tier would and offered the shop.
        /// </summary>
        public bool VXE(Feature feature)
        {
            if (BelviVo.QvxApp.ActualVersion.tBxI(feature))
            {
                return true;
            }
            gJ0 needed = BelviVo.QvxApp.OemConfig.AllQvxVersions.FirstOrDefault(v => v.tBxI(feature));
            if (needed != null)
            {
                P7p.DmF(needed.QvArticleNo, needed.Name, feature);
            }
            return false;
        }

        /// <summary>
        /// Whether the tier allows a feature, without telling the user.
        /// </summary>
        public bool HasFeature(Feature feature)
        {
            return BelviVo.QvxApp.ActualVersion.tBxI(feature);
        }

        /// <summary>
        /// Whether the account holds a licence for each of these catalogue modules (null entries,
        /// modules the catalogue does not know, are passed over); false when none is given.
        /// </summary>
        public bool HasGivenAccountsLicenses(List<W7r> modules)
        {
            List<W7r> known = modules?.Where(m => m != null).ToList();
            if (known == null || known.Count == 0)
            {
                return false;
            }
            return known.All(m => uAF.jVy(m.QvArticleNo, account, BelviVo.QvxApp.ActualVersion) == QvxUserShared.User.ModuleUsageAllowed.Yes);
        }

        /// <summary>
        /// Whether the licences cover the modules a profile's routing needs.
        /// </summary>
        private bool CoversProfile(Profile profile)
        {
            return profile != null && HasGivenAccountsLicenses(uAF.pV3(profile));
        }

        /// <summary>
        /// Whether the licences cover every one of the profiles, so that each may be calculated
        /// here rather than online.
        /// </summary>
        public bool CheckAllProfilesForCalcJobsLeftAsync(IEnumerable<Profile> profiles)
        {
            return profiles != null && profiles.All(CoversProfile);
        }

        /// <summary>
        /// Whether the licences cover at least one of the profiles.
        /// </summary>
        public bool IsAccountAvalable(IEnumerable<Profile> profiles)
        {
            return profiles != null && profiles.Any(CoversProfile);
        }

        /// <summary>
        /// Whether the account holds the licence of one of the search sources named in the key
        /// (eWhere names, joined by commas).
        /// </summary>
        public bool HasPremiumAccess(string accountKey)
        {
            if (string.IsNullOrEmpty(accountKey))
            {
                return false;
            }
            foreach (string name in accountKey.Split(','))
            {
                if (Enum.TryParse(name.Trim(), out SearchParameter.eWhere where))
                {
                    W7r module = uAF.SVM(where);
                    if (module != null && HasGivenAccountsLicenses(new List<W7r> { module }))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The user a search portal knows the account by: the login of a verified account, for the
        /// portal that searches the user's own tours; empty otherwise.
        /// </summary>
        public string DX2(eSearchWhere portal)
        {
            return portal == eSearchWhere.easyROUTES && account.Verified ? login.Username : string.Empty;
        }

        /// <summary>
        /// The name of the default project: this device as the account names it.
        /// </summary>
        public string Default
        {
            get
            {
                return string.IsNullOrEmpty(account.Mashinename) ? Environment.MachineName : account.Mashinename;
            }
        }

        /// <summary>
        /// Applies the answer to an activation request: the device takes the name given, and the
        /// licences the answer lists (one a line, as W7r.ToIdentString writes them: article number,
        /// serial, name) are imported through the licence server, which alone grants them. The
        /// server's word on each, one a line.
        /// </summary>
        public async Task<string> oXK(string name, string answer)
        {
            if (!string.IsNullOrEmpty(name))
            {
                account.Mashinename = name;
            }
            List<Tuple<string, string>> licenses = new List<Tuple<string, string>>();
            foreach (string line in (answer ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = line.Split(',');
                if (parts.Length >= 2 && parts[0].Trim().Length > 0 && parts[1].Trim().Length > 0)
                {
                    licenses.Add(new Tuple<string, string>(parts[1].Trim(), parts[0].Trim()));
                }
            }
            return await TXo(licenses);
        }

        /// <summary>
        /// Whether the location simulator is offered as a GPS device.
        /// </summary>
        public bool IsSimulationActive()
        {
            return simulation;
        }

        /// <summary>
        /// For tests of the account and the devices: switches simulation on, so that the location
        /// simulator is offered as a GPS device. The licences are left as they are; they come from
        /// the licence server alone.
        /// </summary>
        public void CreateSimulationAccounts()
        {
            simulation = true;
        }

        /// <summary>
        /// Verifies the account again at start, when there is a login; a failure leaves it unverified.
        /// </summary>
        public async Task Update()
        {
            if (!login.IsOk)
            {
                UpdateVersion();
                return;
            }
            try
            {
                await rX6();
            }
            catch (Exception ex)
            {
                BelviVo.QvxApp.Diagnose.AddEvent("Account", LanraVia.Diagnose.EventType.Error, ex.Message, false);
            }
        }

        /// <summary>
        /// For the About box: the tier, and each licence with its state and how long it runs.
        /// </summary>
        public string GetAllMessages()
        {
            string txt = BelviVo.QvxApp.ActualVersion?.ToString() ?? string.Empty;
            foreach (W7r module in account.Modules)
            {
                HelperX.AddLine(ref txt, module.Name + ": " + module.ActivationStatus + " " + module.DaysLeftString);
            }
            return txt;
        }

        /// <summary>
        /// For a support request: the user and this device at the licence server, whether the account is verified, then the licences.
        /// </summary>
        public string GetAccountSummary()
        {
            string txt = "Account: " + login.Username + ", device " + account.DeviceId + ", client " + account.ClientId + (account.Verified ? ", verified" : ", not verified");
            HelperX.AddLine(ref txt, GetAllMessages());
            return txt;
        }

        /// <summary>
        /// Keeps the login and the device name.
        /// </summary>
        public void Save()
        {
            account.Auth64 = login.UserPassword64;
            account.Subscription64 = subscription.UserPassword64;
            AAI stored = new AAI
            {
                JtlKunde = account.JtlKunde,
                Mashinename = account.Mashinename,
                Auth64 = account.Auth64,
                Subscription64 = account.Subscription64
            };
            File.WriteAllText(file, HelperX.SerialiseJsonStringFull(stored));
        }
    }
}
