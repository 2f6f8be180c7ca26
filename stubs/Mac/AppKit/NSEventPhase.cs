// Stand-in for macOS's AppKit: NSEventPhase, the phase of a gesture or scroll.
using System;

namespace AppKit
{
    [Flags]
    public enum NSEventPhase : ulong
    {
        None = 0,
        Began = 1,
        Changed = 4,
        Ended = 8
    }
}
