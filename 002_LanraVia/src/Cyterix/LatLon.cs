/*
 * Holds a point as float latitude, longitude and altitude, with tolerant equality, a packed
 * numeric key and a text form. Equals and ToLong ignore Alt, so points that differ only in
 * altitude match and give the same key.
 */
using System;
using LanraVia.Geo;

namespace LanraVia.Cyterix
{
    public class LatLon
    {
        private float lat;

        private float lon;

        private float alt;

        /// <summary>
        /// Shared instance at 0,0 with Alt left at 0. Its setters are public, so changing its
        /// properties changes it for every reader.
        /// </summary>
        public static LatLon Empty = new LatLon
        {
            Lat = 0f,
            Lon = 0f
        };

        public float Lat
        {
            get
            {
                return lat;
            }
            set
            {
                lat = value;
            }
        }

        public float Lon
        {
            get
            {
                return lon;
            }
            set
            {
                lon = value;
            }
        }

        public float Alt
        {
            get
            {
                return alt;
            }
            set
            {
                alt = value;
            }
        }

        public long ToLong
        {
            get
            {
                // Adds 90 to Lat and 180 to Lon, scales each by 100000, truncates to int and joins
                // the digit strings with "00" between them. For example, Lat 10.5 and Lon 20.25
                // give 10050000 and 20025000, packed as 100500000020025000.
                double num = 100000.0;
                int num2 = (int)((Lat + 90f) * num);
                string obj = ((int)((Lon + 180f) * num)).ToString();
                long num3 = long.Parse(num2.ToString() + "00" + obj);
                return num3;
            }
        }

        public override bool Equals(object obj)
        {
            LatLon latLon = obj as LatLon;
            if (latLon == null)
            {
                return false;
            }
            if (latLon.Lat == Lat && latLon.Lon == Lon)
            {
                return true;
            }
            // An exact match is checked first; otherwise each axis may differ by less than 1E-05.
            return Math.Abs(latLon.Lat - Lat) < 1E-05f && Math.Abs(latLon.Lon - Lon) < 1E-05f;
        }

        public override string ToString()
        {
            // Alt is cast to int, which drops its fraction, so 12.9 prints as 12.
            return string.Format("{0} {1} {2}", Units.FormatDouble5US(Lat), Units.FormatDouble5US(Lon), (int)Alt);
        }
    }
}
