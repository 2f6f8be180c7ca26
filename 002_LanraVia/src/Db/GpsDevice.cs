/*
 * Wraps a GPS data provider as a FolderItem. The item takes its name from the provider and, for
 * devices that can download, a temporary database path as its Source.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using LanraVia.Files;
using LanraVia.Gps;

namespace LanraVia.Db
{
    /// <summary>
    /// Gps Gerät
    /// </summary>
    public class GpsDevice : FolderItem
    {
        /// <summary>
        /// c-tor
        /// </summary>
        /// <param name="gps"></param>
        /// <param name="tmpfolder"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GpsDevice(IGpsDataProvider gps, string tmpfolder)
        {
            Properties = new FileProperties(false);
            ExternalDataProvider = gps;
            Name = gps.Name;
            // Source gets a path only when the device can download and tmpfolder is given:
            // tmpfolder, the filtered device name, "_", the current date string and ".qvmdb".
            // Otherwise Source stays null and Name comes from gps.Name.
            if (DataProviderHelper.CanDownload(gps))
                if (!string.IsNullOrEmpty(tmpfolder))
                    Source = Path.Combine(tmpfolder, HelperX.Filter_09azAZ(gps.Name, true, false) + "_" + HelperX.DateToString(DateTime.Now, false))+ ".qvmdb";
        }
        /// <summary>
        /// Gps Verbindung
        /// </summary>
        public IGpsDataProvider Gps
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ExternalDataProvider as IGpsDataProvider;
            }
        }
    }
}
