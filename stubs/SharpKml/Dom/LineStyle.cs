// Replacement for SharpKml: the <LineStyle> colour and width.
using SharpKml.Base;

namespace SharpKml.Dom
{
    public class LineStyle
    {
        public Color32? Color { get; set; }
        public double? Width { get; set; }
    }
}
