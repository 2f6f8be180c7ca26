// Stand-in for macOS's CoreGraphics: CGRect, a rectangle by origin and size.
namespace CoreGraphics
{
    public struct CGRect
    {
        /// <summary>
        /// The null rectangle: at infinity, with no size.
        /// </summary>
        public static readonly CGRect Null = new CGRect(double.PositiveInfinity, double.PositiveInfinity, 0, 0);

        public CGRect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public bool Contains(double x, double y)
        {
            return x >= X && x < X + Width && y >= Y && y < Y + Height;
        }

        public static bool operator ==(CGRect a, CGRect b)
        {
            return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
        }

        public static bool operator !=(CGRect a, CGRect b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is CGRect r && r == this;
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(X, Y, Width, Height);
        }
    }
}
