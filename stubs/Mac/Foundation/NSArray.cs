// Stand-in for macOS's Foundation: NSArray, a list of objects read by index as handles.
using System;

namespace Foundation
{
    public class NSArray : NSObject
    {
        readonly NSObject[] items;

        internal NSArray(params NSObject[] items)
        {
            this.items = items;
        }

        public ulong Count
        {
            get { return (ulong)items.Length; }
        }

        public IntPtr ValueAt(ulong index)
        {
            return items[index].Handle;
        }
    }
}
