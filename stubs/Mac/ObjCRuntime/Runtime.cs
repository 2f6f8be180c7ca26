// Stand-in for macOS's ObjCRuntime: Runtime, finding an object by its handle.
using System;
using System.Runtime.InteropServices;
using Foundation;

namespace ObjCRuntime
{
    public static class Runtime
    {
        /// <summary>
        /// The object behind an NSObject.Handle; null for a zero handle or one of another type.
        /// </summary>
        public static T GetNSObject<T>(IntPtr ptr) where T : NSObject
        {
            if (ptr == IntPtr.Zero)
            {
                return null;
            }
            return GCHandle.FromIntPtr(ptr).Target as T;
        }
    }
}
