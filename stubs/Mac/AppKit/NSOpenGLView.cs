// Stand-in for macOS's AppKit: NSOpenGLView, a view drawn by OpenGL; nothing is drawn on a screen here.
namespace AppKit
{
    public class NSOpenGLView : NSView
    {
        NSOpenGLContext context;

        public NSOpenGLPixelFormat PixelFormat { get; set; }

        public NSOpenGLContext OpenGLContext
        {
            get { return context ?? (context = new NSOpenGLContext(PixelFormat, null)); }
        }

        public virtual void PrepareOpenGL()
        {
        }

        public virtual void Reshape()
        {
        }
    }
}
