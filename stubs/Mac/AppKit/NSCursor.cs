// Stand-in for macOS's AppKit: NSCursor, a mouse pointer's image and hot spot.
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSCursor : NSObject
    {
        public static NSCursor ArrowCursor { get; } = new NSCursor(null, new CGPoint(0, 0));

        public NSCursor(NSImage image, CGPoint hotSpot)
        {
            Image = image;
            HotSpot = hotSpot;
        }

        internal NSImage Image { get; }

        internal CGPoint HotSpot { get; }
    }
}
