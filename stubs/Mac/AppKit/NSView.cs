// Stand-in for macOS's AppKit: NSView, a view's frame, cursor and drag registration; a view reaches
// a window when Eto's native control host (stubs/EtoMac) shows it.
using System.Collections.Generic;
using CoreGraphics;

namespace AppKit
{
    public class NSView : NSResponder
    {
        CGRect frame;
        readonly List<NSTrackingArea> trackingAreas = new List<NSTrackingArea>();
        readonly List<KeyValuePair<CGRect, NSCursor>> cursorRects = new List<KeyValuePair<CGRect, NSCursor>>();
        string[] draggedTypes = new string[0];

        public virtual CGRect Frame
        {
            get { return frame; }
            set
            {
                var resized = value.Width != frame.Width || value.Height != frame.Height;
                frame = value;
                if (resized)
                {
                    Resized();
                }
            }
        }

        public CGRect Bounds
        {
            get { return new CGRect(0, 0, Frame.Width, Frame.Height); }
        }

        /// <summary>
        /// The window that shows the view; null until it is shown.
        /// </summary>
        public NSWindow Window { get; internal set; }

        /// <summary>
        /// What AppKit does when the view is put into a window: it learns its superview.
        /// </summary>
        internal virtual void MoveToWindow(NSWindow window)
        {
            Window = window;
            ViewDidMoveToSuperview();
        }

        internal virtual void Resized()
        {
        }

        public NSViewResizingMask AutoresizingMask { get; set; }

        public bool InLiveResize
        {
            get { return false; }
        }

        public virtual bool CanBecomeKeyView
        {
            get { return false; }
        }

        public virtual bool WantsBestResolutionOpenGLSurface { get; set; }

        public virtual bool AcceptsFirstMouse(NSEvent theEvent)
        {
            return false;
        }

        public void AddTrackingArea(NSTrackingArea trackingArea)
        {
            trackingAreas.Add(trackingArea);
        }

        public void AddCursorRect(CGRect rect, NSCursor cursor)
        {
            cursorRects.Add(new KeyValuePair<CGRect, NSCursor>(rect, cursor));
        }

        public virtual void ResetCursorRects()
        {
            cursorRects.Clear();
        }

        /// <summary>
        /// With a null view the point is in window coordinates and the frame's origin is taken
        /// off it.
        /// </summary>
        public CGPoint ConvertPointFromView(CGPoint point, NSView view)
        {
            CGRect from = view == null ? new CGRect(0, 0, 0, 0) : view.Frame;
            return new CGPoint(point.X + from.X - Frame.X, point.Y + from.Y - Frame.Y);
        }

        public void RegisterForDraggedTypes(string[] newTypes)
        {
            draggedTypes = newTypes;
        }

        public virtual void DrawRect(CGRect dirtyRect)
        {
        }

        public virtual void ViewDidMoveToSuperview()
        {
        }

        public virtual NSDragOperation DraggingEntered(NSDraggingInfo sender)
        {
            return NSDragOperation.None;
        }

        public virtual NSDragOperation DraggingUpdated(NSDraggingInfo sender)
        {
            return NSDragOperation.None;
        }

        public virtual bool PerformDragOperation(NSDraggingInfo sender)
        {
            return false;
        }
    }
}
