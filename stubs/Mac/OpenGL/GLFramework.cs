// Stand-in for macOS's OpenGL framework, whose functions a Mac program can always call: here they
// come from the system's GL dispatch library (libGL.so.1), loaded into OpenTK's bindings when the
// Mac platform starts. No context is ever current (there is no screen), so each GL call does
// nothing and answers 0 or an empty string, as the framework does without a context. Without
// libGL the bindings stay unloaded.
using System;
using System.Runtime.InteropServices;
using OpenTK;
using OpenTK.Graphics;

namespace OpenGL
{
	public static class GLFramework
	{
		[DllImport("libdl.so.2")]
		static extern IntPtr dlopen(string file, int mode);

		[DllImport("libdl.so.2")]
		static extern IntPtr dlsym(IntPtr handle, string symbol);

		static GraphicsContext bindings;

		public static void Load()
		{
			if (bindings != null)
				return;
			var library = dlopen("libGL.so.1", 2);
			if (library == IntPtr.Zero)
				return;
			var handle = new ContextHandle(new IntPtr(1));
			bindings = new GraphicsContext(handle, name => dlsym(library, name), () => handle);
			bindings.LoadAll();
		}
	}
}
