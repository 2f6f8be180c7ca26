/*
 * Holds the optional per-point data that Coordinate creates lazily through its More property, plus
 * a helper that densifies a path of coordinates. CreateListMaxdist walks consecutive pairs of
 * points and measures each gap with Calculations.CalcDistanceMeter. Where a gap exceeds the limit,
 * it inserts evenly spaced points so the gap is split into shorter pieces.
 */
#region

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LanraVia.Cyterix;
using LanraVia.Gps;

#endregion

namespace LanraVia.Geo
{
    public partial class Coordinate
    {
        /// <summary>
        /// Extra values kept apart from Coordinate's main fields. Coordinate.Clone copies only the
        /// reference, so a clone and its source share one instance.
        /// </summary>
        public class MoreValues
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public MoreValues()
            {
            }

            #region "more Data"

            public double HorizontalAccuracy { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; } = 0;

            public double VerticalAccuracy { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; } = 0;

            public float CurrentTimezomeOffset { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; } = 0;

            public float GmtTimezomeOffset { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; } = 0;

            public Address Address { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; } = null;

            /// <summary>
            ///     Neigung, Lage im Boot
            /// </summary>
            public int Inclination { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; } = 0;

            public Tuple<double, double> Pixel { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; } = null;

            public Fix Fix { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; } = Fix.NoFix;

            public string GpsName { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; } = null;
            public int Pos { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

            #endregion "more Data"
        }
    }

    public class CoordinateList : List<Coordinate>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Coordinate> CreateListMaxdist(List<Coordinate> points, double maxdist_meter)
        {
            // Starts empty, so an empty input gives an empty result. The first point is added as
            // is, and every later point is preceded by any filler points for its gap.
            var lc = new List<Coordinate>();
            for (var i = 0; i < points.Count; i++)
            {
                if (i == 0) lc.Add(points[0]);
                else
                {
                    var distm = Calculations.CalcDistanceMeter(points[i-1], points[i]);
                    if (distm > maxdist_meter)
                    {
                        // Inserts floor(distance / limit) points, splitting the gap evenly in
                        // degrees into cntp+1 parts. For example, a 250 m gap with a 100 m limit
                        // gives cntp 2 and points at one and two thirds, leaving gaps of about 83
                        // m.
                        var cntp = (int)System.Math.Floor(distm/ maxdist_meter);
                        var stepLat =     (points[i].Latitude-points[i-1].Latitude)/(double)(cntp+1);
                        var stepLon =   (points[i].Longitude-points[i-1].Longitude)/(double)(cntp+1);
                        for (double j = 1; j <= cntp; j++)
                        {
                            // Filler points use the two-argument constructor, so they are WGS84
                            // with altitude 0 and no time or speed, whatever the neighbouring
                            // points hold.
                            lc.Add(new Coordinate(points[i-1].Latitude  + (j * stepLat), points[i-1].Longitude  + (j * stepLon)));
                        }
                    }
                    lc.Add(points[i]);
                }
            }

            return lc;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CoordinateList()
        {
        }
    }
}
