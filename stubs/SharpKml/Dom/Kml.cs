// Replacement for SharpKml: the <kml> root element and its one feature.
namespace SharpKml.Dom
{
    public class Kml : Element
    {
        public Feature Feature { get; set; }
    }
}
