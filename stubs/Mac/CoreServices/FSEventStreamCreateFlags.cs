// Stand-in for macOS's CoreServices: FSEventStreamCreateFlags, how a file-system event stream reports.
using System;

namespace CoreServices
{
    [Flags]
    public enum FSEventStreamCreateFlags : uint
    {
        FileEvents = 0x10
    }
}
