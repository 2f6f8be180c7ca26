using System.Collections.Generic;

namespace LanraVia.Navi.Profiles
{
    public static class ProfileHelper
    {
        /// <summary>
        /// The profiles a route with this profile is calculated with: the profile itself, none
        /// without one.
        /// </summary>
        public static List<Profile> GetProfilesAsList(Profile profile)
        {
            var list = new List<Profile>();
            if (profile != null)
                list.Add(profile);
            return list;
        }
    }
}
