// Stand-in for macOS's AppKit: NSWorkspace; the Finder and the other applications it opens are not here.
using Foundation;

namespace AppKit
{
    public class NSWorkspace : NSObject
    {
        public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace();

        /// <summary>
        /// No application opens files on this host: answers false.
        /// </summary>
        public bool OpenFile(string fullPath)
        {
            return false;
        }

        /// <summary>
        /// No application opens files on this host: answers false.
        /// </summary>
        public bool OpenFile(string fullPath, string appName, bool deactivate)
        {
            return false;
        }

        /// <summary>
        /// There is no Finder to show the files in; does nothing.
        /// </summary>
        public void ActivateFileViewer(NSUrl[] fileUrls)
        {
        }
    }
}
