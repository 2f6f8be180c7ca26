// Replacement for ClipperLib: the result tree of a clipping, filled from Clipper2's result.
using System.Collections.Generic;

namespace ClipperLib
{
    public class PolyNode
    {
        protected readonly List<PolyNode> _childs = new List<PolyNode>();

        public List<IntPoint> Contour { get; } = new List<IntPoint>();

        public List<PolyNode> Childs => _childs;

        public int ChildCount => _childs.Count;
    }

    /// <summary>
    /// Closed results keep their outer/hole nesting; open (polyline) results are added as
    /// top-level children after them.
    /// </summary>
    public class PolyTree : PolyNode
    {
        internal void Fill(Clipper2Lib.PolyPathBase closed, Clipper2Lib.Paths64 open)
        {
            _childs.Clear();
            AddChilds(this, closed);
            foreach (Clipper2Lib.Path64 path in open)
            {
                PolyNode node = new PolyNode();
                foreach (Clipper2Lib.Point64 p in path)
                {
                    node.Contour.Add(new IntPoint(p));
                }
                _childs.Add(node);
            }
        }

        private static void AddChilds(PolyNode parent, Clipper2Lib.PolyPathBase source)
        {
            foreach (Clipper2Lib.PolyPath64 child in source)
            {
                PolyNode node = new PolyNode();
                if (child.Polygon != null)
                {
                    foreach (Clipper2Lib.Point64 p in child.Polygon)
                    {
                        node.Contour.Add(new IntPoint(p));
                    }
                }
                parent.Childs.Add(node);
                AddChilds(node, child);
            }
        }
    }
}
