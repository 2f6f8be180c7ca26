using OpenTK;

namespace SylaNor.Maps.OTK
{
    /// <summary>
    /// Axis-aligned box around the world positions of a vertex array.
    /// </summary>
    public class VertexesBoundingBox
    {
        private Vector3 _min = new Vector3(float.MaxValue);
        private Vector3 _max = new Vector3(float.MinValue);
        private bool _isEmpty = true;

        internal void Add(Vector3 position)
        {
            _min = Vector3.ComponentMin(_min, position);
            _max = Vector3.ComponentMax(_max, position);
            _isEmpty = false;
        }

        /// <summary>
        /// True when the box seen through the map control lies wholly beside the viewport, so
        /// nothing of it can be drawn. An empty box is outside; with no viewport known yet (size 0)
        /// nothing is.
        /// </summary>
        public bool IsOutsideViewport(IMapControlQvx1 mapControl, kG.IntRectangle viewport)
        {
            if (_isEmpty)
                return true;
            if (viewport.Width == 0 && viewport.GetHeight() == 0)
                return false;

            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? _min.X : _max.X, (i & 2) == 0 ? _min.Y : _max.Y, (i & 4) == 0 ? _min.Z : _max.Z);
                var screen = mapControl.WorldToScreen(corner);
                if (screen.X < minX) minX = screen.X;
                if (screen.X > maxX) maxX = screen.X;
                if (screen.Y < minY) minY = screen.Y;
                if (screen.Y > maxY) maxY = screen.Y;
            }

            return maxX < viewport.X || minX > viewport.X + viewport.Width
                || maxY < viewport.Y || minY > viewport.Y + viewport.GetHeight();
        }
    }
}
