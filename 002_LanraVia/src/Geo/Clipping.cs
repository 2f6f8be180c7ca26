/*
 * Clips geographic tracks, polylines and polygons to a latitude/longitude rectangle with the
 * ClipperLib library, and measures polygon area in km². Each clipping method scales degrees by
 * 1,000,000 into integer IntPoints with longitude as X. It builds a closed five-point box from the
 * bounds as the clip path and intersects the subject path with it using even-odd filling. It then
 * reads the pieces back from the PolyTree children, dividing by the same factor. Simple skips
 * ClipperLib and only filters vertices against the bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LanraVia.Db;
using LanraVia.Cyterix;

namespace LanraVia.Geo
{
    public class Clipping
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalcAreaKm2(Segment segment)
        {
            var path = new List<ClipperLib.IntPoint>();
            foreach (var point in segment)
            {
                // Lambert cylindrical equal-area projection: x is the arc length along the equator
                // and y is R times sin(lat), so planar area matches area on the sphere. IntPoint
                // holds integer meters. Clipper.Area returns a signed area in square meters;
                // dividing by 1e6 gives km², and Abs removes the sign that comes from winding
                // direction.
                var x = point.Lon * (Math.PI / 180 * 6378137);
                var y = Math.Sin(point.Lat * Math.PI / 180) * 6378137;
                path.Add(new ClipperLib.IntPoint(x, y));
            }
            return Math.Abs(ClipperLib.Clipper.Area(path) / 1e6);
        }
    


        /// <summary>
        /// Cuts the segments at the border of the given area
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Segments ClipSegmentsAtTile(Segments segments, LocationArea area)
        {
            // A null area returns the input collection itself, not a copy.
            if (area == null) return segments;
            // The factor keeps six decimal places of a degree in the integer coordinates.
            const double multi = 1000000.0;
            var clipbox = new List<ClipperLib.IntPoint>()
            {
                new ClipperLib.IntPoint(area.West*multi, area.South*multi),
                new ClipperLib.IntPoint(area.East*multi, area.South*multi),
                new ClipperLib.IntPoint(area.East*multi, area.North*multi),
                new ClipperLib.IntPoint(area.West*multi, area.North*multi),
                new ClipperLib.IntPoint(area.West*multi, area.South*multi),
            };

            Func<Segment,Segments> clipSegment = (Segment segment) =>
            {
                var target = new List<ClipperLib.IntPoint>();
                var n = 0;
                foreach (var point in segment)
                {
                    target.Add(new ClipperLib.IntPoint(point.Lon * multi, point.Lat * multi, n++));
                }

                var clipper = new ClipperLib.Clipper();
                clipper.AddPath(clipbox, ClipperLib.PolyType.ptClip, true);
                // The subject is added as an open path, so a track is cut into line pieces at the
                // box edges instead of being filled as a polygon.
                clipper.AddPath(target, ClipperLib.PolyType.ptSubject, false);
                var polytree = new ClipperLib.PolyTree();
                if (clipper.Execute(ClipperLib.ClipType.ctIntersection, polytree, ClipperLib.PolyFillType.pftEvenOdd))
                {

                    var clipped = new Segments();
                    // Each PolyTree child becomes its own Segment, so a track that leaves and
                    // re-enters the box yields several segments. Only Lat and Lon are set on the
                    // new Trackpoints.
                    foreach (var node in polytree.Childs)
                    {
                        var sig = new Segment();
                        foreach (var point in node.Contour)
                        {
                            sig.Add(new Trackpoint() { Lat = point.Y / multi, Lon = point.X / multi });
                        }
                        if (sig.Count > 0) clipped.Add(sig);
                    }

                    return clipped;
                }
                return null;

            };

            var ret = new Segments();
            foreach (var item in segments)
            {

                var t = clipSegment(item);
                // A failed Execute returns null, which this test filters out together with empty
                // results.
                if (t?.Count > 0)
                {
                    ret.AddRange(t);
                }
            }
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ClipOsmSharp(double[] x, double[] y, double north, double south, double east, double west, out double[] x2, out double[] y2)
        {
            // First and Last throw on empty arrays. Equal first and last vertices make the subject
            // a closed polygon; otherwise it is an open line. x carries longitude and y latitude,
            // matching the west/east axis of the box.
            bool isclosed = (x.First() == x.Last() && y.First() == y.Last());

            const double multi = 1000000.0;
            var clipbox = new List<ClipperLib.IntPoint>();
            clipbox.Add(new ClipperLib.IntPoint(west * multi, south * multi));
            clipbox.Add(new ClipperLib.IntPoint(east * multi, south * multi));
            clipbox.Add(new ClipperLib.IntPoint(east * multi, north * multi));
            clipbox.Add(new ClipperLib.IntPoint(west * multi, north * multi));
            clipbox.Add(new ClipperLib.IntPoint(west * multi, south * multi));

            var target = new List<ClipperLib.IntPoint>();

            for (int i = 0; i < x.Length; i++)
            {
                target.Add(new ClipperLib.IntPoint(x[i] * multi, y[i] * multi));
            }

            ClipperLib.PolyTree polytree;
            var clipper = new ClipperLib.Clipper();
            clipper.AddPath(clipbox, ClipperLib.PolyType.ptClip, true);
            clipper.AddPath(target, ClipperLib.PolyType.ptSubject, isclosed);
            polytree = new ClipperLib.PolyTree();

            if (clipper.Execute(ClipperLib.ClipType.ctIntersection, polytree, ClipperLib.PolyFillType.pftEvenOdd))
            {
                //unfortunatly there is a bug with open paths
                //https://sourceforge.net/p/polyclipping/discussion/1148419/thread/18b8f65b/
                // so i can not clip lines.
                if (polytree.ChildCount > 1)
                {
                    // These are the caller's own arrays, not copies.
                    x2 = x;
                    y2 = y;
                    return true;
                }
                var xlist = new List<double>();
                var ylist = new List<double>();
                foreach (var node in polytree.Childs)
                {
                    foreach (var point in node.Contour)
                    {
                        xlist.Add(point.X / multi);
                        ylist.Add(point.Y / multi);
                    }
                }

                // With no resulting piece the arrays are empty, yet the method still returns true;
                // only a failed Execute returns false.
                x2 = xlist.ToArray();
                y2 = ylist.ToArray();
                return true;
            }
            x2 = new double[0];
            y2 = new double[0];
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ListLatLon Proper(ListLatLon latlonlist, double north, double south, double east, double west)
        {
            // Closed lists are clipped as polygons and open ones as lines, as in ClipOsmSharp.
            bool isclosed = (latlonlist.IsClosed);

            const double multi = 1000000.0;
            var clipbox = new List<ClipperLib.IntPoint>();
            clipbox.Add(new ClipperLib.IntPoint(west * multi, south * multi));
            clipbox.Add(new ClipperLib.IntPoint(east * multi, south * multi));
            clipbox.Add(new ClipperLib.IntPoint(east * multi, north * multi));
            clipbox.Add(new ClipperLib.IntPoint(west * multi, north * multi));
            clipbox.Add(new ClipperLib.IntPoint(west * multi, south * multi));

            var target = new List<ClipperLib.IntPoint>();
            foreach (var item in latlonlist)
            {
                target.Add(new ClipperLib.IntPoint(item.Lon * multi, item.Lat * multi));
            }

            ClipperLib.PolyTree polytree;
            var clipper = new ClipperLib.Clipper();
            clipper.AddPath(clipbox, ClipperLib.PolyType.ptClip, true);
            clipper.AddPath(target, ClipperLib.PolyType.ptSubject, isclosed);
            polytree = new ClipperLib.PolyTree();

            if (clipper.Execute(ClipperLib.ClipType.ctIntersection, polytree, ClipperLib.PolyFillType.pftEvenOdd))
            {
                //unfortunatly there is a bug with open paths
                //https://sourceforge.net/p/polyclipping/discussion/1148419/thread/18b8f65b/
                // so i can not clip lines.
                if (polytree.ChildCount > 1)
                {
                    // Returns the same list instance that came in.
                    return latlonlist;
                }
                var ret = new ListLatLon();
                foreach (var node in polytree.Childs)
                {
                    foreach (var point in node.Contour)
                    {
                        // Coordinates come back as float, so precision beyond about seven
                        // significant digits is lost.
                        ret.Add(new LatLon() { Lat = (float)(point.Y / multi), Lon = (float)(point.X / multi) });
                    }
                }

                return ret;

            }
            // A failed Execute gives an empty list rather than null.
            return new ListLatLon();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ListLatLon Simple(ListLatLon latlonlist, double north, double south, double east, double west)
        {
            var points_in_win = new ListLatLon();
            foreach (LatLon llp in latlonlist)
            {
                // Bounds are inclusive on each side. Outside vertices are dropped without adding
                // border-crossing points, so a line leaving the box keeps only its inside
                // vertices.
                if ((llp.Lat <= north) && (llp.Lat >= south) && (llp.Lon >= west) && (llp.Lon <= east))
                {
                    points_in_win.Add(llp);
                }
            }
            return points_in_win;
        }
    }



}
