/*
 * Registers customers, devices and licensed modules with a remote web service, and records which
 * device each module is activated on. Every server call goes through one of four request helpers:
 * w8E returns raw text, W8S returns an integer id, Query<T> deserialises JSON, and
 * FindDeviceRecord builds its own request. The first three post a query name, the escaped JSON
 * payload and ServiceKey. A82 drives activation by serial number. It checks the modules already
 * held in personaldata, looks the serial up on the server, creates activations through D8o and
 * adds the module to personaldata.Modules. A82 and k8w use personaldata.ClientId, which U8t fills
 * by creating a customer when it is still 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia;

namespace kG
{
    internal class h5G
    {
        /// <summary>
        /// ServiceKey is sent as the last format argument of every request, so each request helper
        /// and FindDeviceRecord depend on it.
        /// </summary>
        static string ServiceKey = lyn.QeBC(137724);

        static string ReservedKey = lyn.QeBC(137798);

        /// <summary>
        /// Returns 0 without any server call when auth is not ok. Otherwise it returns the id of
        /// the customer matched by JtlKunde, or 0 when the server has no match.
        /// </summary>
        internal static async System.Threading.Tasks.Task<int> F8v(LanraVia.User.Authentification auth, int jtlkunde)
        {
            if (!auth.IsOk)
                return 0;
            int num = await h5G.FindClientId(new Customer { JtlKunde = jtlkunde });
            return num;
        }

        private static async System.Threading.Tasks.Task<int> CreateClient(Customer client)
        {
            string jsonstring = LanraVia.HelperX.SerialiseJsonStringFull<Customer>(client);
            // W8S yields the new record id, or 0 when the request itself failed.
            int val = await h5G.W8S(lyn.QeBC(179512), jsonstring);
            return val;
        }

        private static async System.Threading.Tasks.Task<int> FindClientId(Customer client)
        {
            string jsonstring = LanraVia.HelperX.SerialiseJsonStringFull<Customer>(client);
            Customer ret = await h5G.Query<Customer>(lyn.QeBC(179620), jsonstring);
            // Query gives null when the server answers with its empty marker, and that null
            // becomes id 0 here.
            int num = ret == null ? 0 : ret.Id;
            return num;
        }

        /// <summary>
        /// Returns true at once when a client id already exists. A JtlKunde of 0 or less returns
        /// false and creates nothing. Otherwise a customer is created with the username as Email,
        /// and the result is true only when the server returned a positive id. Server error text
        /// surfaces as an exception from W8S.
        /// </summary>
        internal static async System.Threading.Tasks.Task<bool> U8t(AAI personaldata, LanraVia.User.Authentification auth)
        {
            if (personaldata.ClientId != 0)
                return true;
            if (personaldata.JtlKunde <= 0)
                return false;
            personaldata.ClientId = await h5G.CreateClient(new Customer
            {
                JtlKunde = personaldata.JtlKunde,
                Email = auth.Username
            });
            return personaldata.ClientId > 0;
        }

        /// <summary>
        /// D8o creates activations only for modules in the Unused state. personaldata is saved
        /// through uAF.sVT once after each successful activation, not once at the end.
        /// </summary>
        internal static async System.Threading.Tasks.Task k8w(AAI personaldata, LanraVia.User.Authentification auth)
        {
            foreach (W7r module in personaldata.Modules)
                if (await h5G.D8o(module, personaldata.ClientId, personaldata.DeviceId, personaldata.Modules))
                    uAF.sVT(personaldata);
        }

        /// <summary>
        /// Returns a formatted status text for activating the module with this serial and article
        /// number. personaldata.Modules is updated in place when a module is taken on.
        /// </summary>
        internal static async System.Threading.Tasks.Task<string> A82(
          string serialno,
          string qvarticleno,
          AAI personaldata)
        {
            // This one article number gets a fixed reply before any module lookup or server call.
            if (qvarticleno == lyn.QeBC(179128))
                return lyn.QeBC(179144);

            // Running and Activated statuses use a format with article number and status only.
            // Every other status also includes the serial number.
            Func<QvxUserShared.User.ModuleActivationStatus, string> formatStatus = (QvxUserShared.User.ModuleActivationStatus s) =>
            {
                switch (s)
                {
                    case QvxUserShared.User.ModuleActivationStatus.ActiviationRunning:
                    case QvxUserShared.User.ModuleActivationStatus.Activated:
                        return string.Format(lyn.QeBC(179078), qvarticleno, s.ToString());
                }
                return string.Format(lyn.QeBC(179098), qvarticleno, s.ToString(), serialno);
            };

            // A module already held with the same serial is reported with its stored status,
            // without contacting the server.
            W7r existing = personaldata.Modules?.FirstOrDefault<W7r>((W7r m) => m.Serial == serialno);

            if (existing != null)
                return formatStatus(existing.ActivationStatus);

            // When uAF.Ya0 accepts the article number, Activated is reported without looking up
            // the serial.
            if (uAF.Ya0(qvarticleno))
                return formatStatus(QvxUserShared.User.ModuleActivationStatus.Activated);

            W7r module = await h5G.FindModuleBySerial(serialno);

            if (module == null)
                return formatStatus(QvxUserShared.User.ModuleActivationStatus.ErrorUnknownSerialNo);

            // The article number stored on the server for this serial must match the requested one
            // according to uAF.BVj.
            if (!uAF.BVj(module.QvArticleNo, qvarticleno))
                return formatStatus(QvxUserShared.User.ModuleActivationStatus.ErrorArticleNoMismatch);

            module.FixLicenses();
            // Any activation the server already holds for this module, client and device is
            // attached first. personaldata is then saved before the status is examined below.
            await h5G.RequestActivation(module, personaldata.ClientId, personaldata.DeviceId);
            module.OrderStatus = lyn.QeBC(136744);
            uAF.sVT(personaldata);

            // For an Unused module, D8o creates the device activation. If saving it fails, the
            // module is not added and ErrorDb is reported.
            if (module.ActivationStatus == QvxUserShared.User.ModuleActivationStatus.Unused)
            {
                bool flag = await h5G.D8o(module, personaldata.ClientId, personaldata.DeviceId, personaldata.Modules);

                if (flag)
                {
                    personaldata.Modules.Add(module);
                    return formatStatus(QvxUserShared.User.ModuleActivationStatus.Activated);
                }

                return formatStatus(QvxUserShared.User.ModuleActivationStatus.ErrorDb);
            }

            // Available or Useless modules are saved again under this client and added to the
            // list, without a new activation. Any other status is only reported.
            if (module.ActivationStatus == QvxUserShared.User.ModuleActivationStatus.Available || module.ActivationStatus == QvxUserShared.User.ModuleActivationStatus.Useless)
            {
                module.ClientId = personaldata.ClientId;
                module.Id = await h5G.f8X(module);
                personaldata.Modules.Add(module);
            }

            return formatStatus(module.ActivationStatus);
        }

        /// <summary>
        /// Makes two requests: the client's modules, then the activations of all their ids joined
        /// into one query. Each module receives only the activations whose ModuleId equals its Id.
        /// If the first query returns nothing, the result is an empty list. If the second returns
        /// nothing, each module gets an empty activation list.
        /// </summary>
        internal static async System.Threading.Tasks.Task<List<W7r>> W8J(int clientid)
        {
            W7r[] modules = await h5G.Query<W7r[]>(lyn.QeBC(179778), clientid.ToString());
            if (modules != null)
            {
                string moduleIds = string.Join(lyn.QeBC(118814), ((IEnumerable<W7r>) modules).Select<W7r, int>((Func<W7r, int>) (r => r.Id)));

                DeviceModule[] activationArray = await h5G.Query<DeviceModule[]>(lyn.QeBC(179814), moduleIds);

                for (int i = 0; i < modules.Length; i++)
                {
                    W7r module = modules[i];
                    module.ReplaceActivations(activationArray == null ? new List<DeviceModule>() : ((IEnumerable<DeviceModule>) activationArray).Where<DeviceModule>(a => a.ModuleId == module.Id).ToList<DeviceModule>());
                    // A non-zero Locked wins over everything else. A serial accepted by
                    // RegionIds.IsRegionId gets the same order status A82 sets after an
                    // activation, and all others get the third value.
                    module.OrderStatus = module.Locked != 0 ? lyn.QeBC(136786) : RegionIds.IsRegionId(module.Serial) ? lyn.QeBC(136744) : lyn.QeBC(125782);
                }
                return ((IEnumerable<W7r>) modules).ToList<W7r>();
            }
            return new List<W7r>();
        }

        /// <summary>
        /// Collects distinct device ids across all activations in first-seen order. For example,
        /// activations on devices 3,5 and 5,7 give [3,5,7].
        /// </summary>
        internal static List<int> D8U(List<W7r> modules)
        {
            List<int> intList = new List<int>();
            foreach (W7r module in modules)
            {
                foreach (DeviceModule activation in module.Activations)
                {
                    if (!intList.Contains(activation.DeviceId))
                        intList.Add(activation.DeviceId);
                }
            }
            return intList;
        }

        /// <summary>
        /// Acts only on Unused modules, and for any other status returns false without a server
        /// call. A module with no id, or one stored under a different client, is first saved as a
        /// record for clientid.
        /// </summary>
        internal static async System.Threading.Tasks.Task<bool> D8o(
          W7r module,
          int clientid,
          int deviceid,
          List<W7r> modules)
        {
            if (module.ActivationStatus == QvxUserShared.User.ModuleActivationStatus.Unused)
            {
                if (module.ClientId != clientid || module.Id == 0)
                {
                    module.ClientId = clientid;
                    module.Id = await h5G.f8X(module);
                }
                DeviceModule activation = new DeviceModule();
                // The activation takes the module's own creation time when module.uV5() is true,
                // otherwise the current local time.
                activation.Created = module.uV5() ? module.Created : DateTime.Now;
                activation.ModuleId = module.Id;
                activation.ClientId = clientid;
                activation.DeviceId = deviceid;

                activation.Id = await h5G.SaveActivation(activation);
                // The module gets the activation, and true is returned, only when the server
                // returned a positive id.
                if (activation.Id > 0)
                {
                    module.AddActivation(activation);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills defaults before saving: a MaxUsage of 0 becomes 1, and a Created year before 2000
        /// (such as the default year 1) becomes the current UTC time. Returns the server id, or 0
        /// on a failed request.
        /// </summary>
        public static async System.Threading.Tasks.Task<int> f8X(W7r module)
        {
            if (module.MaxUsage == 0)
                module.MaxUsage = 1;
            if (module.Created.Year < 2000)
                module.Created = DateTime.UtcNow;
            string jsonstring = LanraVia.HelperX.SerialiseJsonStringFull<W7r>(module);

            int output = await h5G.W8S(lyn.QeBC(179550), jsonstring);
            return output;
        }

        public static async System.Threading.Tasks.Task<int> U86()
        {
            throw new Exception(lyn.QeBC(179464));
        }

        public static async System.Threading.Tasks.Task<int> f8V()
        {
            throw new Exception(lyn.QeBC(179464));
        }

        /// <summary>
        /// The server id is also written back into the activation object, so callers holding that
        /// object see it.
        /// </summary>
        private static async System.Threading.Tasks.Task<int> SaveActivation(DeviceModule activation)
        {
            string jsonstring = LanraVia.HelperX.SerialiseJsonStringFull<DeviceModule>(activation);
            int id = await h5G.W8S(lyn.QeBC(179172), jsonstring);
            activation.Id = id;
            return activation.Id;
        }

        /// <summary>
        /// Saves the activation from module.q6y() for each module where uV5() is false and oVh() is
        /// true.
        /// </summary>
        internal static async System.Threading.Tasks.Task x8K(List<W7r> modules)
        {
            foreach (W7r module in modules)
            {
                if (!module.uV5() && module.oVh())
                    await h5G.SaveActivation(module.q6y());
            }
        }

        /// <summary>
        /// Asks the server for the activation matching module, client and device. Nothing changes
        /// when the server has none.
        /// </summary>
        private static async System.Threading.Tasks.Task RequestActivation(W7r module, int clientid, int deviceid)
        {
            string jsonstring = LanraVia.HelperX.SerialiseJsonStringFull<DeviceModule>(new DeviceModule()
            {
                ModuleId = module.Id,
                ClientId = clientid,
                DeviceId = deviceid
            });
            DeviceModule activation = await h5G.Query<DeviceModule>(lyn.QeBC(179588), jsonstring);
            if (activation != null)
                module.AddActivation(activation);
        }

        private static async System.Threading.Tasks.Task<W7r> FindModuleBySerial(string serialno)
        {
            return await h5G.Query<W7r>(lyn.QeBC(179736), serialno);
        }

        /// <summary>
        /// Returns the raw response body. It throws with the body when the body contains the error
        /// marker, and with the error message when the request failed.
        /// </summary>
        internal static async System.Threading.Tasks.Task<string> w8E(string query, string data)
        {
            string escapedstring = Uri.EscapeDataString(data);
            LanraVia.HelperWeb.DownloadResult result = await LanraVia.HelperWeb.DownloadAsyncPost(lyn.QeBC(179264), string.Format(lyn.QeBC(179202), (object) query, (object) escapedstring, (object) h5G.ServiceKey), lyn.QeBC(179342));
            string str;
            if (result.IsOk)
            {
                if (result.ResultAsString.Contains(lyn.QeBC(179412)))
                    throw new Exception(result.ResultAsString);
                str = result.ResultAsString;
            }
            else
                throw new Exception(result.ErrorMessage);
            return str;
        }

        internal static async System.Threading.Tasks.Task<int> W8S(string query, string data)
        {
            string escapedstring = Uri.EscapeDataString(data);
            LanraVia.HelperWeb.DownloadResult result = await LanraVia.HelperWeb.DownloadAsyncPost(lyn.QeBC(179264), string.Format(lyn.QeBC(179202), (object) query, (object) escapedstring, (object) h5G.ServiceKey), lyn.QeBC(179342));
            int num;
            // Unlike w8E and Query, a failed request yields 0 instead of an exception. For
            // example, body "42" gives 42, a failed transport gives 0, and a non-numeric body
            // throws with that body as the message.
            if (!result.IsOk)
                num = 0;
            else if (result.ResultAsString.Contains(lyn.QeBC(179412)))
                throw new Exception(result.ResultAsString);
            else if (!int.TryParse(result.ResultAsString, out num))
                throw new Exception(result.ResultAsString);
            return num;
        }

        private static async System.Threading.Tasks.Task<T> Query<T>(string query, string data)
        {
            string escapedstring = Uri.EscapeDataString(data);
            LanraVia.HelperWeb.DownloadResult result = await LanraVia.HelperWeb.DownloadAsyncPost(lyn.QeBC(179264), string.Format(lyn.QeBC(179202), (object) query, (object) escapedstring, (object) h5G.ServiceKey), lyn.QeBC(179342));
            T obj;
            if (result.IsOk)
            {
                if (result.ResultAsString.Contains(lyn.QeBC(179412)))
                    throw new Exception(result.ResultAsString);
                // A body equal to the empty marker yields default(T), so null for the class and
                // array types used here.
                if (result.ResultAsString == lyn.QeBC(13912))
                    obj = default;
                else
                    obj = LanraVia.HelperX.DeserialiseJsonString<T>(result.ResultAsString, false);
            }
            else
                throw new Exception(result.ErrorMessage);
            return obj;
        }

        private static async System.Threading.Tasks.Task<int> SaveDeviceRecord(Device devicerecord)
        {
            string jsonstring = LanraVia.HelperX.SerialiseJsonStringFull<Device>(devicerecord);
            int id = await h5G.W8S(lyn.QeBC(179430), jsonstring);
            return id;
        }

        /// <summary>
        /// Uses its own request format built from the device's ids joined together, and returns the
        /// first record found or null.
        /// </summary>
        private static async System.Threading.Tasks.Task<Device> FindDeviceRecord(IdGroup deviceid)
        {
            string osescaped = Uri.EscapeDataString(string.Join(lyn.QeBC(136510), (IEnumerable<string>) deviceid.Ids));
            string parameter = string.Format(lyn.QeBC(179652), (object) osescaped, (object) h5G.ServiceKey);
            LanraVia.HelperWeb.DownloadResult result = await LanraVia.HelperWeb.DownloadAsyncPost(lyn.QeBC(179264), parameter, lyn.QeBC(179342));
            Device output;
            if (result.IsOk)
            {
                if (result.ResultAsString.Contains(lyn.QeBC(179412)))
                    throw new Exception(result.ResultAsString);
                Device[] r = LanraVia.HelperX.DeserialiseJsonString<Device[]>(result.ResultAsString, false);
                output = r == null ? null : r.FirstOrDefault<Device>();
            }
            else
                throw new Exception(result.ErrorMessage);
            return output;
        }

        /// <summary>
        /// Maps the IdGroup into the device record: Joined becomes Fingerprint, Name becomes Os and
        /// Description becomes Language. Its id result is not used by P8q.
        /// </summary>
        private static async System.Threading.Tasks.Task<int> CreateDeviceRecord(IdGroup deviceid, string mashinename)
        {
            int id = await h5G.SaveDeviceRecord(new Device()
            {
                Fingerprint = deviceid.Joined,
                Mashinename = mashinename,
                Os = deviceid.Name,
                Lang = deviceid.Description
            });
            return id;
        }

        /// <summary>
        /// Reduces creator to characters accepted by HelperX.Filter_09azAZ when it is non-empty. A
        /// missing record is created and then read back from the server. IsCurrent is set only on a
        /// record that was created here.
        /// </summary>
        internal static async System.Threading.Tasks.Task<Device> P8q(IdGroup deviceid, string creator)
        {
            string mashinename = !string.IsNullOrEmpty(creator) ? LanraVia.HelperX.Filter_09azAZ(creator, false, false) : creator;
            Device record = await h5G.FindDeviceRecord(deviceid);
            if (record == null)
            {
                await h5G.CreateDeviceRecord(deviceid, mashinename);
                record = await h5G.FindDeviceRecord(deviceid);
                record.IsCurrent = true;
            }
            return record;
        }

        /// <summary>
        /// Builds the device's own module from its id and creation time, and uses client id 0. If
        /// the server already knows that serial, the server's module is returned with any existing
        /// activation attached. Otherwise the built module is saved and D8o activates it for this
        /// device. D8o's result is not checked.
        /// </summary>
        internal static async System.Threading.Tasks.Task<W7r> v8L(Device devicerecord)
        {
            W7r devicemodule = VJM.zS4(devicerecord.Id, devicerecord.Created);
            int clientid = 0;
            W7r result = await h5G.FindModuleBySerial(devicemodule.Serial);
            if (result != null)
            {
                await h5G.RequestActivation(result, clientid, devicerecord.Id);
                return result;
            }
            devicemodule.Id = await h5G.f8X(devicemodule);
            await h5G.D8o(devicemodule, clientid, devicerecord.Id, new List<W7r>());
            return devicemodule;
        }

        /// <summary>
        /// Sends the running assembly version for the device to one of two queries chosen by ok.
        /// The returned id is ignored.
        /// </summary>
        internal static async System.Threading.Tasks.Task f8a(int deviceid, bool ok)
        {
            string jsonstring = LanraVia.HelperX.SerialiseJsonStringFull<DeviceVersion>(new DeviceVersion()
            {
                DeviceId = deviceid,
                QvxVersion = BelviVo.HelperAssemblies.AssemblyVersionString
            });
            if (ok)
                await h5G.W8S(lyn.QeBC(179870), jsonstring);
            else
                await h5G.W8S(lyn.QeBC(179908), jsonstring);
        }
    }
}
