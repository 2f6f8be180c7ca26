/*
 * Checks that the localized texts come out in English: one key against its known text, every
 * public static string property of AppResources for a non-empty value, and a POI category label
 * taken from its group.
 */
using System.Linq;
using System.Reflection;
using LanraVia.Cyterix;
using LanraVia.Localization;
using LanraVia.Portal;
using Xunit;

namespace Tests.LanraVia
{
    public class AppResourcesTests
    {
        [Fact]
        public void EveryKeyAnswersItsEnglishText()
        {
            Assert.Equal("Avoid tunnels", AppResources.AvoidTunnels);
            // Reflection collects every string key, so a key added later is checked without
            // changing the test.
            var keys = typeof(AppResources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string));
            foreach (var key in keys)
            {
                Assert.False(string.IsNullOrEmpty((string)key.GetValue(null)), key.Name);
            }
        }

        [Fact]
        public void PoiCategoryShowsItsGroupsEnglishText()
        {
            Assert.Equal("Road surface", new Category(PoiGroup.Road_Surface, "").Label);
        }
    }
}
