// Stand-in for macOS's CoreServices: FSEventStreamEventFlags, what happened in one file-system event.
using System;

namespace CoreServices
{
    [Flags]
    public enum FSEventStreamEventFlags : uint
    {
        Mount = 0x40,
        Unmount = 0x80
    }
}
