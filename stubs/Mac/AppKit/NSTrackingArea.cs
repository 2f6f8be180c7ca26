// Stand-in for macOS's AppKit: NSTrackingArea, a region of a view whose mouse events its owner gets.
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSTrackingArea : NSObject
    {
        public NSTrackingArea(CGRect rect, NSTrackingAreaOptions options, NSObject owner, NSObject userInfo)
        {
            Rect = rect;
            Options = options;
            Owner = owner;
        }

        internal CGRect Rect { get; }

        internal NSTrackingAreaOptions Options { get; }

        internal NSObject Owner { get; }
    }
}
