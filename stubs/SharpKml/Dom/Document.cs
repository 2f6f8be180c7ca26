// Replacement for SharpKml: the <Document> container that most KML files read by KmlManager start with.
namespace SharpKml.Dom
{
    public class Document : Container
    {
    }
}
