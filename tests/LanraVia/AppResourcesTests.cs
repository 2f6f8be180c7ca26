using System.Linq;
using System.Reflection;
using LanraVia.Localization;
using Xunit;

namespace Tests.LanraVia
{
    public class AppResourcesTests
    {
        [Fact]
        public void EveryKeyAnswersItsEnglishText()
        {
            Assert.Equal("Avoid tunnels", AppResources.AvoidTunnels);
            var keys = typeof(AppResources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string));
            foreach (var key in keys)
            {
                Assert.False(string.IsNullOrEmpty((string)key.GetValue(null)), key.Name);
            }
        }
    }
}
