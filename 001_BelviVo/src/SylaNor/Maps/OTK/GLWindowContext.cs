using System;
using OpenTK;
using OpenTK.Graphics;

namespace SylaNor.Maps.OTK
{
    /// <summary>
    /// A GL context of its own for a worker thread that renders offscreen (the texture
    /// reprojection): a hidden window carries the context, which is made current on the thread
    /// that calls MakeCurrent. Disposing releases both.
    /// </summary>
    public class GLWindowContext : IDisposable
    {
        private NativeWindow _window;
        private GraphicsContext _context;

        public GLWindowContext()
        {
            _window = new NativeWindow { Visible = false };
            _context = new GraphicsContext(GraphicsMode.Default, _window.WindowInfo);
            _context.MakeCurrent(_window.WindowInfo);
            _context.LoadAll();
        }

        public void MakeCurrent()
        {
            _context.MakeCurrent(_window.WindowInfo);
        }

        public void Dispose()
        {
            if (_context != null)
            {
                _context.MakeCurrent(null);
                _context.Dispose();
                _context = null;
            }
            _window?.Dispose();
            _window = null;
        }
    }
}
