// Stand-in for macOS's AppKit: NSResponder, the receiver of key and mouse events; by default it lets them pass.
using Foundation;

namespace AppKit
{
    public class NSResponder : NSObject
    {
        public virtual bool AcceptsFirstResponder()
        {
            return false;
        }

        /// <summary>
        /// Empty bodies let an event go nowhere here, whereas AppKit's default hands it on to the
        /// next responder.
        /// </summary>
        public virtual void KeyDown(NSEvent theEvent)
        {
        }

        public virtual void KeyUp(NSEvent theEvent)
        {
        }

        public virtual void MouseDown(NSEvent theEvent)
        {
        }

        public virtual void MouseUp(NSEvent theEvent)
        {
        }

        public virtual void MouseDragged(NSEvent theEvent)
        {
        }

        public virtual void MouseMoved(NSEvent theEvent)
        {
        }

        public virtual void RightMouseDown(NSEvent theEvent)
        {
        }

        public virtual void RightMouseUp(NSEvent theEvent)
        {
        }

        public virtual void RightMouseDragged(NSEvent theEvent)
        {
        }

        public virtual void ScrollWheel(NSEvent theEvent)
        {
        }

        public virtual void MagnifyWithEvent(NSEvent theEvent)
        {
        }
    }
}
