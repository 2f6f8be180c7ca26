// Stand-in for macOS's Foundation: NSFileManager, removing files; the Finder's trash is not here.
using System;
using System.IO;

namespace Foundation
{
    public class NSFileManager : NSObject
    {
        public static NSFileManager DefaultManager { get; } = new NSFileManager();

        /// <summary>
        /// There is no Finder trash on this host: nothing is moved and an error says so.
        /// </summary>
        public bool TrashItem(NSUrl url, out NSUrl resultingItemUrl, out NSError error)
        {
            resultingItemUrl = null;
            error = new NSError("NSCocoaErrorDomain", 3328, "The trash is not available: " + url.Path);
            return false;
        }

        public bool Remove(NSUrl url, out NSError error)
        {
            error = null;
            try
            {
                if (Directory.Exists(url.Path))
                {
                    Directory.Delete(url.Path, true);
                }
                else if (File.Exists(url.Path))
                {
                    File.Delete(url.Path);
                }
                else
                {
                    error = new NSError("NSCocoaErrorDomain", 4, "No such file: " + url.Path);
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                error = new NSError("NSCocoaErrorDomain", 512, e.Message);
                return false;
            }
        }
    }
}
