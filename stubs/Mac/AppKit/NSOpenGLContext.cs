// Stand-in for macOS's AppKit: NSOpenGLContext, an OpenGL context; there is no display to draw to here.
using Foundation;

namespace AppKit
{
    public class NSOpenGLContext : NSObject
    {
        public NSOpenGLContext(NSOpenGLPixelFormat format, NSOpenGLContext shareContext)
        {
            PixelFormat = format;
        }

        internal NSOpenGLPixelFormat PixelFormat { get; }

        public bool SwapInterval { get; set; }

        public void MakeCurrentContext()
        {
        }

        public void FlushBuffer()
        {
        }
    }
}
