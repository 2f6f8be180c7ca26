/*
 * Checks filling a rectangle of a 2D array and merging three single-channel planes into the
 * channels of a colour image.
 */
using System.Collections.Generic;
using kG;
using Xunit;

namespace Tests.BelviVo.kG
{
    public class ImageArrayTests
    {
        [Fact]
        public void FillingAnAreaTouchesOnlyItsCells()
        {
            var image = new byte[3, 4];
            // Arrays are indexed [row, column], so the rectangle at x 1, y 1, 2 wide and 1 high
            // covers [1,1] and [1,2].
            image.Fill((byte)7, new IntRectangle(1, 1, 2, 1));
            Assert.Equal(14, image[1, 1] + image[1, 2]);
            Assert.Equal(0, image[0, 1] + image[1, 0] + image[1, 3] + image[2, 2]);
        }

        [Fact]
        public void GreyPlanesMakeTheChannelsOfAColourImage()
        {
            var planes = new List<tTJ<byte>[,]>();
            foreach (byte value in new byte[] { 10, 20, 30 })
            {
                var plane = new tTJ<byte>[2, 3];
                plane.Fill(new tTJ<byte>(value));
                planes.Add(plane);
            }
            // Plane 0 fills E70, plane 1 j7x and plane 2 e7e.
            oGH<byte>[,] colour = planes.YHV<oGH<byte>, byte>(0, 1, 2);
            Assert.Equal(2, colour.Height());
            Assert.Equal(3, colour.Width());
            oGH<byte> last = colour[1, 2];
            Assert.Equal(new byte[] { 10, 20, 30 }, new[] { last.E70, last.j7x, last.e7e });
        }
    }
}
