// Replacement for SharpKml: the <Style> element with the icon and line styles KmlManager uses.
namespace SharpKml.Dom
{
    public class Style : StyleSelector
    {
        public IconStyle Icon { get; set; }
        public LineStyle Line { get; set; }
    }
}
