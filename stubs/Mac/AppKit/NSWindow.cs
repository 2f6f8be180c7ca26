// Stand-in for macOS's AppKit: NSWindow, its frame, first responder and cursor rectangles.
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSWindow : NSObject
    {
        internal NSResponder FirstResponder { get; private set; }

        public CGRect Frame { get; internal set; }

        /// <summary>
        /// A responder that does not accept becoming first responder is refused.
        /// </summary>
        public bool MakeFirstResponder(NSResponder responder)
        {
            if (responder != null && !responder.AcceptsFirstResponder())
            {
                return false;
            }
            FirstResponder = responder;
            return true;
        }

        public void InvalidateCursorRectsForView(NSView view)
        {
            view.ResetCursorRects();
        }
    }
}
