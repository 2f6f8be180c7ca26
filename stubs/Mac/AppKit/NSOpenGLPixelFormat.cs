// Stand-in for macOS's AppKit: NSOpenGLPixelFormat, the attributes asked of an OpenGL surface.
using Foundation;

namespace AppKit
{
    public class NSOpenGLPixelFormat : NSObject
    {
        /// <summary>
        /// Attributes, each followed by its value where it takes one.
        /// </summary>
        public NSOpenGLPixelFormat(object[] attribs)
        {
            Attributes = attribs;
        }

        internal object[] Attributes { get; }
    }
}
