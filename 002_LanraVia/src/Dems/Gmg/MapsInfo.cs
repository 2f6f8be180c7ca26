/*
 * Plain data holder for a map's geographic bounds, its pixel and tile sizes, its projection, its
 * elevation units and sample range, scale factors, and a coefficient table. It has no behavior of
 * its own.
 */
namespace LanraVia.Dems.Gmg
{
    public class MapsInfo
    {
        public double north;
        public double south;

        public double west;
        public double east;

        public int iWidthPixels;
        public int iHeightPixels;

        public int iTileWidthPixels;
        public int iTileHeightPixels;

        public int iWidthInTiles;
        public int iHeightInTiles;
        public string szProjection;

        public int iElevationUnits;

        public float mMaxSampleValue;
        public float mMinSampleValue;

        public double fTmScaleX;
        public double fTmScaleY;

        /// <summary>
        /// Allocated with each instance as 40 zeros in 10 rows of 4.
        /// </summary>
        public double[,] afCoeff = new double[10, 4];
    }
}
