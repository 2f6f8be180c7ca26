// Replacement for Proj4CSharp: the projection object that Proj4 and GeoDatum create from a
// definition and transform points with.
namespace Proj4CSharp
{
    public interface IProjection
    {
        /// <summary>
        /// The definition the projection was made from.
        /// </summary>
        string InitParameter { get; }

        /// <summary>
        /// Transforms pointCount points in place from this projection into dest. Geographic
        /// coordinates are longitude in x and latitude in y, both in radians; projected ones are in
        /// the projection's units. pointOffset is the step between points (0 counts as 1).
        /// </summary>
        void Transform(IProjection dest, long pointCount, int pointOffset, double[] x, double[] y, double[] z);
    }
}
