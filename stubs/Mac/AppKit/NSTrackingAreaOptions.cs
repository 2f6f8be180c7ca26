// Stand-in for macOS's AppKit: NSTrackingAreaOptions, which mouse events a tracking area asks for.
using System;

namespace AppKit
{
    [Flags]
    public enum NSTrackingAreaOptions
    {
        MouseMoved = 0x02,
        ActiveAlways = 0x80,
        InVisibleRect = 0x200
    }
}
