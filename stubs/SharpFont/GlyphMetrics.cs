// Stands in for SharpFont's GlyphMetrics (FreeType binding, not served by a registry).
namespace SharpFont
{
    /// <summary>Metrics of the untransformed glyph, in whole pixels.</summary>
    public class GlyphMetrics
    {
        /// <summary>From the baseline up to the top of the glyph.</summary>
        public Fixed26Dot6 HorizontalBearingY { get; }

        internal GlyphMetrics(Fixed26Dot6 horizontalBearingY)
        {
            HorizontalBearingY = horizontalBearingY;
        }
    }
}
