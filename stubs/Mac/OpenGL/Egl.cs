// Stand-in for macOS's OpenGL framework, the part under AppKit's OpenGL classes: Mesa's EGL
// (libEGL.so.1) on its surfaceless platform, which needs no display and no GPU (llvmpipe). One
// display serves every context; the OpenGL API is bound on each thread that makes one current.
using System;
using System.Runtime.InteropServices;

namespace OpenGL
{
	internal static class Egl
	{
		internal const int None = 0x3038, SurfaceType = 0x3033, PbufferBit = 0x1, RenderableType = 0x3040, OpenGLBit = 0x8,
			RedSize = 0x3024, GreenSize = 0x3023, BlueSize = 0x3022, AlphaSize = 0x3021, DepthSize = 0x3025, StencilSize = 0x3026,
			Samples = 0x3031, SampleBuffers = 0x3032, Width = 0x3057, Height = 0x3056,
			ContextMajorVersion = 0x3098, ContextMinorVersion = 0x30FB, ContextProfileMask = 0x30FD, CoreProfileBit = 0x1;

		const int PlatformSurfaceless = 0x31DD, OpenGLApi = 0x30A2;

		const string Library = "libEGL.so.1";

		[DllImport(Library)]
		static extern IntPtr eglGetPlatformDisplay(int platform, IntPtr nativeDisplay, IntPtr[] attribs);

		[DllImport(Library)]
		static extern bool eglInitialize(IntPtr display, out int major, out int minor);

		[DllImport(Library)]
		static extern bool eglBindAPI(int api);

		[DllImport(Library)]
		static extern bool eglChooseConfig(IntPtr display, int[] attribs, IntPtr[] configs, int size, out int count);

		[DllImport(Library)]
		internal static extern IntPtr eglCreateContext(IntPtr display, IntPtr config, IntPtr share, int[] attribs);

		[DllImport(Library)]
		internal static extern IntPtr eglCreatePbufferSurface(IntPtr display, IntPtr config, int[] attribs);

		[DllImport(Library)]
		internal static extern bool eglMakeCurrent(IntPtr display, IntPtr draw, IntPtr read, IntPtr context);

		[DllImport(Library)]
		internal static extern bool eglSwapBuffers(IntPtr display, IntPtr surface);

		[DllImport(Library)]
		internal static extern bool eglDestroySurface(IntPtr display, IntPtr surface);

		[DllImport(Library)]
		internal static extern bool eglDestroyContext(IntPtr display, IntPtr context);

		[DllImport(Library)]
		internal static extern IntPtr eglGetProcAddress(string name);

		static IntPtr display;

		internal static IntPtr Display
		{
			get
			{
				lock (Library)
				{
					if (display == IntPtr.Zero)
					{
						var found = eglGetPlatformDisplay(PlatformSurfaceless, IntPtr.Zero, null);
						if (found != IntPtr.Zero && eglInitialize(found, out _, out _))
							display = found;
					}
					return display;
				}
			}
		}

		/// <summary>
		/// The API is chosen per thread, so each thread binds OpenGL before it makes a context current.
		/// </summary>
		internal static void BindOpenGL()
		{
			eglBindAPI(OpenGLApi);
		}

		/// <summary>
		/// The first config that has what the attributes ask (each followed by its value, up to None), or zero.
		/// </summary>
		internal static IntPtr ChooseConfig(int[] attribs)
		{
			var configs = new IntPtr[1];
			if (Display == IntPtr.Zero || !eglChooseConfig(Display, attribs, configs, 1, out int count) || count == 0)
				return IntPtr.Zero;
			return configs[0];
		}
	}
}
