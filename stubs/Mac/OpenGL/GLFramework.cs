// Stand-in for macOS's OpenGL framework, whose functions a Mac program can always call: here they
// come from Mesa's EGL (eglGetProcAddress), loaded into OpenTK's bindings when the Mac platform
// starts, and the program's own imports of the framework's path resolve to the system's GL
// dispatch library (libGL.so.1). They draw in the context that AppKit's OpenGL classes
// (NSOpenGLContext, here an EGL context) made current on the calling thread. Without EGL the
// bindings stay unloaded.
using System;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using OpenTK;
using OpenTK.Graphics;

namespace OpenGL
{
	public static class GLFramework
	{
		const string FrameworkPath = "/System/Library/Frameworks/OpenGL.framework/";

		static GraphicsContext bindings;

		public static void Load()
		{
			if (bindings != null)
				return;
			try
			{
				if (Egl.Display == IntPtr.Zero)
					return;
			}
			catch (DllNotFoundException)
			{
				return;
			}
			AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) =>
				name.StartsWith(FrameworkPath, StringComparison.Ordinal) ? NativeLibrary.Load("libGL.so.1") : IntPtr.Zero;
			var handle = new ContextHandle(new IntPtr(1));
			bindings = new GraphicsContext(handle, Egl.eglGetProcAddress, () => handle);
			bindings.LoadAll();
		}
	}
}
