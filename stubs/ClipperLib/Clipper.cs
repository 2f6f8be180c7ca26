// Replacement for ClipperLib: the polygon and polyline clipping that Clipping and
// ImportShpLandPolygons do, handed on to the Clipper2 package.
using System.Collections.Generic;
using Clipper2Lib;

namespace ClipperLib
{
    public class Clipper
    {
        private readonly Paths64 _subjects = new Paths64();
        private readonly Paths64 _openSubjects = new Paths64();
        private readonly Paths64 _clips = new Paths64();

        /// <summary>
        /// initOptions is ignored here; in ClipperLib it sets options such as ReverseSolution and
        /// StrictlySimple.
        /// </summary>
        public Clipper(int initOptions = 0)
        {
        }

        /// <summary>
        /// Signed area of a closed path (positive when counter-clockwise in a y-up system).
        /// </summary>
        public static double Area(List<IntPoint> poly)
        {
            return Clipper2Lib.Clipper.Area(ToPath(poly));
        }

        /// <summary>
        /// Open paths can only be subjects; an open clip path is refused as ClipperLib refuses it.
        /// </summary>
        public bool AddPath(List<IntPoint> pg, PolyType polyType, bool closed)
        {
            if (pg == null || pg.Count < (closed ? 3 : 2))
            {
                return false;
            }
            if (polyType == PolyType.ptClip)
            {
                if (!closed)
                {
                    return false;
                }
                _clips.Add(ToPath(pg));
            }
            else if (closed)
            {
                _subjects.Add(ToPath(pg));
            }
            else
            {
                _openSubjects.Add(ToPath(pg));
            }
            return true;
        }

        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType fillType)
        {
            Clipper64 clipper = CreateClipper();
            Paths64 closed = new Paths64();
            Paths64 open = new Paths64();
            // clipType is ignored and this stub always intersects, unlike ClipperLib, which runs
            // the requested operation; open results are dropped here, where ClipperLib throws for
            // open paths in this overload.
            bool ok = clipper.Execute(Clipper2Lib.ClipType.Intersection, ToFillRule(fillType), closed, open);
            solution.Clear();
            if (ok)
            {
                foreach (Path64 path in closed)
                {
                    solution.Add(ToList(path));
                }
            }
            return ok;
        }

        public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType fillType)
        {
            Clipper64 clipper = CreateClipper();
            PolyTree64 tree = new PolyTree64();
            Paths64 open = new Paths64();
            // Here too clipType is ignored and an intersection is always done.
            bool ok = clipper.Execute(Clipper2Lib.ClipType.Intersection, ToFillRule(fillType), tree, open);
            if (ok)
            {
                polytree.Fill(tree, open);
            }
            return ok;
        }

        private Clipper64 CreateClipper()
        {
            Clipper64 clipper = new Clipper64();
            if (_subjects.Count > 0)
            {
                clipper.AddSubject(_subjects);
            }
            if (_openSubjects.Count > 0)
            {
                clipper.AddOpenSubject(_openSubjects);
            }
            if (_clips.Count > 0)
            {
                clipper.AddClip(_clips);
            }
            return clipper;
        }

        private static Path64 ToPath(List<IntPoint> points)
        {
            Path64 path = new Path64(points.Count);
            foreach (IntPoint p in points)
            {
                path.Add(p.ToPoint64());
            }
            return path;
        }

        private static List<IntPoint> ToList(Path64 path)
        {
            List<IntPoint> list = new List<IntPoint>(path.Count);
            foreach (Point64 p in path)
            {
                list.Add(new IntPoint(p));
            }
            return list;
        }

        private static FillRule ToFillRule(PolyFillType fillType)
        {
            return fillType == PolyFillType.pftNonZero ? FillRule.NonZero : FillRule.EvenOdd;
        }
    }
}
