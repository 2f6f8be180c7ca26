/*
 * Builds an NSUrl from a fixed preferences string and reads the path of its file path URL, then
 * discards it.
 */
using System.IO;

// os specific methods
using Foundation;

namespace BelviVo
{
    public class MacTest
    {
        public static void  ImportAttachedFile()
        {
            var u = new NSUrl("prefs:root=General", false);
            var ff = u.FilePathUrl.Path;

        }

    }
}
