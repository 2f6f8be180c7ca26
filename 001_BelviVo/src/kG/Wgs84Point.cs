/*
 * Holds a position as two integer fields, Latitude and Longitude.
 */
namespace kG
{
    public struct Wgs84Point
    {
        public int Latitude;
        public int Longitude;
    }
}
