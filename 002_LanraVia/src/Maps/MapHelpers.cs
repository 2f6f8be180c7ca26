using LanraVia.Db;
using LanraVia.Geo;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Maps
{
    public class MapHelpers
    {
        public enum Commands
        {
            None,
            Toggle2D3D,
            Is3D,
            GetIMapControlQvx1,
            FindLayer
        }
        /// <summary>
        /// Creates a LocationArea (sw-ne corners) out of a list of IMarkEx
        /// </summary>
        /// <param name="markex">a list of IMarkEx</param>
        /// <returns>a LocationArea</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LocationArea MarksBoundingbox(List<IMarkEx> markex)
        {
            // An empty list returns a freshly built LocationArea with nothing joined; a null list
            // throws on the foreach.
            var result = new LocationArea();

            foreach (var m in markex)
            {
                // Each mark's box is merged into the result, so the box grows to cover all marks.
                result.Join(m.BoundingBox);
            }
            return result;
        }
    }
}
