// Stand-in for macOS's AppKit: NSDraggingInfo, a drag's pasteboard and position.
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSDraggingInfo : NSObject
    {
        public NSPasteboard DraggingPasteboard { get; internal set; }

        public CGPoint DraggingLocation { get; internal set; }
    }
}
