// Stand-in for macOS's Foundation: NSObject, the base of the Objective-C objects, with a handle that ObjCRuntime.Runtime resolves.
using System;
using System.Runtime.InteropServices;

namespace Foundation
{
    public class NSObject : IDisposable
    {
        GCHandle handle;

        internal IntPtr Handle
        {
            get
            {
                if (!handle.IsAllocated)
                {
                    handle = GCHandle.Alloc(this, GCHandleType.Weak);
                }
                return GCHandle.ToIntPtr(handle);
            }
        }

        ~NSObject()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (handle.IsAllocated)
            {
                handle.Free();
            }
        }
    }
}
