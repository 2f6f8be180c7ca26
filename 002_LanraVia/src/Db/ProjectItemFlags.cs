using System;

namespace LanraVia.Db
{
    /// <summary>
    /// Bits of ProjectItem.Flags as the stored sessions set them: the main canvas of a map window
    /// (the main-map bit ProjectItem reads), the map taken as its alternative, and an overlay
    /// database.
    /// </summary>
    [Flags]
    public enum ProjectItemFlags
    {
        maincanvas = 1 << 1,
        mapalternative = 1 << 3,
        overlaydb = 1 << 4
    }
}
