/*
 * Checks that only an axis-aligned four-point box counts as a rectangle and that Expand grows a
 * rectangle on every side, clamped to a size when one is given.
 */
using System.Collections.Generic;
using kG;
using Xunit;

namespace Tests.BelviVo.kG
{
    public class GeometryTests
    {
        [Fact]
        public void OnlyAnAxisAlignedBoxIsARectangle()
        {
            var box = new List<FloatPoint> { new FloatPoint(1, 2), new FloatPoint(5, 2), new FloatPoint(5, 7), new FloatPoint(1, 7) };
            var diamond = new List<FloatPoint> { new FloatPoint(3, 0), new FloatPoint(6, 3), new FloatPoint(3, 6), new FloatPoint(0, 3) };
            Assert.True(box.IsRectangle());
            Assert.False(diamond.IsRectangle());
        }

        [Fact]
        public void ExpandStaysInsideTheGivenSize()
        {
            // Grown by 3 on each side, (2,2,4,4) becomes (-1,-1,10,10), which the 8 by 8 size cuts
            // to (0,0,8,8).
            var grown = new IntRectangle(2, 2, 4, 4).Expand(3, 3, new SdK(8, 8));
            Assert.Equal(new IntRectangle(0, 0, 8, 8), grown);
            var free = new IntRectangle(2, 2, 4, 4).Expand(3, 3);
            Assert.Equal(new IntRectangle(-1, -1, 10, 10), free);
        }
    }
}
