using System;
using System.Collections.Generic;

namespace LanraVia.Geo.RTree
{
    /// <summary>
    /// R-tree of screen rectangles (labels, icons) that answers whether a new rectangle would
    /// overlap one already placed, and places it when it is free.
    /// </summary>
    public class RTreeOverlap
    {
        public enum eCheckMode
        {
            /// <summary>
            /// Rectangles that share any area overlap; touching edges do not.
            /// </summary>
            Intersects,
        }

        const int MaxEntries = 8;

        class Node
        {
            internal float MinX, MinY, MaxX, MaxY;
            internal bool IsLeaf = true;
            internal string Group;
            internal List<Node> Children = new List<Node>();

            internal float Area => (MaxX - MinX) * (MaxY - MinY);

            internal void Extend(Node n)
            {
                MinX = Math.Min(MinX, n.MinX);
                MinY = Math.Min(MinY, n.MinY);
                MaxX = Math.Max(MaxX, n.MaxX);
                MaxY = Math.Max(MaxY, n.MaxY);
            }

            internal void Refit()
            {
                MinX = MinY = float.MaxValue;
                MaxX = MaxY = float.MinValue;
                foreach (var c in Children)
                    Extend(c);
            }

            internal bool Intersects(Node n)
            {
                return n.MinX < MaxX && n.MaxX > MinX && n.MinY < MaxY && n.MaxY > MinY;
            }
        }

        Node _root = new Node();

        /// <summary>
        /// True when the rectangle at x, y with the given size overlaps a placed rectangle. With
        /// sameGroupOnly only rectangles placed with the same group count. When it does not
        /// overlap and insert is set, the rectangle is placed.
        /// </summary>
        public bool IsOverlapping(float x, float y, float width, float height, string group, eCheckMode mode, bool insert, bool sameGroupOnly)
        {
            var item = new Node { MinX = x, MinY = y, MaxX = x + width, MaxY = y + height, Group = group ?? "" };

            if (Search(_root, item, sameGroupOnly))
                return true;

            if (insert)
                Insert(item);
            return false;
        }

        bool Search(Node node, Node item, bool sameGroupOnly)
        {
            foreach (var c in node.Children)
            {
                if (!c.Intersects(item))
                    continue;
                if (!node.IsLeaf)
                {
                    if (Search(c, item, sameGroupOnly))
                        return true;
                }
                else if (!sameGroupOnly || c.Group == item.Group)
                    return true;
            }
            return false;
        }

        void Insert(Node item)
        {
            var split = Insert(_root, item);
            if (split != null)
            {
                var root = new Node { IsLeaf = false };
                root.Children.Add(_root);
                root.Children.Add(split);
                root.Refit();
                _root = root;
            }
        }

        /// <summary>
        /// Returns the new sibling when node had to be split.
        /// </summary>
        Node Insert(Node node, Node item)
        {
            if (node.Children.Count == 0)
            {
                node.MinX = item.MinX; node.MinY = item.MinY; node.MaxX = item.MaxX; node.MaxY = item.MaxY;
            }
            else
                node.Extend(item);

            if (node.IsLeaf)
                node.Children.Add(item);
            else
            {
                // Descend into the child that grows least, the smaller one on a tie.
                Node best = null;
                float bestGrowth = float.MaxValue;
                foreach (var c in node.Children)
                {
                    float area = (Math.Max(c.MaxX, item.MaxX) - Math.Min(c.MinX, item.MinX)) * (Math.Max(c.MaxY, item.MaxY) - Math.Min(c.MinY, item.MinY));
                    float growth = area - c.Area;
                    if (growth < bestGrowth || (growth == bestGrowth && c.Area < best.Area))
                    {
                        best = c;
                        bestGrowth = growth;
                    }
                }
                var split = Insert(best, item);
                if (split != null)
                    node.Children.Add(split);
            }

            return node.Children.Count > MaxEntries ? Split(node) : null;
        }

        /// <summary>
        /// Splits along the longer side of the node: the children sorted by their centre, the
        /// upper half moves into the returned sibling.
        /// </summary>
        Node Split(Node node)
        {
            bool alongX = node.MaxX - node.MinX >= node.MaxY - node.MinY;
            if (alongX)
                node.Children.Sort((a, b) => (a.MinX + a.MaxX).CompareTo(b.MinX + b.MaxX));
            else
                node.Children.Sort((a, b) => (a.MinY + a.MaxY).CompareTo(b.MinY + b.MaxY));

            int half = node.Children.Count / 2;
            var sibling = new Node { IsLeaf = node.IsLeaf };
            sibling.Children.AddRange(node.Children.GetRange(half, node.Children.Count - half));
            node.Children.RemoveRange(half, node.Children.Count - half);
            node.Refit();
            sibling.Refit();
            return sibling;
        }
    }
}
