using System.Collections.Generic;
using System.Linq;
using BelviVo;
using LanraVia.Navi.Profiles;

namespace LanraVia.Profiles
{
    /// <summary>
    /// The routing profiles of the edition, as the route calculation looks for one the account's
    /// licences cover.
    /// </summary>
    public class ProfileManager
    {
        public static ProfileManager TheManager { get; } = new ProfileManager();

        /// <summary>
        /// The profile itself and the edition's profiles for the same vehicle, which calculate the
        /// same route with another engine.
        /// </summary>
        public List<Profile> EquivalentProfiles(Profile profile)
        {
            var profiles = new List<Profile> { profile };
            var all = QvxApp.OemConfig.RoutingProfiles ?? new List<Profile>();
            profiles.AddRange(all.Where(p => p != null && p.Vehicle == profile.Vehicle && !p.EqualsFull(profile)));
            return profiles;
        }
    }
}
