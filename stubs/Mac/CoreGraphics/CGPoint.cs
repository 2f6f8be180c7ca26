// Stand-in for macOS's CoreGraphics: CGPoint, a point.
namespace CoreGraphics
{
    public struct CGPoint
    {
        public CGPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public static bool operator ==(CGPoint a, CGPoint b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(CGPoint a, CGPoint b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is CGPoint p && p == this;
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(X, Y);
        }
    }
}
