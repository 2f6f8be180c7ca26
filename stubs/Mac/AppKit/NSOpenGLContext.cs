// Stand-in for macOS's AppKit: NSOpenGLContext, an OpenGL context: here a real EGL context of
// Mesa's (OpenGL/Egl.cs) drawing into a pbuffer, where the default framebuffer is: as large as its
// view's window (the view's frame, whatever its size, lies in its lower left corner, as in a
// window's backing store), as large as the view without a window, 1 x 1 without a view. EGL lets
// one thread at a time have a context current, so making it current waits while another thread
// has it. Flushing presents the frame: it is read back as the view shows it (Shown, for a caller
// in the same process that looks at the screen).
using System;
using System.Runtime.InteropServices;
using System.Threading;
using CoreGraphics;
using Foundation;
using OpenGL;
using OpenTK.Graphics.OpenGL;
using SkiaSharp;

namespace AppKit
{
    public class NSOpenGLContext : NSObject
    {
        static readonly object holders = new object();

        [ThreadStatic]
        static NSOpenGLContext current;

        readonly IntPtr context;
        IntPtr surface;
        int width, height;
        Thread holder;
        SKBitmap shown;

        public NSOpenGLContext(NSOpenGLPixelFormat format, NSOpenGLContext shareContext)
        {
            PixelFormat = format;
            var version = format.Version;
            Egl.BindOpenGL();
            context = Egl.eglCreateContext(Egl.Display, format.Config, shareContext?.context ?? IntPtr.Zero, version == null ? new[] { Egl.None }
                : new[] { Egl.ContextMajorVersion, version.Major, Egl.ContextMinorVersion, version.Minor, Egl.ContextProfileMask, Egl.CoreProfileBit, Egl.None });
            NewSurface();
        }

        internal NSOpenGLPixelFormat PixelFormat { get; }

        /// <summary>
        /// The view it draws into, whose size its pbuffer takes.
        /// </summary>
        internal NSView View { get; set; }

        public bool SwapInterval { get; set; }

        /// <summary>
        /// The frame last flushed as its view shows it, top row first; null before the first.
        /// </summary>
        public SKBitmap Shown
        {
            get
            {
                lock (this)
                    return shown?.Copy();
            }
        }

        public void MakeCurrentContext()
        {
            lock (holders)
            {
                while (holder != null && holder != Thread.CurrentThread)
                    Monitor.Wait(holders);
                if (current != null && current != this)
                    current.holder = null;
                Egl.BindOpenGL();
                if (!FitView())
                    Egl.eglMakeCurrent(Egl.Display, surface, surface, context);
                holder = Thread.CurrentThread;
                current = this;
                Monitor.PulseAll(holders);
            }
        }

        public static void ClearCurrentContext()
        {
            lock (holders)
            {
                if (current == null)
                    return;
                Egl.eglMakeCurrent(Egl.Display, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                current.holder = null;
                current = null;
                Monitor.PulseAll(holders);
            }
        }

        public void FlushBuffer()
        {
            if (View != null)
            {
                int w = Math.Max(1, Math.Min(width, (int)View.Frame.Width)), h = Math.Max(1, Math.Min(height, (int)View.Frame.Height));
                var pixels = new byte[w * h * 4];
                GL.GetInteger(GetPName.ReadFramebufferBinding, out int bound);
                GL.BindFramebuffer(FramebufferTarget.ReadFramebuffer, 0);
                GL.ReadPixels(0, 0, w, h, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
                GL.BindFramebuffer(FramebufferTarget.ReadFramebuffer, bound);
                var frame = new SKBitmap(new SKImageInfo(w, h, SKColorType.Rgba8888, SKAlphaType.Unpremul));
                // GL's rows start at the bottom.
                for (int y = 0; y < h; y++)
                    Marshal.Copy(pixels, (h - 1 - y) * w * 4, frame.GetPixels() + y * frame.RowBytes, w * 4);
                lock (this)
                {
                    shown?.Dispose();
                    shown = frame;
                }
            }
            Egl.eglSwapBuffers(Egl.Display, surface);
        }

        /// <summary>
        /// A new pbuffer where its size is no longer the one it should have.
        /// </summary>
        bool FitView()
        {
            var size = Drawable;
            if (size == null || width == Math.Max(1, (int)size.Value.Width) && height == Math.Max(1, (int)size.Value.Height))
                return false;
            var old = surface;
            NewSurface();
            Egl.eglMakeCurrent(Egl.Display, surface, surface, context);
            Egl.eglDestroySurface(Egl.Display, old);
            return true;
        }

        CGRect? Drawable => View?.Window?.Frame ?? View?.Frame;

        void NewSurface()
        {
            var size = Drawable ?? new CGRect(0, 0, 1, 1);
            width = Math.Max(1, (int)size.Width);
            height = Math.Max(1, (int)size.Height);
            surface = Egl.eglCreatePbufferSurface(Egl.Display, PixelFormat.Config, new[] { Egl.Width, width, Egl.Height, height, Egl.None });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (holders)
                {
                    if (current == this)
                        ClearCurrentContext();
                }
                Egl.eglDestroySurface(Egl.Display, surface);
                Egl.eglDestroyContext(Egl.Display, context);
                shown?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
