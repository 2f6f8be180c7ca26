// Stand-in for macOS's AppKit: NSOpenGLView, a view drawn by OpenGL. Its context draws into a
// pbuffer of the view's size (NSOpenGLContext). Put into a window, it does what AppKit does on
// screen: PrepareOpenGL once with its context current, then Reshape, and Reshape again whenever its
// size changes. After PrepareOpenGL the window's thread lets go of the context, so that the thread
// the program draws on can make it current (EGL has it current on one thread at a time).
namespace AppKit
{
    public class NSOpenGLView : NSView
    {
        NSOpenGLContext context;
        bool prepared;

        public NSOpenGLPixelFormat PixelFormat { get; set; }

        public NSOpenGLContext OpenGLContext
        {
            get { return context ?? (context = new NSOpenGLContext(PixelFormat, null) { View = this }); }
        }

        public virtual void PrepareOpenGL()
        {
        }

        public virtual void Reshape()
        {
        }

        internal override void MoveToWindow(NSWindow window)
        {
            base.MoveToWindow(window);
            if (prepared)
            {
                return;
            }
            prepared = true;
            OpenGLContext.MakeCurrentContext();
            PrepareOpenGL();
            NSOpenGLContext.ClearCurrentContext();
            Reshape();
        }

        internal override void Resized()
        {
            if (prepared)
            {
                Reshape();
            }
        }
    }
}
