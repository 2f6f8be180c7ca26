/*
 * Builds one static identity for this machine on first use of the class, from system IDs followed
 * by board IDs, the OS version and the two-letter UI language code, and checks serialized ID
 * strings against it.
 */
using System.Collections.Generic;
using LanraVia;
using BelviVo;
using QvxUserShared.User;

namespace QvEx
{
    public class DeviceIdentity
    {
        internal static kG.IdGroup Identity { get; private set; }

        static DeviceIdentity()
        {
            var hardwareIds = BelviVo.Native.Hardware.GetBoardIds();
            var systemIds = HelperSystem.SystemIds();
            var ids = new List<string>();
            ids.AddRange(systemIds);
            ids.AddRange(hardwareIds);
            var deviceId = BelviVo.Native.Hardware.GetOsVersion();
            var language = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            Identity = new kG.IdGroup(ids, deviceId, language);
        }

        internal static bool MatchesThisDevice(string id)
        {
            // Null or empty input is rejected before any parsing.
            if (string.IsNullOrEmpty(id)) return false;
            var idl = new kG.IdGroup(id);
            return Identity.SharesAtLeast(idl, 1);
        }
    }
}
