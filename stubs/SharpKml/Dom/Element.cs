// Replacement for SharpKml: the base of the KML elements that KmlManager builds and reads.
namespace SharpKml.Dom
{
    public abstract class Element
    {
    }
}
