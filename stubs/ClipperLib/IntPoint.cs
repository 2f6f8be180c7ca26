// Replacement for ClipperLib: the integer point that Clipping and ImportShpLandPolygons hand to the clipper.
namespace ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;
        /// <summary>
        /// Carried along with the point; Clipper2 clips in two dimensions, so results have Z = 0.
        /// </summary>
        public long Z;

        public IntPoint(double x, double y, double z = 0)
        {
            X = (long)System.Math.Round(x);
            Y = (long)System.Math.Round(y);
            Z = (long)System.Math.Round(z);
        }

        internal IntPoint(Clipper2Lib.Point64 p)
        {
            X = p.X;
            Y = p.Y;
            Z = 0;
        }

        internal Clipper2Lib.Point64 ToPoint64()
        {
            return new Clipper2Lib.Point64(X, Y);
        }
    }
}
