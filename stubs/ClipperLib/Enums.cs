// Replacement for ClipperLib: the path roles, operations and fill rules that Clipping and
// ImportShpLandPolygons name, mapped onto Clipper2's (the intersection is the one operation they use).
namespace ClipperLib
{
    public enum PolyType
    {
        ptSubject,
        ptClip
    }

    public enum ClipType
    {
        ctIntersection
    }

    public enum PolyFillType
    {
        pftEvenOdd,
        pftNonZero
    }
}
