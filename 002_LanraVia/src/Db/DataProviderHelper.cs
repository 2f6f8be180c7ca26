using System.Linq;

namespace LanraVia.Db
{
    /// <summary>
    /// What an external data provider can take and give, read off its Capabilities.
    /// </summary>
    public static class DataProviderHelper
    {
        /// <summary>
        /// The provider gives marks or databases that can be downloaded.
        /// </summary>
        public static bool CanDownload(this IExternalDataProvider provider)
        {
            return provider != null && (provider.Capabilities & Capabilities.AllDownload) != Capabilities.None;
        }

        /// <summary>
        /// The provider takes every item of the selection: waypoints, routes, tracks or database
        /// files, each as far as it can.
        /// </summary>
        public static bool CanUpload(this IExternalDataProvider provider, Selection selection)
        {
            if (provider == null || selection == null || selection.Count == 0)
                return false;
            return selection.All(m =>
            {
                var needed = Needed(m.Datatype);
                return needed != Capabilities.None && provider.Capabilities.HasFlag(needed);
            });
        }

        private static Capabilities Needed(EnumsConsts.eDatatypes datatype)
        {
            switch (datatype)
            {
                case EnumsConsts.eDatatypes.Waypoint: return Capabilities.Waypoint;
                case EnumsConsts.eDatatypes.Route: return Capabilities.Route;
                case EnumsConsts.eDatatypes.Track: return Capabilities.Track;
                case EnumsConsts.eDatatypes.Database: return Capabilities.UploadDatabases;
                default: return Capabilities.None;
            }
        }
    }
}
