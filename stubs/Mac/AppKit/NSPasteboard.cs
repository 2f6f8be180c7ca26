// Stand-in for macOS's AppKit: NSPasteboard; other applications' pasteboards do not reach this host.
using Foundation;

namespace AppKit
{
    public class NSPasteboard : NSObject
    {
        public static readonly NSString NSStringType = new NSString("public.utf8-plain-text");

        public static readonly NSString NSFilenamesType = new NSString("NSFilenamesPboardType");

        public static readonly NSString NSUrlType = new NSString("public.url");

        /// <summary>
        /// No other application's data arrives here: null.
        /// </summary>
        public NSData GetDataForType(NSString dataType)
        {
            return null;
        }

        /// <summary>
        /// No other application's data arrives here: null.
        /// </summary>
        public NSObject GetPropertyListForType(string dataType)
        {
            return null;
        }
    }
}
