using System;

namespace LanraVia.Cyterix
{
    /// <summary>
    /// The extent of vector map items: X is the longitude, Y the latitude, Z the zoom range in
    /// which the item is drawn.
    /// </summary>
    public class BoundingBox
    {
        public float X0 { get; set; }
        public float X1 { get; set; }
        public float Y0 { get; set; }
        public float Y1 { get; set; }
        public float Z0 { get; set; }
        public float Z1 { get; set; }

        /// <summary>
        /// The diagonal in degrees.
        /// </summary>
        public double Size
        {
            get
            {
                double dx = X1 - X0;
                double dy = Y1 - Y0;
                return Math.Sqrt(dx * dx + dy * dy);
            }
        }
    }
}
