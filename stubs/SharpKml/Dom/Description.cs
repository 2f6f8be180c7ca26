// Replacement for SharpKml: the <description> text of a feature.
namespace SharpKml.Dom
{
    public class Description
    {
        public string Text { get; set; }
    }
}
