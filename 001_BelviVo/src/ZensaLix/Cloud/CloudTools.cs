/*
 * Creates a cloud service object for the chosen provider from a single parameter string, and
 * offers an extension check for file names that ignores case.
 */
using System;
using System.IO.Ports;
using System.Linq;
using LanraVia;
using LanraVia.Files;
using LanraVia.Live;
using LanraVia.Live.Cloud;

namespace ZensaLix.Cloud
{
    public static class CloudTools
    {
        public static ICloudServices CreateCloudServices(Providers whichone, string parameter)
        {
            if (whichone == Providers.DropBox)
            {
                return new DropBoxProvider(parameter);
            }

            if (whichone == Providers.OneDrive)
            {
                return new OneDriveProvider(parameter);
            }

            if (whichone == Providers.Ftp)
            {
                return new FtpClient(parameter);
            }

            // Any provider value other than the three handled yields null, so callers must check
            // the result.
            return null;
        }

        public static bool Match(this string filename, params string[] extensions)
        {
            if (extensions == null || extensions.Count() == 0)
            {
                return true;
            }

            // Both sides are lowercased before the suffix test, so "Track.GPX" matches ".gpx".
            return !string.IsNullOrEmpty(extensions.FirstOrDefault(e => filename.ToLower().EndsWith(e.ToLower())));
        }
    }
}
