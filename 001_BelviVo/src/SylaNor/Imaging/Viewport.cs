using System.Drawing;

namespace Imaging
{
    /// <summary>
    /// A rectangle on the screen or in an image, in float pixels: its top left corner and size.
    /// </summary>
    public class Viewport
    {
        private readonly float _height;

        public Viewport(float x, float y, float width, float height)
        {
            Location = new PointF(x, y);
            Width = width;
            _height = height;
        }

        public PointF Location { get; private set; }

        public float Width { get; private set; }

        /// <summary>
        /// Height of the rectangle.
        /// </summary>
        public float GetHeight()
        {
            return _height;
        }

        /// <summary>
        /// True when the pixel lies inside, the left and top edges included.
        /// </summary>
        public bool Intersects(int x, int y)
        {
            return x >= Location.X && x < Location.X + Width && y >= Location.Y && y < Location.Y + _height;
        }
    }
}
