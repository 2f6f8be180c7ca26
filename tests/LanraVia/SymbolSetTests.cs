using System.Linq;
using LanraVia.Db.Style;
using Xunit;

namespace Tests.LanraVia
{
    public class SymbolSetTests
    {
        // A waypoint's symbol turned into its set's id and back is the same symbol.
        [Theory]
        [InlineData("Standard")]
        [InlineData("Garmin")]
        public void SymbolConvertedToItsIdAndBackStaysTheSame(string name)
        {
            var set = new MarkStyleFactory<object>(null, null, null, null, null, null, System.IO.Path.GetTempPath()).SymbolSets.Single(s => s.Name == name);
            var bar = set.Symbols.Single(s => s.Name == "Bar").Resource;

            Assert.Equal(bar, set.IdToMarkstyle(set.MarkstyleToId(bar)));
        }
    }
}
