// Stands in for SharpFont (FreeType binding, not served by a registry): the enums that
// SharpfontLabelRenderer passes when loading, stroking and rendering glyphs.
using System;

namespace SharpFont
{
    /// <summary>How a glyph is loaded: Render also draws its bitmap, NoBitmap keeps the outline only.</summary>
    [Flags]
    public enum LoadFlags
    {
        Render = 1,
        NoBitmap = 2,
    }

    public enum LoadTarget
    {
        Normal,
    }

    /// <summary>Normal renders 8-bit anti-aliased coverage.</summary>
    public enum RenderMode
    {
        Normal,
    }

    /// <summary>Gray: one byte of coverage per pixel.</summary>
    public enum PixelMode
    {
        Gray,
    }

    public enum StrokerLineCap
    {
        Round,
    }

    public enum StrokerLineJoin
    {
        Round,
    }
}
