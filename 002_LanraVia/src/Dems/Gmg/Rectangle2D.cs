/*
 * Axis-aligned rectangle stored as four edges. setPoints assigns all four in left, bottom, right,
 * top order.
 */
namespace LanraVia.Dems.Gmg
{
    class Rectangle2D
    {
        public double left;
        public double bottom;
        public double right;
        public double top;

        public void setPoints(double _left, double _bottom, double _right, double _top)
        {
            left = _left;
            bottom = _bottom;
            right = _right;
            top = _top;
        }
    }
}
