/*
 * Tests how RenderThemeEx applies a mapsforge theme. Style tag sets with ids are matched against
 * the XML's nested rules. A line's StyleId yields the colors, widths, dashes, zoom range and draw
 * order of the rule that matches it. When no rule matches, the line gets a dotted style marked
 * Unknown.
 */
using LanraVia.Cyterix;
using Xunit;

namespace Tests.LanraVia
{
    public class RenderThemeTests
    {
        const string Theme = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<rendertheme xmlns=""http://mapsforge.org/renderTheme"" version=""1"" map-background=""#f8f8f8"">
  <rule e=""way"" k=""highway"" v=""*"" zoom-min=""5"">
    <rule e=""way"" k=""highway"" v=""primary"">
      <line stroke=""#ff0000"" stroke-width=""1.5"" />
    </rule>
    <rule e=""way"" k=""highway"" v=""track"" zoom-max=""18"">
      <line stroke=""#80604020"" stroke-width=""1"" stroke-dasharray=""4,2"" stroke-linecap=""butt"" />
    </rule>
  </rule>
  <rule e=""way"" k=""natural"" v=""water"">
    <area fill=""#0000ff"" />
  </rule>
</rendertheme>";

        static RenderThemeEx Load()
        {
            var rt = new RenderThemeEx(new[]
            {
                new StyleTags { Id = 1, Tags = "highway=primary" },
                new StyleTags { Id = 2, Tags = "highway=track, tracktype=grade2" },
                new StyleTags { Id = 3, Tags = "natural=water" },
                new StyleTags { Id = 4, Tags = "amenity=bench" },
            });
            rt.SetRenderTheme(new RenderTheme { Name = "test", Xml = Theme });
            return rt;
        }

        [Fact]
        public void MapsforgeThemeStylesTheMapsLinesByTheirTags()
        {
            var rt = Load();

            Assert.True(rt.IsValid);
            // A six-digit color gets full alpha, so #f8f8f8 becomes 0xfff8f8f8. An eight-digit one
            // like #80604020 keeps its first byte as alpha.
            Assert.Equal(unchecked((int)0xfff8f8f8), rt.BackColor);

            var primary = Assert.Single(rt.GetStyleRender(new Line { StyleId = 1 }).Styles);
            Assert.Equal(unchecked((int)0xffff0000), primary.Color);
            // Widths are scaled: a stroke-width of 1.5 becomes 1.5 × 2.8 = 4.2.
            Assert.Equal(1.5f * 2.8f, primary.Size, 3);
            // Without zoom-max a rule has no upper limit.
            Assert.Equal(32, primary.MaxZoom);

            var track = Assert.Single(rt.GetStyleRender(new Line { StyleId = 2 }).Styles);
            Assert.Equal(unchecked((int)0x80604020), track.Color);
            Assert.Equal(new[] { 4, 2 }, track.Dashes);
            Assert.Equal(0, track.Linecap);
            // zoom-max 18 on the inner rule passes through as MaxZoom, and stroke-linecap butt
            // reads as 0.
            Assert.Equal(18, track.MaxZoom);

            var water = rt.GetStyleRender(new Line { StyleId = 3 });
            Assert.True(water.HasAreas);
            // Areas draw below lines.
            Assert.True(Assert.Single(water.Styles).Draworder < primary.Draworder);
        }

        [Fact]
        public void LineNoRuleMatchesIsDrawnDottedAndMarkedUnknown()
        {
            var style = Load().GetStyleRender(new Line { StyleId = 4 });

            Assert.True(style.Unknown);
            Assert.Equal(new[] { 1, 1 }, Assert.Single(style.Styles).Dashes);
        }
    }
}
